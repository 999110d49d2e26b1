using System;
using Microsoft.WindowsMobile.PocketOutlook;
using Sybevo.EVLADEX.Burro;
using Sybevo.EVLADEX.Jci;

namespace Sybevo.EVLADEX.GenericReader
{
    /// <summary>
    /// Base of every on-screen page element. Positions are in page coordinates; draw and the view
    /// check subtract the current scroll from ypos only, so x never scrolls.
    /// </summary>
    public abstract class Component
    {
        protected const byte TOP_EDGE = 0;
        protected const byte RIGHT_EDGE = 1;
        protected const byte BOTTOM_EDGE = 2;
        protected const byte LEFT_EDGE = 3;
        private const byte STROKE_ROUNDED = 4;

        /// <summary>
        /// Game-action codes passed to keyPressed; KEY1 to KEY9, KEY_POUND and KEY_STAR are the
        /// character codes of '1', '9', '#' and '*'.
        /// </summary>
        public const Int32 UP = 1;
        public const Int32 DOWN = 6;
        public const Int32 L = 2;
        public const Int32 R = 5;
        public const Int32 TOUCH = 999999;
        public const Int32 FIRE = 8;
        public const Int32 KEY1 = 49;
        public const Int32 KEY9 = 57;
        public const Int32 KEY_POUND = 35;
        public const Int32 KEY_STAR = 42;

        /// <summary>
        /// Alignment bits, the same as the anchors of Burro.Graphics.
        /// </summary>
        public const Int32 HCENTER = Graphics.HCENTER;
        public const Int32 VCENTER = Graphics.VCENTER;
        public const Int32 LEFT = Graphics.LEFT;
        public const Int32 RIGHT = Graphics.RIGHT;
        public const Int32 TOP = Graphics.TOP;
        public const Int32 BOTTOM = Graphics.BOTTOM;
        public const Int32 ALIGN_H = LEFT | RIGHT | HCENTER;
        public const Int32 ALIGN_V = TOP | BOTTOM | VCENTER;

        public static GenericReader MIDLET;

        protected Int32 height;
        protected Int32 width;
        protected Int32 id;
        protected Int32 xpos;
        protected Int32 ypos;
        protected sbyte align;
        protected bool focused;
        protected Int32 bgcolor;
        protected Int32 cid;
        protected bool _inScroll;

        protected sbyte borderStyle;
        protected short[] borderWidth;
        protected short paddingTop;
        protected short paddingLeft;

        public bool needsRepaint;

        public Component()
        {
        }

        //-----inits------------

        public abstract Request keyPressed(Int32 gameAction, Int32 key);

        /// <summary>
        /// Picks the element type from the first non-null sub-message in this fixed order, so a
        /// message carrying both a panel and text becomes a ContentPanel. Returns null when no
        /// known sub-message is present, so callers must handle null.
        /// </summary>
        public static Component parseComponent(com.sybevo.protocol.IncomingMsgComponent comp)
        {
            Component component = null;
            if (comp.getPanel() != null)
            {
                component = new ContentPanel(comp);
            }
            else if (comp.getText() != null)
            {
                component = new TextComp(comp);
            }
            else if (comp.getImage() != null)
            {
                component = new ImageComp(comp);
            }
            else if (comp.getShape() != null)
            {
                component = new ShapeComp(comp);
            }
            else if (comp.getTicker() != null)
            {
                component = new TickerComp(comp);
            }
            else if (comp.getInput() != null)
            {
                component = new UserInputComp(comp);
            }
            else if (comp.getTable() != null)
            {
                component = new TableComp(comp);
            }
            else if (comp.getTab() != null)
            {
                component = new TabComp(comp);
            }
            else if (comp.getSound() != null)
            {
                component = new SoundComp(comp);
            }
            else if (comp.getVideo() != null)
            {
                component = new VideoComp(comp);
            }
            else if (comp.getRateit() != null)
            {
                component = new RateItComp(comp);
            }
            else if (comp.getImagemap() != null)
            {
                component = new ImageMapComp(comp);
            }
            else if (comp.getCheckbox() != null)
            {
                component = new CheckBoxComp(comp);
            }
            else if (comp.getCanvas() != null)
            {
                component = new CanvasComp(comp);
            }
            else if (comp.getCalendar() != null)
            {
                component = new CalendarComp(comp);
            }
            else if (comp.getCamera() != null)
            {
                component = new CameraComp(comp);
            }
            else if (comp.getWeb() != null)
            {
                component = new WebViewComp(comp);
            }
            return component;
        }
        /**
         * Initialize all the base component stuff
         * @param comp
         */
        protected Component(com.sybevo.protocol.IncomingMsgComponent comp)
        {
            // Fields are copied before the colour lookup below because getCSSIdentifier reads cid
            // and id.
            id = comp.getId();
            cid = comp.getCid();
            xpos = comp.getXpos();
            ypos = comp.getYpos();
            width = comp.getWidth();
            height = comp.getHeight();
            align = comp.getAlign();
            // borderWidth may be null, meaning no border; when present it is indexed by TOP_EDGE
            // to LEFT_EDGE, so it needs at least four entries.
            borderWidth = comp.getBorderwidths();
            paddingTop = comp.getPaddingwidthtop();
            paddingLeft = comp.getPaddingwidthleft();
            // Colour slot 3 of this element's style entry is the background; draw uses slot 4 for
            // the border.
            bgcolor = MCSS.getColorPos(this.getCSSIdentifier(), MCSS.BG_COLOR); // start at background color
            _inScroll = false;
            this.needsRepaint = true;
        }

        //------Getters----------------

        public Int32 getHeight()
        {
            return height;
        }

        public Int32 getWidth()
        {
            return width;
        }

        public Int32 getCSSIdentifier()
        {
            // A cid of -123 means no separate style id was sent, so the element's own id is used
            // for the style lookup.
            return (cid == -123 ? id : cid);
        }

        public Int32 getId()
        {
            return id;
        }

        public Int32 getXPos()
        {
            return xpos;
        }

        public Int32 getYPos()
        {
            return ypos;
        }

        /// <summary>
        /// Offset from the element's corner to its content: padding plus the border on that side,
        /// e.g. padding 2 and left border 1 gives 3.
        /// </summary>
        public Int32 getBufferX()
        {
            return paddingLeft + (borderWidth == null ? 0 : borderWidth[LEFT_EDGE]);
        }

        public Int32 getBufferY()
        {
            return paddingTop + (borderWidth == null ? 0 : borderWidth[TOP_EDGE]);
        }

        /// <summary>
        /// Only top padding is counted, with both vertical borders; e.g. padding 2, borders 1 and 3
        /// give 6.
        /// </summary>
        public Int32 getBufferHeight()
        {
            return paddingTop + (borderWidth == null ? 0 : (borderWidth[TOP_EDGE] + borderWidth[BOTTOM_EDGE]));
        }

        public Int32 getBufferWidth()
        {

            // Only left padding is counted, with both horizontal borders.
            return paddingLeft + (borderWidth == null ? 0 : (borderWidth[LEFT_EDGE] + borderWidth[RIGHT_EDGE]));
        }

        //-------Other misc stuff------------

        public virtual bool canHaveFocus()
        {
            return false;
        }

        public virtual void setFocus(Sybevo.EVLADEX.Burro.MLink prev)
        {
            this.focused = true;
        }

        public virtual void removeFocus()
        {
            this.focused = false;
        }

        public bool hasFocus()
        {
            return this.focused;
        }

        /// <summary>
        /// A null request is ignored.
        /// </summary>
        public void resetParams(Request req)
        {
            if (req != null)
            {
                req.clearAddedParams();
            }
        }

        /// <summary>
        /// Returns the size/scroll information of the Component's internal selectable items.
        /// </summary>
        /// <returns>Null if there are no internal selectable items, the scroll information otherwise</returns>
        public Sybevo.EVLADEX.Burro.MLink getCursor()
        {
            return getCursor(0);
        }

        /// <summary>
        /// By default the whole element is the cursor area; the direction argument is ignored here.
        /// </summary>
        public virtual Sybevo.EVLADEX.Burro.MLink getCursor(Int32 direction)
        {
            return new MLink(this.xpos, this.ypos, this.width, this.height);
        }


        /// <summary>
        /// Scroll down to the next internal selectable item (if any)
        /// </summary>
        /// <returns>false if no more scroll down or no more link to jump to</returns>
        public virtual bool scrollDownToNextLink()
        {
            // The base returns true even though it has no internal links to move between.
            return true;
        }

        /// <summary>
        /// Scroll up to the next internal selectable item (if any)
        /// </summary>
        /// <returns>false if no more scroll up or no more link to jump to</returns>
        public virtual bool scrollUpToNextLink()
        {
            return true;
        }

        //------animation--------------------

        public virtual bool canTick()
        {

            return false;
        }

        public virtual bool tick(Int32 scroll)
        {
            return false;
        }

        //------draw--------------------

        public virtual Int32 draw(Graphics g, Int32 scroll)
        {

            // With borders, the edge strips are drawn first and the background fills only the
            // inner area so it does not cover them.
            if (borderWidth != null)
            { // draw rectangle first if there's borders
                g.setColor(MCSS.getColor(this.getCSSIdentifier(), MCSS.BORDER_COLOR));//borderColor );
                // borderStyle is never set in this class, so it stays 0 and the square edges are
                // used unless a subclass assigns it.
                if ((this.borderStyle & STROKE_ROUNDED) != 0)
                {
                    g.drawRoundRect(xpos, ypos - scroll, width, height, 5, 5);
                }
                else
                {
                    // The four edge strips move with scroll, as the background fill below does.
                    g.fillRect(xpos, ypos - scroll, width, borderWidth[TOP_EDGE]);
                    g.fillRect(xpos + width - borderWidth[RIGHT_EDGE], ypos - scroll, borderWidth[RIGHT_EDGE], height);
                    g.fillRect(xpos, ypos - scroll + height - borderWidth[BOTTOM_EDGE], width, borderWidth[BOTTOM_EDGE]);
                    g.fillRect(xpos, ypos - scroll, borderWidth[LEFT_EDGE], height);
                }

                // Inner area excludes all four borders, e.g. width 100 with left 2 and right 3
                // leaves 95.
                MCSS.fillRect(g, bgcolor, xpos + borderWidth[LEFT_EDGE], ypos + borderWidth[TOP_EDGE] - scroll,
                  width - borderWidth[RIGHT_EDGE] - borderWidth[LEFT_EDGE],
                  height - borderWidth[TOP_EDGE] - borderWidth[BOTTOM_EDGE]);
            }
            else
            {
                MCSS.fillRect(g, bgcolor, xpos, ypos - scroll, width, height);
            }
            // Returns the bottom edge in page coordinates, without scroll, so callers can stack
            // the next element.
            return ypos + height;
        }

        public virtual Request pointerPressed(Int32 x, Int32 y)
        { return null; }
        public virtual void fillRequest(Request r) { }

        public virtual void doBehavior(sbyte id) { }
        public virtual void keyReleased(Int32 gameAction) { }

        public void setInScroll()
        {
            _inScroll = true;
        }

        public bool inScroll()
        {
            return _inScroll;
        }

        public virtual bool hasCompData()
        {
            return false;
        }

        public virtual object getCompData()
        {
            return null;
        }

        public virtual void setCompData(object s)
        {
        }

        public virtual void callBack(com.sybevo.protocol.IncomingMsgResponseUpdate update)
        {
        }

        /**
         * @return Returns the request this component generates, if any, null otherwise
         */
        public virtual Request getRequest() { return null; }

        /// <summary>
        /// Moves the element by the given amounts.
        /// </summary>
        public virtual void shift(Int32 x, Int32 y)
        {
            xpos += x;
            ypos += y;
        }

        public virtual void shutDown()
        {
        }

        public virtual void pause()
        {
        }

        public virtual void resume()
        {
        }

        public virtual void show()
        {
        }

        public virtual void printInfo()
        {
        }

        /// <summary>
        /// False only when the element lies wholly below the page or wholly above the top; a partly
        /// visible element counts as in view.
        /// </summary>
        public bool componentInViewCheck(Int32 pageHeight, Int32 scroll)
        {
            if (ypos - scroll > pageHeight || ypos + height - scroll < 0)
            {
                return false;
            }
            return true;
        }

        public virtual void resize()
        {
        }
    }
}
