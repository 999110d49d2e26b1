using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using com.sybevo.protocol;
using Sybevo.EVLADEX.GenericReader;
using Sybevo.EVLADEX.Jci;
using Xunit;
using Reader = Sybevo.EVLADEX.GenericReader.GenericReader;

namespace GenericReader.Tests
{
    /// <summary>
    /// The server's events the phone answers: address book, location, vibrate, camera and web view,
    /// each through the program's window and reader. They need a display: xvfb-run -a dotnet test.
    /// </summary>
    [Collection("window")]
    public class PhoneTests
    {
        private static readonly string Folder = Path.GetDirectoryName(typeof(Reader).Assembly.Location);

        [Fact]
        public void AddressBookSendsTheNamesStartingWithThePhraseAndTheirNumbers()
        {
            File.WriteAllLines(Path.Combine(Folder, "contacts.txt"), new[] {
                "John;Smith;111;222", "Jo;Nobody", ";Jones;333", "Anna;Jo;555", "Joe;Bloggs;;444", "Jon;Late;666" });
            try
            {
                using (Phone phone = new Phone())
                {
                    phone.receive(new Msg(47).Short(1, 3).Str(2, "Jo"));

                    OutgoingMsgAddressBook expected = OutgoingMessageFactory.mk_AddressBook();
                    expected.setName(new[] { "John Smith", "Jones", "Joe Bloggs" });
                    expected.setPhonenumber(new[] { "Work:111|Mobile:222", "Work:333", "Mobile:444" });
                    Assert.Equal(expected.getMessage(), phone.next());
                }
            }
            finally
            {
                File.Delete(Path.Combine(Folder, "contacts.txt"));
            }
        }

        [Fact]
        public void AddressBookWithoutMatchSaysNoNames()
        {
            using (Phone phone = new Phone())
            {
                phone.receive(new Msg(47).Str(2, "Zed"));

                OutgoingMsgAddressBook expected = OutgoingMessageFactory.mk_AddressBook();
                expected.setMessage("No Names");
                Assert.Equal(expected.getMessage(), phone.next());
            }
        }

        [Fact]
        public void LocationSendsTheGpsPositionInMicroDegrees()
        {
            File.WriteAllText(Path.Combine(Folder, "gps.txt"), "51.5007 -0.1246 35\n");
            try
            {
                using (Phone phone = new Phone())
                {
                    phone.receive(new Msg(46).Byte(1, 1));

                    OutgoingMsgLocation expected = OutgoingMessageFactory.mk_Location();
                    expected.setLatitude(51.5007);
                    expected.setLongitude(-0.1246);
                    Assert.Equal(expected.getMessage(), phone.next());
                }
            }
            finally
            {
                File.Delete(Path.Combine(Folder, "gps.txt"));
            }
        }

        [Fact]
        public void LocationWithoutGpsSaysNotSupportedAndLetsTheNextRequestGo()
        {
            using (Phone phone = new Phone())
            {
                Phone.set(phone.reader, "supportGPS", false);
                phone.receive(new Msg(46).Byte(1, -1));

                OutgoingMsgLocation expected = OutgoingMessageFactory.mk_Location();
                expected.setMessage("Location Not Supported");
                Assert.Equal(expected.getMessage(), phone.next());

                // the loading of a negative behaviour ends with the answer, so requests are not held
                phone.reader.getPage(new Request(7, 0, null, 0), false);
                OutgoingMsgRequestPage page = OutgoingMessageFactory.mk_RequestPage();
                page.setPageid(7);
                Assert.Equal(page.getMessage(), phone.next());
            }
        }

        [DllImport("libc")] private static extern int dup(int fd);
        [DllImport("libc")] private static extern int dup2(int fd, int fd2);
        [DllImport("libc")] private static extern int open(string path, int flags, int mode);
        [DllImport("libc")] private static extern int close(int fd);

        [Fact]
        public void VibrateSwitchesTheVibratorOnThenOff()
        {
            // the vibrator stand-in prints to the process's standard output
            string file = Path.GetTempFileName();
            string[] lines = new string[0];
            using (Phone phone = new Phone())
            {
                int saved = dup(1);
                int fd = open(file, 0x241, 420);
                dup2(fd, 1);
                close(fd);
                try
                {
                    phone.receive(new Msg(42).Byte(1, 1));
                    for (int i = 0; i < 50 && lines.Length < 2; i++)
                    {
                        Thread.Sleep(100);
                        lines = File.ReadAllLines(file).Where(l => l.StartsWith("Vibrator")).ToArray();
                    }
                }
                finally
                {
                    dup2(saved, 1);
                    close(saved);
                    File.Delete(file);
                }
            }
            Assert.Equal(new[] { "Vibrator (LED 1): on", "Vibrator (LED 1): off" }, lines);
        }

        [Fact]
        public void CameraSendsThePictureThenFollowsItsRequestWithItsGroup()
        {
            Msg camera = new Msg(10).Int(1, 21).Short(3, 10).Short(4, 10).Short(5, 100).Short(6, 60)
                .List(27, new Msg(28).Byte(1, 2).List(2, new Msg(9).SInt(1, 9).SInt(2, 3)));
            Msg checkBox = new Msg(10).Int(1, 22).Short(3, 10).Short(4, 80).Short(5, 100).Short(6, 20)
                .List(14, new Msg(14).Str(2, "Share").Bool(3, true).Byte(5, 2));
            using (Phone phone = new Phone())
            {
                phone.receive(new Msg(8).Int(1, 5).List(11, camera, checkBox));
                Assert.IsType<CameraComp>(phone.canvas.showing.getLinks()[0]);

                string[] before = Directory.GetFiles(Folder, "picture*.jpg");
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                string picture = Directory.GetFiles(Folder, "picture*.jpg").Except(before).Single();
                try
                {
                    OutgoingMsgCamera expected = OutgoingMessageFactory.mk_Camera();
                    expected.setDatatype("jpeg");
                    expected.setData((sbyte[])(Array)File.ReadAllBytes(picture));
                    Assert.Equal(expected.getMessage(), phone.next());
                }
                finally
                {
                    File.Delete(picture);
                }

                Fields request = new Fields(phone.next());
                Assert.Equal(4, request.getMessageType());
                Assert.Equal(9, request.at(1));
                Assert.Equal("22=True", request.at(3));
            }
        }

        [Fact]
        public void WebViewShowsTheBrowserOverItsPlaceUntilTheNextPage()
        {
            Msg web = new Msg(10).Int(1, 31).Short(3, 0).Short(4, 40).Short(5, 200).Short(6, 150)
                .List(28, new Msg(48).Str(1, "http://127.0.0.1/page"));
            Msg text = new Msg(10).Int(1, 32).Short(5, 200).Short(6, 20).List(23, new Msg(24).Str(2, "Next"));
            using (Phone phone = new Phone())
            {
                phone.receive(new Msg(8).Int(1, 5).List(11, web));
                WebBrowser browser = Assert.Single(phone.canvas.Controls.OfType<WebBrowser>());
                Assert.Equal(new System.Drawing.Rectangle(0, 40, 200, 150), browser.Bounds);

                phone.receive(new Msg(8).Int(1, 6).List(11, text));
                Assert.Empty(phone.canvas.Controls.OfType<WebBrowser>());
            }
        }
    }

    /// <summary>
    /// The program's window and reader, its JCI connected to a loopback stand-in of the server's
    /// side that answers the handshake and keeps every message the client then sends.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        public readonly GenericReaderCanvas canvas;
        public readonly Reader reader;
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly BlockingCollection<byte[]> sent = new BlockingCollection<byte[]>();
        private TcpClient client;

        public Phone()
        {
            listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
            canvas = new GenericReaderCanvas();
            reader = canvas.ppMIDlet;
            // in place before the splash's setup() would connect to the port of the settings
            JCI jci = new JCI(reader, reader, reader);
            set(jci, "_port", ((IPEndPoint)listener.LocalEndpoint).Port);
            set(reader, "_jci", jci);
            jci.connect();
            Assert.Equal("setup2", new DataInputStream(next()).readUTF());
        }

        public static void set(object o, string field, object value)
        {
            o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
        }

        /// <summary>A message from the server, handled as JCI hands it on.</summary>
        public void receive(Msg m)
        {
            reader.processCommand(JCI.MSG_TYPE_GME_NOTIFY_WKR_MESSAGE, new DataInputStream(new MemoryStream(m.getMessage())));
        }

        /// <summary>The next message the client sent.</summary>
        public byte[] next()
        {
            byte[] m;
            Assert.True(sent.TryTake(out m, 10000), "nothing sent");
            return m;
        }

        private void serve()
        {
            client = listener.AcceptTcpClient();
            NetworkStream s = client.GetStream();
            byte[] head = new byte[7];
            while (fill(s, head))
            {
                byte[] payload = new byte[head[1] << 24 | head[2] << 16 | head[3] << 8 | head[4]];
                fill(s, payload);
                int type = head[5] << 8 | head[6];
                MemoryStream answer = new MemoryStream();
                DataOutputStream d = new DataOutputStream(answer);
                if (type == JCI.MSG_TYPE_USR_OBTAIN_JCI_ID)
                {
                    d.writeUTF("phone");
                    frame(s, JCI.MSG_TYPE_USR_NOTIFY_JCI_ID, answer);
                }
                else if (type == JCI.MSG_TYPE_USR_AUTHENTICATE)
                {
                    d.writeInt(1);
                    d.writeUTF("127.0.0.1");
                    d.writeShort(0);
                    d.writeUTF("");
                    frame(s, JCI.MSG_TYPE_USR_NOTIFY_AUTHENTICATED, answer);
                }
                else if (type == JCI.MSG_TYPE_GME_WKR_MESSAGE)
                    sent.Add(payload);
            }
        }

        private static bool fill(Stream s, byte[] buffer)
        {
            for (int n = 0, r; n < buffer.Length; n += r)
                if ((r = s.Read(buffer, n, buffer.Length - n)) <= 0)
                    return false;
            return true;
        }

        private static void frame(Stream s, int type, MemoryStream payload)
        {
            MemoryStream m = new MemoryStream();
            DataOutputStream d = new DataOutputStream(m);
            d.writeByte(2);
            d.writeInt((int)payload.Length);
            d.writeShort(type);
            d.write(payload.ToArray());
            s.Write(m.ToArray(), 0, (int)m.Length);
        }

        public void Dispose()
        {
            reader.Dispose();
            canvas.cleanUp();
            canvas.Dispose();
            listener.Stop();
            if (client != null)
                client.Close();
        }
    }

    /// <summary>
    /// An outgoing message read back field by field (ints as written, unsigned) by the program's
    /// own reader.
    /// </summary>
    public class Fields : IncomingMessage
    {
        private readonly System.Collections.Hashtable values = new System.Collections.Hashtable();

        public Fields(byte[] m) : this(new DataInputStream(new MemoryStream(m))) { }

        private Fields(DataInputStream d) : base(d, d.readByte(), false)
        {
            read();
        }

        public override void read()
        {
            while (_length > 0)
            {
                int tag = readMsgType();
                switch ((tag >> 5) & 7)
                {
                    case 0: values[tag & 0x1F] = (int)readSbyte(); break;
                    case 1: values[tag & 0x1F] = (int)readShort(); break;
                    case 2: values[tag & 0x1F] = readInt(); break;
                    case 6: values[tag & 0x1F] = readString(); break;
                    default: unknownSkip(); break;
                }
            }
        }

        public object at(int id)
        {
            return values[id];
        }
    }
}
