namespace com.sybevo.protocol
{
    /// <summary>
    /// The answer to a location event.
    /// </summary>
    public class OutgoingMsgLocation : OutgoingMessage
    {
        private const sbyte T_MESSAGE = 1;

        public OutgoingMsgLocation(sbyte type) : base(type, false) { }

        public void setMessage(string v)
        {
            if (v != null && !v.Equals("")) { writeString(T_MESSAGE, v); }
        }
    }
}
