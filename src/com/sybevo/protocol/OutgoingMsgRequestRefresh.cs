/**
 * Class that represents the client message to refresh the screen.
 **/
namespace com.sybevo.protocol
{
    /// <summary>
    /// Refresh message with no fields; the type byte alone carries the meaning.
    /// </summary>
    public class OutgoingMsgRequestRefresh : OutgoingMessage
    {
        public OutgoingMsgRequestRefresh(sbyte type):base(type, false){}
    }
}
