/*
 * Builds an outgoing camera message. Each setter adds its tagged field only when the value passes
 * its check, so skipped fields are simply absent from the message.
 */
#nullable disable
namespace com.sybevo.protocol
{
    using System;

    /// <summary>
    ///  MsgCamera adapter class.
    /// </summary>
    public class OutgoingMsgCamera : OutgoingMessage
    {
        private const sbyte T_ID = 1;
        private const sbyte T_DATA = 2;
        private const sbyte T_DATATYPE = 3;
        private const sbyte T_ERRMESSAGE = 4;

        public OutgoingMsgCamera(sbyte type)
        : base(type, true)

        {
        }

        public void setId(int v)
        {
            // An id of 0 is not written.
            if (v != 0)
            {
                writeInt(T_ID, v);
            }
        }

        public void setData(sbyte[] v)
        {
            if (v != null)
            {
                writeSbyteArray(T_DATA, v);
            }
        }

        public void setDatatype(string v)
        {
            // A null or empty type string is not written.
            if (v != null && !v.Equals(""))
            {
                writeString(T_DATATYPE, v);
            }
        }

        public void setErrmessage(string v)
        {
            // Any non-null string is written, including an empty one.
            if (v != null && !v.Equals(null))
            {
                writeString(T_ERRMESSAGE, v);
            }
        }
    }
}
