/*
 * Parses a Refresh event from a tagged stream. read loops while bytes remain: tag 1 is stored as
 * an int array, tag 2 as an int, and any other tag is passed to unknownSkip. A repeated tag
 * overwrites the earlier value.
 */
namespace com.sybevo.protocol
{

	
	/// <summary> SVG: Message describing Refresh event
	/// 
	/// </summary>
	public class IncomingMsgEventRefresh:IncomingMessage
	{
		public IncomingMsgEventRefresh(Sybevo.EVLADEX.Jci.DataInputStream _in, int type):base(_in, type, false)
		{
		}
		public override void read()
		{
			while (_length > 0)
			{
				int t = readType();
				switch (t)
				{
					
					case T_ID: 
						_id = readIntArray();
						break;
					
					case T_UNIQID: 
						_uniqId = readInt();
						break;
					
					default: 
						unknownSkip();
						break;
					
				}
			}
		}
		
		public int[] getId()
		{
			return _id;
		}
		
		public int getUniqid()
		{
			return _uniqId;
		}
		
		public string toString()
		{
			System.Text.StringBuilder buff = new System.Text.StringBuilder();
			buff.Append("EventRefresh:{");
			buff.Append("id=");
			buff.Append(_id);
			buff.Append(",");
			buff.Append("uniqId=");
			buff.Append(_uniqId);
			buff.Append("} ");
			
			return buff.ToString();
		}
		private const sbyte T_ID = 1;

		private const sbyte T_UNIQID = 2;

		private int[] _id;

		/// <summary>
		/// Stays -1 if the message carries no unique-id tag.
		/// </summary>
		private int _uniqId = - 1;
	}
}
