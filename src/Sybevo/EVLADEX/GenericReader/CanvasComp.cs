using System;
using System.Collections;
using System.Windows.Forms;
using com.sybevo.protocol;
using Sybevo.EVLADEX.Burro;

namespace Sybevo.EVLADEX.GenericReader
{
    /************************************
     * @brief Implementation of a Canvas object on client.
     * e.g. being drawn to the screen
     * @version 1.0
     ************************************/
    public class CanvasComp : Component, Image2Pass, System.IDisposable
    {
        private Image bgpic;
        private Hashtable _images;
        private CanvasItems[] _drawing;
        private short _delayFactor;      //how many ticks of the runtime's timer between canvas updates reported to server
        private short _tickCount;    //how many ticks since canvasUpdate sent to server, -999 means timer doesn't matter
        private sbyte _info;

        //How many real pixels does one compnent pixel map to
        private const sbyte HAS_BG_IMAGE = 0x01;
        private short _ratiox;
        private short _ratioy;

        //reclaim all memory
        public void Dispose()
        {
            if (bgpic != null)
            {
                bgpic.Dispose();
            }
            _images.Clear();
        }

        /**
         * @brief initialize the class from the message
         */
        public CanvasComp(IncomingMsgComponent comp)
            : base(comp)
        {
            IncomingMsgCanvasComp c = comp.getCanvas();

            int delay = c.getDelay();
            //negative values mean how many milliseconds between sending a non-dirty update
            //positive values mean how many 100ms intervals (e.g. 2 means send updates every 200ms if dirty)
            if (delay < 0)
            {
                // A negative delay is stored as is, so canTick returns false and the timer never
                // drives updates for this canvas.
                _delayFactor = (short)delay;
            }
            else
            {
                //100ms timer means 1 tick per 100 ms, 30ms timers means 1 tick per 300ms
                _delayFactor = (short)(delay * 1000 / GenericReaderCanvas.MILLIS_PER_TICK);
            }

            _ratiox = c.getRatiox();
            _ratioy = c.getRatioy();
            _info = c.getConfig();

            ////do the images
            _images = new Hashtable();
            // Items are added in reverse message order, but the Hashtable does not keep insertion
            // order, so getItemIds and cacheImages return ids in no fixed order. A repeated id in
            // the message makes Hashtable.Add throw.
            for (int i = c.getItems().Length - 1; i >= 0; i--)
            {
                IncomingMsgCanvasItem im = c.getItems()[i];
                int id = im.getId();
                short x = im.getExtrainfo();
                _images.Add(id, new CanvasItems(id, x));
            }

            // A pending background picture parks the counter at -999. Ticks then take about a
            // thousand calls to reach a small delay factor, so swapWith or loadImage reset it to
            // the delay factor once the picture arrives.
            if (hasImage())
            {
                //don't start ticking until we get an image
                _tickCount = -999;
            }
            else
            {
                // Starting at the delay factor means the first tick already passes the check and
                // sends an update at once.
                _tickCount = _delayFactor;
            }
        }

        /**
         * @brief download images for the canvas items
         */
        public void cacheImages(ArrayList v)
        {
            // Keys are unboxed as int, so every key added to _images must be a boxed int.
            foreach (int key in _images.Keys)
            {
                v.Add(_images[key]);
            }
        }

        /**
         * @brief get the ids of all the subitems to load
         */
        public int[] getItemIds()
        {
            // The array is sized from Count before the walk, so it stays exact only while nothing
            // changes _images during the loop.
            int[] tmp = new int[_images.Count];
            int count = 0;
            foreach (int key in _images.Keys)
            {
                tmp[count] = key;
                count++;
            }
            return tmp;
        }

        /**
         * @brief Multiply coordinates by the component's horizontal pixel ratios
         * (e.g. 16/100 yields coordinates 2.56 times larger ie 17 based on supplied 7)
         */
        public short getRatioX()
        {
            return _ratiox;
        }

        /**
         * @brief Multiply coordinates by the component's vertical pixel ratios
         * (e.g. 16/100 yields coordinates 2.56 times larger ie 17 based on supplied 7)
         */
        public short getRatioY()
        {
            return _ratioy;
        }


        #region Image2Pass Members

        /**
         * @brief take over the picture of another image and start the timer
         */
        public void swapWith(Image2Pass img)
        {
            // Only the reference is taken. The other image keeps its own reference too, so
            // disposing either one affects both.
            bgpic = img.getPic();

            // Setting the counter to the delay factor makes the next tick send an update straight
            // away.
            _tickCount = _delayFactor;
        }

        /**
         * @brief load image from raw bytes
         */
        public void loadImage(sbyte[] b, int start, int len)
        {
            bgpic = Image.createImage(b, start, len);

            _tickCount = _delayFactor;
        }

        /**
         * don't expect to use the unselected version.
         */
        public void loadSelImage(sbyte[] b, int start, int len)
        {
        }

        /**
         * @brief the loaded image
         */
        public Image getPic()
        {
            return bgpic;
        }

        /**
         * @brief simply return null
         */
        public Image getSelPic()
        {
            return null;
        }

        public bool alwaysRefresh()
        {
            return false;
        }

        /**
         * @brief loaded or not
         */
        public bool isLoaded()
        {
            return bgpic != null;
        }

        /**
         * @return false if only download if required
         */
        public bool cacheImage()
        {
            return true;
        }
        /**
         * @return if there is an image to display
         */
        public bool hasImage()
        {
            //whether there is a bg image at all
            return (_info & HAS_BG_IMAGE) != 0;
        }

        #endregion Image2Pass Members

        /**
         * @brief Render this component onto the screen
         */
        public override int draw(Graphics g, int scroll)
        {
            // The base result is returned unchanged, so the background and items never change the
            // height reported to the caller.
            int y = base.draw(g, scroll);

            if (bgpic != null)
            {
                g.drawImage(bgpic, xpos, ypos - scroll, Graphics.LEFT | Graphics.TOP);
            }

            //draw all the canvas items
            if (_drawing != null)
            {
                for (int i = 0; i < _drawing.Length; i++)
                {
                    // Each item adds its own offset to the component position, and scroll is
                    // subtracted inside the item.
                    _drawing[i].draw(g, xpos, ypos, scroll);
                }
            }

            return y;
        }

        public override Request keyPressed(int gameAction, int key)
        {
            //not currently a canvas feature
            return null;
        }

        public override bool canTick()
        {
            //only if enabled
            return _delayFactor >= 0;
        }

        public override bool tick(int scroll)
        {
            // At -999 the counter still climbs on every tick, so a paused timer only holds off
            // updates for a limited number of ticks.
            _tickCount++;

            // With the timer paused at -999, this check only passes after roughly a thousand
            // ticks.
            if (_tickCount >= _delayFactor)
            {
                //yes, we're sending an update
                if (MIDLET.sendCanvasCompUpdate(this))
                {
                    //pause the timer until the next response arrives
                    _tickCount = -999;
                }
                else
                {
                    //try again later
                    _tickCount = 0;
                }
            }

            return false;
        }

        public override void resume()
        {
            _tickCount = _delayFactor;
        }

        public override void pause()
        {
            _tickCount = -999;
        }

        public override void shutDown()
        {
            _tickCount = -999;
        }

        /**
         * @brief Parse of the response converting it into comp update along the top.
         */
        public override void callBack(IncomingMsgResponseUpdate update)
        {
            IncomingMsgUpdateCanvas c = update.getCanvas();

            IncomingMsgUpdateCanvasItem[] upd = c.getItems();
            if (upd != null)
            {
                CanvasItems[] tmp = new CanvasItems[upd.Length];

                for (int i = 0; i < upd.Length; i++)
                {
                    // Hashtable returns null for a missing key, so ids that are not known images
                    // fall through to text or shape items.
                    CanvasItems img = (CanvasItems)_images[upd[i].getId()];

                    if (img == null)
                    {
                        if (upd[i].getTextinfo() != null)
                        {
                            // Text wins over shape size when both are present.
                            tmp[i] = new CanvasItems(upd[i].getId(), upd[i].getTextinfo());
                        }
                        else
                        {
                            tmp[i] = new CanvasItems(upd[i].getId(), upd[i].getShapewidth(), upd[i].getShapeheight());
                        }
                    }
                    else
                    {
                        // Image items are rebuilt with a fixed size of 10 and take the existing
                        // picture, so a missing picture leaves the item without an image.
                        tmp[i] = new CanvasItems(upd[i].getId(), 10);
                        tmp[i].swapWith(img);  //won't do this in the final version, but for testing this is easier
                    }

                    tmp[i].updatePos(upd[i].getXpos(), upd[i].getYpos());
                }
                // The whole list is replaced in one step, so draw sees either the old set or the
                // new one. A null item list keeps the old set.
                this._drawing = tmp;
            }

            //resume timer
            _tickCount = 0;
        }

        public override void printInfo()
        {
            base.printInfo();
        }

        //NOTE, if this ever became multithreaded, this inner class would
        //also have to be tread safe
        private class CanvasItems : Image2Pass, System.IDisposable
        {
            int id;
            short x;
            short y;
            /// <summary>
            /// A single value serves as both width and height.
            /// </summary>
            short dim;  //may be width if no height
            /// <summary>
            /// The runtime type decides how draw renders the item: Image, MLink or string. A null
            /// item draws nothing.
            /// </summary>
            object _item; //Image or MLink showing shape

            //reclaim memory
            public void Dispose()
            {
            }

            //string constructor
            public CanvasItems(int id, string item)
            {
                this.id = id;
                this.dim = 0;
                _item = item;
            }

            //shape constructor
            public CanvasItems(int id, short w, short h)
            {
                this.id = id;
                this.dim = 0;
                _item = new MLink(0, 0, w, h);
            }

            //image constructor
            public CanvasItems(int id, short dim)
            {
                this.id = id;
                this.dim = dim;
                _item = null;
            }

            public void updatePos(short x, short y)
            {
                this.x = x;
                this.y = y;
            }

            public void swapWith(Image2Pass img)
            {
                _item = img.getPic();
            }

            #region Image2Pass Members

            public Image getPic()
            {
                // The cast throws if the item holds a string or an MLink, so callers should check
                // isLoaded only for image items.
                return (Image) _item;
            }

            public Image getSelPic()
            {
                return null;
            }

            public bool isLoaded()
            {
                return this._item != null;
            }

            public void loadImage(sbyte[] b, int start, int len)
            {
                this._item = Image.createImage(b, start, len);
            }

            public void loadSelImage(sbyte[] b, int start, int len)
            {
            }

            #endregion

            public int getHeight()
            {
                return dim;
            }

            public int getWidth()
            {
                return dim;
            }

            public int getId()
            {
                return id;
            }

            public bool alwaysRefresh()
            {
                return false;
            }

            public bool cacheImage()
            {
                return true;
            }

            public void draw(Graphics g, int xpos, int ypos, int scroll)
            {
                xpos += this.x;
                ypos += this.y;

                if (_item is Image)
                {
                    g.drawImage(getPic(), xpos, ypos - scroll, Graphics.HCENTER | Graphics.VCENTER);
                }
                else if (_item is MLink)
                {
                    MLink shape = (MLink)_item;

                    // The shape colour is looked up by the item id, so ids double as style keys.
                    int cpos = MCSS.getColorPos(id, MCSS.BG_COLOR);
                    //circle of diameter w
                    if (shape.h <= 0)
                    {
                        g.setColor(MCSS.getColor(cpos));
                        g.fillArc(xpos, ypos - scroll, shape.w, shape.w, 0, 360);
                    }
                    else
                    {
                        MCSS.fillRect(g, cpos, xpos, ypos - scroll, shape.w, shape.h);
                    }
                }
                else if (_item is string)
                {
                    MFont font = MCSS.getFont(id, MCSS.MFONT_UNSEL);
                    font.drawString(g, (string)_item, xpos, ypos - scroll, Graphics.LEFT | Graphics.TOP);
                }
            }
        }
    }
}
