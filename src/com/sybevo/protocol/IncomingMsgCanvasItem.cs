/*
 * Decodes a canvas item message body by reading TLV fields from the stream until the remaining
 * length reaches zero. It keeps an integer id and a short extra-info value for the getters and for
 * toString.
 */
using System.Text;
using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol
{
	public class IncomingMsgCanvasItem : IncomingMessage
	{
		// TLV Types
		private const sbyte T_ID = 1;
		private const sbyte T_EXTRAINFO = 2;

		// Data members
		private int _id;
		private short _extraInfo;

		public IncomingMsgCanvasItem(DataInputStream _in, int type) : base(_in,type,false)
		{
		}


		public override void read()
		{
			// Nothing here lowers _length directly, so the loop ends only as the read calls
			// consume the body; a field that never arrives stays zero.
			while (_length > 0)
			{
				int type = readType();
				switch (type)
				{
					case T_ID:
						_id = readInt();
						break;
					case T_EXTRAINFO:
						_extraInfo = readShort();
						break;
					default:
						unknownSkip();
						break;
				}
			}
		}


		public int getId()
		{
			return _id;
		}

		public short getExtrainfo()
		{
			return _extraInfo;
		}
		

		public string toString()
		{
			StringBuilder s = new StringBuilder();
			s.Append("CanvasItem:{");
			s.Append("id=");
			s.Append(_id);
			s.Append(",");
			s.Append("extraInfo=");
			s.Append(_extraInfo);
			s.Append("} ");
			return s.ToString();
		}
	}
}
