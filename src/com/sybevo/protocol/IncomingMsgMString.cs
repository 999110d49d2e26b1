/*
 * Decodes a text element: read() walks tagged attributes until the inherited _length count is
 * spent, stores an id, a text, a position and a size, and skips tags it does not know. Image
 * components hold arrays of these and call read() on each in turn, sharing one input stream.
 */
using System.Text;

namespace com.sybevo.protocol
{
    public class IncomingMsgMString:IncomingMessage
    {

        //---------------------------------------------
        // Attributes from protocol header file
        //---------------------------------------------
        private const sbyte T_CID = 1;
        private const sbyte T_TEXT = 2;
        private const sbyte T_XPOS = 3;
        private const sbyte T_YPOS = 4;
        private const sbyte T_HEIGHT = 5;
        private const sbyte T_WIDTH = 6;

		/// <summary>
		/// When their tags are absent, the positions stay 0, cid, height and width stay -1, and
		/// text stays an empty string rather than null.
		/// </summary>
		short _xpos;
        short _ypos;
		int _cid = - 1;
		string _text = "";
		short _height = - 1;
		short _width = - 1;
		
		public IncomingMsgMString(Sybevo.EVLADEX.Jci.DataInputStream _in, int type):base(_in, type, false){ }
		
		public override void  read()
		{
			
			// Every attribute here is a plain scalar read with no nested messages; if a tag
			// repeats, it overwrites its field.
			while (_length > 0)
			{
				int attrType = readType();
				
				switch (attrType)
				{
					
					case T_CID: 
						_cid = readInt();
						break;
					
					
					case T_TEXT: 
						_text = readString();
						break;
					
					
					case T_XPOS: 
						_xpos = readShort();
						break;
					
					
					case T_YPOS: 
						_ypos = readShort();
						break;
					
					
					case T_HEIGHT: 
						_height = readShort();
						break;
					
					
					case T_WIDTH: 
						_width = readShort();
						break;
					
					
					default: 
						// Tags this class does not define are passed to unknownSkip instead of
						// raising an error.
						unknownSkip();
						break;
					
				}
			}

        }
		
		
		//---------------------------------------------
		// public access routines
		//---------------------------------------------
		
		
		/// <summary >Getter method corresponding to attribute Cid</summary>
		public int getCid()
		{
			return _cid;
		}
		
		
		/// <summary >Getter method corresponding to attribute Text</summary>
		public string getText()
		{
			return _text;
		}
		
		
		/// <summary >Getter method corresponding to attribute Xpos</summary>
		public short getXpos()
		{
			return _xpos;
		}
		
		
		/// <summary >Getter method corresponding to attribute Ypos</summary>
		public short getYpos()
		{
			return _ypos;
		}
		
		
		/// <summary >Getter method corresponding to attribute Height</summary>
		public short getHeight()
		{
			return _height;
		}
		
		
		/// <summary >Getter method corresponding to attribute Width</summary>
		public short getWidth()
		{
			return _width;
		}
		
		
		/// <summary>
		/// For a message carrying only a text tag, this yields
		/// MString:{cid=-1,text=...,xpos=0,ypos=0,height=-1,width=-1}, with the decoded text in
		/// place of the dots.
		/// </summary>
		public string toString()
		{
			StringBuilder b = new StringBuilder();
			
			
			b.Append("MString:{");
			b.Append("cid=");
			b.Append(_cid);
			b.Append(",");
			b.Append("text=");
			b.Append(_text);
			b.Append(",");
			b.Append("xpos=");
			b.Append(_xpos);
			b.Append(",");
			b.Append("ypos=");
			b.Append(_ypos);
			b.Append(",");
			b.Append("height=");
			b.Append(_height);
			b.Append(",");
			b.Append("width=");
			b.Append(_width);
			b.Append("} ");
			
			return b.ToString();
		}

    }
}
