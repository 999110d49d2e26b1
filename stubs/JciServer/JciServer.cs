// Stand-in for the content server the client talks to over JCI, which cannot be had here. It is
// not that server: it listens on 127.0.0.1 only, serves nothing but what one site file says, and
// prints one line for each message the client sends. It answers the JCI handshake (a JCI id, then
// session 1), sends a keep-alive every 5 s, and answers a GOODBYE with a GOODBYE.
//
//   mono JciServer.exe <port> <site.xml>
//
// The site file (plain XML; the files it names lie beside it) holds the replies, each a list of
// messages, keyed by what the client asks:
//   <site>
//     <setup> messages </setup>              "setup2" + RequestSetup
//     <startup> messages </startup>          RequestStartup (ResponseMCSS and/or ResponseLoading)
//     <page id="N"> messages </page>         RequestPage for page N
//     <push page="N"> messages </push>       sent once per connection, right after page N is first sent
//     <update id="N"> messages </update>     RequestUpdate for component N
//     <image id="N" file="a.png"/>           SecondPass: one ResponseImage per image asked, echoing its
//                                            id, width and height, with done on the last; an
//                                            attribute sel="b.png" adds the selected picture
//     <sound id="N"> messages </sound>       SecondPass asking for sound N
//     <sizechanged> messages </sizechanged>  RequestSizeChanged (no reply if left out)
//   </site>
// Beside its messages a reply may hold <dialog category="N">text</dialog>, sent after them as the
// JCI dialog message (8193) of that category: 4 (MsgProtocol.EXCEPTION_URL) shows the text in a
// popup whose EXIT opens the http: address in it, 5 (EXCEPTION_QUIT) goes back a page and shows
// it, any other shows it in a plain popup.
// A message is <m type="Page"> fields </m>: type is a message name of IncomingMessage (M_PAGE is
// "Page", case ignored) or its number. A field is <kind id="...">value</kind>: id is the field's
// name in the message class (T_PAGEID is "pageId", case ignored) or its number; kind is byte,
// bool, short, int, sint, string, bytes (hex digits, or file="..."), shorts, ints, sints (numbers
// split by spaces), strings (<s>...</s> children) or list (<m> children). A number may be written
// in hex (0xFF8800) or as $width / $height, the client's size from its last RequestSizeChanged or
// Handset (before either, 240 x 275, the client's window here). Handset, AddressBook, Location, Camera and ErrorFeedback need no
// reply; any other request the site has no reply for gets a JCI popup message (8193).
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using com.sybevo.protocol;
using Sybevo.EVLADEX.Jci;

namespace JciServer
{
    public class Server
    {
        private readonly Site site;
        private readonly TcpListener listener;
        private readonly ArrayList sessions = ArrayList.Synchronized(new ArrayList());

        public Server(string siteFile, int port)
        {
            site = new Site(siteFile);
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: mono JciServer.exe <port> <site.xml>");
                return;
            }
            Server server = new Server(args[1], int.Parse(args[0]));
            server.start();
            Console.WriteLine("JciServer: " + args[1] + " on 127.0.0.1:" + server.getPort());
            Thread.Sleep(Timeout.Infinite);
        }

        public void start()
        {
            listener.Start();
            Thread t = new Thread(acceptLoop);
            t.IsBackground = true;
            t.Start();
        }

        public int getPort()
        {
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>
        /// Says GOODBYE to every client still connected and stops listening.
        /// </summary>
        public void stop()
        {
            listener.Stop();
            foreach (Session s in sessions.ToArray())
                s.goodbye();
        }

        private void acceptLoop()
        {
            try
            {
                while (true)
                {
                    Session s = new Session(site, listener.AcceptTcpClient().GetStream(), sessions);
                    Thread t = new Thread(s.run);
                    t.IsBackground = true;
                    t.Start();
                }
            }
            catch (Exception)
            {
                // stopped
            }
        }

        /// <summary>
        /// One JCI frame: group u8, payload length u32 and type u16 big-endian, then the payload.
        /// </summary>
        public static void writeFrame(Stream s, int group, int type, byte[] payload)
        {
            MemoryStream m = new MemoryStream();
            DataOutputStream d = new DataOutputStream(m);
            d.writeByte(group);
            d.writeInt(payload.Length);
            d.writeShort(type);
            d.write(payload);
            d.Flush();
            s.Write(m.ToArray(), 0, (int)m.Length);
            s.Flush();
        }

        /// <summary>
        /// Reads one frame and returns its payload, or null at the end of the stream.
        /// </summary>
        public static byte[] readFrame(Stream s, out int type)
        {
            byte[] h = readFully(s, 7);
            type = h == null ? -1 : (h[5] << 8) | h[6];
            return h == null ? null : readFully(s, (h[1] << 24) | (h[2] << 16) | (h[3] << 8) | h[4]);
        }

        private static byte[] readFully(Stream s, int n)
        {
            byte[] b = new byte[n];
            for (int off = 0, r; off < n; off += r)
                if ((r = s.Read(b, off, n - off)) <= 0)
                    return null;
            return b;
        }
    }

    /// <summary>
    /// One client connection: the JCI handshake, keep-alives, and the replies the site gives.
    /// </summary>
    class Session
    {
        private const int KEEP_ALIVE_MS = 5000;
        private readonly Site site;
        private readonly Stream net;
        private readonly ArrayList sessions;
        private readonly Hashtable pushed = new Hashtable();
        // The client's size outlives a connection, so a resumed session still lays pages out for it;
        // until the client tells it, it is the size of the client's window here.
        private static int width = 240, height = 275;
        private volatile bool open = true;

        public Session(Site site, Stream net, ArrayList sessions)
        {
            this.site = site;
            this.net = net;
            this.sessions = sessions;
        }

        public void run()
        {
            sessions.Add(this);
            Console.WriteLine("connected");
            Thread keepAlive = new Thread(keepAliveLoop);
            keepAlive.IsBackground = true;
            keepAlive.Start();
            try
            {
                int type;
                byte[] p;
                while (open && (p = Server.readFrame(net, out type)) != null)
                    handle(type, new DataInputStream(p), p);
            }
            catch (Exception e)
            {
                if (open)
                    Console.WriteLine("connection error: " + e.Message);
            }
            close();
            Console.WriteLine("closed");
        }

        public void goodbye()
        {
            send(0, JCI.MSG_TYPE_COMM_GOODBYE, new byte[0]);
            close();
        }

        private void close()
        {
            lock (this)
            {
                open = false;
                net.Close();
            }
            sessions.Remove(this);
        }

        private void keepAliveLoop()
        {
            while (open)
            {
                Thread.Sleep(KEEP_ALIVE_MS);
                send(0, JCI.MSG_TYPE_COMM_KEEPALIVE, new byte[0]);
            }
        }

        private void send(int group, int type, byte[] payload)
        {
            lock (this)
            {
                try
                {
                    if (open)
                        Server.writeFrame(net, group, type, payload);
                }
                catch (Exception)
                {
                    open = false;
                }
            }
        }

        private void handle(int type, DataInputStream d, byte[] p)
        {
            switch (type)
            {
                case JCI.MSG_TYPE_COMM_KEEPALIVE:
                    break;
                case JCI.MSG_TYPE_COMM_GOODBYE:
                    // the client waits for a GOODBYE back before it closes
                    Console.WriteLine("GOODBYE reason=" + (p.Length > 0 ? p[0] : 0));
                    goodbye();
                    break;
                case JCI.MSG_TYPE_USR_OBTAIN_JCI_ID:
                    Console.WriteLine("OBTAIN_JCI_ID" + readTable(d));
                    send(JCI.MSG_GROUP_USER_MANAGER, JCI.MSG_TYPE_USR_NOTIFY_JCI_ID, write(o => o.writeUTF("jci-1")));
                    break;
                case JCI.MSG_TYPE_USR_AUTHENTICATE:
                    Console.WriteLine("AUTHENTICATE version=" + d.readUTF() + " jciId=" + d.readUTF() + " product=" + d.readUTF() + readTable(d));
                    // a non-zero session id opens the client's send queue; host, port and uri are kept as they are
                    send(JCI.MSG_GROUP_USER_MANAGER, JCI.MSG_TYPE_USR_NOTIFY_AUTHENTICATED, write(o => { o.writeInt(1); o.writeUTF("127.0.0.1"); o.writeShort(0); o.writeUTF(""); }));
                    break;
                case JCI.MSG_TYPE_GME_WKR_MESSAGE:
                    bool setup = p[0] == 0;
                    string prefix = setup ? d.readUTF() + " " : "";
                    ClientMessage m = ClientMessage.parse(d);
                    Console.WriteLine(prefix + m);
                    if (setup)
                        reply(site.find("setup", null, 0), "setup");
                    else
                        answer(m);
                    break;
                default:
                    Console.WriteLine("frame type " + type + " (" + p.Length + " bytes) left unanswered");
                    break;
            }
        }

        private void answer(ClientMessage m)
        {
            switch (m.getName())
            {
                case "RequestStartup":
                    reply(site.find("startup", null, 0), "startup");
                    break;
                case "RequestPage":
                    int page = m.getInt("pageid");
                    reply(site.find("page", "id", page), "page " + page);
                    XmlElement push = site.find("push", "page", page);
                    if (push != null && !pushed.Contains(page))
                    {
                        pushed[page] = true;
                        reply(push, "push");
                    }
                    break;
                case "RequestUpdate":
                    reply(site.find("update", "id", m.getInt("id")), "update " + m.getInt("id"));
                    break;
                case "SecondPass":
                    secondPass(m);
                    break;
                case "RequestSizeChanged":
                    width = m.getInt("newwidth");
                    height = m.getInt("newheight");
                    XmlElement size = site.find("sizechanged", null, 0);
                    if (size != null)
                        reply(size, "sizechanged");
                    break;
                case "Handset":
                    width = m.getInt("screenwidth");
                    height = m.getInt("screenheight");
                    break;
                case "AddressBook":
                case "Location":
                case "Camera":
                case "ErrorFeedback":
                    break;
                default:
                    reply(null, m.getName());
                    break;
            }
        }

        /// <summary>
        /// One ResponseImage per image asked (tags of IncomingMsgResponseImage: 1 imageId, 2 param1,
        /// 3 param2, 4 imageData, 5 selectImageData, 6 done), then the sound if one was asked.
        /// </summary>
        private void secondPass(ClientMessage m)
        {
            ArrayList images = m.getList("images");
            for (int i = 0; i < images.Count; i++)
            {
                ClientMessage img = (ClientMessage)images[i];
                int id = img.getInt("imageid");
                SiteMessage r = new SiteMessage(IncomingMessage.M_RESPONSEIMAGE, true);
                r.Int(1, id).Int(2, img.getInt("param1")).Int(3, img.getInt("param2"));
                byte[] data = site.image(id);
                if (data != null)
                    r.Bytes(4, data);
                else
                    Console.WriteLine("  no image " + id + " on this site");
                if (site.image(id, "sel") != null)
                    r.Bytes(5, site.image(id, "sel"));
                r.Bool(6, i == images.Count - 1);
                send(4, JCI.MSG_TYPE_GME_NOTIFY_WKR_MESSAGE, r.getMessage());
            }
            if (m.has("soundid"))
                reply(site.find("sound", "id", m.getInt("soundid")), "sound " + m.getInt("soundid"));
        }

        /// <summary>
        /// Sends the messages of a site element, one per frame, then its dialogs, or a popup when
        /// there is no element.
        /// </summary>
        private void reply(XmlElement e, string what)
        {
            if (e == null)
            {
                Console.WriteLine("  no " + what + " on this site: popup sent");
                dialog(JCI.MSG_TYPE_CLT_NOTIFY_MESSAGE_CATEGORY_SYSTEM, "The site has no " + what + ".");
                return;
            }
            foreach (byte[] msg in site.messages(e, width, height))
                send(4, JCI.MSG_TYPE_GME_NOTIFY_WKR_MESSAGE, msg);
            foreach (XmlNode d in e.ChildNodes)
                if (d.Name == "dialog")
                    dialog(int.Parse(((XmlElement)d).GetAttribute("category")), d.InnerText);
        }

        /// <summary>
        /// A JCI dialog message (8193): a string dialog of this category.
        /// </summary>
        private void dialog(int category, string text)
        {
            send(0, JCI.MSG_TYPE_CLT_NOTIFY_MESSAGE, write(o =>
            {
                o.writeByte(JCI.MSG_TYPE_CLT_NOTIFY_MESSAGE_DIALOG_STRING);
                o.writeByte(category);
                o.writeUTF(text);
            }));
        }

        private static byte[] write(Action<DataOutputStream> w)
        {
            MemoryStream m = new MemoryStream();
            DataOutputStream d = new DataOutputStream(m);
            w(d);
            d.Flush();
            return m.ToArray();
        }

        /// <summary>
        /// The string table JCI writes: a one-byte count, then key and value UTF pairs.
        /// </summary>
        private static string readTable(DataInputStream d)
        {
            string s = "";
            for (int n = d.readUnsignedByte(); n > 0; n--)
                s += " " + d.readUTF() + "=" + d.readUTF();
            return s;
        }
    }
}
