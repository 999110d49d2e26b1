/*
 * Decodes an update-table message as a sequence of tagged fields, filling row numbers, row ids,
 * table item strings and an id, which the getters then expose. Call read before the getters; until
 * then and for any field absent from the stream, arrays stay null and the id stays 0.
 */
using System.Text;
using Sybevo.EVLADEX.Jci;
namespace com.sybevo.protocol
{
    public class IncomingMsgUpdateTable : IncomingMessage
    {
        /// <summary>
        /// Field tags matched against readType in read; any other tag is skipped rather than
        /// failing.
        /// </summary>
        private const sbyte T_ROWNUM = 1;
        private const sbyte T_ROWCID = 2;
        private const sbyte T_TABLEITEMS = 3;
        private const sbyte T_ID = 4;
        private sbyte[] _rowNum;
        private int[] _rowCid;
        private string[] _tableItems;
        private int _id;
        public IncomingMsgUpdateTable(DataInputStream _in, int type) : base(_in, type, false)
        {
        }
        public override void read()
        {
            // Nothing here lowers _length, so the loop ends only through the base-class reads
            // consuming it; a repeated tag overwrites the earlier value.
            while (_length > 0)
            {
                int fieldNumber = readType();
                switch (fieldNumber)
                {
                    case T_ROWNUM:
                        _rowNum = readSbyteArray();
                        break;

                    case T_ROWCID:
                        _rowCid = readIntArray();
                        break;

                    case T_TABLEITEMS:
                        _tableItems = readStringArray();
                        break;

                    case T_ID:
                        _id = readInt();
                        break;

                    default:
                        unknownSkip();
                        break;
                }
            }
        }
        public sbyte[] getRownum()
        {
            return _rowNum;
        }
        public int[] getRowcid()
        {
            return _rowCid;
        }
        public string[] getTableitems()
        {
            return _tableItems;
        }
        public int getId()
        {
            return _id;
        }
        public string toString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("UpdateTable:{");
            sb.Append("rowNum=");
            // Appending an array as object writes its type name, not its elements; a null array
            // appends nothing.
            sb.Append((object)_rowNum);
            sb.Append(",");
            sb.Append("rowCid=");
            sb.Append((object)_rowCid);
            sb.Append(",");
            sb.Append("tableItems=");
            sb.Append((object)_tableItems);
            sb.Append(",");
            sb.Append("id=");
            sb.Append(_id);
            sb.Append("} ");
            return sb.ToString();
        }
    }
}
