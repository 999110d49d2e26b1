/*
 * Builds the message that asks the server to update a wordlist, writing the word and the id as
 * tagged fields.
 */
using System;
/**
 * Class that represents the message to update the wordlist.
 **/
namespace com.sybevo.protocol
{
    public class OutgoingMsgUpdateWordlist : OutgoingMessage
    {
        private const sbyte T_WORD = 1,
            T_ID = 2;

        public OutgoingMsgUpdateWordlist(sbyte type) : base(type, false) { }

        public void setWord(string v)
        {
            // A null or empty word is left out.
            if ((v != null) && (!v.Equals("")))
            {
                writeString(T_WORD, v);
            }
        }

        public void setId(int v)
        {
            // Here 0, not -1, marks a missing id.
            if (v != 0)
            {
                writeInt(T_ID, v);
            }
        }
    }
}
