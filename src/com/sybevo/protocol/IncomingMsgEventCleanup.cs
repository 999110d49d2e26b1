using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol
{
	/// <summary>
	/// Asks the client to clean up: the back history (what = CLEANUP_GLOBAL, extra saying how
	/// much) or the three-tap memory.
	/// </summary>
	public class IncomingMsgEventCleanup : IncomingMessage
	{
		private const sbyte T_WHAT = 1;
		private const sbyte T_EXTRA = 2;

		private int _what;
		private int _extra;

		public IncomingMsgEventCleanup(DataInputStream _in, int type) : base(_in, type, false)
		{
		}

		public override void read()
		{
			while (_length > 0)
			{
				int t = readType();
				switch (t)
				{
					case T_WHAT:
						_what = readSInt();
						break;
					case T_EXTRA:
						_extra = readSInt();
						break;
					default:
						unknownSkip();
						break;
				}
			}
		}

		public int getWhat() { return _what; }
		public int getExtra() { return _extra; }
	}
}
