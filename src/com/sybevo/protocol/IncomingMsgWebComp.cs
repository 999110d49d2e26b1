/*
 * Parses a web component message by reading tagged fields in a loop until the declared length runs
 * out. The last value of a repeated tag wins, and unrecognised tags are skipped.
 */
using System.Text;
using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol
{
	/// <summary>
	/// Web component carrying a source and inline HTML. A group id of -1 means no group when the
	/// field is absent.
	/// </summary>
	public class IncomingMsgWebComp : IncomingMessage 
	{
	
		private const sbyte T_SOURCE = 1;
		private const sbyte T_HTMLCODE = 2;
		private const sbyte T_GROUPID = 3;
		
		/// <summary>
		/// Because these start as empty strings, getSource and getHtmlcode return empty rather than
		/// null when their tags are absent.
		/// </summary>
		private string _source = "";
		private string _htmlCode = "";
		private sbyte _groupId = -1;
		
		
		public IncomingMsgWebComp(Sybevo.EVLADEX.Jci.DataInputStream _in, int type) : base(_in, type, false) 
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
		
					case T_HTMLCODE:
						_htmlCode =  readString();
						break;
					
					case T_GROUPID:
						_groupId =  readSbyte();
						break;
					
					default:
						unknownSkip();
						break;
				}
			}
		}
	
		public string getSource() {
			return _source;
		}
		public string getHtmlcode() {
			return _htmlCode;
		}
		public sbyte getGroupid() {
			return _groupId;
		}
		
		public string toString() {
			StringBuilder sb = new StringBuilder();
	
			sb.Append("WebComp:{");
			sb.Append("source=");
			sb.Append(_source);
			sb.Append(",");
			sb.Append("htmlCode=");
			// The HTML is appended as-is, so the output can be long and can contain the commas and
			// braces used here as separators.
			sb.Append(_htmlCode);
			sb.Append(",");
			sb.Append("groupId=");
			sb.Append(_groupId);
			sb.Append("} ");
	
			return sb.ToString();
		}
	}
}
