namespace com.sybevo.protocol
{
    /// <summary>
    /// Page update message with no fields.
    /// </summary>
    public class OutgoingMsgUpdatePage : OutgoingMessage
    {
        public OutgoingMsgUpdatePage(sbyte type) : base(type, false) { }
    }
}
