/*
 * Parses a vibrate event message holding one duration, using the same tag loop as the other
 * incoming messages.
 */
#nullable disable
namespace com.sybevo.protocol
{
    using Sybevo.EVLADEX.Jci;

    /// <summary>
    ///  MsgEventVibrate parser class.
    /// </summary>
    public class IncomingMsgEventVibrate : IncomingMessage
    {
        private const sbyte T_DURATION = 1;
        /// <summary>
        /// The duration stays 1 when the message has no T_DURATION field.
        /// </summary>
        private sbyte _duration = 1;

        public IncomingMsgEventVibrate(DataInputStream _in,
                                        int type)
        : base(_in, type, false)

        {
        }

        /// <summary>
        ///  This method is called to read the message data.
        /// </summary>
        public override void read()
        {
            // Each pass reads one tag. T_DURATION reads one signed byte, so durations range from
            // -128 to 127; any other tag is skipped.
            while (_length > 0)
            {
                int t = readType();
                switch (t)
                {
                    case T_DURATION:
                        _duration = readSbyte();
                        break;

                    default:
                        unknownSkip();
                        break;
                }
            }
        }

        public sbyte getDuration()
        {
            return (_duration);
        }

        public string toString()
        {
            System.Text.StringBuilder buff = new System.Text.StringBuilder();
            buff.Append("EventVibrate:{");
            buff.Append("duration=");
            buff.Append(_duration);
            buff.Append("} ");
            return buff.ToString();
        }
    }
}
