/*
 * Parses a text component from a tagged message stream: nice text as embedded MSTRING messages,
 * plain text, a group id and one selection request. read loops while _length is positive. Each
 * embedded message is type-checked and its length is deducted from _length before it is read, and
 * unknown tags are skipped.
 */
namespace com.sybevo.protocol
{
    public class IncomingMsgTextComp : IncomingMessage
    {
        /// <summary>
        /// Tags 1 to 4 as returned by readType.
        /// </summary>
        private const sbyte T_NICETEXT = 1;
        private const sbyte T_TEXT = 2;
        private const sbyte T_GROUPID = 3;
        private const sbyte T_SELECT = 4;

        private IncomingMsgMString[] _niceText;
        private string _text;
        private IncomingMsgRequest _select;
        /// <summary>
        /// Stays minus one when the group id tag is absent.
        /// </summary>
        private sbyte _groupId = -1;

        public IncomingMsgTextComp(Sybevo.EVLADEX.Jci.DataInputStream _in, int type)
            : base(_in, type, false)
        {
        }

        public override void read()
        {
            while (_length > 0)
            {
                int fieldType = readType();
                int count, index, msgType, selectCount, selectType;
                switch (fieldType)
                {
                    case T_NICETEXT:
                        count = readNbItems();
                        _niceText = new IncomingMsgMString[count];
                        // A count of zero leaves an empty array, and a repeated tag replaces the
                        // earlier one.
                        for (index = 0; index < count; index++)
                        {
                            msgType = readMsgType();
                            if (msgType != M_MSTRING)
                            {
                                throw new System.ApplicationException("Invalid embedded type: MSTRING  " + msgType);
                            }
                            _niceText[index] = new IncomingMsgMString(_in, M_MSTRING);
                            _length -= _niceText[index].getLength();
                            _niceText[index].read();
                        }
                        break;
                    case T_TEXT:
                        _text = readString();
                        break;
                    case T_GROUPID:
                        _groupId = readSbyte();
                        break;
                    case T_SELECT:
                        selectCount = readNbItems();
                        // T_SELECT must carry exactly one item; a count of 2 throws with the
                        // message (T_SELECT):Invalid number of items (2).
                        if (selectCount != 1)
                        {
                            throw new System.ApplicationException("(T_SELECT):Invalid number of items (" + selectCount + ")");
                        }
                        selectType = readMsgType();
                        // The single item must be a REQUEST message, otherwise read stops with an
                        // exception.
                        if (selectType != M_REQUEST)
                        {
                            throw new System.ApplicationException("Invalid embedded type: REQUEST  " + selectType);
                        }
                        _select = new IncomingMsgRequest(_in, M_REQUEST);
                        // The request length is subtracted before it is read, matching how
                        // nice-text entries are counted.
                        _length -= _select.getLength();
                        _select.read();
                        break;
                    default:
                        unknownSkip();
                        break;
                }
            }
        }

        public IncomingMsgMString[] getNicetext()
        {
            return _niceText;
        }

        public string getText()
        {
            return _text;
        }

        public sbyte getGroupid()
        {
            return _groupId;
        }

        /// <summary>
        /// Null when the message had no T_SELECT field.
        /// </summary>
        public IncomingMsgRequest getSelect()
        {
            return _select;
        }

        /// <summary>
        /// Not an override of ToString; the nice-text array prints as its type name, and a null
        /// request appends nothing.
        /// </summary>
        public string toString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("TextComp:{");
            sb.Append("niceText=");
            sb.Append(_niceText);
            sb.Append(",");
            sb.Append("text=");
            sb.Append(_text);
            sb.Append(",");
            sb.Append("groupId=");
            sb.Append(_groupId);
            sb.Append(",");
            sb.Append("select=");
            sb.Append(_select);
            sb.Append("} ");
            return sb.ToString();
        }
    }
}
