/*
 * Parses a check-box component from a tagged message stream and exposes its fields through
 * getters. read loops while _length is positive, reading a field tag and then that field's value.
 * Nice text is a counted list of embedded MSTRING messages, and each one's length is subtracted
 * from _length before it is read. Fields the message omits keep their defaults.
 */
namespace com.sybevo.protocol
{
    public class IncomingMsgCheckBoxComp : IncomingMessage
    {
        /// <summary>
        /// Tags 1 to 6, matched against readType in read.
        /// </summary>
        private const sbyte T_NICETEXT = 1;
        private const sbyte T_TEXT = 2;
        private const sbyte T_ISCHECKED = 3;
        private const sbyte T_STYLE = 4;
        private const sbyte T_GROUPID = 5;
        private const sbyte T_BEHAVIORID = 6;

        private IncomingMsgMString[] _niceText;
        private string _text;
        private bool _isChecked;
        private sbyte _style;
        /// <summary>
        /// Minus one stays when the tag is absent; CheckBoxComp treats a behavior id of zero or
        /// below as none.
        /// </summary>
        private sbyte _groupId = -1;
        private sbyte _behaviorId = -1;

        public IncomingMsgCheckBoxComp(Sybevo.EVLADEX.Jci.DataInputStream _in, int type)
            : base(_in, type, false)
        {
        }

        public override void read()
        {
            // The loop ends only once _length stops being positive, so every case has to lower it.
            while (_length > 0)
            {
                int fieldType = readType();
                int count, index, msgType;
                switch (fieldType)
                {
                    case T_NICETEXT:
                        count = readNbItems();
                        // A repeated tag replaces the earlier array, and a count of zero leaves an
                        // empty array rather than null.
                        _niceText = new IncomingMsgMString[count];
                        for (index = 0; index < count; index++)
                        {
                            msgType = readMsgType();
                            // Any other embedded type aborts the whole read with an exception.
                            if (msgType != M_MSTRING)
                            {
                                throw new System.ApplicationException("Invalid embedded type: MSTRING  " + msgType);
                            }
                            _niceText[index] = new IncomingMsgMString(_in, M_MSTRING);
                            // The sub-message length is deducted before its body is read so the
                            // outer loop counts those bytes.
                            _length -= _niceText[index].getLength();
                            _niceText[index].read();
                        }
                        break;
                    case T_TEXT:
                        _text = readString();
                        break;
                    case T_ISCHECKED:
                        _isChecked = readBool();
                        break;
                    case T_STYLE:
                        _style = readSbyte();
                        break;
                    case T_GROUPID:
                        _groupId = readSbyte();
                        break;
                    case T_BEHAVIORID:
                        _behaviorId = readSbyte();
                        break;
                    default:
                        // Unrecognized tags are skipped so parsing can go on.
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

        public bool getIschecked()
        {
            return _isChecked;
        }

        public sbyte getStyle()
        {
            return _style;
        }

        public sbyte getGroupid()
        {
            return _groupId;
        }

        public sbyte getBehaviorid()
        {
            return _behaviorId;
        }

        /// <summary>
        /// A plain method, not an override of ToString; the nice-text array prints as its type
        /// name, not its items.
        /// </summary>
        public string toString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("CheckBoxComp:{");
            sb.Append("niceText=");
            sb.Append(_niceText);
            sb.Append(",");
            sb.Append("text=");
            sb.Append(_text);
            sb.Append(",");
            sb.Append("isChecked=");
            sb.Append(_isChecked);
            sb.Append(",");
            sb.Append("style=");
            sb.Append(_style);
            sb.Append(",");
            sb.Append("groupId=");
            sb.Append(_groupId);
            sb.Append(",");
            sb.Append("behaviorId=");
            sb.Append(_behaviorId);
            sb.Append("} ");
            return sb.ToString();
        }
    }
}
