namespace com.sybevo.protocol
{
    /// <summary>
    /// The answer to an address-book event: names with their numbers, or a message when there
    /// are none.
    /// </summary>
    public class OutgoingMsgAddressBook : OutgoingMessage
    {
        private const sbyte T_NAME = 1;
        private const sbyte T_PHONENUMBER = 2;
        private const sbyte T_MESSAGE = 3;

        public OutgoingMsgAddressBook(sbyte type) : base(type, false) { }

        public void setName(string[] v)
        {
            if (v != null) { writeStringArray(T_NAME, v); }
        }

        public void setPhonenumber(string[] v)
        {
            if (v != null) { writeStringArray(T_PHONENUMBER, v); }
        }

        public void setMessage(string v)
        {
            if (v != null && !v.Equals("")) { writeString(T_MESSAGE, v); }
        }
    }
}
