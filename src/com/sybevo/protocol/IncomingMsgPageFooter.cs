using System;
using System.Text;
using Sybevo.EVLADEX.Jci;
namespace com.sybevo.protocol
{
    /**
	 * Identifier for type PAGEFOOTER.
	 */
    public class IncomingMsgPageFooter : IncomingMessage
    {
        //constants corresponding to item types
        const sbyte T_HEIGHT = 1;
        /// <summary>
        /// Item type codes as they appear on the wire; codes not listed here are skipped by
        /// unknownSkip so newer servers can add items.
        /// </summary>
        const sbyte T_LSKLABEL = 2;
        const sbyte T_RSKLABEL = 3;
        const sbyte T_LSKREQUEST = 4;
        const sbyte T_RSKREQUEST = 5;
        const sbyte T_LSKMENU = 6;
        const sbyte T_RSKMENU = 7;
        const sbyte T_TITLE = 8;

        //declaration of local attributes
        private short _height;
        /// <summary>
        /// These defaults remain when the packet carries no label item, so a footer always has text
        /// for both soft keys.
        /// </summary>
        private string _lskLabel = "Back";
        private string _rskLabel = "Menu";
        private IncomingMsgRequest _lskRequest;
        private IncomingMsgRequest _rskRequest;
        private IncomingMsgPageMenu _lskMenu;
        private IncomingMsgPageMenu _rskMenu;
        /// <summary>
        /// Every reference member stays null unless its item was present in the packet.
        /// </summary>
        private string _title;

        //constructor
        public IncomingMsgPageFooter(DataInputStream _in,int type)
            : base(_in, type, false)
        {
        }

        /**
   * This method reads the content of the item.
   * (starts after the header)
   */
        public override void read()
        {
            //read packet content(size=_length)

            //read items
            while (_length > 0)
            {
                // Each pass consumes one item and lowers _length, so the loop ends once the
                // declared packet size is used up.
                int itemType = readType();
                switch (itemType)
                {
                    // A repeated item simply overwrites the earlier value; the last occurrence
                    // wins.
                    case T_HEIGHT:
                        //read attribute
                        _height = readShort();
                        break;
                    case T_LSKLABEL:
                        //read attribute
                        _lskLabel = readString();
                        break;
                    case T_RSKLABEL:
                        //read attribute
                        _rskLabel = readString();
                        break;
                    case T_LSKREQUEST:
                        //read embedded message
                        int dataNbLskRequest = readNbItems();
                        if (dataNbLskRequest != 1)
                        {
                            throw new ApplicationException(
                                            "(T_LSKREQUEST):Invalid number of items ("
                                                     + dataNbLskRequest + ")");
                        }
                        int typeLskRequest = readMsgType();
                        // The embedded message type must match the type the request is constructed
                        // with; a mismatch throws rather than parsing the wrong layout.
                        if (typeLskRequest != M_REQUEST)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: REQUEST  " + typeLskRequest);
                        }
                        _lskRequest = new IncomingMsgRequest(_in,
                                M_REQUEST);
                        // The embedded length is subtracted before reading so the outer loop does
                        // not count the nested bytes as its own items.
                        _length -= _lskRequest.getLength();
                        // The nested read consumes its own bytes from the shared stream, which
                        // must happen before the next outer item type is read.
                        _lskRequest.read();
                        break;
                    case T_RSKREQUEST:
                        //read embedded message
                        int dataNbRskRequest = readNbItems();
                        if (dataNbRskRequest != 1)
                        {
                            throw new ApplicationException(
                                            "(T_RSKREQUEST):Invalid number of items ("
                                                     + dataNbRskRequest + ")");
                        }
                        int typeRskRequest = readMsgType();
                        if (typeRskRequest != M_REQUEST)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: REQUEST  " + typeRskRequest);
                        }
                        _rskRequest = new IncomingMsgRequest(_in,
                                M_REQUEST);
                        // Same rule as the left soft key: the nested length is removed from the
                        // outer budget before the nested body is read.
                        _length -= _rskRequest.getLength();
                        _rskRequest.read();
                        break;
                    case T_LSKMENU:
                        //read embedded message
                        int dataNbLskMenu = readNbItems();
                        if (dataNbLskMenu != 1)
                        {
                            throw new ApplicationException(
                                            "(T_LSKMENU):Invalid number of items ("
                                                     + dataNbLskMenu + ")");
                        }
                        int typeLskMenu = readMsgType();
                        // Menus use a different embedded type code than requests, so the two
                        // checks are not interchangeable.
                        if (typeLskMenu != M_PAGEMENU)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: PAGEMENU  " + typeLskMenu);
                        }
                        _lskMenu = new IncomingMsgPageMenu(_in,
                                M_PAGEMENU);
                        // If getLength exceeded the remaining budget, _length would go negative
                        // and the loop would stop after this item.
                        _length -= _lskMenu.getLength();
                        _lskMenu.read();
                        break;
                    case T_RSKMENU:
                        //read embedded message
                        int dataNbRskMenu = readNbItems();
                        if (dataNbRskMenu != 1)
                        {
                            throw new ApplicationException(
                                            "(T_RSKMENU):Invalid number of items ("
                                                     + dataNbRskMenu + ")");
                        }
                        int typeRskMenu = readMsgType();
                        if (typeRskMenu != M_PAGEMENU)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: PAGEMENU  " + typeRskMenu);
                        }
                        _rskMenu = new IncomingMsgPageMenu(_in,
                                M_PAGEMENU);
                        _length -= _rskMenu.getLength();
                        _rskMenu.read();
                        break;
                    case T_TITLE:
                        //read attribute
                        _title = readString();
                        break;
                    // Unknown item types are skipped rather than rejected, keeping the reader
                    // tolerant of extra items.
                    default:
                        unknownSkip();
                        break;
                }//swith
            }
        }

        //getters
        public short getHeight()
        {
            return _height;
        }

        public string getLsklabel()
        {
            return _lskLabel;
        }

        public string getRsklabel()
        {
            return _rskLabel;
        }

        public IncomingMsgRequest getLskrequest()
        {
            return _lskRequest;
        }

        public IncomingMsgRequest getRskrequest()
        {
            return _rskRequest;
        }

        public IncomingMsgPageMenu getLskmenu()
        {
            return _lskMenu;
        }

        public IncomingMsgPageMenu getRskmenu()
        {
            return _rskMenu;
        }

        public string getTitle()
        {
            return _title;
        }

        //toString
        public string toString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("PageFooter:{");
            sb.Append("height=");
            sb.Append(_height);
            sb.Append(",");
            sb.Append("lskLabel=");
            sb.Append(_lskLabel);
            sb.Append(",");
            sb.Append("rskLabel=");
            sb.Append(_rskLabel);
            sb.Append(",");
            sb.Append("lskRequest=");
            sb.Append(_lskRequest);
            sb.Append(",");
            sb.Append("rskRequest=");
            sb.Append(_rskRequest);
            sb.Append(",");
            sb.Append("lskMenu=");
            sb.Append(_lskMenu);
            sb.Append(",");
            sb.Append("rskMenu=");
            sb.Append(_rskMenu);
            sb.Append(",");
            sb.Append("title=");
            sb.Append(_title);
            sb.Append("} ");
            return sb.ToString();
        }
    }//IncomingMsgPageFooter class
}//com.sybevo.protocol
