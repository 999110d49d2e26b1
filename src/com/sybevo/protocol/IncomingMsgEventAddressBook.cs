/*
 * Parses an address-book event message. A tag-value loop fills a number and a phrase and skips
 * unknown tags, and the getters return the result once read has run.
 */
#nullable disable
namespace com.sybevo.protocol
{
    using Sybevo.EVLADEX.Jci;

    /// <summary>
    ///  MsgEventAddressBook parser class.
    /// </summary>
    public class IncomingMsgEventAddressBook : IncomingMessage
    {
        private const sbyte T_NUM = 1;
        private const sbyte T_PHRASE = 2;
        /// <summary>
        /// 32767, the largest short, stays as the number when the message has no T_NUM field; the
        /// phrase defaults to empty.
        /// </summary>
        private short _num = 32767;
        private string _phrase = "";

        public IncomingMsgEventAddressBook(DataInputStream _in,
                                            int type)
        : base(_in, type, false)

        {
        }

        /// <summary>
        ///  This method is called to read the message data.
        /// </summary>
        public override void read()
        {
            // Runs until the remaining length inherited from the base reaches zero. A repeated tag
            // overwrites the earlier value, and unrecognised tags go to unknownSkip so parsing can
            // continue past them.
            while (_length > 0)
            {
                int t = readType();
                switch (t)
                {
                    case T_NUM:
                        _num = readShort();
                        break;

                    case T_PHRASE:
                        _phrase = readString();
                        break;

                    default:
                        unknownSkip();
                        break;
                }
            }
        }

        public short getNum()
        {
            return (_num);
        }

        public string getPhrase()
        {
            return (_phrase);
        }

        public string toString()
        {
            System.Text.StringBuilder buff = new System.Text.StringBuilder();
            buff.Append("EventAddressBook:{");
            buff.Append("num=");
            buff.Append(_num);
            buff.Append(",");
            buff.Append("phrase=");
            buff.Append(_phrase);
            buff.Append("} ");
            return buff.ToString();
        }
    }
}
