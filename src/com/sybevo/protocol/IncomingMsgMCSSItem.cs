/*
 * Reads an item message made of tagged fields. Each round of read takes a tag and then its value:
 * a signed byte for the type, an int for the gradient and a short for the position, while unknown
 * tags go to unknownSkip. Fields may come in any order; a tag that never appears leaves its field
 * at zero, and a repeated tag keeps its last value.
 */
using System;
using System.Text;

namespace com.sybevo.protocol
{
	public class IncomingMsgMCSSItem : IncomingMessage
	{
		private const sbyte T_TYPE = 1;
		private const sbyte T_GRADIENT = 2;
		private const sbyte T_POS = 3;

		private sbyte _type;
		private int _gradient;
		private short _pos;

		public IncomingMsgMCSSItem(Sybevo.EVLADEX.Jci.DataInputStream _in, int type)
			: base(_in, type, false)
		{
		}

		override public void read() {
		    while(_length > 0) {
		        int type = readType();
		        switch(type) {
		            case T_TYPE:
		                _type = readSbyte();
		                break;
		            case T_GRADIENT:
		                _gradient = readSInt();
		                break;
		            case T_POS:
		                _pos = readShort();
		                break;
                    default:
                        unknownSkip();
                        break;
		        }
            }
        }

		public sbyte getType() {
		    return _type;
		}

		public int getGradient() {
		    return _gradient;
		}

		public short getPos() {
		    return _pos;
		}

		/// <summary>
		/// Being named toString, this does not override object.ToString, so it runs only when
		/// called by this name.
		/// </summary>
		public String toString() {
		    StringBuilder sb = new StringBuilder();
		    sb.Append("MCSSItem:{");
		    sb.Append("type=");
		    sb.Append(_type);
		    sb.Append(",");
		    sb.Append("gradient=");
		    sb.Append(_gradient);
		    sb.Append(",");
		    sb.Append("pos=");
		    sb.Append(_pos);
		    sb.Append("} ");
		    return sb.ToString();
		}
	}
}
