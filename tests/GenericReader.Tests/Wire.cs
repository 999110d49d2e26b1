using System.IO;
using com.sybevo.protocol;
using Sybevo.EVLADEX.Jci;

namespace GenericReader.Tests
{
    /// <summary>
    /// A message of any type whose fields a test writes through the program's own OutgoingMessage.
    /// </summary>
    public class Msg : OutgoingMessage
    {
        public Msg(int type, bool large = false) : base((sbyte)type, large) { }
        /// <summary>
        /// Tags and values are narrowed to sbyte unchecked, so anything outside -128..127 wraps,
        /// e.g. 200 becomes -56.
        /// </summary>
        public Msg Byte(int tag, int v) { writeSbyte((sbyte)tag, (sbyte)v); return this; }
        public Msg Bool(int tag, bool v) { writeBool((sbyte)tag, v); return this; }
        public Msg Short(int tag, int v) { writeShort((sbyte)tag, (short)v); return this; }
        public Msg Int(int tag, int v) { writeInt((sbyte)tag, v); return this; }
        public Msg SInt(int tag, int v) { writeSInt((sbyte)tag, v); return this; }
        public Msg Str(int tag, string v) { writeString((sbyte)tag, v); return this; }
        /// <summary>
        /// C# rejects a direct byte[] to sbyte[] cast, so this goes through System.Array and the
        /// runtime reinterprets the same one-byte elements without copying.
        /// </summary>
        public Msg Bytes(int tag, byte[] v) { writeSbyteArray((sbyte)tag, (sbyte[])(System.Array)v); return this; }
        public Msg Shorts(int tag, params short[] v) { writeShortArray((sbyte)tag, v); return this; }
        public Msg Ints(int tag, params int[] v) { writeIntArray((sbyte)tag, v); return this; }
        public Msg Strs(int tag, params string[] v) { writeStringArray((sbyte)tag, v); return this; }
        public Msg List(int tag, params Msg[] items)
        {
            // The item count is written before the items it describes.
            writeList((sbyte)tag, items.Length);
            foreach (Msg m in items) writeMessageType(m);
            return this;
        }

        /// <summary>Reads the message back the way the client reads a server frame.</summary>
        public IncomingMessage Parse()
        {
            return IncomingMessageFactory.parseMessage(new DataInputStream(new MemoryStream(getMessage())));
        }
    }
}
