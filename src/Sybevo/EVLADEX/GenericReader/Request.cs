using com.sybevo.protocol;
using Sybevo.EVLADEX.Burro;

namespace Sybevo.EVLADEX.GenericReader
{
    /***********************************
     * The request is an xml type message sent or used internally 
     * to the midlet (as compared with the protocol.Request is from the server.
     ***********************************/
	public class Request
	{
		public const int EXIT = -9999;        //also hacked as a message to go to locate tracker
		public const int LAUNCH = -9998;
        public const int BACK = -9997;
        public const int NEWAPP = -9996;
        public const int CALL = -9995;
        public const int ADDBOOKMARK = -9994;
        public const int GETBOOKMARK = -9993;
        public const int CANCEL_SPRINT_SUB = -9992;
        public const int CALLAPP = -9991;
        public const int GOAPP = -9990;
        public const int LAUNCH_QUIT = -9989;

        /************
		 * because we need to specify how we deal with images,
		 * we have a bit mask of reserved flags specifying behaviour
		 * bit 0x1 means suppress loading page
		 * bit 0x2 means prefetch any links in this page
		 * bit 0x4 means do not change the browser history
		 * 
		 * bits 7,6,5 specify how the transition between apps are dealt with
		 * bit 7 only means instead of overwriting the page, we wipe off to the left or right
		 * bit 6 only means instead of overwriting the page, we wipe upwards
		 * bit 7 and 6 means instead of overwriting the page, we wipe downwards
		 * ints always have a negative bit set first as 0x8000 is 0.
		 *************/
		private const sbyte SUPPRESS_LOADING = 0x01;
		private const sbyte PREFETCH_LINK = 0x02;
		private const sbyte KEEP_IN_BACK = 0x04;
		public const sbyte PUSH_WIPE = 0x40;
		public const sbyte OVERLAY_WIPE = unchecked((sbyte) 0x80);

		public int page;
		public int id;

		public string _params;

		public string _confirm;
		private short initialParamLen;

		//identifies this item in the group for the purposes of
		//back/forward navigation
		private sbyte shortcut;	//compasss direction and movement instruction
		public sbyte extras;

		//if confirm or navigator is sent from server,
		//don't process this request until the confirmation is processed
		private bool confirmed;

		//allow single menu items to be deleted from a group.
		private sbyte gid;	//userable menu/caption possition

		
		/**
		 * @brief if not null is a confirm code, else just pass request
		 */
		public static Request getRequest(IncomingMsgRequest req, int groupId)
		{
			Request rv = null;

			if (req != null)
			{
				rv = new Request(req, (sbyte)groupId);

				//additionally, if the page is BACK we remove
				//it when point of backing (set when we create the page)
				//is set to null.
                if (rv.page == BACK && !Component.MIDLET.canvas.hasBack())
				{
					rv = null;
				}
			}

			return rv;
		}

		public Request(IncomingMsgRequest req, sbyte gid)
		{
			this.page = req.getPagenum();
			this.id = req.getNumparam();
			this._params = req.getParam();
			this.gid = gid;

			//hack to ensure we can always cut back to the
			//constructed inital params
			initialParamLen = (short) (_params == null ? 0 : _params.Length);

			this.shortcut = req.getShortcut();
			this._confirm = req.getConfirm();
			if (_confirm == null)
			{
				// A request with no confirm text counts as confirmed. With confirm text it stays
				// unconfirmed until confirm(true) is called.
				confirmed = true;
			}
			this.extras = req.getExtra();
		}

		//old type constructor used to build calls to retack (in Component) and other objects
		public Request(int rq, int id, string data, sbyte extra)
		{
			this.page = rq;
			this.id = id;
			this._params = data;

			//hack to ensure we can always cut back to the
			//constructed inital params
			initialParamLen = (short) (_params == null ? 0 : _params.Length);

			//ignore confirms on these types of calls
			confirmed = true;
			_confirm = null;
			gid = -1;
			extras = extra;
			shortcut = 0;
		}

		public void addId(int i)
		{
			this.id = i;
		}

		public string toString()
		{
			return "Page " + page + " id " + id + " Params "
				+ (_params == null ? "" : _params) 
				+ " group " + gid
				+ " EXTRA " + extras;
		}

		public void addParam(string s)
		{
			if (_params == null)
			{
				_params = s;
			}
			else
			{
				// Added parameters are joined with "|".
				_params += "|" + s;
			}
		}

		//take account of pivot parameters
		public void clearAddedParams()
		{
			if (_params != null)
			{
				if (initialParamLen == 0)
				{
					// With no initial parameters, clearing brings back null rather than an empty
					// string.
					_params = null;
				}
				else
				{
					_params = _params.Substring(0, initialParamLen);
				}
			}
		}

		public sbyte getGid()
		{
			return gid;
		}

		public bool checkGid(sbyte check)
		{
			return check == gid;
		}

		public bool isConfirmed()
		{
			return _confirm == null || confirmed;
		}

		public void confirm(bool c)
		{
			confirmed = c;
		}

		public bool checkShortcut(int key)
		{
			// Key 0 never matches, so requests without a shortcut cannot be fired by a key.
			return key != 0 && shortcut == key;
		}

		//this is a method on a getter
		//as it's checked a lot
		public bool suppressLoading()
		{
			return ((extras & SUPPRESS_LOADING) != 0);
		}

		public bool needsPrefetch()
		{
			return ((extras & PREFETCH_LINK) != 0);
		}

		public bool keepInBack()
		{
			return ((extras & KEEP_IN_BACK) != 0);
		}

		public sbyte getTransition()
		{
			// The mask keeps the upper four bits, the transition bits. Example: extras 0xC5 gives
			// 0xC0 and drops the loading and history flags.
			return (sbyte)(extras & 0xF0);
		}
		
		//required for back navigation!
		public override bool Equals(object o)
		{
			// Only the page number is compared, so the back stack finds a page by its number. The
			// cast throws when o is not a Request.
			return ((Request) o).page == this.page;
		}
	}
}
