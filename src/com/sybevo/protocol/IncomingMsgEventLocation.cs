using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol
{
	/// <summary>
	/// Asks the client for its location; a negative behaviour shows loading until it answers.
	/// </summary>
	public class IncomingMsgEventLocation : IncomingMessage
	{
		private const sbyte T_BEHAVIOR = 1;

		private sbyte _behavior;

		public IncomingMsgEventLocation(DataInputStream _in, int type) : base(_in, type, false)
		{
		}

		public override void read()
		{
			while (_length > 0)
			{
				int t = readType();
				switch (t)
				{
					case T_BEHAVIOR:
						_behavior = readSbyte();
						break;
					default:
						unknownSkip();
						break;
				}
			}
		}

		public sbyte getBehavior() { return _behavior; }
	}
}
