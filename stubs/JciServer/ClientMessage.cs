// Part of the stand-in content server (see JciServer.cs): reads a message the client sent.
using System;
using System.Collections;
using System.Reflection;
using com.sybevo.protocol;
using Sybevo.EVLADEX.Jci;

namespace JciServer
{
    /// <summary>
    /// A client message read field by field through the program's IncomingMessage readers. Names
    /// come from the program itself: the message name from its OutgoingMessageFactory method
    /// (mk_RequestPage gives RequestPage) and each field name from the T_ constant of the message
    /// class, lower case (T_PAGEID gives pageid).
    /// </summary>
    class ClientMessage : IncomingMessage
    {
        private static readonly Type[] classes = new Type[256];
        private static readonly string[] names = new string[256];
        private static readonly bool[] large = new bool[256];

        // What a tag's wire type does not tell: these integers are zigzag coded, these arrays raw bytes.
        private static readonly string[] SIGNED = { "RequestPage.contentint", "Location.latitude", "Location.longitude" };
        private static readonly string[] RAW = { "Camera.data" };

        private readonly ArrayList keys = new ArrayList();
        private readonly ArrayList values = new ArrayList();

        static ClientMessage()
        {
            foreach (MethodInfo mk in typeof(OutgoingMessageFactory).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                OutgoingMessage o = (OutgoingMessage)mk.Invoke(null, null);
                int type = o.getMessage()[0];
                classes[type] = o.GetType();
                names[type] = mk.Name.Substring(3);
                large[type] = o.size() == 5;
            }
        }

        private ClientMessage(DataInputStream d, int type) : base(d, type, large[type])
        {
        }

        /// <summary>
        /// Reads a message type byte and the message after it.
        /// </summary>
        public static ClientMessage parse(DataInputStream d)
        {
            ClientMessage m = new ClientMessage(d, d.readUnsignedByte());
            m.read();
            return m;
        }

        public string getName()
        {
            return names[getMessageType()] ?? "Message" + getMessageType();
        }

        public bool has(string field)
        {
            return keys.Contains(field);
        }

        /// <summary>
        /// A number field, 0 when the client left it out (it leaves out zeros).
        /// </summary>
        public int getInt(string field)
        {
            return has(field) ? Convert.ToInt32(values[keys.IndexOf(field)]) : 0;
        }

        public ArrayList getList(string field)
        {
            return has(field) ? (ArrayList)values[keys.IndexOf(field)] : new ArrayList();
        }

        public override void read()
        {
            while (_length > 0)
            {
                int tag = readMsgType();
                string field = fieldName(tag & 0x1F);
                string full = getName() + "." + field;
                object v;
                switch ((tag >> 5) & 7)
                {
                    case 0: v = readSbyte(); break;
                    case 1: v = readShort(); break;
                    case 2: v = Array.IndexOf(SIGNED, full) >= 0 ? readSInt() : readInt(); break;
                    case 4: v = Array.IndexOf(RAW, full) >= 0 ? (object)readSbyteArray() : readIntArray(); break;
                    case 5: v = readList(); break;
                    case 6: v = readString(); break;
                    case 7: v = readStringArray(); break;
                    default: unknownSkip(); continue;
                }
                keys.Add(field);
                values.Add(v);
            }
        }

        private ArrayList readList()
        {
            ArrayList items = new ArrayList();
            for (int n = readNbItems(); n > 0; n--)
            {
                ClientMessage item = new ClientMessage(_in, readMsgType());
                _length -= item.getLength();
                item.read();
                items.Add(item);
            }
            return items;
        }

        private string fieldName(int id)
        {
            Type c = classes[getMessageType()];
            if (c != null)
                foreach (FieldInfo f in c.GetFields(BindingFlags.NonPublic | BindingFlags.Static))
                    if (f.IsLiteral && f.Name.StartsWith("T_") && Convert.ToInt32(f.GetValue(null)) == id)
                        return f.Name.Substring(2).ToLowerInvariant();
            return "field" + id;
        }

        /// <summary>
        /// One line: the name, then name=value for each field; byte arrays show their size, long
        /// arrays their length.
        /// </summary>
        public override string ToString()
        {
            string s = getName();
            for (int i = 0; i < keys.Count; i++)
                s += " " + keys[i] + "=" + show(values[i]);
            return s;
        }

        private static string show(object v)
        {
            if (v is sbyte[])
                return ((sbyte[])v).Length + " bytes";
            if (v is ICollection && ((ICollection)v).Count > 12)
                return ((ICollection)v).Count + " values";
            if (v is ICollection)
            {
                ArrayList parts = new ArrayList();
                foreach (object o in (ICollection)v)
                    parts.Add(show(o));
                return "[" + string.Join(", ", (string[])parts.ToArray(typeof(string))) + "]";
            }
            return Convert.ToString(v);
        }
    }
}
