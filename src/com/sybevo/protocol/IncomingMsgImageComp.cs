/*
 * Decodes an image component with a tag-driven loop that fills a group id, a frame count,
 * animation settings, captions and a wallpaper flag. It also embeds at most one IncomingMsgRequest
 * and an array of IncomingMsgMString messages. Each nested message reads from the same input
 * stream in place. Its length is taken off this message's remaining count so the loop stays in
 * step with the data. The getters and toString report the fields after read() has run, and fields
 * whose tag never arrives keep their defaults.
 */
using System;
using System.Text;

namespace com.sybevo.protocol
{
	
	public class IncomingMsgImageComp:IncomingMessage
	{

        //---------------------------------------------
        // Attributes from protocol header file
        //---------------------------------------------
		private const sbyte T_GROUPID = 1;
		private const sbyte T_SELECTED = 2;
		private const sbyte T_FRAMES = 3;
		private const sbyte T_BEHAVIOR = 4;
		private const sbyte T_LOOPS = 5;
		private const sbyte T_NICECAPTION = 6;
		private const sbyte T_CAPTION = 7;
		private const sbyte T_DELAY = 8;
		private const sbyte T_STARTFRAME = 9;
		private const sbyte T_ISWALLPAPER = 10;

		/// <summary>
		/// When their tags are absent, _selected, _niceCaption and _caption stay null and the other
		/// fields here stay zero or false.
		/// </summary>
		IncomingMsgRequest _selected;
        sbyte _behavior;
        IncomingMsgMString[] _niceCaption;
        string _caption;
		int _delay;
		sbyte _startFrame;
        bool _isWallpaper;

        /// <summary>
        /// Non-zero defaults for absent tags: group -1, one frame and 127 loops.
        /// </summary>
        sbyte _groupId = -1;
		sbyte _frames = 1;
		sbyte _loops = 127;
		
		public IncomingMsgImageComp(Sybevo.EVLADEX.Jci.DataInputStream _in, int type):base(_in, type, false){ }
		
		public override void  read()
		{
			
			// Runs until _length reaches zero or below; if a tag repeats, the later value
			// overwrites the earlier one.
			while (_length > 0)
			{
				int attrType = readType();
				
				switch (attrType)
				{
					
					case T_GROUPID: 
						_groupId = readSbyte();
						break;
					
					
					case T_SELECTED: 
						{
							// Exactly one embedded M_REQUEST is accepted; a different count or
							// type throws an ApplicationException and leaves _selected as it was.
							int nbItems = readNbItems();
							
							if (nbItems != 1)
							{
								throw new System.ApplicationException("(T_SELECTED):Invalid number of items (" + nbItems + ")");
							}
							
							int innerType = readMsgType();
							
							if (innerType != M_REQUEST)
							{
								throw new System.ApplicationException("Invalid embedded type: REQUEST  " + innerType);
							}
							
							_selected = new IncomingMsgRequest(_in, M_REQUEST);
							// Subtracting before read() keeps the outer loop from also counting
							// the nested bytes.
							_length -= _selected.getLength();
							_selected.read();
							
							break;
						}
					
					
					case T_FRAMES: 
						_frames = readSbyte();
						break;
					
					
					case T_BEHAVIOR: 
						_behavior = readSbyte();
						break;

					
					case T_LOOPS: 
						_loops = readSbyte();
						break;
					
					
					case T_NICECAPTION: 
						{
							// Unlike T_SELECTED, any item count is accepted here; zero items give
							// an empty array, not null.
							int nbItems = readNbItems();
							
							// A second T_NICECAPTION tag replaces the earlier array rather than
							// adding to it.
							_niceCaption = new IncomingMsgMString[nbItems];
							
							for (int i = 0; i < nbItems; i++)
							{
								int innerType = readMsgType();
								
								// A wrong type at any index throws, and the slots of the new array
								// from that index onward stay null.
								if (innerType != M_MSTRING)
								{
									throw new System.ApplicationException("Invalid embedded type: MSTRING  " + innerType);
								}
								
								_niceCaption[i] = new IncomingMsgMString(_in, M_MSTRING);
								// Each item's length is taken off as that item is read; for
								// example, three items of lengths 10, 12 and 8 reduce _length by
								// 30 in total.
								_length -= _niceCaption[i].getLength();
								_niceCaption[i].read();
							}
							
							break;
						}
					
					
					case T_CAPTION: 
						_caption = readString();
						break;
					
					
					case T_DELAY: 
						_delay = readInt();
						break;
					
					
					case T_STARTFRAME: 
						_startFrame = readSbyte();
						break;
					
					
					case T_ISWALLPAPER: 
						_isWallpaper = readBool();
						break;
					
					
					default: 
						// Tags this class does not define go to unknownSkip rather than stopping
						// the decode.
						unknownSkip();
						break;
					
				}
			}
        }
			

		//---------------------------------------------
		// public access routines
		//---------------------------------------------


		/// <summary >Getter method corresponding to attribute Groupid</summary>
		public sbyte getGroupid()
		{
			return _groupId;
		}
		
		
		/// <summary >Getter method corresponding to attribute Selected</summary>
		public IncomingMsgRequest getSelected()
		{
			return _selected;
		}
		
		
		/// <summary >Getter method corresponding to attribute Frames</summary>
		public sbyte getFrames()
		{
			return _frames;
		}
		
		
		/// <summary >Getter method corresponding to attribute Behavior</summary>
		public sbyte getBehavior()
		{
			return _behavior;
		}
		
		
		/// <summary >Getter method corresponding to attribute Loops</summary>
		public sbyte getLoops()
		{
			return _loops;
		}
		
		
		/// <summary >Getter method corresponding to attribute Nicecaption</summary>
		public IncomingMsgMString[] getNicecaption()
		{
			return _niceCaption;
		}
		
		
		/// <summary >Getter method corresponding to attribute Caption</summary>
		public string getCaption()
		{
			return _caption;
		}
		
		
		/// <summary >Getter method corresponding to attribute Delay</summary>
		public int getDelay()
		{
			return _delay;
		}
		
		
		/// <summary >Getter method corresponding to attribute Startframe</summary>
		public sbyte getStartframe()
		{
			return _startFrame;
		}
		
		
		/// <summary >Getter method corresponding to attribute Iswallpaper</summary>
		public bool getIswallpaper()
		{
			return _isWallpaper;
		}
		
		
		/// <summary>
		/// Builds a one-line summary in tag order; null references, such as an absent caption or
		/// selected request, append nothing after their equals sign.
		/// </summary>
		public string toString()
		{
			StringBuilder b = new StringBuilder();
			
			
			b.Append("ImageComp:{");
			b.Append("groupId=");
			b.Append(_groupId);
			b.Append(",");
			b.Append("selected=");
			b.Append(_selected);
			b.Append(",");
			b.Append("frames=");
			b.Append(_frames);
			b.Append(",");
			b.Append("behavior=");
			b.Append(_behavior);
			b.Append(",");
			b.Append("loops=");
			b.Append(_loops);
			b.Append(",");
			b.Append("niceCaption=");
			b.Append(_niceCaption);
			b.Append(",");
			b.Append("caption=");
			b.Append(_caption);
			b.Append(",");
			b.Append("delay=");
			b.Append(_delay);
			b.Append(",");
			b.Append("startFrame=");
			b.Append(_startFrame);
			b.Append(",");
			b.Append("isWallpaper=");
			b.Append(_isWallpaper);
			b.Append("} ");
			
			return b.ToString();
		}
		
	}
}
