// Part of the stand-in content server (see JciServer.cs, which describes the site file).
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;
using com.sybevo.protocol;
using Sybevo.EVLADEX.Jci;

namespace JciServer
{
    /// <summary>
    /// The site file: its replies, written as messages through the program's OutgoingMessage.
    /// </summary>
    class Site
    {
        private readonly XmlElement root;
        private readonly string dir;

        public Site(string file)
        {
            XmlDocument x = new XmlDocument();
            x.Load(file);
            root = x.DocumentElement;
            dir = Path.GetDirectoryName(Path.GetFullPath(file));
            // every reply is written once here, so a mistake in the file shows at the start
            foreach (XmlNode n in root.ChildNodes)
                if (n.Name == "image")
                    image(int.Parse(((XmlElement)n).GetAttribute("id")));
                else if (n is XmlElement)
                    messages((XmlElement)n, 0, 0);
        }

        /// <summary>
        /// The first element with this name whose attribute equals value (any, when attr is null).
        /// </summary>
        public XmlElement find(string name, string attr, int value)
        {
            foreach (XmlNode n in root.ChildNodes)
                if (n is XmlElement && n.Name == name && (attr == null || ((XmlElement)n).GetAttribute(attr) == value.ToString()))
                    return (XmlElement)n;
            return null;
        }

        /// <summary>
        /// The file an image element names in attr ("file", or "sel" for the selected picture).
        /// </summary>
        public byte[] image(int id, string attr = "file")
        {
            XmlElement e = find("image", "id", id);
            return e == null || e.GetAttribute(attr) == "" ? null : File.ReadAllBytes(Path.Combine(dir, e.GetAttribute(attr)));
        }

        /// <summary>
        /// Each message of the element, encoded; width and height stand for $width and $height.
        /// </summary>
        public ArrayList messages(XmlElement e, int width, int height)
        {
            ArrayList list = new ArrayList();
            foreach (XmlElement m in e.GetElementsByTagName("m"))
                if (m.ParentNode == e)
                    list.Add(message(m, width, height).getMessage());
            return list;
        }

        private SiteMessage message(XmlElement m, int width, int height)
        {
            string t = m.GetAttribute("type");
            int type;
            FieldInfo named = typeof(IncomingMessage).GetField("M_" + t.ToUpperInvariant());
            if (!int.TryParse(t, out type) && named == null)
                throw new ApplicationException("no message type " + t);
            if (named != null)
                type = Convert.ToInt32(named.GetValue(null));
            // an empty message through the program's own factory gives the class, and its length prefix
            IncomingMessage proto = IncomingMessageFactory.parseMessage(new DataInputStream(new MemoryStream(new byte[] { (byte)type, 0, 0, 0, 0 })));
            SiteMessage msg = new SiteMessage(type, proto.getLength() == 4);
            foreach (XmlNode n in m.ChildNodes)
            {
                XmlElement f = n as XmlElement;
                if (f == null)
                    continue;
                int id = fieldId(proto.GetType(), f.GetAttribute("id"));
                string v = f.InnerText.Trim();
                switch (f.Name)
                {
                    case "byte": msg.Byte(id, number(v, width, height)); break;
                    case "bool": msg.Bool(id, v == "true" || v == "1"); break;
                    case "short": msg.Short(id, number(v, width, height)); break;
                    case "int": msg.Int(id, number(v, width, height)); break;
                    case "sint": msg.SInt(id, number(v, width, height)); break;
                    case "string": msg.Str(id, f.InnerText); break;
                    case "bytes": msg.Bytes(id, f.HasAttribute("file") ? File.ReadAllBytes(Path.Combine(dir, f.GetAttribute("file"))) : hex(v)); break;
                    case "shorts": msg.Shorts(id, numbers(v, width, height)); break;
                    case "ints": msg.Ints(id, numbers(v, width, height)); break;
                    case "sints": msg.SInts(id, numbers(v, width, height)); break;
                    case "strings":
                        ArrayList s = new ArrayList();
                        foreach (XmlElement x in f.GetElementsByTagName("s"))
                            s.Add(x.InnerText);
                        msg.Strs(id, (string[])s.ToArray(typeof(string)));
                        break;
                    case "list":
                        ArrayList items = new ArrayList();
                        foreach (XmlNode x in f.ChildNodes)
                            if (x is XmlElement)
                                items.Add(message((XmlElement)x, width, height));
                        msg.List(id, (SiteMessage[])items.ToArray(typeof(SiteMessage)));
                        break;
                    default:
                        throw new ApplicationException("unknown field kind <" + f.Name + ">");
                }
            }
            return msg;
        }

        private static int fieldId(Type c, string name)
        {
            int id;
            if (int.TryParse(name, out id))
                return id;
            FieldInfo f = c.GetField("T_" + name.ToUpperInvariant(), BindingFlags.NonPublic | BindingFlags.Static);
            if (f == null)
                throw new ApplicationException(c.Name + " has no field " + name);
            return Convert.ToInt32(f.GetValue(null));
        }

        private static int number(string v, int width, int height)
        {
            if (v == "$width")
                return width;
            if (v == "$height")
                return height;
            return v.StartsWith("0x") ? Convert.ToInt32(v.Substring(2), 16) : int.Parse(v);
        }

        private static int[] numbers(string v, int width, int height)
        {
            string[] parts = v.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            return Array.ConvertAll(parts, p => number(p, width, height));
        }

        private static byte[] hex(string v)
        {
            v = v.Replace(" ", "");
            byte[] b = new byte[v.Length / 2];
            for (int i = 0; i < b.Length; i++)
                b[i] = Convert.ToByte(v.Substring(2 * i, 2), 16);
            return b;
        }
    }

    /// <summary>
    /// A message of any type, its fields written through the program's own OutgoingMessage.
    /// </summary>
    class SiteMessage : OutgoingMessage
    {
        public SiteMessage(int type, bool large) : base((sbyte)type, large) { }
        public SiteMessage Byte(int tag, int v) { writeSbyte((sbyte)tag, (sbyte)v); return this; }
        public SiteMessage Bool(int tag, bool v) { writeBool((sbyte)tag, v); return this; }
        public SiteMessage Short(int tag, int v) { writeShort((sbyte)tag, (short)v); return this; }
        public SiteMessage Int(int tag, int v) { writeInt((sbyte)tag, v); return this; }
        public SiteMessage SInt(int tag, int v) { writeSInt((sbyte)tag, v); return this; }
        public SiteMessage Str(int tag, string v) { writeString((sbyte)tag, v); return this; }
        public SiteMessage Bytes(int tag, byte[] v) { writeSbyteArray((sbyte)tag, (sbyte[])(Array)v); return this; }
        public SiteMessage Shorts(int tag, int[] v) { writeShortArray((sbyte)tag, Array.ConvertAll(v, i => (short)i)); return this; }
        public SiteMessage Ints(int tag, int[] v) { writeIntArray((sbyte)tag, v); return this; }
        // zigzag coded, as IncomingMessage.readSIntArray reads them
        public SiteMessage SInts(int tag, int[] v) { writeIntArray((sbyte)tag, Array.ConvertAll(v, i => (i << 1) ^ (i >> 31))); return this; }
        public SiteMessage Strs(int tag, string[] v) { writeStringArray((sbyte)tag, v); return this; }
        public SiteMessage List(int tag, SiteMessage[] items)
        {
            writeList((sbyte)tag, items.Length);
            foreach (SiteMessage m in items)
                writeMessageType(m);
            return this;
        }
    }
}
