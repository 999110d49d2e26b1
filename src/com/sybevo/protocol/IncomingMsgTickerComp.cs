using System;
using Sybevo.EVLADEX.Jci;
using System.Text;

namespace com.sybevo.protocol
{
    public class IncomingMsgTickerComp : IncomingMessage
    {
        private const sbyte T_NICETEXT = 1;
        private const sbyte T_TEXT = 2;
        private const sbyte T_TICKDELAY = 3;
        private const sbyte T_PIXELSPERTICK = 4;
        private const sbyte T_UPDATEDELAY = 5;
        private const sbyte T_STYLE = 6;

        private IncomingMsgMString[] _niceText;

        private String _text;

        /// <summary>
        /// Defaults used when the server omits a field: 250 tick delay and 8 pixels per tick.
        /// </summary>
        private short _tickDelay = 250;

        private sbyte _pixelsPerTick = 8;

        private sbyte _updateDelay = -1; // NO UPDATE BY DEFAULT

        private sbyte _style;

        public IncomingMsgTickerComp(DataInputStream _in, Int32 type)
            : base(_in, type, false)
        {
        }

        public override void read()
        {
            // Reads fields until the declared length is used up; each read lowers _length.
            while (_length > 0)
            {
                Int32 type = readType();

                switch (type)
                {
                    case T_NICETEXT:
                        {
                            Int32 nbItems = readNbItems();
                            _niceText = new IncomingMsgMString[nbItems];
                            for (Int32 i = 0; i < nbItems; i++)
                            {
                                // Each list entry must be an embedded text message; any other kind
                                // aborts parsing.
                                Int32 itemType = readMsgType();
                                if (itemType != M_MSTRING)
                                {
                                    throw new System.ApplicationException("Invalid embedded type: MSTRING  " + itemType);
                                }
                                _niceText[i] = new IncomingMsgMString(_in, M_MSTRING);
                                // The embedded message reads from the same stream, so its whole
                                // size, prefix included, is taken off this message's remaining
                                // length.
                                _length -= _niceText[i].getLength();
                                _niceText[i].read();
                            }
                            break;
                        }
                    case T_TEXT:
                        _text = readString();
                        break;
                    case T_TICKDELAY:
                        _tickDelay = readShort();
                        break;
                    case T_PIXELSPERTICK:
                        _pixelsPerTick = readSbyte();
                        break;
                    case T_UPDATEDELAY:
                        _updateDelay = readSbyte();
                        break;
                    case T_STYLE:
                        _style = readSbyte();
                        break;
                    default:
                        unknownSkip();
                        break;
                }
            }
        }

        public IncomingMsgMString[] getNicetext()
        {
            return this._niceText;
        }

        public String getText()
        {
            return this._text;
        }

        public Int16 getTickdelay()
        {
            return this._tickDelay;
        }

        public sbyte getPixelspertick()
        {
            return this._pixelsPerTick;
        }

        public sbyte getUpdatedelay()
        {
            return this._updateDelay;
        }


        public sbyte getStyle()
        {
            return this._style;
        }

        public String toString()
        {
            StringBuilder ret = new StringBuilder();
            ret.Append("TickerComp:{");
            ret.Append("niceText=");
            ret.Append(_niceText);
            ret.Append(",");
            ret.Append("text=");
            ret.Append(_text);
            ret.Append(",");
            ret.Append("tickDelay=");
            ret.Append(_tickDelay);
            ret.Append(",");
            ret.Append("pixelsPerTick=");
            ret.Append(_pixelsPerTick);
            ret.Append(",");
            ret.Append("updateDelay=");
            ret.Append(_updateDelay);
            ret.Append(",");
            ret.Append("style=");
            ret.Append(_style);
            ret.Append("} ");
            return ret.ToString();
        }
    }
}
