/*
 * Parses a Loading response. read walks tagged fields until _length reaches zero, filling a flag,
 * an sbyte array for the image, a frame count, a short delay and an alignment; unknown tags go to
 * unknownSkip. Any field the message omits keeps the default set on its declaration. A message
 * with no tags at all yields the flag true, 8 frames, a delay of 100, alignment 3 and a null
 * image.
 */
namespace com.sybevo.protocol
{

	
	/// <summary> SVG: Message describing Loading
	/// 
	/// </summary>
	public class IncomingMsgResponseLoading:IncomingMessage
	{
		public IncomingMsgResponseLoading(Sybevo.EVLADEX.Jci.DataInputStream _in, int type):base(_in, type, false)
		{
		}
		public override void read()
		{
			while (_length > 0)
			{
				int t = readType();
				switch (t)
				{
					
					case T_ANIMLOADINGTYPE: 
						// A repeated tag replaces the earlier value.
						_animLoadingType = readBool();
						break;
					
					case T_IMAGE: 
						_image = readSbyteArray();
						break;
					
					case T_NUMOFFRAMES: 
						_numOfFrames = readSbyte();
						break;
					
					case T_DELAY: 
						_delay = readShort();
						break;
					
					case T_ALIGNMENT: 
						_alignment = readSbyte();
						break;
					
					default: 
						unknownSkip();
						break;
					
				}
			}
		}
		
		public bool getAnimloadingtype()
		{
			return _animLoadingType;
		}
		
		public sbyte[] getImage()
		{
			return _image;
		}
		
		public sbyte getNumofframes()
		{
			return _numOfFrames;
		}
		
		public short getDelay()
		{
			return _delay;
		}
		
		public sbyte getAlignment()
		{
			return _alignment;
		}
		
		public string toString()
		{
			System.Text.StringBuilder buff = new System.Text.StringBuilder();
			buff.Append("ResponseLoading:{");
			buff.Append("animLoadingType=");
			buff.Append(_animLoadingType);
			buff.Append(",");
			buff.Append("image=");
			buff.Append(_image);
			buff.Append(",");
			buff.Append("numOfFrames=");
			buff.Append(_numOfFrames);
			buff.Append(",");
			buff.Append("delay=");
			buff.Append(_delay);
			buff.Append(",");
			buff.Append("alignment=");
			buff.Append(_alignment);
			buff.Append("} ");
			
			return buff.ToString();
		}
		private const sbyte T_ANIMLOADINGTYPE = 1;

		private const sbyte T_IMAGE = 2;

		private const sbyte T_NUMOFFRAMES = 3;

		private const sbyte T_DELAY = 4;

		private const sbyte T_ALIGNMENT = 5;

		/// <summary>
		/// Null unless tag 2 is present.
		/// </summary>
		private sbyte[] _image;

		private bool _animLoadingType = true;

		private sbyte _numOfFrames = 8;

		private short _delay = 100;

		private sbyte _alignment = 3;
	}
}
