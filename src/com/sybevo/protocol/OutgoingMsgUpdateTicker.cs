/**
 * Class that represents the message to update the ticker.
 **/
namespace com.sybevo.protocol
{
    /// <summary>
    /// Outgoing message asking for new ticker text.
    /// </summary>
    public class OutgoingMsgUpdateTicker : OutgoingMessage
    {
        private const sbyte T_ID = 1;

        public OutgoingMsgUpdateTicker(sbyte type):base(type, false){}

        public void setId(int v){
            // An id of 0 is left out.
            if(v != 0){
                writeInt(T_ID,v);
            }
        }
    }
}
