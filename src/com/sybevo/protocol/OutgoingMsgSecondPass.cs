using System.Collections;

/**
 * Class that represents a client remote desktop message to get the
 * second pass images.
 **/
namespace com.sybevo.protocol
{
    /// <summary>
    /// Outgoing message asking for the second-pass images of a page.
    /// </summary>
    public class OutgoingMsgSecondPass : OutgoingMessage
    {
        private const sbyte T_PAGEID = 1,
            T_IMAGES = 2,
            T_SOUNDID = 3;

        public OutgoingMsgSecondPass(sbyte type):base(type, false){
        }

        /**
         * Sets the page id.
         *
         * @param v     New value of pageid
         **/
        public void setPageid(int v)
        {
            // A page id of 0 is not written.
            if(v != 0)
            {
                writeInt(T_PAGEID, v);
            }
        }

        /**
         * Sets the list of images to be requested from the server.
         *
         * @param items     New value of images
         **/
        public void setImages(ArrayList items)
        {
            if((items != null) && (items.Count!=0))
            {
                // The list header gives the count, and each item is then written as an embedded
                // message. Every item must be an OutgoingMessage or the cast throws.
                writeList(T_IMAGES, items.Count);
                for(int i=0; i<items.Count; i++)
                {
                    OutgoingMessage om=(OutgoingMessage)items[i];
                    writeMessageType(om);
                }
            }
        }

        /**
         * Sets the id for the third pass sound id.
         *
         * @param v     New value of soundid
         **/
        public void setSoundid(int v)
        {
            // Here -1 means no sound, so a sound id of 0 is still sent.
            if(v != -1)
            {
                writeInt(T_SOUNDID,v);
            }
        }
    }    
}
