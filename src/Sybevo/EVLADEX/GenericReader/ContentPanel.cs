/*
 * Draws a panel described by an incoming content-panel message: a background fill, a focus colour
 * and a centred background image, with a second image used while focused. The images arrive later
 * through the Image2Pass methods, either decoded from bytes or taken over from another component,
 * and isLoaded reports whether the main image is present. The panel takes focus and answers FIRE,
 * its shortcut key or a pointer press only through the request built from the message's selectable
 * link and group id.
 */
using System;
using com.sybevo.protocol;
using Sybevo.EVLADEX.Burro;

namespace Sybevo.EVLADEX.GenericReader
{
    /**
    * Component that shows a panel with an optional background image and
    * a selectable link.
    **/
    public class ContentPanel : Component, Image2Pass, IDisposable
    {
        private Image bgImage, bgSelPic;
        private bool _hasImage;
        /// <summary>
        /// Horizontal offset that centres the background image in the panel; it is recomputed
        /// whenever bgImage changes.
        /// </summary>
        private int xAlign;
        private Request linkID;
        private int focusedColor;

        public void Dispose()
        {
        }

        public ContentPanel(IncomingMsgComponent comp):base(comp)
        {
            IncomingMsgContentPanel panel = comp.getPanel();
            focusedColor = MCSS.getColorPos(getCSSIdentifier(), MCSS.SELECT_COLOR);
            _hasImage = panel.getHasbgimage();
            linkID = Request.getRequest(panel.getSelectablelink(), panel.getGroupid());
        }

        public override int draw(Graphics g, int scroll)
        {
            // Paints only when flagged and then clears the flag. The bottom edge, ypos + height,
            // is returned even when nothing is drawn.
            if (needsRepaint)
            {
                MCSS.fillRect(g, bgcolor, xpos, (ypos - scroll), width, height);
                // The clip is saved, narrowed to the panel so that a wide image cannot spill over
                // its neighbours, and restored after drawing.
                int oldX = g.getClipX(),
                    oldY = g.getClipY(),
                    oldH = g.getClipHeight(),
                    oldW = g.getClipWidth();
                g.clipRect(xpos, (ypos - scroll), width, height);
                if (focused)
                {
                    MCSS.fillRect(g, focusedColor, xpos, ypos - scroll, width, height);
                    // When focused, the selected image is preferred, and the normal image is the
                    // fallback, drawn over the focus colour.
                    if (bgSelPic != null)
                    {
                        g.drawImage(bgSelPic, xpos + xAlign, ypos - scroll, Graphics.TOP | Graphics.LEFT);
                    }
                    else if (bgImage != null)
                    {
                        g.drawImage(bgImage, xpos + xAlign, ypos - scroll, Graphics.TOP | Graphics.LEFT);
                    }
                }
                else if (bgImage != null)
                {
                    g.drawImage(bgImage, xpos + xAlign, ypos - scroll, Graphics.TOP | Graphics.LEFT);
                }
                g.setClip(oldX, oldY, oldW, oldH);
                needsRepaint = false;
            }
            return ypos + height;
        }

        /// <summary>
        /// Any press returns the link without checking focus; the link is null when the message had
        /// none.
        /// </summary>
        public override Request pointerPressed(int x, int y)
        {
            resetParams(linkID);
            return linkID;
        }

        public override Request keyPressed(int gameAction, int key)
        {
            // FIRE follows the link only when the panel has focus; other keys are checked
            // against the link's shortcut.
            if (gameAction == GenericReaderCanvas.FIRE)
            {
                resetParams(linkID);
                if (!focused)
                {
                    return null;
                }
                return linkID;
            }
            else if (linkID != null)
            {
                if (linkID.checkShortcut(key))
                {
                    resetParams(linkID);
                    return linkID;
                }
            }
            return null;
        }

        public void loadImage(sbyte[] b, int start, int len)
        {
            bgImage = Image.createImage(b, start, len);
            // Example: a 240-pixel panel and a 200-pixel image give (240 - 200) >> 1 = 20. A wider
            // image gives a negative offset and is cut on both sides by the clip.
            xAlign = (width - bgImage.getWidth()) >> 1;
        }

        public void loadSelImage(sbyte[] b, int start, int len)
        {
            bgSelPic = Image.createImage(b, start, len);
        }

        public void swapWith(Image2Pass img)
        {
            bgImage = img.getPic();
            bgSelPic = img.getSelPic();
            // The offset is recomputed because the image taken over may have a different width.
            xAlign = (width - bgImage.getWidth()) >> 1;
        }

        public bool alwaysRefresh()
        {
            return false;
        }

        public bool cacheImage()
        {
            return true;
        }

        public bool hasImage()
        {
            return _hasImage;
        }

        public Image getPic()
        {
            return bgImage;
        }

        public Image getSelPic()
        {
            return bgSelPic;
        }

        public bool isLoaded()
        {
            return bgImage != null;
        }

        /// <summary>
        /// Only a panel with a link can take focus.
        /// </summary>
        public override bool canHaveFocus()
        {
            return linkID != null;
        }

        public override Request getRequest()
        {
            return linkID;
        }

        public override void printInfo()
        {
        }
    }
}
