/*
 * Builds a canvas update message with two short ratios, an int list of ids and a single id. Zero
 * numbers and a null list are left out.
 */
#nullable disable
namespace com.sybevo.protocol
{
    /// <summary>
    ///  MsgUpdateCanvas adapter class.
    /// </summary>
    public class OutgoingMsgUpdateCanvas : OutgoingMessage
    {
        private const sbyte T_RATIOX = 1;
        private const sbyte T_RATIOY = 2;
        private const sbyte T_IDS = 3;
        private const sbyte T_ID = 4;

        public OutgoingMsgUpdateCanvas(sbyte type)
        : base(type, false)

        {
        }

        public void setRatiox(short v)
        {
            // The ratios are shorts, from -32768 to 32767, and only 0 is skipped.
            if (v != 0)
            {
                writeShort(T_RATIOX, v);
            }
        }

        public void setRatioy(short v)
        {
            if (v != 0)
            {
                writeShort(T_RATIOY, v);
            }
        }

        public void setIds(int[] v)
        {
            // An empty array is still written; only null is skipped.
            if (v != null)
            {
                writeIntArray(T_IDS, v);
            }
        }

        public void setId(int v)
        {
            // An id of 0 is left out, as in the camera message.
            if (v != 0)
            {
                writeInt(T_ID, v);
            }
        }
    }
}
