/*
 * Wraps BinaryReader with Java-style read methods. BinaryReader reads little-endian, so readInt
 * and readShort swap bytes to read big-endian values, and readUTF builds its big-endian length
 * prefix itself. mark and reset save and restore one stream position, which needs a seekable
 * stream.
 */
using System;
using System.IO;

using System.Text;

namespace Sybevo.EVLADEX.Jci
{
    public class DataInputStream : BinaryReader
    {
        private long markPosition;


        public DataInputStream(Stream input)
            : base(input)
        {
            markPosition = -1;
        }

        public DataInputStream(byte[] input)
            : base(new MemoryStream(input))
        { }




        public byte readUnsignedByte()
        {
            return ReadByte();
        }


        public sbyte readByte()
        {
            return ReadSByte();
        }


        public sbyte read()
        {
            return ReadSByte();
        }


        /// <summary>
        /// Example: bytes 00 00 01 02 come back from ReadInt32 as 0x02010000 and are swapped to
        /// 0x102, which is 258.
        /// </summary>
        public int readInt()
        {
            int v = ReadInt32();
            return ((v & 0xFF) << 24) +
                        ((v & 0xFF00) << 8) +
                        ((v & 0xFF0000) >> 8) +
                        ((v >> 24) & 0xFF);
        }


        public short readShort()
        {
            short v = ReadInt16();
            return (short)(((v >> 8) & 0xFF) + ((v << 8) & 0xFF00));
        }


        public string readUTF()
        {
            // The first byte is the high byte of the length; on a little-endian host, bytes 00 05
            // give a length of 5.
            sbyte a = ReadSByte(), b = ReadSByte();
            byte[] bytes = new byte[2] { (byte)b, (byte)a };
            int utflen = System.BitConverter.ToUInt16(bytes, 0);

            // The bytes are UTF-8, as DataOutputStream.writeUTF writes them.
            return Encoding.UTF8.GetString(ReadBytes(utflen));
        }


        public Boolean readBoolean()
        {
            return ReadBoolean();
        }


        public void read(sbyte[] buffer, int index, int count)
        {
            // Reads count bytes into buffer from position index on.
            byte[] buffBytes = new byte[count];
            Read(buffBytes, 0, count);

            for (int i = 0; i < buffBytes.Length; i++)
                buffer[index + i] = (sbyte)buffBytes[i];
        }


        public void read(sbyte[] buffer)
        {
            read(buffer, 0, buffer.Length);
        }


        public long available()
        {
            return BaseStream.Length - BaseStream.Position;
        }


        public void mark(int readlimit)
        {
            markPosition = BaseStream.Position;
        }


        /// <summary>
        /// The mark is cleared after one restore, so a second reset without a new mark leaves the
        /// position unchanged.
        /// </summary>
        public void reset()
        {
            if (markPosition != -1)
            {
                BaseStream.Position = markPosition;
                markPosition = -1;
            }
        }


        /// <summary>
        /// ReadBytes returns fewer bytes at the end of the stream, so the count is the number
        /// actually skipped; if it throws, buffBytes is never assigned and 0 is returned.
        /// </summary>
        public int skipBytes(int n)
        {
            byte[] buffBytes = null;
            try
            {
                buffBytes = ReadBytes(n);
            }
            catch (Exception)
            {
                return buffBytes == null ? 0 : buffBytes.Length;
            }
            return buffBytes.Length;
        }
    }
}
