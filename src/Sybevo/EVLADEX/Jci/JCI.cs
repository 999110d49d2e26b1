/*
 * Client side of a message connection to a game server, for a mobile application. It reads its
 * settings from the host application's properties, opens a TCP socket (and, if configured, sends
 * HTTP posts), frames outgoing messages and passes incoming ones to a notification callback.
 * Outgoing messages are built one at a time in _sendBuffer through getMessage, finished by
 * sendMessage and put on _msgQueue, from which a write thread sends them along with keep-alives.
 * connect starts a read thread that runs run: it opens the socket, starts the write thread through
 * the same run method and parses frames with ParseIn into internalProcessCommand. The handshake
 * first obtains an identifier and then authenticates; until a session id arrives, only handshake,
 * keep-alive and goodbye frames leave the queue. Connection flags are guarded by aLock, and
 * disconnect either queues a goodbye and waits for the server's reply or tears everything down at
 * once.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections;
using System.Windows;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using OpenNETCF.Net;
using OpenNETCF.Phone.Sim;
using Microsoft.WindowsMobile.Status;

namespace Sybevo.EVLADEX.Jci
{
	/// <summary>
	/// Holds one connection at a time; Dispose releases its threads, its socket and the data
	/// connection.
	/// </summary>
	public class JCI : IDisposable
	{
		/// <summary>
		/// Name of the file beside the executable into which getDeviceId writes the device
		/// identifier, only when that file does not exist yet.
		/// </summary>
		private const string DEBUG_FILENAME = "info.txt";

		// New  "About" information
		private const String HIDDEN_VERSION = "6.0.5q.EVLADEX/";
		/// <summary>
		/// Sent as the first string of every authenticate message.
		/// </summary>
		public const String VERSION = HIDDEN_VERSION+"htaspco";

		public const bool CLIENT_DEBUG = false;
		public const bool COMP_DEBUG = false;
		public const bool COMP_NOTIFY_OUT_MEMORY = true;
		public const bool COMP_TIMING = false;
		public const bool COMP_DEBUG_SHOW_KEEPALIVES = false;
		public const bool COMP_DEBUG_RMS = false;

		private const bool COMP_HALF_DUPLEX_SUPPORT = true;
		private const bool COMP_HTTP_OBTAIN_JCI_ID = true;

		public const bool COMP_HTTP = true;
		public const bool COMP_HTTP_TUNNEL = false;
		public const bool COMP_SOCKET = true;

		public const bool COMP_STORE_JCI_ID = true;

		private const bool COMP_HTTP_PROXY_HEADER = true;

		public const bool COMP_TIMEOUT_HANDLING_BY_CALLER = COMP_HTTP;

		/* APPLICATION PROPERTIES */
		public const String JCI_HOST = "JCI-Host";
		public const String JCI_PORT = "JCI-Port";
		public const String JCI_URI = "JCI-URI";

		public const String JCI_AUTH_URL = "JCI-Authentication-URL";

		public const String JCI_PRODUCT_ID = "JCI-Product-Id";
		public const String JCI_CARRIER_PRODUCT_ID = "JCI-Carrier-Product-Id";
		public const String JCI_CARRIER_ID = "JCI-Carrier-Id";
		public const String JCI_DEVICE_MODEL = "JCI-Device-Model";
		public const String JCI_DEVICE_ID = "JCI-Carrier-Device-Id";
		public const String JCI_CUSTOM_DEVICE_ID = "JCI-Custom-Device-Id";
		public const String JCI_PHONE_NUMBER = "JCI-Phone-Number";
		public const String JCI_CUSTOM_PHONE_NUMBER = "JCI-Custom-Phone-Number";
		public const String JCI_KEEP_ALIVE = "JCI-Keep-Alive";
		public const String JCI_HALF_DUPLEX = "JCI-Half-Duplex";
		public const String JCI_HTTP = "JCI-HTTP";
		public const String JCI_HTTP_TUNNEL = "JCI-HTTP-Tunnel";
		public const String JCI_HTTP_TUNNEL_CHUNKED_IN = "JCI-HTTP-Tunnel-Chunked-In";
		public const String JCI_HTTP_TUNNEL_CHUNKED_OUT = "JCI-HTTP-Tunnel-Chunked-Out";
		public const String JCI_ID_STORE = "JCI-Store-Id";
		public const String JCI_HTTP_PROXY_HEADER = "JCI-HTTP-Proxy-Header";
		public const String JCI_CONN_TIMEOUT = "JCI-CONN-TO";
		public const String JCI_ORIGIN = "JCI-Origin";
		public const String JCI_BILLING = "JCI-Billing";
		public const String JCI_LOCALE = "JCI-Locale";

		// The following are used when running as JAD in which the variable
		// cannot be named to comply with naming standards.
		public const String HO_LANG_LIST = "HO-LangList";

		/*  For CONNECTION REQUEST */
		private const int BUFFER_SIZE = 256;
		private const int HEADER_SIZE = 7; // 2 first bytes are group&type, the next 4 are data size
		/// <summary>
		/// Keys of the string tables written by sendObtainJCIId and sendAuthenticate; most entries
		/// are added only when their value is non-null.
		/// </summary>
		private const String REQ_PARAM_CARRIER_ID = "C";
		private const String REQ_PARAM_CONFIRMED_PHONE_NUMBER = "P";
		private const String REQ_PARAM_DEVICE_ID = "subid";
		private const String REQ_PARAM_DEVICE_MODEL = "M";
		private const String REQ_PARAM_GAME_CODE = "G";
		private const String REQ_PARAM_SESSION_RESUME = "R";
		private const String REQ_HTTP_MODE = "H";
		private const String REQ_PARAM_JCI_ID = "J";
		private const String REQ_PARAM_LOCALE = "L";
		private const String REQ_PARAM_NICK_NAME_OR_PHONE_NUMBER = "N";
		private const String REQ_PARAM_PASSWORD = "W";
		private const String REQ_PARAM_PRODUCT_ID = "A";
		// New parameters
		// Origin ID (user being billed)
		// Billing Model
		private const String REQ_PARAM_ORIGIN_ID = "O";
		private const String REQ_PARAM_BILLING_MODEL = "B";

		
		//-----------------------COMMUNICATION MANAGER MESSAGES-------------------------//
		public const int MSG_TYPE_COMM_HELLO = 1;
		public const int MSG_TYPE_COMM_GOODBYE = 2;
		public const int GOODBYE_NORMAL = 0;
		public const int GOODBYE_TIMEOUT = 1;
		public const int GOODBYE_PAUSE_SESSION = 2;
		public const int MSG_TYPE_COMM_KEEPALIVE = 3;
		public const int MSG_TYPE_COMM_SET_HALF_DUPLEX = 5;
		public const int MSG_TYPE_COMM_RECONNECTION = 6;
		public const int MSG_TYPE_COMM_TIMING = 10;
		public const int MSG_TYPE_COMM_HTTP_TUNNEL = 12;
		public const int MSG_TYPE_COMM_NOTIFY_HTTP_TUNNEL = 261;


		/// <summary>
		/// In this block a request and its matching notify differ by 256, e.g. OBTAIN_JCI_ID 1024
		/// and NOTIFY_JCI_ID 1280; the score and game blocks below follow the same step (1536 and
		/// 1792, 2048 and 2304).
		/// </summary>
		public const int MSG_TYPE_USR_OBTAIN_JCI_ID = 1024;
		public const int MSG_TYPE_USR_AUTHENTICATE = 1025;
		public const int MSG_TYPE_USR_AUTHENTICATE_HTTP = 1026;
		public const int MSG_TYPE_USR_GET_NICKNAME = 1027;
		public const int MSG_TYPE_USR_SET_NICKNAME = 1028;
		public const int MSG_TYPE_USR_GET_LOCALE = 1029;
		public const int MSG_TYPE_USR_SET_LOCALE = 1030;
		public const int MSG_TYPE_USR_GET_USER_DATA = 1031;
		public const int MSG_TYPE_USR_SET_USER_DATA = 1032;
		public const int MSG_TYPE_USR_DELETE_USER_DATA = 1033;
		public const int MSG_TYPE_USR_IS_REGISTERED = 1034;
		public const int MSG_TYPE_USR_REGISTER = 1035;

		public const int MSG_TYPE_USR_ADD_BUDDY = 1038;
		public const int MSG_TYPE_USR_DELETE_BUDDY = 1039;
		public const int MSG_TYPE_USR_GET_BUDDIES = 1040;
		public const int MSG_TYPE_USR_RATE_THAT_GAME = 1044;
		public const int MSG_TYPE_USR_GLOBAL_CHAT = 1047;

		public const int MSG_TYPE_USR_FILTER = 1049;

		public const int MSG_TYPE_USR_RECOMMEND_GAME = 1060;
		
		public const int MSG_TYPE_USR_BILLING = 1063; // 6.0.5k
		public const int MSG_TYPE_USR_NOTIFY_JCI_ID = 1280;
		public const int MSG_TYPE_USR_NOTIFY_CLIENT_REJECTED = 1281;
		public const int MSG_TYPE_USR_NOTIFY_AUTHENTICATED = 1282;
		public const int MSG_TYPE_USR_NOTIFY_UNAUTHENTICATED = 1283;
		public const int MSG_TYPE_USR_NOTIFY_NICKNAME = 1284;
		public const int MSG_TYPE_USR_NOTIFY_LOCALE = 1285;
		public const int MSG_TYPE_USR_NOTIFY_USER_DATA = 1286;
		public const int MSG_TYPE_USR_NOTIFY_DELETE_DATA = 1287;
		public const int MSG_TYPE_USR_NOTIFY_BUDDIES = 1289;
		public const int MSG_TYPE_USR_NOTIFY_RATE_THAT_GAME = 1291;
		public const int MSG_TYPE_USR_NOTIFY_GLOBAL_CHAT = 1293;
		public const int MSG_TYPE_USR_NOTIFY_GET_SESSION = 1294;
		public const int MSG_TYPE_USR_NOTIFY_BUDDY_CHANGE = 1295;

		public const int MSG_TYPE_USR_NOTIFY_RECOMMEND_GAME = 1298;
		
		public const int MSG_TYPE_USR_NOTIFY_BILLING = 1300; // 6.0.5k

		public const int MSG_TYPE_SCR_GET_SCORE = 	1536;
		public const int MSG_TYPE_SCR_SET_SCORE = 	1537;
		public const int MSG_TYPE_SCR_ADD_SCORE = 	1538;
		public const int MSG_TYPE_SCR_GET_RANK = 	1539;
		public const int MSG_TYPE_SCR_GET_RANK_OTHER = 	1540;
		public const int MSG_TYPE_SCR_GET_HIGHSCORES = 	1541;
		public const int MSG_TYPE_SCR_GET_SCORES_AROUND = 	1542;
		public const int MSG_TYPE_SCR_GET_CUSTOM_LEADERBOARD = 	1543;
		public const int MSG_TYPE_SCR_GET_DATA = 	1544;
		public const int MSG_TYPE_SCR_GET_ALL_DATA = 	1545;
		public const int MSG_TYPE_SCR_SET_DATA = 	1546;
		public const int MSG_TYPE_SCR_NOTIFY_SCORE = 	1792;
		public const int MSG_TYPE_SCR_NOTIFY_RANK = 	1793;
		public const int MSG_TYPE_SCR_NOTIFY_RANK_OTHER = 	1794;
		public const int MSG_TYPE_SCR_NOTIFY_BOARD = 	1795;
		public const int MSG_TYPE_SCR_NOTIFY_DATAS = 	1796;
		public const int MSG_TYPE_SCR_NOTIFY_FULL_BOARD = 	1797;

		public const int MSG_TYPE_GME_PLAY = 	2048;
		public const int MSG_TYPE_GME_PLAY_TARGETED = 	2049;
		public const int MSG_TYPE_GME_START = 	2050;
		public const int MSG_TYPE_GME_STOP = 	2051;
		public const int MSG_TYPE_GME_EXIT = 	2052;
		public const int MSG_TYPE_GME_CHAT = 	2053;
		public const int MSG_TYPE_GME_CHAT_TARGETED = 	2054;
		public const int MSG_TYPE_GME_LOBBY_ROOT = 	2055;
		public const int MSG_TYPE_GME_LOBBY_SELECT = 	2056;
		public const int MSG_TYPE_GME_LOBBY_UP = 	2057;
		public const int MSG_TYPE_GME_LOBBY_QUICKPLAY = 	2058;
		public const int MSG_TYPE_GME_BECOME_PLAYER = 	2059;
		public const int MSG_TYPE_GME_INVITE_PLAYER = 	2060;
		public const int MSG_TYPE_GME_ANSWER_INVITATION = 	2061;
		public const int MSG_TYPE_GME_DWN_GET_LIST = 	2062;
		public const int MSG_TYPE_GME_DWN_GET_RANDOM = 	2063;
		public const int MSG_TYPE_GME_DWN_GET_STRING = 	2064;
		public const int MSG_TYPE_GME_DWN_GET_BINARY = 	2065;
		public const int MSG_TYPE_GME_DWN_GET_IMAGE = 	2066;
		public const int MSG_TYPE_GME_WKR_MESSAGE = 	2067;
		public const int MSG_TYPE_GME_TOURNAMENT_ROOT = 	2068;
		public const int MSG_TYPE_GME_ENTER_PRIVATE_ROOM = 2071;
		public const int MSG_TYPE_GME_JOIN_PLAYER = 2073;
		public const int MSG_TYPE_GME_NOTIFY_PLAY = 			2304;
		public const int MSG_TYPE_GME_NOTIFY_START = 			2305;
		public const int MSG_TYPE_GME_NOTIFY_STOP = 			2306;
		public const int MSG_TYPE_GME_NOTIFY_CHAT = 			2307;
		public const int MSG_TYPE_GME_NOTIFY_CHAT_WATCHER =	2308;
		public const int MSG_TYPE_GME_NOTIFY_EJECT = 			2309;
		public const int MSG_TYPE_GME_NOTIFY_PLAYER_LEFT = 	2310;
		public const int MSG_TYPE_GME_NOTIFY_PLAYERS_JOIN = 	2311;
		public const int MSG_TYPE_GME_NOTIFY_LOBBY_LIST = 		2312;
		public const int MSG_TYPE_GME_NOTIFY_EXIT = 			2313;
		public const int MSG_TYPE_GME_NOTIFY_INVITATION = 	2314;
		public const int MSG_TYPE_GME_NOTIFY_ANSWER_INVITATION = 		2315;
		public const int MSG_TYPE_GME_DWN_NOTIFY_DOWNLOADS = 	2316;
		public const int MSG_TYPE_GME_DWN_NOTIFY_STRING = 	2317;
		public const int MSG_TYPE_GME_DWN_NOTIFY_BINARY = 	2318;
		public const int MSG_TYPE_GME_DWN_NOTIFY_IMAGE = 	2319;
		public const int MSG_TYPE_GME_NOTIFY_WKR_MESSAGE = 	2320;
		public const int MSG_TYPE_GME_NOTIFY_PRIVATE_ROOM = 	2323;
		public const int MSG_TYPE_GME_NOTIFY_ROOM_INFORMATION = 2324;
		/// <summary>
		/// internalProcessError treats this type specially: for every error code except ERR_TIMEOUT
		/// it disconnects before notifying the application.
		/// </summary>
		public const int MSG_TYPE_CLT_NOTIFY_CRITICAL_ERROR = 8192;
		/// <summary>
		/// These small values are not message types. They are the subtype and category bytes read
		/// inside a MSG_TYPE_CLT_NOTIFY_MESSAGE, so they can repeat numbers used elsewhere.
		/// </summary>
		public const int MSG_TYPE_CLT_NOTIFY_MESSAGE_DIALOG_STRING = 1;
		public const int MSG_TYPE_CLT_NOTIFY_MESSAGE_DIALOG_IMAGE = 2;
		public const int MSG_TYPE_CLT_NOTIFY_MESSAGE_CATEGORY_SYSTEM = 1;
		public const int MSG_TYPE_CLT_NOTIFY_MESSAGE_CATEGORY_ADVERTISEMENT = 2;
		public const int MSG_TYPE_CLT_NOTIFY_MESSAGE_CATEGORY_NEWS = 3;
		public const int MSG_TYPE_CLT_NOTIFY_MESSAGE = 8193;
		public const int MSG_TYPE_CLT_HTML_ERROR = 8194;
		public const int MSG_TYPE_CLT_NOTIFY_FORM = 8196;
		public const int FORM_FIELD_TEXT = 1;
		public const int FORM_FIELD_NUM = 2;
		public const int MSG_TYPE_CLT_NOTIFY_FORM_SUCCESS = 8197;
		public const int MSG_TYPE_CLT_NOTIFY_FORM_ERROR = 8198;
		public const int BUDDY_STATE_ONLINE = 1;
		public const int BUDDY_STATE_OFFLINE = 2;
		//------------------------------------------------------------------------------//
		public const int MSG_GROUP_EVERYBODY = 255;
		public const int MSG_GROUP_KNOWNBODY = 254;
		public const int MSG_GROUP_HTTP_HEADER_UPPERCASE = 80; // 'P'
		public const int MSG_GROUP_HTTP_HEADER_LOWERCASE = 112; // 'p'

		//-----------------client to server message GROUP----------------//
		public const int MSG_GROUP_CONNECTION_MANAGER = 0;
		/// <summary>
		/// The group value is the first byte of each socket frame, written by getMessage before the
		/// length and the type.
		/// </summary>
		public const int MSG_GROUP_SCORE_MANAGER = 1;
		public const int MSG_GROUP_USER_MANAGER = 2;
		public const int MSG_GROUP_TOURNAMENT_MANAGER = 3;
		public const int MSG_GROUP_GAME_SERVER = 4;
		public const int MSG_GROUP_HANDSET = 7;
		/***************** additional message groups ****************/
		public const int MSG_GROUP_GAME_MANAGER = 5;

		/******************* additional error codes **************/ // different from the Server codes!
		public const int MSG_ERR_SERVER_ERROR = 0;
		public const int MSG_ERR_CLIENT_ERROR = 1;
		// user manager error messages
		public const int ERR_NICKNAME_INVALID               = 7;
		public const int ERR_NICKNAME_DUPLICATE             = 8;
		public const int ERR_SET_NICKNAME_FIRST             = 9;
		public const int ERR_PHONE_INVALID                  = 10;
		public const int ERR_NICKNAME_OR_PHONE_INVALID      = 11;
		public const int ERR_BUDDIES_TOO_MANY               = 12;
		public const int ERR_BUDDIES_NOT_FOUND              = 13;
		public const int ERR_USER_NOT_AUTHENTICATED         = 14;
		public const int ERR_USER_NOT_FOUND                 = 15;
		public const int ERR_LOCALE_INVALID                 = 16;
		// score manager error messages
		public const int ERR_SCORE_NOT_FOUND                = 17;
		// download manager error messages
		public const int ERR_DOWNLOAD_UNKNOWN               = 18;
		// miscellaneous errors
		public const int ERR_INVALID_ACTION                 = 19;
		// additional general error messages -- i.e. not comm or userman
		public const int ERR_ROOM_NOT_FOUND                 = 20;
		public const int ERR_ROOM_FULL                      = 21;
		public const int ERR_ROOM_NOT_ALLOWED               = 22;
		public const int ERR_TIMEOUT                          = 23;
		public const int ERR_RECONNECTION                   = 24;
		public const int ERR_ALREADY_CONNECTED              = 25;
		public const int ERR_HTTP_AUTHENTICATION            = 26;
		public const int ERR_ROOM_PRIVATE                   = 27;
		public const int ERR_ROOM_ALREADY_STARTED           = 28;
		public const int ERR_USER_ALREADY_IN_ROOM           = 29;
		/// <summary>
		/// Reported by ParseIn, with the type of the dropped message, when a payload is too large
		/// to allocate.
		/// </summary>
		public const int ERR_OUT_OF_MEMORY = 30;
		/// <summary>
		/// Raised by checkTimeOuts and by failed socket reads. Unlike other critical errors, it
		/// queues a goodbye instead of tearing down at once.
		/// </summary>
		public const int ERR_INTERNAL_TIMEOUT               = 31;
		// what processError tells apart: the forced timeout, and an error of the application itself
		public const int JCI_ERROR_TIMEOUT = ERR_TIMEOUT;
		public const int JCI_ERROR_UNSPECIFIED_APPLICATION = 32;
// Error messages displayed to player
		public const String ERR_MESSAGE                     = "Connection lost";
		public const String ERR_MESSAGE_EX_READ             = "Connection lost!";
		public const String ERR_MESSAGE_EX_HTML             = "Connection lost!!";
		public const String ERR_MESSAGE_EX_WRITE            = "Connection lost!!!";
		public const String ERR_MESSAGE_KA_TIMEOUT          = "Connection lost.";
		public const String ERR_MESSAGE_GL_TIMEOUT          = "Connection lost..";
		public const String ERR_MESSAGE_BAD_HTML_CODE       = "Connection lost...";
		public const String ERR_MESSAGE_CONNECTION          = "No connection";
		public const String ERR_MESSAGE_CONNECTION_DUPLICATE= "No connection.";
		public const String ERR_MESSAGE_RECONNECTION        = "No connection..";
		public const String ERR_MESSAGE_HTTP_AUTHENTICATE   = "No connection...";
		public const String ERR_MESSAGE_ALREADY_CONNECTED   = "Connection present";
		public const String ERR_MESSAGE_OUT_OF_MEMORY       = "Not enough memory";

		private const int _nDbgLineCount = 100;
		/// <summary>
		/// _midlet supplies properties and the device model, _notif receives commands and errors,
		/// and _dialogNotif may be null.
		/// </summary>
		private Sybevo.EVLADEX.Burro.MIDlet _midlet;
		private JCINotification _notif; 
		private JCIDialogNotification _dialogNotif; 

		/// <summary>
		/// Both threads run the run method, which tells them apart by comparing the current thread
		/// with _readThread. A thread whose reference has been replaced stops its loop.
		/// </summary>
		private Thread _readThread;
		private Thread _writeThread;

		/// <summary>
		/// Read and changed under aLock by connect, run, disconnect and disconnectLastResort.
		/// </summary>
		private bool _bConnecting;
		private bool _bConnected; 
		private bool _bDisconnectInProcess; 

		/// <summary>
		/// Single build buffer. getMessage refuses to start a new message while it holds data;
		/// sendMessage, sendObtainJCIId and releaseMessage empty it.
		/// </summary>
		private ByteArrayStream _sendBuffer = new ByteArrayStream(BUFFER_SIZE);

		/// <summary>
		/// Zero until NOTIFY_AUTHENTICATED sets it. While it is zero, getMessageToSend holds back
		/// everything except handshake, keep-alive and goodbye frames. post writes it into the
		/// first four bytes of HTTP bodies.
		/// </summary>
		private int _sessionId; // session Id
		
		/// <summary>
		/// Outgoing frames in send order; addMessageToQueue inserts handshake frames at the front.
		/// </summary>
		private ArrayList _msgQueue = ArrayList.Synchronized(new ArrayList());

		/// <summary>
		/// HTTP headers used by post; the proxy header entry is rewritten to host:port on
		/// authentication.
		/// </summary>
		public Hashtable _mHeader;

		private int _tunnelID;

		private TcpClient tcpClient;
		private NetworkStream _conn;

		/// <summary>
		/// Tick counts in milliseconds from Environment.TickCount; -1 switches a check off.
		/// _timeout is the longest allowed silence, and _forcedTimeout is an absolute deadline set
		/// by timeoutIn.
		/// </summary>
		private long _lastDataReceived = -1;
		private long _timeout = -1;
		private long _forcedTimeout = -1;
		/// <summary>
		/// Only the JCI-CONN-TO property changes this, and it can only raise it above 10000.
		/// </summary>
		private int _nConnectionDelay = 10000; // 10sec
		private int _port = -1;
		public bool _outFlush = true;
		/// <summary>
		/// Milliseconds between keep-alives. Zero or less stops them and makes the write thread
		/// poll every second.
		/// </summary>
		public long _keepAlive = 8000;
		private string _productId;
		/// <summary>
		/// Built from JCI-URI in the constructor and rebuilt as a full http address on
		/// authentication.
		/// </summary>
		public string _sURL;
		private string _authURL;
		private string _host;
		private string _uri;
		private string _sProxyHeader;
		private string _carrierId;
		private string _carrierDeviceId;
		private String _deviceModel;
		private String _carrierProductId;
		private String _jciId;
		private bool _bStoreJciId;
		private String _phoneNumber;
		// New fields for billing related params
		private String _originId;
		private String _billingModel;
		private String _locale;

		/// <summary>
		/// Goodbye frame template. disconnect overwrites its last byte with a GOODBYE_* reason and
		/// then queues this same array.
		/// </summary>
		private byte[] _dGoodbye = {0, 0, 0, 0, 1, 0, 2, 0};
		/// <summary>
		/// Keep-alive frame, queued by the write thread when nothing has been sent for _keepAlive
		/// milliseconds.
		/// </summary>
		private byte[] _dKeepAlive = {0, 0, 0, 0, 0, 0, 3};
		private byte[] _dTunnel = {0, 0, 0, 0, 0, 0, 0, 0, 1, 0, 12, 0};

		public bool _bHTTP;
		public bool _bHTTP_Obtain_JCI;

		public bool _bHTTPTunnel;
		public bool _bHTTPTunnelChunkedReception;
		public bool _bHTTPTunnelChunkedEmission;

		/// <summary>
		/// When above zero, run opens the socket but skips readSocketFD, so neither the full-duplex
		/// read loop nor the write thread starts.
		/// </summary>
		public short _halfDuplex = 0;

		/// <summary>
		/// Set by pause and resume. It makes the goodbye carry GOODBYE_PAUSE_SESSION and the
		/// authenticate carry the session-resume key. Authentication, setProduct and a final
		/// disconnect clear it.
		/// </summary>
		private bool _bPaused;

		private ArrayList _dbgVector = ArrayList.Synchronized(new ArrayList());
		private int _nDbgCount = 0;
		
		/// <summary>
		/// Brings up the data connection on devices other than the emulator. On the emulator it
		/// stays null, and startReadSocket skips it too.
		/// </summary>
		private ConnectionManager connectionManager;

		public JCI(Sybevo.EVLADEX.Burro.MIDlet parent, JCINotification notif, JCIDialogNotification dialog)
		{
			_midlet = parent;
			_notif = notif;
			_dialogNotif = dialog;

			// The data connection is brought up only when the model differs from the emulator
			// name, and the handlers are attached only if it was not connected yet. A failure is
			// reported as a critical client error, not thrown.
			if(!_midlet.getDeviceModel().Equals("Microsoft DeviceEmulator"))
			{
				try
				{
					connectionManager = new ConnectionManager();
					if (!(connectionManager.Status==ConnectionStatus.Connected))
					{
						connectionManager.Connect(false, ConnectionMode.Synchronous);
						connectionManager.ConnectionFailed += new EventHandler(connectionManager_ConnectionFailed);
						connectionManager.ConnectionStateChanged += new EventHandler(connectionManager_ConnectionStateChanged);

					}

				}
				catch (Exception)
				{
					internalProcessError(MSG_TYPE_CLT_NOTIFY_CRITICAL_ERROR, MSG_ERR_CLIENT_ERROR, "No data connection available");
				}
			}
			
			_host = _midlet.getAppProperty(JCI_HOST);

			// Connection time out property obtain
			string sDevTimeOut;
			sDevTimeOut = _midlet.getAppProperty(JCI_CONN_TIMEOUT);
			// The property can only raise the delay: 5000 leaves 10000, while 20000 replaces it. A
			// non-numeric value makes Convert.ToInt32 throw out of the constructor.
			if( sDevTimeOut != null )
			{
				int nConnectionDelay;
				nConnectionDelay = Convert.ToInt32( sDevTimeOut );
				if( nConnectionDelay > _nConnectionDelay )
				{
					_nConnectionDelay = nConnectionDelay;
				}
			}

			string value;
			value = _midlet.getAppProperty(JCI_PORT);
			if(value!=null)
			{
				_port = Convert.ToInt32(value);
				value=null;
			}

			_uri = _midlet.getAppProperty(JCI_URI);
			// _sURL is still null here, and concatenating null yields an empty string, so a
			// JCI-URI of "game" gives "game/".
			if(_uri!=null)
			{
				_sURL = _sURL + _uri + "/";
			}

			value = _midlet.getAppProperty(JCI_KEEP_ALIVE);
			if(value!=null)
			{
				_keepAlive = Convert.ToInt64(value);
				value=null;
			}
			value = _midlet.getAppProperty(JCI_HALF_DUPLEX);
			if(value!=null)
			{
				_halfDuplex = Convert.ToInt16(value);
				value=null;
			}

			_authURL = _midlet.getAppProperty(JCI_AUTH_URL);
			if(_authURL!=null)
			{
				// If an authentication URL is present, run requests the identifier by HTTP post
				// before opening the socket.
				_bHTTP_Obtain_JCI = true;
			}

			value=_midlet.getAppProperty(JCI_HTTP);
			if(value!=null)
			{
				// Only the exact text "true" enables HTTP mode; any other value, including "True",
				// turns it off.
				_bHTTP = value.Equals("true");
				value=null;
			}

			_mHeader = new Hashtable();
			_mHeader.Add("Content-Type", "application/octet-stream");
			_mHeader.Add("Connection", "Keep-Alive");
			
			_sProxyHeader = _midlet.getAppProperty(JCI_HTTP_PROXY_HEADER);
			if(_sProxyHeader!=null)
			{
				// The property names the extra header, and the header's value is read from a
				// second property under that name.
				_mHeader.Add(_sProxyHeader, _midlet.getAppProperty(_sProxyHeader));
			}

			value= _midlet.getAppProperty(JCI_LOCALE);
			if(value!=null)
			{
				_locale = value;
				value = null;
			}

			// Handset locale list in a symbol
			value = _midlet.getAppProperty( HO_LANG_LIST );
			// A list with no comma is taken as one locale and overrides JCI-Locale, cut to its
			// first two characters: "enGB" becomes "en", "fr" stays "fr". A list with commas
			// leaves _locale unchanged.
			if( ( value != null ) && (value.IndexOf(',') < 0) )
			{
				// Only 1 : use it as locale
				if( value.Length > 2 )
				{
					_locale = value.Substring(0, 2);
				}
				else
				{
					_locale = value;
				}
				value = null;
			}

			_carrierId = _midlet.getAppProperty(JCI_CARRIER_ID);
			_productId = _midlet.getAppProperty(JCI_PRODUCT_ID);
			// New billing related headers
			_originId = _midlet.getAppProperty(JCI_ORIGIN);
			_billingModel = _midlet.getAppProperty(JCI_BILLING);
			_carrierProductId = _midlet.getAppProperty(JCI_CARRIER_PRODUCT_ID);
			// Default device id, replaced just below when a property supplies one.
			_carrierDeviceId = getDeviceId();
			
			string carrierDeviceId="";
			
			// JCI-Carrier-Device-Id wins. Otherwise JCI-Custom-Device-Id names another property
			// whose value is used. If neither yields a value, the getDeviceId result stays.
			if((carrierDeviceId=_midlet.getAppProperty(JCI_DEVICE_ID))==null)
			{
				string propertyKey;
				propertyKey=_midlet.getAppProperty(JCI_CUSTOM_DEVICE_ID);
                if (propertyKey!=null) 
				{
					carrierDeviceId=_midlet.getAppProperty(propertyKey);
				}

			}

			if(carrierDeviceId!=null)
			{
			_carrierDeviceId=carrierDeviceId;
			}

			_deviceModel = _midlet.getAppProperty(JCI_DEVICE_MODEL);
			// Falls back to the model reported by the host application.
			if(_deviceModel==null)
			{
				// Obtain the phone model from the device
				_deviceModel = _midlet.getDeviceModel();
			}
			
			string phoneNumberTemp;
			// Same lookup order as the device id, but the last fallback reads the number from the
			// phone, which can yield null.
			if((phoneNumberTemp = _midlet.getAppProperty(JCI_PHONE_NUMBER)) == null)
			{
				string propertyKey;
				propertyKey=_midlet.getAppProperty(JCI_CUSTOM_PHONE_NUMBER);
				if (propertyKey!=null) 
				{
					phoneNumberTemp=_midlet.getAppProperty(propertyKey);
				}
				else
				{
					phoneNumberTemp=getPhoneNumber();
				}
												
			}
			_phoneNumber=phoneNumberTemp;
		}

		/// <summary>
		/// Each resource is released in its own try block, so a failure on one does not stop the
		/// rest. The threads are aborted rather than asked to stop, and the data connection is
		/// asked to disconnect last.
		/// </summary>
		public void Dispose()
		{
			try
			{
				if(_readThread!=null)
				{
					_readThread.Abort();
				}
			}
			catch(Exception)
			{
			}
			try
			{
				if(_writeThread!=null)
				{
					_writeThread.Abort();
				}
			}
			catch(Exception)
			{
			}
			try
			{
				if(_conn!=null)
				{
					_conn.Close();
				}
			}
			catch(Exception)
			{
			}
			try
			{
				if(tcpClient!=null)
				{
					tcpClient.Close();
				}
			}
			catch(Exception)
			{
			}
			if(connectionManager!=null)
			{
				connectionManager.RequestDisconnect();
			}
		}

		private void connectionManager_ConnectionStateChanged(object sender, EventArgs e)
		{
			// Shows every state change of the data connection in a message box.
			MessageBox.Show(e.ToString());
		}

		private void connectionManager_ConnectionFailed(object sender, EventArgs e)
		{
			// Exits the application only when the user confirms with OK.
			if ( DialogResult.OK == 
				MessageBox.Show("No Connection AvAvailable, press OK to exit the application"))
			{
				Application.Exit();
			}
		}

		public bool isConnected()
		{
			lock(aLock)
			{
				// A connection counts as up only while no disconnect is in progress.
				return _bConnected && !_bDisconnectInProcess;
			}
		}

		private Object aLock = new Object();
		
		/// <summary>
		/// Returns and removes the head of the queue, or returns null. Before a session id exists,
		/// only goodbye, obtain-id, authenticate and keep-alive frames may leave. Any other frame
		/// at the head stays and blocks those behind it until authentication, which is why
		/// addMessageToQueue puts handshake frames first. The type is read from bytes 5 and 6,
		/// where getMessage places it in a socket frame.
		/// </summary>
		private byte[] getMessageToSend()
		{
			byte[] bMsg = null;
			lock(_msgQueue.SyncRoot)
			{
				if(_msgQueue.Count>0)
				{

					bMsg = (byte[])_msgQueue[0];
					if(_sessionId==0)
					{
						int nMessageType = ((bMsg[5]<<8)+bMsg[6]);
						switch(nMessageType)
						{
						case MSG_TYPE_COMM_GOODBYE:
						case MSG_TYPE_USR_OBTAIN_JCI_ID:
						case MSG_TYPE_USR_AUTHENTICATE:
						case MSG_TYPE_COMM_KEEPALIVE:
							break;
						default:
							bMsg=null;
							break;
						}

					}
					if(bMsg!=null)
					{
						_msgQueue.RemoveAt(0);
					}

				}
			}

			return bMsg;
		}

		/// <summary>
		/// Write-thread loop: queue a keep-alive when one is due, send everything getMessageToSend
		/// releases, check timeouts, then wait. The wait runs in 500 ms steps and ends early when
		/// the queue fills; with _keepAlive 8000 it is 8001 ms, at most 17 sleeps. The loop stops
		/// once _bConnected is false or another write thread has replaced this one.
		/// </summary>
		private void writeThread(Thread myThread)
		{
			NetworkStream output = _conn;
			long lastSent = Environment.TickCount;
			try
			{
				long ticks;
				// keepAlive is used to know the time to wait before checking
				long waitTime = ( _keepAlive <= 0 ) ? 1000 : _keepAlive+1;
				// Runs on while a disconnect is in process, so that the goodbye it queued goes out.
				while(_bConnected && _writeThread==myThread)
				{
					ticks = Environment.TickCount;

					// send Keep alive if keep-alive is here and then time
					// is out
					if( ( _keepAlive > 0 )
							&& ( ticks > ( lastSent + _keepAlive ) ) )
					{
						addMessageToQueue( _dKeepAlive );
					}

					byte[] bMsg;
					while((bMsg=getMessageToSend())!=null)
					{
						// lastSent takes the tick from the loop start, so the next keep-alive is
						// due _keepAlive ms after that tick.
						lastSent = ticks;
						output.Write(bMsg,0,bMsg.Length);
						// With _outFlush off, frames are left to the stream's own buffering.
						if(_outFlush)
						{
							output.Flush();
						}

					}

					checkTimeOuts();

					/********* waiting for a new message to send ***********/

					long nWaitLeft = waitTime;
					while( nWaitLeft > 0 )
					{
						if(_msgQueue.Count > 0 || _writeThread == null)
						{
							break;
						}
						nWaitLeft -= 500;
						Thread.Sleep(500);
					}
				}
				
			}
			catch(ThreadAbortException e)
			{
				Console.WriteLine(e);
			}
			catch(Exception e)
			{
				Console.WriteLine(e);
				// A replaced write thread only logs its failure, so it cannot tear down the
				// connection that succeeded it.
				if(_writeThread==myThread)
				{
					internalProcessError(MSG_TYPE_CLT_NOTIFY_CRITICAL_ERROR,MSG_ERR_CLIENT_ERROR,ERR_MESSAGE_EX_WRITE);
				}

			}
		}

		/// <summary>
		/// Silence longer than _timeout raises ERR_INTERNAL_TIMEOUT, which queues a goodbye.
		/// Passing the forced deadline raises ERR_TIMEOUT, which leaves the goodbye to the
		/// application. Both checks are then disarmed so each fires once.
		/// </summary>
		private void checkTimeOuts()
		{
			long currentTicks = Environment.TickCount;
			if(_timeout>0 && currentTicks>_lastDataReceived+_timeout)
			{
				internalProcessError(MSG_TYPE_CLT_NOTIFY_CRITICAL_ERROR,ERR_INTERNAL_TIMEOUT,ERR_MESSAGE_KA_TIMEOUT);
				_timeout=-1;
				_forcedTimeout=-1;
				return;
			}
			if(_forcedTimeout>0 && currentTicks>_forcedTimeout)
			{
				internalProcessError(MSG_TYPE_CLT_NOTIFY_CRITICAL_ERROR,ERR_TIMEOUT,ERR_MESSAGE_GL_TIMEOUT);
				_timeout=-1;
				_forcedTimeout=-1;
			}
		}

		/// <summary>
		/// Entry point of both threads. On the read thread it sets the silence limit, obtains an
		/// identifier over HTTP if configured, opens the socket, marks the connection up and, in
		/// full duplex, runs readSocketFD. Any other thread becomes the write thread.
		/// </summary>
		public void run()
		{
			Thread myThread = Thread.CurrentThread;
			bool bRead = false;

			try
			{
				if(_readThread==myThread)
				{
					try
					{
						// Eight keep-alive periods, but at least 10 seconds: 8000 gives 64000,
						// 1000 gives 10000.
						_timeout = (_keepAlive*8)<10000 ? 10000 : _keepAlive*8;
						// The HTTP post parses its reply through ParseIn, which sets _jciId; if no
						// identifier came back, the thread ends without connecting.
						if(_jciId==null && _bHTTP_Obtain_JCI)
						{
							sendObtainJCIId();
							if(_jciId==null)
							{
								return;
							}
						}
						
						startReadSocket(myThread);
						// The flags change only if no newer connect has replaced this thread.
						lock(aLock)
						{
							if(_readThread==myThread)
							{
								_bConnecting = false;
								_bConnected = true;
							}
						}

						bRead = true;

						_lastDataReceived = Environment.TickCount;

					    if( _halfDuplex <= 0 )
						{
							readSocketFD(_conn,myThread);
						}
						
					}
					catch(IOException e)
					{
						// An IOException is only logged; no error reaches the application.
						Console.WriteLine(e);

					}
					catch(Exception )
					{
						if(_readThread==myThread)
						{
							// Errors before the socket was open report "No connection"; later ones
							// report a read failure.
							if(!bRead)
							{
								internalProcessError(MSG_TYPE_CLT_NOTIFY_CRITICAL_ERROR,MSG_ERR_CLIENT_ERROR,ERR_MESSAGE_CONNECTION);
							}
							else
							{
								internalProcessError(MSG_TYPE_CLT_NOTIFY_CRITICAL_ERROR,MSG_ERR_CLIENT_ERROR,ERR_MESSAGE_EX_READ);
							}
						}

					}

				}
				else
				{
					writeThread(myThread);
				}
			}
			catch( Exception e )
			{
				Console.Write( e );
			}

		}

		/// <summary>
		/// Also clears the pause flag, so the next authenticate does not ask to resume.
		/// </summary>
		public void setProduct(string sProduct)
		{
			_productId = sProduct;
			_bPaused = false;
		}
		
		public string getProduct()
		{
			return _productId;
		}

		/// <summary>
		/// Makes sure the data connection is up (except on the emulator), then opens a new
		/// TcpClient to _host and _port and takes its stream. If TcpClient fails to connect, the
		/// exception reaches run, which reports "No connection".
		/// </summary>
		private void startReadSocket(Thread myThread)
		{
			if(!_midlet.getDeviceModel().Equals("Microsoft DeviceEmulator"))
			{
				try
				{
					if (!(connectionManager.Status==ConnectionStatus.Connected))
					{
						connectionManager.Connect(false, ConnectionMode.Synchronous);
						connectionManager.ConnectionFailed += new EventHandler(connectionManager_ConnectionFailed);
						connectionManager.ConnectionStateChanged += new EventHandler(connectionManager_ConnectionStateChanged);
					}
				}
				
				catch (Exception)
				{
					internalProcessError(MSG_TYPE_CLT_NOTIFY_CRITICAL_ERROR, MSG_ERR_CLIENT_ERROR, "No data connection available");
				}
			}

			if (tcpClient==null)
			{
				tcpClient = new TcpClient(_host, _port);
				tcpClient.Client.Blocking = true;
			}
			else
			{
				tcpClient = new TcpClient(_host, _port);
			}
			
			try
			{
				_conn = tcpClient.GetStream();
			}
			catch(ObjectDisposedException)
			{
			}
		}

		/// <summary>
		/// Starts the write thread and queues the handshake: obtain an identifier when none is
		/// known, otherwise authenticate. It then parses frames until the connection is marked
		/// down.
		/// </summary>
		private void readSocketFD(NetworkStream input, Thread myThread)
		{
			/********** starting writing thread *********/
			lock(aLock){
				if(_readThread==myThread){
					// The write thread also enters run and goes to writeThread because it is not
					// _readThread.
					_writeThread = new Thread(new ThreadStart(run));
					if(_writeThread!=null)
					{
						_writeThread.Start();
					}
				}
			}

			if(_jciId==null)
			{
				sendObtainJCIId();
			}
			else
			{
				sendAuthenticate();
			}

			// Reads on while a disconnect is in process, up to the server's goodbye.
			while(_bConnected && _readThread==myThread)
			{
				ParseIn(input,0,myThread);
			}
			Console.WriteLine("DISCONNECTED");
		}

		/// <summary>
		/// The flag is set before disconnect so that the goodbye carries GOODBYE_PAUSE_SESSION.
		/// </summary>
		public void pause()
		{
			_bPaused = true;
			disconnect();
		}

		public void resume()
		{
			// Setting _bPaused before connecting makes the authenticate message carry the
			// session-resume key. The lock is re-entrant, so the nested lock in connect does not
			// block.
			lock(aLock)
			{
				_bPaused = true;
				connect();
			}
		}

		/// <summary>
		/// Starts a read thread for a new connection. While connecting, connected or disconnecting,
		/// it instead reports ERR_ALREADY_CONNECTED, and internalProcessError then also runs
		/// disconnect(true). A fresh connect drops all queued messages and any forced deadline.
		/// </summary>
		public void connect()
		{	// no auto reconnect in this client
			lock(aLock)
			{
				if( _bConnecting || _bConnected || _bDisconnectInProcess )
				{
					internalProcessError( MSG_TYPE_CLT_NOTIFY_CRITICAL_ERROR,
							ERR_ALREADY_CONNECTED, ERR_MESSAGE_ALREADY_CONNECTED );
					return;
				}
				_bConnecting = true;
				_msgQueue.Clear();
				_forcedTimeout = -1;
				_readThread = new Thread( new ThreadStart( run ));
				_readThread.Start();
			}
		}

		/// <summary>
		/// Builds the identifier request with carrier, model and whichever optional values are set.
		/// With an authentication URL it is framed for HTTP and posted, and the reply is parsed at
		/// once. Otherwise sendMessage puts it on the socket queue.
		/// </summary>
		private void sendObtainJCIId()
		{
			Hashtable mHeader = _mHeader;
			DataOutputStream dos = getMessage(MSG_GROUP_USER_MANAGER,MSG_TYPE_USR_OBTAIN_JCI_ID,_bHTTP_Obtain_JCI);
			Hashtable htParam=new Hashtable();
			htParam.Add(REQ_PARAM_CARRIER_ID,_carrierId);
			htParam.Add(REQ_PARAM_DEVICE_MODEL,_deviceModel);
			if(_phoneNumber!=null)
			{
				htParam.Add(REQ_PARAM_CONFIRMED_PHONE_NUMBER,_phoneNumber);
			}
			if(_carrierDeviceId!=null)
			{
				htParam.Add(REQ_PARAM_DEVICE_ID,_carrierDeviceId);
			}
			if(_carrierProductId!=null)
			{
				htParam.Add(REQ_PARAM_GAME_CODE,_carrierProductId);
			}
			if(_originId!=null)
			{
				htParam.Add(REQ_PARAM_ORIGIN_ID,_originId);
			}
			if(_billingModel!=null)
			{
				htParam.Add(REQ_PARAM_BILLING_MODEL,_billingModel);
			}
			writeStringHashtable(dos,htParam);
			dos.Flush();

			if(_bHTTP_Obtain_JCI)
			{
				byte[] data = _sendBuffer.ToArray();
				_sendBuffer.reset();
				// The HTTP frame has a 4-byte session prefix, so its length sits in bytes 5 to 8
				// and excludes both prefix and header: a 40-byte frame carries 29 bytes of data.
				int contentLength = data.Length - HEADER_SIZE - 4;
				data[5] = (byte)((contentLength>>24)&255);
				data[6] = (byte)((contentLength>>16)&255);
				data[7] = (byte)((contentLength>>8)&255);
				data[8] = (byte)(contentLength&255);

				post(_authURL, mHeader, data, true);
			}
			else
			{
				sendMessage();
			}
		}

		/// <summary>
		/// Sends data as an HTTP POST with the headers from mHeader. With bParse, the session id
		/// goes into the first four bytes, the reply is parsed as frames through ParseIn and null
		/// is returned. Without it, the raw body of ContentLength bytes is returned. Exceptions are
		/// rethrown.
		/// </summary>
		private byte[] post(string sURL, Hashtable mHeader, byte[] data, bool bParse)
		{
				HttpWebRequest conn=null;
				Stream stream = null;
				Stream outputStream = null;

				try
				{
					conn = (HttpWebRequest)WebRequest.Create(sURL);
					conn.Method="POST";

					foreach (string key in mHeader.Keys)
					{
						String name = key;
						String value = (string)mHeader[key];
						// Connection and Content-Type map onto request properties; every other
						// entry is set as a header by name.
						if("Connection".Equals(name))
						{
							if("Keep-Alive".Equals(value))
							{
								conn.KeepAlive = true;
							}
						}
						else if("Content-Type"==name)
						{
							conn.ContentType = value;
						}
						else
						{
							conn.Headers[name] = value;
						}
					}

					if(bParse)
					{
						data[0] = (byte)((_sessionId>>24)&255);
						data[1] = (byte)((_sessionId>>16)&255);
						data[2] = (byte)((_sessionId>>8)&255);
						data[3] = (byte)(_sessionId&255);
					}
					conn.ContentLength=data.Length;
					
					outputStream = conn.GetRequestStream();

					outputStream.Write(data,0,data.Length);
					outputStream.Close();

					WebResponse response = conn.GetResponse();
					stream = response.GetResponseStream();

					long nLength = response.ContentLength;

					if(bParse)
					{
						ParseIn(stream, nLength, null);
					}
					else
					{	
						byte[] bResult = new byte[(int)nLength];
						int nOffset = 0;
						while(nLength>0)
						{
							// A read can return fewer bytes than asked, so the loop advances the
							// offset until the whole body has arrived.
							int nRead = stream.Read(bResult, nOffset, (int)nLength);
							if(nRead<0) { return null; }
							nLength-=nRead;
							nOffset+=nRead;
						}
						return bResult;
					}
				}
				catch( Exception)
				{
					Console.Write("ex.toString()");
					// The caller's error path reports it.
					throw;
				}
				return null;
		}

		/// <summary>
		/// Writes the version, identifier and product id, then a key table; the HTTP mode key is
		/// added only together with the carrier product id. sendMessage puts the frame at the front
		/// of the queue.
		/// </summary>
		private void sendAuthenticate()
		{
			DataOutputStream dos = getMessage(MSG_GROUP_USER_MANAGER,MSG_TYPE_USR_AUTHENTICATE,false);
			dos.writeUTF(JCI.VERSION);
			dos.writeUTF(_jciId);
			dos.writeUTF(_productId);
			// this is the second round of connection business here
			Hashtable htParam = new Hashtable();
			if(_carrierProductId!=null)
			{
				htParam.Add(REQ_PARAM_GAME_CODE,_carrierProductId);
				htParam.Add(REQ_HTTP_MODE, _bHTTP.ToString().ToLower());
			}
			if(_deviceModel!=null)
			{
				htParam.Add(REQ_PARAM_DEVICE_MODEL,_deviceModel);
			}
			if(_carrierId!=null)
			{
				htParam.Add(REQ_PARAM_CARRIER_ID,_carrierId);
			}
			if(_bPaused)
			{
				htParam.Add(REQ_PARAM_SESSION_RESUME,"true");
			}
			// New billing params
			if(_originId != null)
			{
				htParam.Add(REQ_PARAM_ORIGIN_ID, _originId );
			}
			if(_billingModel != null)
			{
				htParam.Add(REQ_PARAM_BILLING_MODEL, _billingModel );
			}
			if(_locale != null)
			{
				htParam.Add(REQ_PARAM_LOCALE, _locale);
			}
			writeStringHashtable(dos,htParam);
			sendMessage();
		}


		/// <summary>
		/// Obtain-id and authenticate frames go to the head so they leave before any queued
		/// application messages, which getMessageToSend holds back until a session exists. All
		/// other frames are appended.
		/// </summary>
		private void addMessageToQueue(byte[] msg)
		{
			int type = ((msg[5]<<8)+msg[6]);
			switch(type)
			{
				case MSG_TYPE_USR_OBTAIN_JCI_ID:
				case MSG_TYPE_USR_AUTHENTICATE:
					lock(_msgQueue.SyncRoot)
					{
						_msgQueue.Insert(0, msg);
					}
					break;
				default:
					lock(_msgQueue.SyncRoot)
					{
						_msgQueue.Add(msg);
					}
					break;
			}
		}

		public DataOutputStream getMessage(int group, int type)
		{
			return getMessage(group,type,false);
		}

		/// <summary>
		/// Starts a frame in _sendBuffer. For HTTP it writes a four-byte zero session slot first,
		/// then the group byte, a four-byte zero length filled in later, and the two-byte type, so
		/// a socket frame has its type at bytes 5 and 6. Returns null instead of throwing when an
		/// earlier message has not yet been sent or released.
		/// </summary>
		private DataOutputStream getMessage(int group, int type, bool bHTTP)
		{
			try
			{
				if(_sendBuffer.Length!=0)
				{
					throw new Exception("Can send only one message at a time");
				}
				DataOutputStream output = new DataOutputStream(_sendBuffer);
				if(bHTTP)
				{
					output.writeInt(0);
				}
				output.writeByte((sbyte)group);
				output.writeInt(0);
				output.writeShort((short)type);
				return output;
			}
			catch(Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Writes the entry count, then each key and value as UTF strings. Hashtable enumeration
		/// order is not fixed, so the pairs can come out in any order.
		/// </summary>
		public void writeStringHashtable(DataOutputStream dos, Hashtable table)
		{
			dos.write(table.Count);
			foreach (string key in table.Keys)
			{
				dos.writeUTF(key);
				dos.writeUTF((string)table[key]);
			}
		}

		/// <summary>
		/// Takes the built frame out of _sendBuffer, writes its payload length big-endian into
		/// bytes 1 to 4 and queues it; a 7-byte header with 20 bytes of data gets length 20. This
		/// layout is for socket frames only.
		/// </summary>
		public void sendMessage()
		{
			byte[] bData = _sendBuffer.ToArray();
			_sendBuffer.reset();

			int length = bData.Length - HEADER_SIZE;

			bData[1] = (byte)((length>>24)&255);
			bData[2] = (byte)((length>>16)&255);
			bData[3] = (byte)((length>>8)&255);
			bData[4] = (byte)(length&255);

			addMessageToQueue(bData);

		}

		/// <summary>
		/// Reads frames from input: first the 7-byte header, then a payload of the length it
		/// states, into a buffer grown past 256 bytes when needed. A frame is dispatched unless it
		/// came from a read thread that has been replaced. For HTTP, msgSize is the content length
		/// and frames are read until it is used up; on the socket msgSize is 0, so each call reads
		/// one frame.
		/// </summary>
		private void ParseIn(Stream input, long msgSize, Thread readThread)
		{
			do
			{
				byte[] buffer = new byte[BUFFER_SIZE];

				int msgLength = HEADER_SIZE;
				int type = 0;
				
				int headerLength = -1;
				int nOffset=0;
				while(msgLength>0)
				{
					int nRead = 0;
					try
					{
						// A partial read leaves msgLength above zero and nOffset advanced, so the
						// next Read continues the same header or payload.
						nRead = input.Read(buffer, nOffset, msgLength);
					}
					catch (System.Net.Sockets.SocketException)
					{
						// After the report, nRead is still 0, so the next check throws and ends
						// the read.
						internalProcessError(JCI.MSG_TYPE_CLT_NOTIFY_CRITICAL_ERROR,JCI.ERR_INTERNAL_TIMEOUT,ERR_MESSAGE_KA_TIMEOUT);
					}
					if(nRead <= 0)
					{
						throw new Exception( ERR_MESSAGE_CONNECTION );
					}
					if(nRead>0)
					{
						_lastDataReceived=Environment.TickCount;
						msgLength-=nRead;
						if(msgLength==0)
						{
							if(-1==headerLength)
							{
								type = ((buffer[5]<<8)+buffer[6]);
								// Big-endian length from bytes 1 to 4: bytes 00 00 01 2C give 300,
								// which exceeds 256 and makes a new 300-byte buffer. The payload
								// then fills the buffer from offset 0.
								msgLength=headerLength=(int)(((buffer[1]<<24)&0xFF000000)
										+((buffer[2]<<16)&0xFF0000)
										+((buffer[3]<<8)&0xFF00)
										+(buffer[4]&0xFF));
								nOffset=0;
								if(headerLength<0)
								{
									throw new Exception( ERR_MESSAGE_CONNECTION );
								}
								if(headerLength>buffer.Length)
								{
									try
									{
										buffer = new byte[headerLength];
									}
									catch(OutOfMemoryException)
									{
										// A payload that cannot be held is read and discarded in
										// 256-byte pieces, keeping the stream aligned on the next
										// frame. The error is reported with the type of the
										// dropped message.
										GC.Collect();
										buffer = new byte[BUFFER_SIZE];
										
										int nLeft = headerLength;
										while(nLeft > 0)
										{
											int nSkipped = input.Read(buffer, 0, Math.Min(nLeft, BUFFER_SIZE));
											if(nSkipped <= 0)
											{
												throw new Exception( ERR_MESSAGE_CONNECTION );
											}
											nLeft -= nSkipped;
										}

										internalProcessError(type,ERR_OUT_OF_MEMORY,ERR_MESSAGE_OUT_OF_MEMORY);
										return;
									}
								}
							}
						}
						else
						{
							nOffset+=nRead;
						}
					}
				}

				using(DataInputStream dataIn = new DataInputStream(buffer))
				{
					// readThread is null for HTTP replies, so those frames are always dispatched.
					if(readThread==null || readThread==_readThread)
					{
						internalProcessCommand(type,dataIn);
					}
				}

				// Each frame uses 7 plus its payload length: a 60-byte HTTP reply holding payloads
				// of 20 and 26 bytes ends after two rounds.
				msgSize-=HEADER_SIZE+headerLength;

			} while(msgSize>0);
		}

		/// <summary>
		/// While a disconnect is in progress, any error ends the connection at once and is not
		/// passed on. Otherwise the connection is dealt with first: ERR_TIMEOUT leaves it up,
		/// ERR_INTERNAL_TIMEOUT queues a goodbye, any other critical error tears down immediately,
		/// and an HTML error forces disconnectLastResort. The application is notified last.
		/// </summary>
		private void internalProcessError(int type, int nError, string message)
		{
			
			if(isDisconnecting())
			{	//overriding goodbye with new forced timeout
				disconnect(true);
				return;
			}

			if( type == MSG_TYPE_CLT_NOTIFY_CRITICAL_ERROR )
			{
				switch( nError )
				{
				case ERR_TIMEOUT:
					// Goodbye -> will be provided by the caller
					break;
				default:
					disconnect( ( nError == ERR_INTERNAL_TIMEOUT ) ? false : true );
					break;
				}
			}
			else
			{
				if( type == MSG_TYPE_CLT_HTML_ERROR )
				{	// HTML Error : no more disconnecting
					disconnectLastResort();
				}
			}
			
			_notif.processError(type, nError, message);
		}

		/// <summary>
		/// Dispatches one received frame; during a disconnect only the server's goodbye is handled.
		/// Cases that end with goto case MSG_TYPE_COMM_KEEPALIVE just break, and exceptions from
		/// the application's handler are rethrown wrapped.
		/// </summary>
		private void internalProcessCommand(int type, DataInputStream data)
		{
			if(isDisconnecting() && type!=MSG_TYPE_COMM_GOODBYE)
			{
				return;
			}
			// The top bit marks an error reply: 0x8000 plus 1025 means the authenticate request
			// failed. It is reported with type 1025, the error byte and its text.
			if((type&0x8000)==0x8000)
			{
				internalProcessError(type&0x7FFF,data.readUnsignedByte(),data.readUTF());
				return;
			}
			switch(type)
			{
				case MSG_TYPE_COMM_GOODBYE:
					// The server's goodbye ends the connection without sending one back.
					disconnect(true);
					break;
				case MSG_TYPE_USR_NOTIFY_JCI_ID:
					_jciId = data.readUTF();
					// In HTTP obtain mode only the identifier is needed here, since run opens the
					// socket next. On the socket, the handshake continues with authenticate.
					if(_bHTTP_Obtain_JCI)
					{
						goto case MSG_TYPE_COMM_KEEPALIVE;
					}
					else
					{
						sendAuthenticate();
					}
					break;
				case MSG_TYPE_USR_NOTIFY_AUTHENTICATED:
				{
					_sessionId = data.readInt();

					string sHost = data.readUTF();
					int nHostPort = data.readShort();
					if(_sProxyHeader!=null)
					{
						_mHeader[_sProxyHeader] = sHost + ":" + nHostPort;
					}
					string sNewUri = data.readUTF();
					_uri = "".Equals(sNewUri) ? _uri : sNewUri;
					this._sURL = "http://" + _host + ( _port > 0 ? ":" + _port : "" ) + "/" + ( _uri == null ? "" : _uri + "/" );
					_bPaused = false;
					try
					{
						_notif.processCommand(type, data);
					}
					catch(Exception e)
					{
						throw new Exception("Exception in Application Code (processCommand):" + e.GetType() + ":" + e.ToString());
					}
					goto case MSG_TYPE_COMM_KEEPALIVE;
				}
				case MSG_TYPE_USR_NOTIFY_UNAUTHENTICATED:
				{
					// The application sees this notice only when _keepAlive and _halfDuplex are
					// both 0 and HTTP mode is off. In every case a new identifier is requested.
					if(_keepAlive==0 && _halfDuplex==0 && !_bHTTP)
					{
						_notif.processCommand(type, data);
					}
					sendObtainJCIId();
					break;
				}
				case MSG_TYPE_CLT_NOTIFY_MESSAGE:
					int messageType=data.read();
					int messageCategory = data.read();
					string message=data.readUTF();
					// Without a dialog notifier, the message is dropped in both branches.
					if(_dialogNotif!=null)
					{
						_dialogNotif.processMessage(messageCategory,messageType,message);
					}
					else if(messageType!=MSG_TYPE_CLT_NOTIFY_MESSAGE_DIALOG_STRING)
					{
						goto case MSG_TYPE_COMM_KEEPALIVE;
					}
					break;
				
				// The text is passed on as a server error, which tears the connection down
				// immediately.
				case MSG_TYPE_USR_NOTIFY_CLIENT_REJECTED:
				case MSG_TYPE_CLT_NOTIFY_CRITICAL_ERROR:
					// New behavior : comes with an error code rather than a trivial string
					internalProcessError( JCI.MSG_TYPE_CLT_NOTIFY_CRITICAL_ERROR, JCI.MSG_ERR_SERVER_ERROR, data.readUTF() );
					break;
				
				case MSG_TYPE_COMM_KEEPALIVE:
					break;
				default:
					try
					{
						_notif.processCommand(type, data);
					}
					catch(Exception e)
					{
						throw new Exception("Exception in Application Code (processCommand):" + e.ToString());
					}
					goto case MSG_TYPE_COMM_KEEPALIVE;
			}
		}

		/***Disconnect Process ***/
		public bool isDisconnecting()
		{
			lock(aLock)
			{
				return _bDisconnectInProcess;
			}
		}

		/// <summary>
		/// Discards a message started with getMessage but not sent, so the next getMessage can
		/// begin.
		/// </summary>
		public void releaseMessage()
		{
			_sendBuffer.reset();
		}
		/// <summary>
		/// Immediate teardown: clears the session and tunnel ids and the deadline, closes the
		/// stream, drops any half-built message and resets every flag. Clearing _bConnected makes
		/// both thread loops stop at their next check.
		/// </summary>
		public void disconnectLastResort()
		{
			lock(aLock)
			{
				_sessionId=0;
				_tunnelID=0;

				timeoutIn(-1);

				if(_conn!=null)
				{
					_conn.Close();
				}
				releaseMessage();
				_bConnected = false;
				_bConnecting = false;
				_bPaused = false;
				_bDisconnectInProcess = false;

			}
		}
		/// <summary>
		/// Sets the deadline that checkTimeOuts watches, in milliseconds from now; zero or less
		/// removes it. timeoutIn(30000) at tick 1000 fires once the tick passes 31000.
		/// </summary>
		public void timeoutIn(long milliseconds)
		{
			if(milliseconds>0)
			{
				_forcedTimeout = Environment.TickCount+milliseconds;
				return;
			}
			_forcedTimeout=-1;
		}
		public void disconnect()
		{
			disconnect(false);
		}

		/// <summary>
		/// Does nothing unless connected or connecting. A graceful call clears the queue, sets the
		/// goodbye reason (pause; timeout once a forced deadline has passed; else normal) and
		/// queues the goodbye, and the loops keep running until the server's goodbye arrives. A
		/// second graceful call during one in progress is ignored, but bSkipGoodbye always tears
		/// down at once. Both paths clear the forced deadline.
		/// </summary>
		public void disconnect(bool bSkipGoodbye)
		{
			lock(aLock)
			{
				if(!_bConnected && !_bConnecting)
				{
					return;
				}
				if( _bDisconnectInProcess && ! bSkipGoodbye )
				{
					return;
				}
				_bDisconnectInProcess = true;
				if( bSkipGoodbye )
				{
					disconnectLastResort();
					_bDisconnectInProcess = false;
				}
				else
				{
					_msgQueue.Clear();
					// if is Paused : inform server the game want to resume
					if( _bPaused )
					{
						_dGoodbye[7] = GOODBYE_PAUSE_SESSION;
						_bPaused = false;
					}
					else
					{
						_dGoodbye[7] = ( _forcedTimeout != -1 ) && Environment.TickCount > _forcedTimeout ? (byte) GOODBYE_TIMEOUT : (byte) GOODBYE_NORMAL;
					}
					_msgQueue.Add(_dGoodbye);
				}
				_forcedTimeout = -1;
			}
		}

		public void addDebugInfo(String info)
		{
		}

#region Retrieve DeviceId
		/** 
		 * get unique mobile phone informations
		 * @return id-specific id
		 */
		public string getDeviceId()
		{
			// The identifier is the JCI-ID-PREFIX property (or nothing) followed by the host's
			// unique device id. It is also written with the current time to DEBUG_FILENAME beside
			// the assembly, if that file does not exist yet.
			string sIdPrefix = _midlet.getAppProperty("JCI-ID-PREFIX");
			if( sIdPrefix == null )
			{
				sIdPrefix = "";
			}
			string jciId = sIdPrefix + Sybevo.EVLADEX.Burro.MIDlet.getUniqueDeviceID();

			String executablePath = Assembly.GetExecutingAssembly().Location;
			String path = Path.GetDirectoryName(executablePath);
			String fileName = path + "\\" + DEBUG_FILENAME;
			
			if(!File.Exists(fileName))
			{
				TextWriter w1 = new StreamWriter(fileName);
				w1.WriteLine(DateTime.Now + " " + jciId);
				w1.Close();
			}

			return jciId;

		}
#endregion

#region Retrieve Phone Number

		public String getPhoneNumber()
		{
			// Prefers the owner number from the system state. When that is empty, it reads the
			// first own number on the SIM, and returns null if that fails.
			string Number=SystemState.OwnerPhoneNumber;
			Sim sim=null;
			String sNumber;
			sNumber = null;

			if(Number.Equals(""))
			{
				// Read it from the SIM Card?
				try
				{
					sim = new Sim();
					Number=sim.OwnNumbers[0].Address;
				}
				catch (Exception)
				{
					if (sim!=null)
					{
						sim.Close();
					}
					Number=null;
				}
				finally
				{
					if (sim!=null)
					{
						sim.Close();
					}
					sim=null;
				}
				sNumber=Number;
			}
			else
			{
				sNumber=Number;
			}
			return sNumber;
		}


#endregion
	}
}
