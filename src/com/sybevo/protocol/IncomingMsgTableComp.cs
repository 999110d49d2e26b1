/*
 * Parses a table component message. The read method walks tagged fields until _length is used up:
 * row and column counts, extra space, the grid flag, delay, header id, header and body string
 * arrays, row colours and alignments, and one embedded request parsed by its own message object.
 * Unknown tags are skipped, getters return the stored values and arrays directly, and toString
 * lists the fields.
 */
using System;
using System.Text;
using Sybevo.EVLADEX.Jci;

namespace com.sybevo.protocol
{
    public class IncomingMsgTableComp : IncomingMessage
    {

        /// <summary>
        /// Tag numbers 1 to 11 identify the fields in the stream; read dispatches on them.
        /// </summary>
        private const SByte T_NUMROWS = 1;
        private const SByte T_NUMCOLUMNS = 2;
        private const SByte T_EXTRASPACE = 3;
        private const SByte T_USESGRID = 4;
        private const SByte T_DELAY = 5;
        private const SByte T_HEADERCID = 6;
        private const SByte T_HEADERTEXT = 7;
        private const SByte T_BODYTEXT = 8;
        private const SByte T_ROWCOLOR = 9;
        private const SByte T_ROWALIGNMENT = 10;
        private const SByte T_FIREREQUEST = 11;

        private SByte _numRows;

        private SByte _numColumns;

        private SByte _extraSpace;

        /// <summary>
        /// Defaults kept when a tag is absent: grid on, delay -1 and header id -123.
        /// </summary>
        private bool _usesGrid = true;

        private Int16 _delay = -1;

        private Int32 _headerCid = -123;

        private String[] _headerText;

        private String[] _bodyText;

        private Int32[] _rowColor;

        private SByte[] _rowAlignment;

        /// <summary>
        /// Set only by a T_FIREREQUEST tag; null otherwise.
        /// </summary>
        private IncomingMsgRequest _fireRequest;

        public IncomingMsgTableComp(DataInputStream _in, Int32 type)
            : base(_in, type, false){

        }

        public override void read()
        {
            while (_length > 0)
            {
                Int32 t = readType();
                // Each case stores one field, and a repeated tag overwrites the earlier value or
                // replaces the whole array.
                switch (t)
                {
                    case T_NUMROWS:
                        _numRows = readSbyte();
                        break;

                    case T_NUMCOLUMNS:
                        _numColumns = readSbyte();
                        break;

                    case T_EXTRASPACE:
                        _extraSpace = readSbyte();
                        break;

                    case T_USESGRID:
                        _usesGrid = readBool();
                        break;

                    case T_DELAY:
                        _delay = readShort();
                        break;

                    case T_HEADERCID:
                        _headerCid = readInt();
                        break;

                    case T_HEADERTEXT:
                        _headerText = readStringArray();
                        break;

                    case T_BODYTEXT:
                        _bodyText = readStringArray();
                        break;

                    case T_ROWCOLOR:
                        _rowColor = readSIntArray();
                        break;

                    case T_ROWALIGNMENT:
                        _rowAlignment = readSbyteArray();
                        break;

                    case T_FIREREQUEST:
                        // The embedded request must come as exactly one item of type M_REQUEST.
                        // Any other count or type throws ApplicationException with the value
                        // found, which ends the read.
                        Int32 items = readNbItems();
                        if (items != 1)
                        {
                            throw new System.ApplicationException("(T_FIREREQUEST):Invalid number of items (" + items + ")");
                        }
                        Int32 msgtype = readMsgType();
                        if (msgtype != M_REQUEST)
                        {
                            throw new ApplicationException("Invalid embedded type: REQUEST  " + msgtype);
                        }
                        // The request reads from the same stream through its own object, so its
                        // length is taken off this message's _length here. Without that, _length
                        // would still include those bytes after they are consumed.
                        _fireRequest = new IncomingMsgRequest(_in, M_REQUEST);
                        _length -= _fireRequest.getLength();
                        _fireRequest.read();
                        break;

                    default:
                        unknownSkip();
                        break;
                }
            }
        }

        public SByte getNumrows()
        {
            return _numRows;
        }

        public SByte getNumcolumns()
        {
            return _numColumns;
        }

        public SByte getExtraspace()
        {
            return _extraSpace;
        }

        public bool getUsesgrid()
        {
            return _usesGrid;
        }

        public Int16 getDelay()
        {
            return _delay;
        }

        public Int32 getHeadercid()
        {
            return _headerCid;
        }

        /// <summary>
        /// Returns the stored array itself, so changes made by the caller show up in this message.
        /// </summary>
        public String[] getHeadertext()
        {
            return _headerText;
        }

        public String[] getBodytext()
        {
            return _bodyText;
        }

        public Int32[] getRowcolor()
        {
            return _rowColor;
        }

        public SByte[] getRowalignment()
        {
            return _rowAlignment;
        }

        public IncomingMsgRequest getFirerequest()
        {
            return _fireRequest;
        }

        /// <summary>
        /// Declared with new, so it hides any base toString rather than overriding it; each field
        /// is written as name=value, comma-separated.
        /// </summary>
        public new String toString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("TableComp:{");
            sb.Append("numRows=");
            sb.Append(_numRows);
            sb.Append(",");
            sb.Append("numColumns=");
            sb.Append(_numColumns);
            sb.Append(",");
            sb.Append("extraSpace=");
            sb.Append(_extraSpace);
            sb.Append(",");
            sb.Append("usesGrid=");
            sb.Append(_usesGrid);
            sb.Append(",");
            sb.Append("delay=");
            sb.Append(_delay);
            sb.Append(",");
            sb.Append("headerCid=");
            sb.Append(_headerCid);
            sb.Append(",");
            sb.Append("headerText=");
            sb.Append(_headerText);
            sb.Append(",");
            sb.Append("bodyText=");
            sb.Append(_bodyText);
            sb.Append(",");
            sb.Append("rowColor=");
            sb.Append(_rowColor);
            sb.Append(",");
            sb.Append("rowAlignment=");
            sb.Append(_rowAlignment);
            sb.Append(",");
            sb.Append("fireRequest=");
            sb.Append(_fireRequest);
            sb.Append("} ");
            return sb.ToString();
        }
    }
}
