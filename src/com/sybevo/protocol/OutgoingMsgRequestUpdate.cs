/*
 * Builds the client message that asks the server to update a request, writing each field as a
 * tagged value only when a setter is given something to send. The nested table, canvas and
 * wordlist messages are each written as a one-item list followed by the message itself. Components
 * go as a list of any length.
 */
using System;
/**
 * Class that represents the client message to update a request.
 **/
namespace com.sybevo.protocol
{
    public class OutgoingMsgRequestUpdate : OutgoingMessage
    {
        private const sbyte T_ID = 1,
            T_TABLE = 2,
            T_CANVAS = 3,
            T_WORDLIST = 4,
            T_COMPONENTS = 5;

        public OutgoingMsgRequestUpdate(sbyte type) : base(type, false) { }

        public void setId(int v)
        {
            // -1 means there is no id, so no field is written.
            if (v != -1)
            {
                writeInt(T_ID, v);
            }
        }

        public void setTable(OutgoingMsgUpdateTable item)
        {
            if (item != null)
            {
                writeList(T_TABLE, 1);
                writeMessageType(item);
            }
        }

        public void setCanvas(OutgoingMsgUpdateCanvas item)
        {
            if (item != null)
            {
                writeList(T_CANVAS, 1);
                writeMessageType(item);
            }
        }

        public void setWordlist(OutgoingMsgUpdateWordlist item)
        {
            if (item != null)
            {
                writeList(T_WORDLIST, 1);
                writeMessageType(item);
            }
        }

        public void setComponents(System.Collections.ArrayList items)
        {
            // A null or empty list writes nothing. Otherwise the count comes first; for example, 3
            // components give the list header 3 and then three messages.
            if ((items != null) && (items.Count != 0))
            {
                writeList(T_COMPONENTS, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    OutgoingMessage om = (OutgoingMessage)items[i];
                    writeMessageType(om);
                }
            }
        }
    }
}
