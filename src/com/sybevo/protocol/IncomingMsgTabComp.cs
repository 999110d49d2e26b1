/*
 * Parses a tab component message. Showable tab names, tab index, style and group id are plain
 * values; the next and previous requests are each carried as exactly one embedded request message.
 * The embedded requests are type-checked, read from the shared stream, and their lengths
 * subtracted from this message's remaining length. An item count other than one, or a wrong
 * embedded type, throws ApplicationException. Fields absent from the message keep their defaults:
 * null names and requests, 0 for index and style, and -1 for the group id.
 */
#nullable disable
namespace com.sybevo.protocol
{
    using System;
    using Sybevo.EVLADEX.Jci;

    /// <summary>
    ///  MsgTabComp parser class.
    /// </summary>
    public class IncomingMsgTabComp : IncomingMessage
    {
        private const sbyte T_SHOWABLETABS = 1;
        private const sbyte T_NEXTREQUEST = 2;
        private const sbyte T_PREVREQUEST = 3;
        private const sbyte T_TABINDEX = 4;
        private const sbyte T_STYLE = 5;
        private const sbyte T_GROUPID = 6;
        private string[] _showableTabs;
        private IncomingMsgRequest _nextRequest;
        private IncomingMsgRequest _prevRequest;
        private sbyte _tabIndex;
        private sbyte _style;
        /// <summary>
        /// Stays -1 when the message carries no group id.
        /// </summary>
        private sbyte _groupId = -1;

        public IncomingMsgTabComp(DataInputStream _in,
                                   int type)
        : base(_in, type, false)

        {
        }

        /// <summary>
        ///  This method is called to read the message data.
        /// </summary>
        public override void read()
        {
            while (_length > 0)
            {
                int t = readType();
                switch (t)
                {
                    case T_SHOWABLETABS:
                        // Replaces any earlier list if the tag appears again.
                        _showableTabs = readStringArray();
                        break;

                    case T_NEXTREQUEST:
                        int nb_t_nextRequest = readNbItems();
                        // Exactly one request is allowed; 0 or 2 items abort the parse instead of
                        // leaving the request unset.
                        if (nb_t_nextRequest != 1)
                        {
                            throw new System.ApplicationException(
                                "(T_NEXTREQUEST):Invalid number of items (" + nb_t_nextRequest + ")");
                        }

                        int next_type = readMsgType();
                        if (next_type != M_REQUEST)
                        {
                            throw new System.ApplicationException(
                                "Invalid embedded type: REQUEST  " + next_type);
                        }

                        _nextRequest = new IncomingMsgRequest(_in, M_REQUEST);
                        // The request reads its own bytes from the shared stream, so its length is
                        // taken off this message's remaining count to keep the outer loop aligned.
                        _length -= _nextRequest.getLength();
                        _nextRequest.read();
                        break;

                    case T_PREVREQUEST:
                        int nb_t_prevRequest = readNbItems();
                        if (nb_t_prevRequest != 1)
                        {
                            throw new System.ApplicationException(
                                "(T_PREVREQUEST):Invalid number of items (" + nb_t_prevRequest + ")");
                        }

                        int prev_type = readMsgType();
                        if (prev_type != M_REQUEST)
                        {
                            throw new System.ApplicationException(
                                "Invalid embedded type: REQUEST  " + prev_type);
                        }

                        // Built exactly like the next request, under its own tag.
                        _prevRequest = new IncomingMsgRequest(_in, M_REQUEST);
                        _length -= _prevRequest.getLength();
                        _prevRequest.read();
                        break;

                    case T_TABINDEX:
                        // Tab index, style and group id are each one signed byte, from -128 to
                        // 127.
                        _tabIndex = readSbyte();
                        break;

                    case T_STYLE:
                        _style = readSbyte();
                        break;

                    case T_GROUPID:
                        _groupId = readSbyte();
                        break;

                    default:
                        unknownSkip();
                        break;
                }
            }
        }

        public string[] getShowabletabs()
        {
            return (_showableTabs);
        }

        public IncomingMsgRequest getNextrequest()
        {
            // Null when the message had no T_NEXTREQUEST field.
            return (_nextRequest);
        }

        public IncomingMsgRequest getPrevrequest()
        {
            return (_prevRequest);
        }

        public sbyte getTabindex()
        {
            return (_tabIndex);
        }

        public sbyte getStyle()
        {
            return (_style);
        }

        public sbyte getGroupid()
        {
            return (_groupId);
        }

        public string toString()
        {
            System.Text.StringBuilder buff = new System.Text.StringBuilder();
            buff.Append("TabComp:{");
            buff.Append("showableTabs=");
            buff.Append(_showableTabs);
            buff.Append(",");
            buff.Append("nextRequest=");
            buff.Append(_nextRequest);
            buff.Append(",");
            buff.Append("prevRequest=");
            buff.Append(_prevRequest);
            buff.Append(",");
            buff.Append("tabIndex=");
            buff.Append(_tabIndex);
            buff.Append(",");
            buff.Append("style=");
            buff.Append(_style);
            buff.Append(",");
            buff.Append("groupId=");
            buff.Append(_groupId);
            buff.Append("} ");
            return buff.ToString();
        }
    }
}
