using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml;
using com.sybevo.protocol;
using Sybevo.EVLADEX.GenericReader;
using Sybevo.EVLADEX.Jci;
using Xunit;
using Reader = Sybevo.EVLADEX.GenericReader.GenericReader;

namespace GenericReader.Tests
{
    public static class Harness
    {
        private static readonly string dir = Path.GetDirectoryName(typeof(JCI).Assembly.Location);

        /// <summary>
        /// The client reads its server's port from the copy of GenericReader.xml beside the program.
        /// </summary>
        public static void usePort(int port)
        {
            setting("JCI-Port", port.ToString());
        }

        /// <summary>Sets a key of the settings beside the program; null takes it out.</summary>
        public static void setting(string key, string value)
        {
            string file = Path.Combine(dir, "GenericReader.xml");
            XmlDocument x = new XmlDocument();
            x.Load(file);
            XmlElement e = x.DocumentElement[key];
            if (e != null)
                x.DocumentElement.RemoveChild(e);
            if (value != null)
                x.DocumentElement.AppendChild(x.CreateElement(key)).InnerText = value;
            x.Save(file);
        }

        /// <summary>
        /// Whether the action, run on a background thread of its own, ends within 5 s. One that
        /// does not is left running: Mono cannot abort it.
        /// </summary>
        public static bool ends(Action action)
        {
            Thread t = new Thread(() => { try { action(); } catch (Exception) { } }) { IsBackground = true };
            t.Start();
            return t.Join(5000);
        }

        public static void waitFor(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
                Thread.Sleep(100);
            Assert.True(done());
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
            Harness.usePort(((IPEndPoint)listener.LocalEndpoint).Port);
            // the splash's timer sets the reader up, which connects to the port of the settings
            canvas = new GenericReaderCanvas();
            reader = canvas.ppMIDlet;
            Assert.Equal("setup2", new DataInputStream(next()).readUTF());
        }

        public static void set(object o, string field, object value)
        {
            o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
        }

        /// <summary>A field of o, declared by its class or a base class.</summary>
        public static object get(object o, string field)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (f != null)
                    return f.GetValue(o);
            }
            throw new MissingFieldException(field);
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
            // a resumed session connects again; Dispose stops the listener
            try
            {
                while (true)
                    try { serve(client = listener.AcceptTcpClient()); } catch (IOException) { }
            }
            catch (Exception) { }
        }

        private void serve(TcpClient client)
        {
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
