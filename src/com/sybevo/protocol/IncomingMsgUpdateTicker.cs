/*
 * Parses a ticker update message into an update type, ticker text and an id through the shared tag
 * loop, skipping unknown tags.
 */
#nullable disable
namespace com.sybevo.protocol
{
    using Sybevo.EVLADEX.Jci;

    /// <summary>
    ///  MsgUpdateTicker parser class.
    /// </summary>
    public class IncomingMsgUpdateTicker : IncomingMessage
    {
        private const sbyte T_UPDATETYPE = 1;
        private const sbyte T_TICKERTEXT = 2;
        private const sbyte T_ID = 3;
        /// <summary>
        /// Defaults when the tags are absent: update type 1, empty text, id 0.
        /// </summary>
        private sbyte _updateType = 1;
        private string _tickerText = "";
        private int _id;

        public IncomingMsgUpdateTicker(DataInputStream _in,
                                        int type)
        : base(_in, type, false)

        {
        }

        /// <summary>
        ///  This method is called to read the message data.
        /// </summary>
        public override void read()
        {
            // Each pass consumes one tag and its value. The loop ends when the remaining length
            // reaches zero, so a message with no fields returns at once with the defaults.
            while (_length > 0)
            {
                int t = readType();
                switch (t)
                {
                    case T_UPDATETYPE:
                        _updateType = readSbyte();
                        break;

                    case T_TICKERTEXT:
                        _tickerText = readString();
                        break;

                    case T_ID:
                        // The id is a full int, unlike the one-byte update type.
                        _id = readInt();
                        break;

                    default:
                        unknownSkip();
                        break;
                }
            }
        }

        public sbyte getUpdatetype()
        {
            return (_updateType);
        }

        public string getTickertext()
        {
            return (_tickerText);
        }

        public int getId()
        {
            return (_id);
        }

        /// <summary>
        /// Builds a debugging string such as UpdateTicker:{updateType=1,tickerText=abc,id=7}
        /// followed by a space.
        /// </summary>
        public string toString()
        {
            System.Text.StringBuilder buff = new System.Text.StringBuilder();
            buff.Append("UpdateTicker:{");
            buff.Append("updateType=");
            buff.Append(_updateType);
            buff.Append(",");
            buff.Append("tickerText=");
            buff.Append(_tickerText);
            buff.Append(",");
            buff.Append("id=");
            buff.Append(_id);
            buff.Append("} ");
            return buff.ToString();
        }
    }
}
