using System;
using System.IO;
using System.Text;

namespace Sybevo.EVLADEX.Jci
{
    /// <summary>
    /// Writes big-endian values, Java style: the mirror of DataInputStream.
    /// </summary>
    public class DataOutputStream : BinaryWriter
    {
        public DataOutputStream(Stream output)
            : base(output)
        {
        }

        public void write(byte[] b)
        {
            Write(b);
        }

        public void write(byte[] b, int off, int len)
        {
            Write(b, off, len);
        }

        /// <summary>
        /// Writes the low eight bits of b as one byte.
        /// </summary>
        public void write(int b)
        {
            Write((byte)b);
        }

        public void writeByte(int v)
        {
            Write((byte)v);
        }

        public void writeShort(int v)
        {
            Write((byte)(v >> 8));
            Write((byte)v);
        }

        public void writeInt(int v)
        {
            Write((byte)(v >> 24));
            Write((byte)(v >> 16));
            Write((byte)(v >> 8));
            Write((byte)v);
        }

        /// <summary>
        /// A two-byte big-endian byte count, then the bytes; null is written as an empty string.
        /// </summary>
        public void writeUTF(string s)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(s ?? "");
            writeShort(bytes.Length);
            Write(bytes);
        }
    }
}
