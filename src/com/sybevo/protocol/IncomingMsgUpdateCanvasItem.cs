/*
 * Parses a tagged message that carries a canvas item's id, position, shape size and text, then
 * exposes each value through a getter. read() takes tag/value pairs until the message length runs
 * out and sends each tag to its field. Unrecognized tags go to unknownSkip(). Fields may arrive in
 * any order, and missing ones keep their defaults. toString() renders all six fields as a single
 * string.
 */
namespace com.sybevo.protocol {
    public class IncomingMsgUpdateCanvasItem : IncomingMessage {
        /// <summary>
        /// Tag codes that name each field in the message; the switch in read() matches against
        /// these values.
        /// </summary>
        private const sbyte T_ID = 1;
        private const sbyte T_XPOS = 2;
        private const sbyte T_YPOS = 3;
        private const sbyte T_SHAPEWIDTH = 4;
        private const sbyte T_SHAPEHEIGHT = 5;
        private const sbyte T_TEXTINFO = 6;
        /// <summary>
        /// Fields absent from a message keep the type default: 0 for the numbers and null for
        /// _textInfo.
        /// </summary>
        private int _id;
        private short _xpos;
        private short _ypos;
        private short _shapeWidth;
        private short _shapeHeight;
        private System.String _textInfo;

        /// <summary>
        /// Construction only hands the stream and type to the base; no field is filled until read()
        /// is called.
        /// </summary>
        public IncomingMsgUpdateCanvasItem(Sybevo.EVLADEX.Jci.DataInputStream _in, int type) : base(_in, type, false)
        {
        }

        public override void read()
        {
            // Nothing in this method changes _length, so the loop ends only as the base-class read
            // calls reduce it.
            while (_length > 0)
            {
                int fType = readType();
                // A tag repeated in one message overwrites the earlier value.
                switch (fType)
                {
                    // Id is read with readInt while position and size use readShort, so the tag
                    // decides which reader consumes the value that follows.
                    case T_ID:
                        _id = readInt();
                        break;
                    case T_XPOS:
                        _xpos = readShort();
                        break;
                    case T_YPOS:
                        _ypos = readShort();
                        break;
                    case T_SHAPEWIDTH:
                        _shapeWidth = readShort();
                        break;
                    case T_SHAPEHEIGHT:
                        _shapeHeight = readShort();
                        break;
                    case T_TEXTINFO:
                        _textInfo = readString();
                        break;
                    default:
                        // Unknown tags are skipped rather than rejected, so extra fields in a
                        // message do not stop parsing.
                        unknownSkip();
                        break;
                }
            }
        }

        public int getId()
        {
            return _id;
        }

        public short getXpos()
        {
            return _xpos;
        }

        public short getYpos()
        {
            return _ypos;
        }

        public short getShapewidth()
        {
            return _shapeWidth;
        }

        public short getShapeheight()
        {
            return _shapeHeight;
        }

        public System.String getTextinfo()
        {
            return _textInfo;
        }

        /// <summary>
        /// With no text field read, Append(null) adds nothing, so the output ends in "textInfo=} ".
        /// </summary>
        public System.String toString()
        {
            System.Text.StringBuilder buff = new System.Text.StringBuilder();
            buff.Append("UpdateCanvasItem:{");
            buff.Append("id=");
            buff.Append(_id);
            buff.Append(",");
            buff.Append("xpos=");
            buff.Append(_xpos);
            buff.Append(",");
            buff.Append("ypos=");
            buff.Append(_ypos);
            buff.Append(",");
            buff.Append("shapeWidth=");
            buff.Append(_shapeWidth);
            buff.Append(",");
            buff.Append("shapeHeight=");
            buff.Append(_shapeHeight);
            buff.Append(",");
            buff.Append("textInfo=");
            buff.Append(_textInfo);
            buff.Append("} ");
            return buff.ToString();
        }
    }
}
