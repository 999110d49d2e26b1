/*
 * Parses a tagged event message that carries a cost, image bytes and an id. read stores each known
 * tag and skips unknown ones until _length is used up, and the getters return what was read.
 */
using System.Text;
using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol
{
	public class IncomingMsgEventWallPaper : IncomingMessage 
	{
	
		private const sbyte T_COST = 1;
		private const sbyte T_IMAGE = 2;
		private const sbyte T_ID = 3;
		
		/// <summary>
		/// These defaults stand when a tag is absent: cost 1, an empty id, and a null image.
		/// </summary>
		private sbyte _cost = 1;
		private sbyte[] _image;
		private string _id = "";
		
		
		public IncomingMsgEventWallPaper(Sybevo.EVLADEX.Jci.DataInputStream _in, int type) : base(_in, type, false) 
		{
		}
	
		public override void read() 
		{
			while (_length > 0) 
			{
				int t = readType();
				switch (t) 
				{
					case T_COST:
						_cost =  readSbyte();
						break;
		
					case T_IMAGE:
						_image =  readSbyteArray();
						break;
					
					case T_ID:
						_id =  readString();
						break;
					
					default:
						unknownSkip();
						break;
				}
			}
		}
	
		public sbyte getCost() {
			return _cost;
		}
		public sbyte[] getImage() {
			return _image;
		}
		public string getId() {
			return _id;
		}
		
		public string toString() {
			StringBuilder sb = new StringBuilder();
	
			sb.Append("EventWallPaper:{");
			sb.Append("cost=");
			sb.Append(_cost);
			sb.Append(",");
			sb.Append("image=");
			// Appending the array prints its type name, not its bytes.
			sb.Append(_image);
			sb.Append(",");
			sb.Append("id=");
			sb.Append(_id);
			sb.Append("} ");
	
			return sb.ToString();
		}
	}
}
