using com.sybevo.protocol;

namespace Sybevo.EVLADEX.GenericReader
{
	/// <summary>
	/// Values the reader and the server agree on: the message types as they come on the wire, the
	/// special link pages (the same as Request's page codes), cleanup and sound events, and the
	/// categories of a server popup that need more than a plain popup.
	/// </summary>
	public class MsgProtocol
	{
		public const int MESSAGE_TYPE_RESPONSE_SETUP = IncomingMessage.M_RESPONSESETUP;
		public const int MESSAGE_TYPE_RESPONSE_LOADING = IncomingMessage.M_RESPONSELOADING;
		public const int MESSAGE_TYPE_RESPONSE_MCSS = IncomingMessage.M_RESPONSEMCSS;
		public const int MESSAGE_TYPE_PAGE = IncomingMessage.M_PAGE;
		public const int MESSAGE_TYPE_RESPONSE_IMAGE = IncomingMessage.M_RESPONSEIMAGE;
		public const int MESSAGE_TYPE_RESPONSE_SOUND = IncomingMessage.M_RESPONSESOUND;
		public const int MESSAGE_TYPE_RESPONSE_UPDATE = IncomingMessage.M_RESPONSEUPDATE;
		public const int MESSAGE_TYPE_EVENT_CLEANUP = IncomingMessage.M_EVENTCLEANUP;
		public const int MESSAGE_TYPE_EVENT_SOUND = IncomingMessage.M_EVENTSOUND;
		public const int MESSAGE_TYPE_EVENT_VIBRATE = IncomingMessage.M_EVENTVIBRATE;
		public const int MESSAGE_TYPE_EVENT_REFRESH = IncomingMessage.M_EVENTREFRESH;
		public const int MESSAGE_TYPE_EVENT_REDIRECT = IncomingMessage.M_EVENTREDIRECT;
		public const int MESSAGE_TYPE_EVENT_LOCATION = IncomingMessage.M_EVENTLOCATION;
		public const int MESSAGE_TYPE_EVENT_ADDRESSBOOK = IncomingMessage.M_EVENTADDRESSBOOK;

		public const int LINK_EXIT = Request.EXIT;
		public const int LINK_LAUNCHURL = Request.LAUNCH;
		public const int LINK_FASTBACK = Request.BACK;
		public const int LINK_NEWAPP = Request.NEWAPP;
		public const int LINK_CALL = Request.CALL;
		public const int LINK_ADDTOWEBFAVORITE = Request.ADDBOOKMARK;
		public const int LINK_ADDTOSHORTCUTS = Request.GETBOOKMARK;
		public const int LINK_CALLAPP = Request.CALLAPP;
		public const int LINK_LAUNCHURLQUIT = Request.LAUNCH_QUIT;

		/// <summary>
		/// A cleanup of the back history; any other value (but -2 and -3) clears the three-tap
		/// memory. With it, extra says how much: all, down to the current page, or that many entries.
		/// </summary>
		public const int CLEANUP_GLOBAL = -1;
		public const int CLEARBACK_ONLY = -1;
		public const int CLEARBACK_AND_1 = -2;

		public const sbyte SOUND_PLAY = 1;
		public const sbyte SOUND_SHUTDOWN = 2;
		public const sbyte SOUND_RESUME = 3;

		/// <summary>
		/// Popup categories beyond the JCI ones (system 1, advertisement 2, news 3).
		/// </summary>
		public const int EXCEPTION_URL = 4;
		public const int EXCEPTION_QUIT = 5;

		/// <summary>
		/// Image-map pieces have ids below this: (x+128 &lt;&lt; 8) + (y+128).
		/// </summary>
		public const int IMAGEMAP_BUCKET = 0x10000;
	}
}
