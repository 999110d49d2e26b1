/*
 * Parses a sound response into a content type, raw sound bytes and a numeric id. It reads tagged
 * fields until _length is spent and skips unknown tags.
 */
using System.Text;
using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol
{
	public class IncomingMsgResponseSound : IncomingMessage 
	{
	
		private const sbyte T_CONTENTTYPE = 1;
		private const sbyte T_SOUNDDATA = 2;
		private const sbyte T_SOUNDID = 3;
		
		/// <summary>
		/// When a tag is absent, the sound data stays null, the content type stays empty and the id
		/// stays 0.
		/// </summary>
		private sbyte[] _soundData;
		private string _contentType = "";
		private int _soundID;
		
		
		public IncomingMsgResponseSound(Sybevo.EVLADEX.Jci.DataInputStream _in, int type) : base(_in, type, false) 
		{
		}
	
		public override void read() 
		{
			while (_length > 0) 
			{
				int t = readType();
				switch (t) 
				{
					case T_CONTENTTYPE:
						_contentType =  readString();
						break;
		
					case T_SOUNDDATA:
						_soundData =  readSbyteArray();
						break;
					
					case T_SOUNDID:
						_soundID =  readInt();
						break;
					
					default:
						unknownSkip();
						break;
				}
			}
		}
	
		public string getContenttype() {
			return _contentType;
		}
		public sbyte[] getSounddata() {
			return _soundData;
		}
		public int getSoundid() {
			return _soundID;
		}
		
		public string toString() {
			StringBuilder sb = new StringBuilder();
	
			sb.Append("ResponseSound:{");
			sb.Append("contentType=");
			sb.Append(_contentType);
			sb.Append(",");
			sb.Append("soundData=");
			// Appending the array prints its type name, not its bytes.
			sb.Append(_soundData);
			sb.Append(",");
			sb.Append("soundID=");
			sb.Append(_soundID);
			sb.Append("} ");
	
			return sb.ToString();
		}
	}
}
