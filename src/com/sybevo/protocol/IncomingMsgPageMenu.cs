/*
 * Parses a page menu from a tagged message stream: group id, item names, the requests behind them,
 * style, dock image and orientation, menu image height, an always-up flag and the selected item.
 * read loops while _length is positive, switching on each field tag. Requests arrive as a counted
 * list of embedded REQUEST messages; each is checked for type and its length is deducted from
 * _length before it is read. Omitted fields keep their defaults, and the getters return the stored
 * values.
 */
namespace com.sybevo.protocol
{
    public class IncomingMsgPageMenu : IncomingMessage
    {
        /// <summary>
        /// Tags 1 to 9; values not listed here go to unknownSkip.
        /// </summary>
        private const sbyte T_GROUPID = 1;
        private const sbyte T_NAMES = 2;
        private const sbyte T_REQUESTS = 3;
        private const sbyte T_STYLE = 4;
        private const sbyte T_DOCKIMGID = 5;
        private const sbyte T_DOCKORIENTATION = 6;
        private const sbyte T_MENUIMGHEIGHT = 7;
        private const sbyte T_ALWAYSUP = 8;
        private const sbyte T_ITEMSELECTED = 9;

        private string[] _names;
        private IncomingMsgRequest[] _requests;
        private sbyte _style;
        private int _dockImgId;
        private short _menuImgHeight;
        private bool _alwaysUp;
        /// <summary>
        /// Minus one stays when the message has no group id.
        /// </summary>
        private sbyte _groupId = -1;
        /// <summary>
        /// Dock orientation defaults to 3 and the selected item to minus one when their tags are
        /// absent.
        /// </summary>
        private sbyte _dockOrientation = 3;
        private sbyte _itemSelected = -1;

        public IncomingMsgPageMenu(Sybevo.EVLADEX.Jci.DataInputStream _in, int type)
            : base(_in, type, false)
        {
        }

        public override void read()
        {
            while (_length > 0)
            {
                int fieldType = readType();
                int count, index, msgType;
                switch (fieldType)
                {
                    case T_GROUPID:
                        _groupId = readSbyte();
                        break;
                    case T_NAMES:
                        // Names and requests come in separate fields, and read never compares
                        // their lengths.
                        _names = readStringArray();
                        break;
                    case T_REQUESTS:
                        count = readNbItems();
                        // A count of zero gives an empty array; a second T_REQUESTS field replaces
                        // the first.
                        _requests = new IncomingMsgRequest[count];
                        for (index = 0; index < count; index++)
                        {
                            msgType = readMsgType();
                            if (msgType != M_REQUEST)
                            {
                                // A non-REQUEST entry aborts the read, leaving the array partly
                                // filled.
                                throw new System.ApplicationException("Invalid embedded type: REQUEST  " + msgType);
                            }
                            _requests[index] = new IncomingMsgRequest(_in, M_REQUEST);
                            // Deducting first keeps the outer loop from treating the sub-message
                            // bytes as still unread.
                            _length -= _requests[index].getLength();
                            _requests[index].read();
                        }
                        break;
                    case T_STYLE:
                        _style = readSbyte();
                        break;
                    case T_DOCKIMGID:
                        // The dock image id is read as an int and the menu image height as a
                        // short, while the other scalar fields are sbyte.
                        _dockImgId = readInt();
                        break;
                    case T_DOCKORIENTATION:
                        _dockOrientation = readSbyte();
                        break;
                    case T_MENUIMGHEIGHT:
                        _menuImgHeight = readShort();
                        break;
                    case T_ALWAYSUP:
                        _alwaysUp = readBool();
                        break;
                    case T_ITEMSELECTED:
                        _itemSelected = readSbyte();
                        break;
                    default:
                        unknownSkip();
                        break;
                }
            }
        }

        public sbyte getGroupid()
        {
            return _groupId;
        }

        public string[] getNames()
        {
            return _names;
        }

        public IncomingMsgRequest[] getRequests()
        {
            return _requests;
        }

        public sbyte getStyle()
        {
            return _style;
        }

        public int getDockimgid()
        {
            return _dockImgId;
        }

        public sbyte getDockorientation()
        {
            return _dockOrientation;
        }

        public short getMenuimgheight()
        {
            return _menuImgHeight;
        }

        public bool getAlwaysup()
        {
            return _alwaysUp;
        }

        public sbyte getItemselected()
        {
            return _itemSelected;
        }

        public string toString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("PageMenu:{");
            sb.Append("groupId=");
            sb.Append(_groupId);
            sb.Append(",");
            sb.Append("names=");
            // Arrays print as their type names here, not their items.
            sb.Append(_names);
            sb.Append(",");
            sb.Append("requests=");
            sb.Append(_requests);
            sb.Append(",");
            sb.Append("style=");
            sb.Append(_style);
            sb.Append(",");
            sb.Append("dockImgId=");
            sb.Append(_dockImgId);
            sb.Append(",");
            sb.Append("dockOrientation=");
            sb.Append(_dockOrientation);
            sb.Append(",");
            sb.Append("menuImgHeight=");
            sb.Append(_menuImgHeight);
            sb.Append(",");
            sb.Append("alwaysUp=");
            sb.Append(_alwaysUp);
            sb.Append(",");
            sb.Append("itemSelected=");
            sb.Append(_itemSelected);
            sb.Append("} ");
            return sb.ToString();
        }
    }
}
