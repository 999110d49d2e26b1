/*
 * Decodes a shape component message body from TLV fields: one signed byte each for type, width and
 * height. read() loops until the remaining length is used up, and the getters and toString then
 * report what was stored.
 */
using System.Text;
using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol
{
	public class IncomingMsgShapeComp : IncomingMessage
	{
		// TLV Types
		private const sbyte T_TYPE = 1;
		private const sbyte T_WIDTH = 2;
		private const sbyte T_HEIGHT = 3;

		// Data members
		private sbyte _type;
		private sbyte _width;
		private sbyte _height;

		public IncomingMsgShapeComp(DataInputStream _in, int type) : base(_in,type,false)
		{
		}

		public override void read()
		{
			// Each field tag picks which member its signed byte fills. A repeated tag overwrites
			// the earlier value, and a field that is absent stays zero.
			while (_length > 0)
			{
				int type = readType();
				switch (type)
				{
					case T_TYPE:
						_type = readSbyte();
						break;
					case T_WIDTH:
						_width = readSbyte();
						break;
					case T_HEIGHT:
						_height = readSbyte();
						break;
					// An unrecognised tag is skipped rather than rejected, so newer fields do not
					// stop the rest of the body from being read.
					default:
						unknownSkip();
						break;
				}
			}
		}

		public sbyte getType()
		{
			return _type;
		}

		public sbyte getWidth()
		{
			return _width;
		}

		public sbyte getHeight()
		{
			return _height;
		}


		public string toString()
		{
			StringBuilder s = new StringBuilder();
			s.Append("ShapeComp:{");
			s.Append("type=");
			s.Append(_type);
			s.Append(",");
			s.Append("width=");
			s.Append(_width);
			s.Append(",");
			s.Append("height=");
			s.Append(_height);
			s.Append("} ");
			return s.ToString();
		}
	}
}
