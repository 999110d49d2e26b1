/*
 * Parses a Sound event. read consumes tagged fields until the message length is used up, keeps the
 * sbyte from tag 1 (the last one if repeated) and skips any other tag.
 */
namespace com.sybevo.protocol
{

	
	/// <summary> SVG: Message describing Sound event
	/// 
	/// </summary>
	public class IncomingMsgEventSound:IncomingMessage
	{
		public IncomingMsgEventSound(Sybevo.EVLADEX.Jci.DataInputStream _in, int type):base(_in, type, false)
		{
		}
		public override void read()
		{
			while (_length > 0)
			{
				int t = readType();
				switch (t)
				{
					
					case T_EVENT: 
						_event = readSbyte();
						break;
					
					default: 
						unknownSkip();
						break;
					
				}
			}
		}
		
		public sbyte getEvent()
		{
			return _event;
		}
		
		public string toString()
		{
			System.Text.StringBuilder buff = new System.Text.StringBuilder();
			buff.Append("EventSound:{");
			buff.Append("event=");
			buff.Append(_event);
			buff.Append("} ");
			
			return buff.ToString();
		}
		private const sbyte T_EVENT = 1;

		/// <summary>
		/// Stays -1 when no event tag arrives.
		/// </summary>
		private sbyte _event = - 1;
	}
}
