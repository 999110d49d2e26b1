using System;
using System.IO;
using System.Text;

namespace com.sybevo.protocol
{
    /// <summary>
    /// Base of every client message, written in the form IncomingMessage reads: a type byte, a
    /// big-endian body length (two bytes, four when large), then tagged fields. Each tag byte is
    /// (wireType &lt;&lt; 5) | id; numbers are base-128 varints of at most five bytes.
    /// </summary>
    public abstract class OutgoingMessage
    {
        private const int BYTE = 0;
        private const int SHORT = 1;
        private const int INT = 2;
        private const int ARRAY = 4;
        private const int LIST = 5;
        private const int STRING = 6;
        private const int STRING_ARRAY = 7;

        private readonly sbyte _type;
        private readonly bool _large;
        private readonly MemoryStream _body = new MemoryStream();

        protected OutgoingMessage(sbyte type, bool large)
        {
            _type = type;
            _large = large;
        }

        protected void writeSbyte(sbyte tag, sbyte v)
        {
            writeTag(BYTE, tag);
            _body.WriteByte((byte)v);
        }

        protected void writeBool(sbyte tag, bool v)
        {
            writeSbyte(tag, (sbyte)(v ? 1 : 0));
        }

        protected void writeShort(sbyte tag, short v)
        {
            writeTag(SHORT, tag);
            writeVarint(v);
        }

        protected void writeInt(sbyte tag, int v)
        {
            writeTag(INT, tag);
            writeVarint(v);
        }

        /// <summary>
        /// Zigzag coded: 0, -1, 1, -2 go on the wire as 0, 1, 2, 3.
        /// </summary>
        protected void writeSInt(sbyte tag, int v)
        {
            writeTag(INT, tag);
            writeVarint((v << 1) ^ (v >> 31));
        }

        protected void writeString(sbyte tag, string v)
        {
            writeTag(STRING, tag);
            writeBytes(Encoding.UTF8.GetBytes(v));
        }

        protected void writeSbyteArray(sbyte tag, sbyte[] v)
        {
            writeTag(ARRAY, tag);
            writeBytes((byte[])(Array)v);
        }

        protected void writeShortArray(sbyte tag, short[] v)
        {
            writeTag(ARRAY, tag);
            writeVarint(v.Length);
            foreach (short s in v)
                writeVarint(s);
        }

        protected void writeIntArray(sbyte tag, int[] v)
        {
            writeTag(ARRAY, tag);
            writeVarint(v.Length);
            foreach (int i in v)
                writeVarint(i);
        }

        protected void writeStringArray(sbyte tag, string[] v)
        {
            writeTag(STRING_ARRAY, tag);
            writeVarint(v.Length);
            foreach (string s in v)
                writeBytes(Encoding.UTF8.GetBytes(s ?? ""));
        }

        /// <summary>
        /// Starts a list of count embedded messages; each follows through writeMessageType.
        /// </summary>
        protected void writeList(sbyte tag, int count)
        {
            writeTag(LIST, tag);
            writeVarint(count);
        }

        protected void writeMessageType(OutgoingMessage item)
        {
            byte[] m = item.getMessage();
            _body.Write(m, 0, m.Length);
        }

        public byte[] getMessage()
        {
            int len = (int)_body.Length;
            MemoryStream ms = new MemoryStream(len + 5);
            ms.WriteByte((byte)_type);
            if (_large)
            {
                ms.WriteByte((byte)(len >> 24));
                ms.WriteByte((byte)(len >> 16));
            }
            ms.WriteByte((byte)(len >> 8));
            ms.WriteByte((byte)len);
            _body.WriteTo(ms);
            return ms.ToArray();
        }

        /// <summary>
        /// The whole size on the wire, header included: an empty message is 3 bytes (5 when large).
        /// </summary>
        public int size()
        {
            return (int)_body.Length + (_large ? 5 : 3);
        }

        private void writeTag(int wireType, sbyte tag)
        {
            _body.WriteByte((byte)((wireType << 5) | (tag & 0x1F)));
        }

        private void writeBytes(byte[] b)
        {
            writeVarint(b.Length);
            _body.Write(b, 0, b.Length);
        }

        private void writeVarint(int v)
        {
            uint u = (uint)v;
            while (u >= 0x80)
            {
                _body.WriteByte((byte)(u | 0x80));
                u >>= 7;
            }
            _body.WriteByte((byte)u);
        }
    }
}
