using System;
using System.Collections.Generic;
using Sybevo.EVLADEX.Jci;
using System.Text;

namespace com.sybevo.protocol
{
    /** This class is the basis of the parser.  Each "structure" has a class,
     * which basically reads in its own data.
     */
    public abstract class IncomingMessage
    {

        public const sbyte M_RESPONSESETUP = 1;
        public const sbyte M_RESPONSELOADING = 2;
        public const sbyte M_RESPONSEMCSS = 3;
        public const sbyte M_MCSSITEM = 4;
        public const sbyte M_MCSSCOMP = 5;
        public const sbyte M_MCSSPAGE = 6;
        public const sbyte M_MCSSFONT = 7;
        public const sbyte M_PAGE = 8;
        public const sbyte M_REQUEST = 9;
        public const sbyte M_COMPONENT = 10;
        public const sbyte M_CALENDARCOMP = 11;
        public const sbyte M_CANVASCOMP = 12;
        public const sbyte M_CANVASITEM = 13;
        public const sbyte M_CHECKBOXCOMP = 14;
        public const sbyte M_MSTRING = 15;
        public const sbyte M_CONTENTPANEL = 16;
        public const sbyte M_IMAGECOMP = 17;
        public const sbyte M_IMAGEMAPCOMP = 18;
        public const sbyte M_RATEITCOMP = 19;
        public const sbyte M_SHAPECOMP = 20;
        public const sbyte M_SOUNDCOMP = 21;
        public const sbyte M_TABCOMP = 22;
        public const sbyte M_TABLECOMP = 23;
        public const sbyte M_TEXTCOMP = 24;
        public const sbyte M_TICKERCOMP = 25;
        public const sbyte M_USERINPUTCOMP = 26;
        public const sbyte M_VIDEOCOMP = 27;
        public const sbyte M_CAMERACOMP = 28;
        public const sbyte M_PAGEFOOTER = 29;
        public const sbyte M_PAGEMENU = 30;
        public const sbyte M_RESPONSEIMAGE = 31;
        public const sbyte M_RESPONSESOUND = 32;
        public const sbyte M_RESPONSEUPDATE = 33;
        public const sbyte M_UPDATETICKER = 34;
        public const sbyte M_UPDATETABLE = 35;
        public const sbyte M_UPDATEWORDLIST = 36;
        public const sbyte M_UPDATECANVAS = 37;
        public const sbyte M_UPDATECANVASITEM = 38;
        public const sbyte M_EVENTCLEANUP = 39;
        public const sbyte M_RESPONSEERROR = 40;
        public const sbyte M_EVENTSOUND = 41;
        public const sbyte M_EVENTVIBRATE = 42;
        public const sbyte M_EVENTWALLPAPER = 43;
        public const sbyte M_EVENTREFRESH = 44;
        public const sbyte M_EVENTREDIRECT = 45;
        public const sbyte M_EVENTLOCATION = 46;
        public const sbyte M_EVENTADDRESSBOOK = 47;
        public const sbyte M_WEBCOMP = 48;

        /// <summary>
        /// Wire types kept in the top three bits of each field's type byte; the low five bits hold
        /// the field ID.
        /// </summary>
        private const sbyte BYTE = 0;
        private const sbyte SHORT = 1;
        private const sbyte INT = 2;
        private const sbyte LONG = 3;
        private const sbyte ARRAY = 4;
        private const sbyte LIST = 5;
        private const sbyte STRING = 6;
        private const sbyte STRING_ARRAY = 7;


        /** the messageType will specify what kind of message we have
        * for example: response, header, whatever
        */
        private int _messageType;
        /** The DataInputStream should be a protobuf stream
        */
        protected DataInputStream _in;

        /** This is the meat of the type system.  Each type will essentially have a byte
        * which will contain the "type" of the individual parameter, along with an
        * id, so you can ignore unknown structures.  Types are broken into TWO categories:
        * simple and complex.  Simple is 0-5, and complex is 6-7.  Simple example of an
        * item is an int, and their treatment is exactly like JSON:
        *  a number is a number, easy.  Complex types are variable length binary objects
        * (in other words, STRING and ARRAY), and require a "length" prefix. Example
        * of a complex object is: 
        * 
        * class ContentPanel extends ContainerComponent {
        *   int _cim;   // Type 0
        *   int _nbItems; // Type 1
        *   Vector<Component> items;  // Type 7
        * } 
        * 
        * would be parsed as:
        *  IncomingMsgContentPanel per = new IncomingMsgContentPanel();
        *  while (_length > 0) {
        *     int type = readType();
        *     switch (type) {
        *        case 0: per._cim = readInt();
        *             break;
        *        case 1: per._nbItems = readInt();  // just drop the result, this is a variable
        *             per.items = new Vector<Component>();
        *             for (int i = 0; i < per._nbItems; i++)
        *                per.items[i] = Component.parseComponent(this);
        *             break;
        *        default: 
        *             unknownSkip();
        *             break;
        *      }
        *   }
        *
        * The per object has the bytes read in from the stream (see messageFactory for
        * definition of _type), the type is masked (0x1F) to get the "ID".
        * Then the read of the INT occurs.  Since we can skip unknown objects by
        * using the type byte, we don't need to strictly not the current
        * type of the object we are parsing.  This means you can use the SAME type
        * for more than one parameter.  We use this in the "id" of the outgoingmessage
        * class to specify an array of "id"s, as an example
        * 
        * Each object has to have a default "constructor", how else can we know the size?
        *
        * How about that list of List<T> items though?  Well, the list is a "type 7",
        * which means the first byte we read, the "type" of the item, will be the complex
        * type for # of items, then we will read that many types in off the stream.  Much
        * better
        */
        private int _type;

        /** _length is the number of bytes in the object we are parsing, this is used for
        * skipping
        */
        protected int _length;

        /** A large length is simply just a prefix to be on the wire at more bytes
        */
        private bool _large;

        /** Used to store all the raw bytes of this message.
     */
        private sbyte[] bufferArray;

        /** abstract definition of reading
        */
        public abstract void read();

        public sbyte[] getBuffer()
        {
            return this.bufferArray;
        }
        /** Constructor.  We could do some more zeroing of variables in here
        */
        protected IncomingMessage(DataInputStream in_, int type, bool large)
        {
            _messageType = type;
            _in = in_;

            // read all of the data in, because we need the whole object to calculate length
            _in.mark((int)_in.available() + 1);

            this.bufferArray = new sbyte[_in.available()];
            _in.read(this.bufferArray);
            _in.reset();

            _large = large;
            if (_large)
            {
                // Large messages carry a 4-byte length prefix, others a 2-byte one; getLength adds
                // that prefix back.
                _length = _in.readInt();
            }
            else
            {
                _length = _in.readShort();
            }
        }

        /** Since we know the length, and don't know the size of the length varients, we
        * can just send back the entire length of the object (the +2 is to include the
        * length!
        */
        public int getLength()
        {
            // Whole size on the wire, e.g. a body of 30 with a short prefix gives 32. Parents
            // subtract this from their own remaining length.
            return _length + (_large ? 4 : 2);
        }

        // Used to check what we got for msgType
        public Int32 getMessageType()
        {
            return _messageType;
        }

        //------------internal methods for reading-----------------

        protected Int32 readType()
        {
            // Stores the full byte so the typed readers can check the wire type in its top three
            // bits.
            _type = rawByte();
            return _type & 0x1F;
        }

        /// <summary>
        /// Returns the whole byte unmasked, for reading the kind of an embedded message.
        /// </summary>
        protected Int32 readMsgType()
        {
            _type = rawByte();
            return (_type);
        }

        /// <summary>
        /// Each typed reader rejects a field whose wire type does not match, so a wrong field
        /// layout stops parsing with an exception and no silent misread.
        /// </summary>
        protected Int32 readInt()
        {
            if (getPrimitiveType() != INT)
            {
                throw new Exception("type (" + _type + ")is not an integer!");
            }
            return readRawVarint32();
        }

        protected Int32 readSInt()
        {
            if (getPrimitiveType() != INT)
            {
                throw new Exception("type (" + _type + ")is not an integer!");
            }

            // Signed values use zigzag coding: 0, 1, 2, 3 on the wire become 0, -1, 1, -2.
            return decodeZigZag32(readRawVarint32());
        }

        protected Int16 readShort()
        {
            if (getPrimitiveType() != SHORT)
            {
                throw new Exception("type (" + _type + ")is not a short!");

            }
            // The value is cast down to 16 bits, so anything above the short range wraps.
            return (short)readRawVarint32();
        }

        protected Int16 readSShort()
        {
            if (getPrimitiveType() != SHORT)
            {
                throw new Exception("type (" + _type + ")is not a short!");

            }
            return (short)decodeZigZag32(readRawVarint32());
        }

        protected Int64 readLong()
        {
            if (getPrimitiveType() != LONG)
            {
                throw new Exception("type (" + _type + ")is not a long!");
            }

            return readRawVarint64();
        }

        protected Int64 readSLong()
        {
            if (getPrimitiveType() != LONG)
            {
                throw new ApplicationException("type (" + _type + ")is not a long!");
            }

            return decodeZigZag64(readRawVarint64());

        }

        protected String readString()
        {
            if (getPrimitiveType() != STRING)
            {
                throw new Exception("type (" + _type + ")is not a String!");
            }
            return rawString();
        }

        protected bool readBool()
        {
            if (getPrimitiveType() != BYTE)
            {
                throw new Exception("type (" + _type + ")is not a boolean!");
            }
            // Any nonzero byte means true.
            return (rawByte() != 0);
        }

        protected bool readBoolean()
        {
            return readBool();
        }

        protected sbyte readSbyte()
        {
            if (getPrimitiveType() != BYTE)
            {
                throw new Exception("type (" + _type + ")is not a byte!");
            }

            return rawByte();
        }

        protected sbyte[] readSbyteArray()
        {
            if (getPrimitiveType() != ARRAY)
            {
                throw new Exception("type (" + _type + ")is not a byte array!");
            }
            return readDataByteArray();
        }

        protected Int16[] readShortArray()
        {
            if (getPrimitiveType() != ARRAY)
            {
                throw new Exception("type (" + _type + ")is not a short array!");
            }

            Int32 length = readLength();
            Int16[] retArray = new Int16[length];
            for (Int32 i = 0; i < retArray.Length; i++)
            {
                retArray[i] = (short)readRawVarint32();
            }
            return retArray;
        }

        protected Int16[] readSShortArray()
        {
            if (getPrimitiveType() != ARRAY)
            {
                throw new Exception("type (" + _type + ")is not a short array!");
            }

            Int32 length = readLength();
            Int16[] retArray = new Int16[length];
            for (Int32 i = 0; i < retArray.Length; i++)
            {
                retArray[i] = (short)decodeZigZag32(readRawVarint32());
            }

            return retArray;
        }

        protected Int32[] readIntArray()
        {
            if (getPrimitiveType() != ARRAY)
            {
                throw new Exception("type (" + _type + ")is not a int array!");
            }

            Int32 length = readLength();
            Int32[] retArray = new Int32[length];
            for (Int32 i = 0; i < retArray.Length; i++)
            {
                retArray[i] = readRawVarint32();
            }

            return retArray;
        }

        protected Int32[] readSIntArray()
        {
            if (getPrimitiveType() != ARRAY)
            {
                throw new Exception("type (" + _type + ")is not a int array!");
            }

            Int32 length = readLength();
            Int32[] retArray = new Int32[length];
            for (Int32 i = 0; i < retArray.Length; i++)
            {
                retArray[i] = decodeZigZag32(readRawVarint32());
            }

            return retArray;
        }

        protected string[] readStringArray()
        {
            if (getPrimitiveType() != STRING_ARRAY)
            {
                throw new Exception("type (" + _type + ")is not a String array!");

            }
            int length = readLength();
            string[] retArray = new string[length];
            for (int i = 0; i < length; i++)
            {
                retArray[i] = this.rawString();
            }

            return retArray;
        }

        protected Int32 readNbItems()
        {
            if (getPrimitiveType() != LIST)
            {
                throw new Exception("type (" + _type + ")is not a list!");
            }

            return readLength();

        }

        /// <summary>
        /// Consumes a field of any wire type so unknown IDs can be passed over and the rest of the
        /// message still parses.
        /// </summary>
        protected void unknownSkip()
        {
            switch (getPrimitiveType())
            {
                case BYTE:
                    readSbyte();
                    break;
                case SHORT:
                    readShort();
                    break;
                case INT:
                    readInt();
                    break;
                case LONG:
                    readLong();
                    break;
                case STRING:
                    readString();
                    break;
                case ARRAY:
                    {
                        Int32 length = readLength();
                        for (Int32 i = 0; i < length; i++)
                        {
                            readRawVarint32();
                        }
                        break;
                    }
                case LIST:
                    {
                        Int32 nbitems = readLength();
                        // A skipped list is counted by bytes, not items, so its length goes
                        // straight off the remaining count.
                        _length -= nbitems;
                        _in.skipBytes(nbitems);
                        break;
                    }
                case STRING_ARRAY:
                    {
                        int length = readLength();
                        for (int i = 0; i < length; i++)
                        {
                            this.rawString();
                        }
                        break;
                    }
                default:
                    // Reports the wire type, the top three bits, not the field ID.
                    throw new Exception("Unknown type to skip " + (_type >> 5));
            }
        }
        //------------Raw read methods in order to keep compliance with GTalk readings------------

        private String rawString()
        {
            sbyte[] dataByteArray = readDataByteArray();
            return convertUTF(dataByteArray);
        }

        private sbyte[] readDataByteArray()
        {
            Int32 length = readLength();
            sbyte[] buffer = new sbyte[length];
            // Remaining length is reduced by hand because _in.read bypasses rawByte, which does
            // the counting for single bytes.
            _length -= length;
            _in.read(buffer);
            return buffer;
        }

        private Int32 readLength()
        {
            Int32 length = readRawVarint32();
            // every counted item takes at least one byte, so a length can never exceed what is left
            if (length < 0 || length > _length)
            {
                throw new Exception("type (" + _type + ") has an invalid length: " + length);
            }
            return length;
        }

        /** Ugh, TCPconnection readUVarint32 didn't work in these cases, re-write it here...
        */
        private Int32 readRawVarint32()
        {
            // Little-endian base-128 varint: each byte gives seven bits and a set top bit (a
            // negative sbyte) means more follow, e.g. bytes 0xAC 0x02 give 300.
            Int32 result = 0;
            Int32 shift = 0;
            sbyte b;
            do
            {
                b = rawByte();
                result |= ((b & 0x7f) << shift);
                shift += 7;
            } while (b < 0);
            return result;
        }

        private Int64 readRawVarint64()
        {
            Int64 result = 0;
            Int32 shift = 0;
            sbyte b;
            do
            {
                b = rawByte();
                result |= ((long)(b & 0x7f)) << shift;
                shift += 7;
            } while (b < 0);

            return result;
        }

        //aux functions from io.protocol.Codec.  use them instead of the variant ones.
        public static long decodeZigZag64(long n)
        {
            return (long)((ulong)n >> 1) ^ (-(n & 1));
        }

        public static int decodeZigZag32(int n)
        {
            return (int)((uint)n >> 1) ^ (-(n & 1));
        }

        /// <summary>
        /// Every single-byte read goes through here so _length stays equal to the bytes left in
        /// this message.
        /// </summary>
        private sbyte rawByte()
        {
            _length--;
            return _in.readByte();
        }

        //------------helper methods--------------------

        private Int32 getPrimitiveType()
        {
            return (_type >> 5) & 0x07;
        }

        private String convertUTF(sbyte[] buf)
        {
            // Decodes one- to four-byte UTF-8 sequences, four-byte ones as a surrogate pair; a
            // byte that starts none of them is a format error.
            StringBuilder ret = new StringBuilder(buf.Length >> 3);
            try
            {
                for (Int32 i = 0; i < buf.Length;)
                {
                    if ((buf[i] & 0x80) == 0)
                    {
                        ret.Append((char)(buf[i++] & 0xff));
                    }
                    else if ((buf[i] & 0xE0) == 0xC0)
                    {
                        ret.Append((char)(((buf[i++] & 0x1F) << 6) | (buf[i++] & 0x3F)));

                    }
                    else if ((buf[i] & 0xF0) == 0xE0)
                    {
                        ret.Append((char)(((buf[i++] & 0x0F) << 12) |
                          ((buf[i++] & 0x3F) << 6) | (buf[i++] & 0x3F)));

                    }
                    else if ((buf[i] & 0xF8) == 0xF0)
                    {
                        ret.Append(Char.ConvertFromUtf32(((buf[i++] & 0x07) << 18) | ((buf[i++] & 0x3F) << 12) |
                          ((buf[i++] & 0x3F) << 6) | (buf[i++] & 0x3F)));
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
            }
            catch (Exception)
            {
                // A sequence cut off at the end of the buffer runs past its bounds and surfaces
                // here as a format error.
                throw new Exception("type String was not formated correctly");
            }
            return ret.ToString();
        }
    }
}
