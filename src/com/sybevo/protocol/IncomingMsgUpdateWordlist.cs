/*
 * Reads a message body made of tagged fields, storing a signed-byte array under tag 1 and an
 * integer under tag 2 and skipping other tags, so the getters return what read() stored.
 */
using System.Text;
using Sybevo.EVLADEX.Jci;
namespace com.sybevo.protocol
{
    public class IncomingMsgUpdateWordlist : IncomingMessage
    {

        public IncomingMsgUpdateWordlist(DataInputStream _in, int type) : base(_in, type, false)
        {
        }

        private const sbyte T_WORDLIST = 1;
        private const sbyte T_ID = 2;

        public override void read()
        {

            // Nothing here changes _length, so the loop ends only once the inherited reads bring
            // it to zero or below.
            while (_length > 0)
            {
                int type = readType();
                switch (type)
                {

                    case T_WORDLIST: _wordlist = readSbyteArray(); break;

                    case T_ID: _id = readInt(); break;

                    // Unknown tags are skipped rather than rejected, so fields after them are
                    // still read.
                    default: unknownSkip(); break;
                }
            }
        }

        /// <summary>
        /// Stays null unless read() meets tag 1, and a repeated tag overwrites the earlier value.
        /// </summary>
        private sbyte[] _wordlist;

        public sbyte[] getWordlist()
        {
            return _wordlist;
        }
        private int _id;

        public int getId()
        {
            return _id;
        }

        public string toString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("UpdateWordlist:{");
            sb.Append("wordlist=");
            sb.Append(_wordlist);
            sb.Append(",");
            sb.Append("id=");
            sb.Append(_id);
            sb.Append("} ");
            return sb.ToString();
        }
    }
}
