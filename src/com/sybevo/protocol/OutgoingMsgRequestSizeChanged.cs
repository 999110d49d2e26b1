/*
 * Builds a size-changed request carrying the new width and height. A zero dimension is left out of
 * the message, so a value of 0 can never be sent.
 */
#nullable disable
namespace com.sybevo.protocol
{
    /// <summary>
    ///  MsgRequestSizeChanged adapter class.
    /// </summary>
    public class OutgoingMsgRequestSizeChanged : OutgoingMessage
    {
        private const sbyte T_NEWWIDTH = 1;
        private const sbyte T_NEWHEIGHT = 2;

        public OutgoingMsgRequestSizeChanged(sbyte type)
        : base(type, false)

        {
        }

        public void setNewwidth(int v)
        {
            // Negative values are written; only 0 is skipped, and the height works the same way.
            if (v != 0)
            {
                writeInt(T_NEWWIDTH, v);
            }
        }

        public void setNewheight(int v)
        {
            if (v != 0)
            {
                writeInt(T_NEWHEIGHT, v);
            }
        }
    }
}
