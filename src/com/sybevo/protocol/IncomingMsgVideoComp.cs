/*
 * Parses a video component description as a run of tagged fields, read until the message's
 * declared length is exhausted. It keeps the last value seen for each tag and skips tags it does
 * not know.
 */
using System.Text;
using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol
{
	/// <summary>
	/// Video component description. Any missing field keeps its default: empty source, zero size,
	/// zero style.
	/// </summary>
	public class IncomingMsgVideoComp : IncomingMessage 
	{
	
		private const sbyte T_SOURCE = 1;
		private const sbyte T_SOURCEHEIGHT = 2;
		private const sbyte T_SOURCEWIDTH = 3;
		private const sbyte T_STYLE = 4;
		
		private sbyte _style;
		/// <summary>
		/// Height and width come from two-byte reads, so each is limited to the short range of
		/// -32768 to 32767, and negative values are stored as read.
		/// </summary>
		private short _sourceHeight;
		private short _sourceWidth;
		private string _source = "";
		
		
		public IncomingMsgVideoComp(Sybevo.EVLADEX.Jci.DataInputStream _in, int type) : base(_in, type, false) 
		{
		}
	
		public override void read() 
		{
			while (_length > 0) 
			{
				int t = readType();
				switch (t) 
				{
					case T_SOURCE:
						_source =  readString();
						break;
		
					case T_SOURCEHEIGHT:
						_sourceHeight =  readShort();
						break;
					
					case T_SOURCEWIDTH:
						_sourceWidth =  readShort();
						break;
					
					case T_STYLE:
						_style =  readSbyte();
						break;
					
					default:
						// Unknown tags go to unknownSkip, which passes over them so the loop can
						// go on to later fields.
						unknownSkip();
						break;
				}
			}
		}
	
		public string getSource() {
			return _source;
		}
		public short getSourceheight() {
			return _sourceHeight;
		}
		public short getSourcewidth() {
			return _sourceWidth;
		}
		public sbyte getStyle() {
			return _style;
		}
		
		public string toString() {
			StringBuilder sb = new StringBuilder();
	
			sb.Append("VideoComp:{");
			sb.Append("source=");
			sb.Append(_source);
			sb.Append(",");
			sb.Append("sourceHeight=");
			sb.Append(_sourceHeight);
			sb.Append(",");
			sb.Append("sourceWidth=");
			sb.Append(_sourceWidth);
			sb.Append(",");
			sb.Append("style=");
			sb.Append(_style);
			sb.Append("} ");
	
			return sb.ToString();
		}
	}
}
