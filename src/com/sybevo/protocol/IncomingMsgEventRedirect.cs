using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol
{
	/// <summary>
	/// Sends the client to another page; page 0 means back and refresh.
	/// </summary>
	public class IncomingMsgEventRedirect : IncomingMessage
	{
		private const sbyte T_PAGEID = 1;
		private const sbyte T_CONTENTID = 2;
		private const sbyte T_PARAMS = 3;
		private const sbyte T_EXTRA = 4;

		private int _pageId;
		private int _contentId;
		private string _params;
		/// <summary>
		/// Used when no T_EXTRA attribute arrives.
		/// </summary>
		private sbyte _extra = 4;

		public IncomingMsgEventRedirect(DataInputStream _in, int type) : base(_in, type, false)
		{
		}

		public override void read()
		{
			// Each branch must consume its attribute so _length falls; a branch that read nothing
			// would loop forever.
			while (_length > 0)
			{
				int t = readType();
				switch (t)
				{
					case T_PAGEID:
						_pageId = readSInt();
						break;
					case T_CONTENTID:
						_contentId = readSInt();
						break;
					case T_PARAMS:
						_params = readString();
						break;
					case T_EXTRA:
						_extra = readSbyte();
						break;
					default:
						// Unrecognized tags are skipped rather than rejected.
						unknownSkip();
						break;
				}
			}
		}

		public int getPageid() { return _pageId; }
		public int getContentid() { return _contentId; }
		public string getParams() { return _params; }
		public sbyte getExtra() { return _extra; }
	}
}
