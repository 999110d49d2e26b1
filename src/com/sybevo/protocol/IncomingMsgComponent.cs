/*
 * Decodes one component message from a stream as a series of typed items and keeps the last value
 * seen for each. read loops while _length is positive and reads an item type each time. Types 1 to
 * 11 are stored as plain values. Types 12 to 28 must carry exactly one embedded message of the
 * matching kind; it is built on the same stream, its getLength is taken off _length, and it then
 * reads itself. Any other type goes to unknownSkip, and the getters and toString expose the stored
 * results afterwards.
 */
using System;
using System.Text;
using Sybevo.EVLADEX.Jci;
namespace com.sybevo.protocol
{
    /**
	 * Identifier for type COMPONENT.
	 */
    public class IncomingMsgComponent : IncomingMessage
    {
        //constants corresponding to item types
        const sbyte T_ID = 1;
        /// <summary>
        /// These codes must match the case labels in read; a code with no case is passed to
        /// unknownSkip instead of being stored.
        /// </summary>
        const sbyte T_CID = 2;
        const sbyte T_XPOS = 3;
        const sbyte T_YPOS = 4;
        const sbyte T_WIDTH = 5;
        const sbyte T_HEIGHT = 6;
        const sbyte T_ALIGN = 7;
        const sbyte T_BORDERSTYLE = 8;
        const sbyte T_BORDERWIDTHS = 9;
        const sbyte T_PADDINGWIDTHTOP = 10;
        const sbyte T_PADDINGWIDTHLEFT = 11;
        /// <summary>
        /// Codes 12 to 28 each introduce one embedded message. read pairs each code with its own M_
        /// constant, for example T_PANEL with M_CONTENTPANEL and T_INPUT with M_USERINPUTCOMP.
        /// </summary>
        const sbyte T_CALENDAR = 12;
        const sbyte T_CANVAS = 13;
        const sbyte T_CHECKBOX = 14;
        const sbyte T_PANEL = 15;
        const sbyte T_IMAGE = 16;
        const sbyte T_IMAGEMAP = 17;
        const sbyte T_RATEIT = 18;
        const sbyte T_SHAPE = 19;
        const sbyte T_SOUND = 20;
        const sbyte T_TAB = 21;
        const sbyte T_TABLE = 22;
        const sbyte T_TEXT = 23;
        const sbyte T_TICKER = 24;
        const sbyte T_INPUT = 25;
        const sbyte T_VIDEO = 26;
        const sbyte T_CAMERA = 27;
        const sbyte T_WEB = 28;

        //declaration of local attributes
        private int _id;
        /// <summary>
        /// _cid keeps -123 when no T_CID item arrives. A repeated T_CID overwrites the earlier
        /// value, as every attribute case does.
        /// </summary>
        private int _cid = -123;
        private short _xpos;
        private short _ypos;
        private short _width;
        private short _height;
        /// <summary>
        /// _align keeps 20 when no T_ALIGN item arrives, while the other byte and short attribute
        /// fields start at 0.
        /// </summary>
        private sbyte _align = 20;
        private sbyte _borderStyle;
        /// <summary>
        /// Stays null unless a T_BORDERWIDTHS item is read; it then holds whatever array
        /// readShortArray returned.
        /// </summary>
        private short[] _borderWidths;
        private short _paddingWidthTop;
        private short _paddingWidthLeft;
        /// <summary>
        /// Each embedded message field stays null unless its item type appears; a second item of
        /// the same type replaces the earlier object.
        /// </summary>
        private IncomingMsgCalendarComp _calendar;
        private IncomingMsgCanvasComp _canvas;
        private IncomingMsgCheckBoxComp _checkBox;
        private IncomingMsgContentPanel _panel;
        private IncomingMsgImageComp _image;
        private IncomingMsgImageMapComp _imageMap;
        private IncomingMsgRateItComp _rateit;
        private IncomingMsgShapeComp _shape;
        private IncomingMsgSoundComp _sound;
        private IncomingMsgTabComp _tab;
        private IncomingMsgTableComp _table;
        private IncomingMsgTextComp _text;
        private IncomingMsgTickerComp _ticker;
        private IncomingMsgUserInputComp _input;
        private IncomingMsgVideoComp _video;
        private IncomingMsgCameraComp _camera;
        private IncomingMsgWebComp _web;

        //constructor
        public IncomingMsgComponent(DataInputStream _in, int type)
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
                // The loop ends once _length is zero or below. Within this method only the
                // embedded cases lower _length, so reaching the end also relies on the calls made
                // inside the loop.
                int itemType = readType();
                // The item type decides which read call runs and which field gets the value, so
                // items may come in any order.
                switch (itemType)
                {
                    // Ids are read as int; positions, sizes and paddings as short; align and
                    // border style as signed byte; border widths as a short array.
                    case T_ID:
                        //read attribute
                        _id = readInt();
                        break;
                    case T_CID:
                        //read attribute
                        _cid = readInt();
                        break;
                    // Positions and sizes are 16-bit, so each value lies in -32768 to 32767.
                    case T_XPOS:
                        //read attribute
                        _xpos = readShort();
                        break;
                    case T_YPOS:
                        //read attribute
                        _ypos = readShort();
                        break;
                    case T_WIDTH:
                        //read attribute
                        _width = readShort();
                        break;
                    case T_HEIGHT:
                        //read attribute
                        _height = readShort();
                        break;
                    case T_ALIGN:
                        //read attribute
                        _align = readSbyte();
                        break;
                    case T_BORDERSTYLE:
                        //read attribute
                        _borderStyle = readSbyte();
                        break;
                    // Each T_BORDERWIDTHS item replaces the whole array rather than adding to it.
                    case T_BORDERWIDTHS:
                        //read attribute
                        _borderWidths = readShortArray();
                        break;
                    case T_PADDINGWIDTHTOP:
                        //read attribute
                        _paddingWidthTop = readShort();
                        break;
                    case T_PADDINGWIDTHLEFT:
                        //read attribute
                        _paddingWidthLeft = readShort();
                        break;
                    // Every embedded case follows the same steps. It reads the item count and
                    // requires exactly 1, then reads the message type and requires the matching M_
                    // constant. It then builds the message on _in, subtracts its getLength from
                    // _length and calls its read.
                    case T_CALENDAR:
                        //read embedded message
                        int dataNbCalendar = readNbItems();
                        // A count of 0 or 2 fails here just as any other value does. The throw
                        // happens before the message type is read, so the stream is left just
                        // after the count.
                        if (dataNbCalendar != 1)
                        {
                            throw new ApplicationException(
                                            "(T_CALENDAR):Invalid number of items ("
                                                     + dataNbCalendar + ")");
                        }
                        // A type mismatch throws with the type that was read, for example "Invalid
                        // embedded type: CALENDARCOMP  " followed by that number.
                        int typeCalendar = readMsgType();
                        if (typeCalendar != M_CALENDARCOMP)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: CALENDARCOMP  " + typeCalendar);
                        }
                        // The embedded message reads from the same _in, so the next readType call
                        // here continues wherever its read leaves the stream.
                        _calendar = new IncomingMsgCalendarComp(_in,
                                M_CALENDARCOMP);
                        // The child's length is taken off before its content is read. Example:
                        // _length 50 and a child length of 20 leave 30 for the items after it.
                        _length -= _calendar.getLength();
                        _calendar.read();
                        break;
                    // Canvas and all the later embedded cases repeat the calendar steps; only the
                    // expected message type and the target field change.
                    case T_CANVAS:
                        //read embedded message
                        int dataNbCanvas = readNbItems();
                        if (dataNbCanvas != 1)
                        {
                            throw new ApplicationException(
                                            "(T_CANVAS):Invalid number of items ("
                                                     + dataNbCanvas + ")");
                        }
                        int typeCanvas = readMsgType();
                        if (typeCanvas != M_CANVASCOMP)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: CANVASCOMP  " + typeCanvas);
                        }
                        _canvas = new IncomingMsgCanvasComp(_in,
                                M_CANVASCOMP);
                        _length -= _canvas.getLength();
                        _canvas.read();
                        break;
                    // A checkbox item with a count of 3 throws with the text "(T_CHECKBOX):Invalid
                    // number of items (3)".
                    case T_CHECKBOX:
                        //read embedded message
                        int dataNbCheckBox = readNbItems();
                        if (dataNbCheckBox != 1)
                        {
                            throw new ApplicationException(
                                            "(T_CHECKBOX):Invalid number of items ("
                                                     + dataNbCheckBox + ")");
                        }
                        int typeCheckBox = readMsgType();
                        if (typeCheckBox != M_CHECKBOXCOMP)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: CHECKBOXCOMP  " + typeCheckBox);
                        }
                        _checkBox = new IncomingMsgCheckBoxComp(_in,
                                M_CHECKBOXCOMP);
                        _length -= _checkBox.getLength();
                        _checkBox.read();
                        break;
                    // T_PANEL expects M_CONTENTPANEL and builds IncomingMsgContentPanel; a message
                    // of any other type under this item is rejected.
                    case T_PANEL:
                        //read embedded message
                        int dataNbPanel = readNbItems();
                        if (dataNbPanel != 1)
                        {
                            throw new ApplicationException(
                                            "(T_PANEL):Invalid number of items ("
                                                     + dataNbPanel + ")");
                        }
                        int typePanel = readMsgType();
                        if (typePanel != M_CONTENTPANEL)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: CONTENTPANEL  " + typePanel);
                        }
                        _panel = new IncomingMsgContentPanel(_in,
                                M_CONTENTPANEL);
                        _length -= _panel.getLength();
                        _panel.read();
                        break;
                    // T_IMAGE (16) and T_IMAGEMAP (17) are separate codes, each checked against
                    // its own message type, so an image map message under T_IMAGE throws.
                    case T_IMAGE:
                        //read embedded message
                        int dataNbImage = readNbItems();
                        if (dataNbImage != 1)
                        {
                            throw new ApplicationException(
                                            "(T_IMAGE):Invalid number of items ("
                                                     + dataNbImage + ")");
                        }
                        int typeImage = readMsgType();
                        if (typeImage != M_IMAGECOMP)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: IMAGECOMP  " + typeImage);
                        }
                        _image = new IncomingMsgImageComp(_in,
                                M_IMAGECOMP);
                        _length -= _image.getLength();
                        _image.read();
                        break;
                    case T_IMAGEMAP:
                        //read embedded message
                        int dataNbImageMap = readNbItems();
                        if (dataNbImageMap != 1)
                        {
                            throw new ApplicationException(
                                            "(T_IMAGEMAP):Invalid number of items ("
                                                     + dataNbImageMap + ")");
                        }
                        int typeImageMap = readMsgType();
                        if (typeImageMap != M_IMAGEMAPCOMP)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: IMAGEMAPCOMP  " + typeImageMap);
                        }
                        _imageMap = new IncomingMsgImageMapComp(_in,
                                M_IMAGEMAPCOMP);
                        _length -= _imageMap.getLength();
                        _imageMap.read();
                        break;
                    // Example: T_RATEIT with count 1 and type M_RATEITCOMP fills _rateit, while
                    // count 1 with type M_SHAPECOMP throws before anything is constructed.
                    case T_RATEIT:
                        //read embedded message
                        int dataNbRateit = readNbItems();
                        if (dataNbRateit != 1)
                        {
                            throw new ApplicationException(
                                            "(T_RATEIT):Invalid number of items ("
                                                     + dataNbRateit + ")");
                        }
                        int typeRateit = readMsgType();
                        if (typeRateit != M_RATEITCOMP)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: RATEITCOMP  " + typeRateit);
                        }
                        _rateit = new IncomingMsgRateItComp(_in,
                                M_RATEITCOMP);
                        // If a child's length exceeds what is left, _length goes negative and the
                        // while test ends the loop after this item.
                        _length -= _rateit.getLength();
                        _rateit.read();
                        break;
                    case T_SHAPE:
                        //read embedded message
                        int dataNbShape = readNbItems();
                        if (dataNbShape != 1)
                        {
                            throw new ApplicationException(
                                            "(T_SHAPE):Invalid number of items ("
                                                     + dataNbShape + ")");
                        }
                        int typeShape = readMsgType();
                        if (typeShape != M_SHAPECOMP)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: SHAPECOMP  " + typeShape);
                        }
                        _shape = new IncomingMsgShapeComp(_in,
                                M_SHAPECOMP);
                        _length -= _shape.getLength();
                        _shape.read();
                        break;
                    // Example: T_SOUND with count 2 throws "(T_SOUND):Invalid number of items (2)"
                    // and no _sound is built.
                    case T_SOUND:
                        //read embedded message
                        int dataNbSound = readNbItems();
                        if (dataNbSound != 1)
                        {
                            throw new ApplicationException(
                                            "(T_SOUND):Invalid number of items ("
                                                     + dataNbSound + ")");
                        }
                        int typeSound = readMsgType();
                        if (typeSound != M_SOUNDCOMP)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: SOUNDCOMP  " + typeSound);
                        }
                        _sound = new IncomingMsgSoundComp(_in,
                                M_SOUNDCOMP);
                        _length -= _sound.getLength();
                        _sound.read();
                        break;
                    // T_TAB (21) and T_TABLE (22) differ by one code; each accepts only its own
                    // type, M_TABCOMP or M_TABLECOMP.
                    case T_TAB:
                        //read embedded message
                        int dataNbTab = readNbItems();
                        if (dataNbTab != 1)
                        {
                            throw new ApplicationException(
                                            "(T_TAB):Invalid number of items ("
                                                     + dataNbTab + ")");
                        }
                        int typeTab = readMsgType();
                        if (typeTab != M_TABCOMP)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: TABCOMP  " + typeTab);
                        }
                        _tab = new IncomingMsgTabComp(_in,
                                M_TABCOMP);
                        _length -= _tab.getLength();
                        _tab.read();
                        break;
                    case T_TABLE:
                        //read embedded message
                        int dataNbTable = readNbItems();
                        if (dataNbTable != 1)
                        {
                            throw new ApplicationException(
                                            "(T_TABLE):Invalid number of items ("
                                                     + dataNbTable + ")");
                        }
                        int typeTable = readMsgType();
                        if (typeTable != M_TABLECOMP)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: TABLECOMP  " + typeTable);
                        }
                        _table = new IncomingMsgTableComp(_in,
                                M_TABLECOMP);
                        _length -= _table.getLength();
                        _table.read();
                        break;
                    // A second T_TEXT item builds a new IncomingMsgTextComp and drops the
                    // reference to the first, though both lengths are subtracted from _length.
                    case T_TEXT:
                        //read embedded message
                        int dataNbText = readNbItems();
                        if (dataNbText != 1)
                        {
                            throw new ApplicationException(
                                            "(T_TEXT):Invalid number of items ("
                                                     + dataNbText + ")");
                        }
                        int typeText = readMsgType();
                        if (typeText != M_TEXTCOMP)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: TEXTCOMP  " + typeText);
                        }
                        _text = new IncomingMsgTextComp(_in,
                                M_TEXTCOMP);
                        _length -= _text.getLength();
                        _text.read();
                        break;
                    // The ticker message must report type M_TICKERCOMP; it is stored in _ticker
                    // and returned by getTicker.
                    case T_TICKER:
                        //read embedded message
                        int dataNbTicker = readNbItems();
                        if (dataNbTicker != 1)
                        {
                            throw new ApplicationException(
                                            "(T_TICKER):Invalid number of items ("
                                                     + dataNbTicker + ")");
                        }
                        int typeTicker = readMsgType();
                        if (typeTicker != M_TICKERCOMP)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: TICKERCOMP  " + typeTicker);
                        }
                        _ticker = new IncomingMsgTickerComp(_in,
                                M_TICKERCOMP);
                        _length -= _ticker.getLength();
                        _ticker.read();
                        break;
                    // T_INPUT expects M_USERINPUTCOMP and fills _input, which getInput returns.
                    case T_INPUT:
                        //read embedded message
                        int dataNbInput = readNbItems();
                        if (dataNbInput != 1)
                        {
                            throw new ApplicationException(
                                            "(T_INPUT):Invalid number of items ("
                                                     + dataNbInput + ")");
                        }
                        int typeInput = readMsgType();
                        if (typeInput != M_USERINPUTCOMP)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: USERINPUTCOMP  " + typeInput);
                        }
                        _input = new IncomingMsgUserInputComp(_in,
                                M_USERINPUTCOMP);
                        _length -= _input.getLength();
                        _input.read();
                        break;
                    // A T_VIDEO item whose type is not M_VIDEOCOMP throws with "Invalid embedded
                    // type: VIDEOCOMP  " followed by the type that was read.
                    case T_VIDEO:
                        //read embedded message
                        int dataNbVideo = readNbItems();
                        if (dataNbVideo != 1)
                        {
                            throw new ApplicationException(
                                            "(T_VIDEO):Invalid number of items ("
                                                     + dataNbVideo + ")");
                        }
                        int typeVideo = readMsgType();
                        if (typeVideo != M_VIDEOCOMP)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: VIDEOCOMP  " + typeVideo);
                        }
                        _video = new IncomingMsgVideoComp(_in,
                                M_VIDEOCOMP);
                        _length -= _video.getLength();
                        _video.read();
                        break;
                    // T_CAMERA (27) follows the same count, type, length and read sequence as the
                    // other embedded cases.
                    case T_CAMERA:
                        //read embedded message
                        int dataNbCamera = readNbItems();
                        if (dataNbCamera != 1)
                        {
                            throw new ApplicationException(
                                            "(T_CAMERA):Invalid number of items ("
                                                     + dataNbCamera + ")");
                        }
                        int typeCamera = readMsgType();
                        if (typeCamera != M_CAMERACOMP)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: CAMERACOMP  " + typeCamera);
                        }
                        _camera = new IncomingMsgCameraComp(_in,
                                M_CAMERACOMP);
                        _length -= _camera.getLength();
                        _camera.read();
                        break;
                    // T_WEB, code 28, is the highest type handled here; larger codes fall to the
                    // default case.
                    case T_WEB:
                        //read embedded message
                        int dataNbWeb = readNbItems();
                        if (dataNbWeb != 1)
                        {
                            throw new ApplicationException(
                                            "(T_WEB):Invalid number of items ("
                                                     + dataNbWeb + ")");
                        }
                        int typeWeb = readMsgType();
                        if (typeWeb != M_WEBCOMP)
                        {
                            throw new ApplicationException(
                                "Invalid embedded type: WEBCOMP  " + typeWeb);
                        }
                        _web = new IncomingMsgWebComp(_in,
                                M_WEBCOMP);
                        _length -= _web.getLength();
                        _web.read();
                        break;
                    // Types outside 1 to 28 are not rejected in this method; they go to
                    // unknownSkip and the loop carries on with the next item.
                    default:
                        unknownSkip();
                        break;
                }//swith
            }
        }

        //getters
        public int getId()
        {
            // Returns the value from the last T_ID item, or 0 when none was read.
            return _id;
        }

        public int getCid()
        {
            // Returns -123 when no T_CID item was read.
            return _cid;
        }

        public short getXpos()
        {
            // Like getYpos, getWidth and getHeight, this returns 0 when its item was absent from
            // the message.
            return _xpos;
        }

        public short getYpos()
        {
            return _ypos;
        }

        public short getWidth()
        {
            return _width;
        }

        public short getHeight()
        {
            return _height;
        }

        public sbyte getAlign()
        {
            // Returns 20 unless a T_ALIGN item set another value.
            return _align;
        }

        public sbyte getBorderstyle()
        {
            return _borderStyle;
        }

        public short[] getBorderwidths()
        {
            // Returns the stored array itself, so a caller's changes to it show in later calls; it
            // returns null when no T_BORDERWIDTHS item was read.
            return _borderWidths;
        }

        public short getPaddingwidthtop()
        {
            return _paddingWidthTop;
        }

        public short getPaddingwidthleft()
        {
            return _paddingWidthLeft;
        }

        public IncomingMsgCalendarComp getCalendar()
        {
            // Every embedded getter returns null when its item type did not appear in the message.
            return _calendar;
        }

        public IncomingMsgCanvasComp getCanvas()
        {
            return _canvas;
        }

        public IncomingMsgCheckBoxComp getCheckbox()
        {
            return _checkBox;
        }

        public IncomingMsgContentPanel getPanel()
        {
            // Holds the message read under T_PANEL, whose class is IncomingMsgContentPanel.
            return _panel;
        }

        public IncomingMsgImageComp getImage()
        {
            return _image;
        }

        public IncomingMsgImageMapComp getImagemap()
        {
            return _imageMap;
        }

        public IncomingMsgRateItComp getRateit()
        {
            return _rateit;
        }

        public IncomingMsgShapeComp getShape()
        {
            return _shape;
        }

        public IncomingMsgSoundComp getSound()
        {
            return _sound;
        }

        public IncomingMsgTabComp getTab()
        {
            return _tab;
        }

        public IncomingMsgTableComp getTable()
        {
            return _table;
        }

        public IncomingMsgTextComp getText()
        {
            return _text;
        }

        public IncomingMsgTickerComp getTicker()
        {
            return _ticker;
        }

        public IncomingMsgUserInputComp getInput()
        {
            return _input;
        }

        public IncomingMsgVideoComp getVideo()
        {
            return _video;
        }

        public IncomingMsgCameraComp getCamera()
        {
            return _camera;
        }

        public IncomingMsgWebComp getWeb()
        {
            return _web;
        }

        //toString
        public string toString()
        {
            // The lowercase name means this does not override object.ToString, so it must be
            // called by this exact name.
            StringBuilder sb = new StringBuilder();
            sb.Append("Component:{");
            sb.Append("id=");
            sb.Append(_id);
            sb.Append(",");
            sb.Append("cid=");
            sb.Append(_cid);
            sb.Append(",");
            sb.Append("xpos=");
            sb.Append(_xpos);
            sb.Append(",");
            sb.Append("ypos=");
            sb.Append(_ypos);
            sb.Append(",");
            sb.Append("width=");
            sb.Append(_width);
            sb.Append(",");
            sb.Append("height=");
            sb.Append(_height);
            sb.Append(",");
            sb.Append("align=");
            sb.Append(_align);
            sb.Append(",");
            sb.Append("borderStyle=");
            sb.Append(_borderStyle);
            sb.Append(",");
            sb.Append("borderWidths=");
            // The array is passed to Append as an object, so the text comes from the array's own
            // ToString rather than from its elements.
            sb.Append(_borderWidths);
            sb.Append(",");
            sb.Append("paddingWidthTop=");
            sb.Append(_paddingWidthTop);
            sb.Append(",");
            sb.Append("paddingWidthLeft=");
            sb.Append(_paddingWidthLeft);
            sb.Append(",");
            sb.Append("calendar=");
            // Embedded messages are appended through their own ToString; a null field adds nothing
            // after its label.
            sb.Append(_calendar);
            sb.Append(",");
            sb.Append("canvas=");
            sb.Append(_canvas);
            sb.Append(",");
            sb.Append("checkBox=");
            sb.Append(_checkBox);
            sb.Append(",");
            sb.Append("panel=");
            sb.Append(_panel);
            sb.Append(",");
            sb.Append("image=");
            sb.Append(_image);
            sb.Append(",");
            sb.Append("imageMap=");
            sb.Append(_imageMap);
            sb.Append(",");
            sb.Append("rateit=");
            sb.Append(_rateit);
            sb.Append(",");
            sb.Append("shape=");
            sb.Append(_shape);
            sb.Append(",");
            sb.Append("sound=");
            sb.Append(_sound);
            sb.Append(",");
            sb.Append("tab=");
            sb.Append(_tab);
            sb.Append(",");
            sb.Append("table=");
            sb.Append(_table);
            sb.Append(",");
            sb.Append("text=");
            sb.Append(_text);
            sb.Append(",");
            sb.Append("ticker=");
            sb.Append(_ticker);
            sb.Append(",");
            sb.Append("input=");
            sb.Append(_input);
            sb.Append(",");
            sb.Append("video=");
            sb.Append(_video);
            sb.Append(",");
            sb.Append("camera=");
            sb.Append(_camera);
            sb.Append(",");
            sb.Append("web=");
            sb.Append(_web);
            // The output ends with a closing brace and a trailing space after the last field.
            sb.Append("} ");
            return sb.ToString();
        }
    }//IncomingMsgComponent class

}//com.sybevo.protocol
