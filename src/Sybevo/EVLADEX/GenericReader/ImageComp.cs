/*
 * Draws an image component from an incoming image message: a picture that may be a horizontal
 * strip of animation frames, an optional selected picture, a focus border and a caption box shown
 * above the image while focused. The constructor reads the colours, the link, the behaviour bits,
 * the frame count, the loops, the delay and the caption from the message. The pictures arrive
 * later through the Image2Pass methods, which mark the component for repaint. tick advances
 * _currentFrame on the canvas's tick schedule and draw shows that frame. FIRE, the link's shortcut
 * and pointer presses return the link request.
 */
using System;
using com.sybevo.protocol;
using Sybevo.EVLADEX.Burro;

namespace Sybevo.EVLADEX.GenericReader
{
    /**
    * Component that shows an image, optionally animated, with a caption
    * and a link.
    **/
    internal class ImageComp : Component, Image2Pass, IDisposable
    {
        /// <summary>
        /// Bit flags of the message's behaviour byte. Example: a value of 5 sets ALWAYS_ANIMATE and
        /// NO_CACHE, so the image animates without focus and cacheImage returns false, while
        /// alwaysRefresh stays false.
        /// </summary>
        private const sbyte   ALWAYS_ANIMATE = 1,
            ALWAYS_REFRESH = 2,
            NO_CACHE = 4;
        private Image pic, selPic;
        private Request selected;
        private int _selectColor, _frames;
        private sbyte _behaviors;
        private bool _alwaysAnimate;

        private sbyte _currentFrame;
        private MString _caption;
        private int _captionWidth, _captionHeight, _captionOffset;
        private int _borderColor;
        /// <summary>
        /// _repeat counts the loops left, and sbyte.MaxValue means the animation never ends.
        /// _delayFactor is the number of ticks between frames, and _tickCount counts up to it.
        /// </summary>
        private sbyte _repeat, _delayFactor, _tickCount;
        private bool _isWallpaper;
        private sbyte _gid;

        public void Dispose()
        {
        }

        public ImageComp(IncomingMsgComponent comp):base(comp)
        {
            IncomingMsgImageComp image = comp.getImage();
            _selectColor = MCSS.getColor(getCSSIdentifier(), MCSS.SELECT_COLOR);
            _borderColor = MCSS.getColor(getCSSIdentifier(), MCSS.BORDER_COLOR);
            _gid = image.getGroupid();
            selected = Request.getRequest(image.getSelected(), _gid);
            _frames = image.getFrames();
            _behaviors = image.getBehavior();
            _alwaysAnimate = ((_behaviors & ALWAYS_ANIMATE) != 0);
            _repeat = image.getLoops();
            // A plain caption is used before the nicecaption. With neither, no caption box is
            // drawn.
            if (image.getCaption() != null)
            {
                _caption = new MString(getCSSIdentifier(), image.getCaption(), int.MaxValue);
            }
            else if (image.getNicecaption() != null)
            {
                _caption = new MString(getCSSIdentifier(), image.getNicecaption(), int.MaxValue);
            }
            else
            {
                _caption = null;
            }
            // Turns the frame delay in milliseconds into whole ticks. A delay shorter than one
            // tick gives 0, so the frame changes on every tick.
            _delayFactor = (sbyte)(image.getDelay()/GenericReaderCanvas.MILLIS_PER_TICK);
            if (_caption != null)
            {
                // The caption box is the text size plus 2 pixels of padding on each side, and the
                // offset centres it over the image. Example: a 100-pixel box over a 60-pixel image
                // gives (100 - 60) >> 1 = 20, so the box starts 20 pixels left of xpos.
                _captionWidth = _caption.getLength() + 4;
                _captionHeight = _caption.getHeight() + 4;
                _captionOffset = (_captionWidth - width) >> 1;
                // Keeps the box on the canvas. If centring would put it left of 0, it starts at 0.
                // If its right edge would pass the canvas width, it is pulled back to end there.
                // Example: canvas 240, xpos 200 and box 100 give an offset of 100 - (240 - 200) =
                // 60, so the box runs from 140 to 240.
                if (_captionOffset > xpos)
                {
                    _captionOffset = xpos;
                }
                else if (xpos - _captionOffset + _captionWidth > MIDLET.canvas.pp_canvas_width)
                {
                    _captionOffset = _captionWidth - (MIDLET.canvas.pp_canvas_width - xpos);
                }
            }
            _currentFrame = image.getStartframe();
            _isWallpaper = image.getIswallpaper();
        }

        public void swapWith(Image2Pass img)
        {
            pic = img.getPic();
            selPic = img.getSelPic();
            needsRepaint = true;
        }

        public void loadImage(sbyte[] b, int start, int len)
        {
            pic = Image.createImage(b, start, len);
            needsRepaint = true;
        }

        public void loadSelImage(sbyte[] b, int start, int len)
        {
            selPic = Image.createImage(b, start, len);
            needsRepaint = true;
        }

        public Image getPic()
        {
            return pic;
        }

        public Image getSelPic()
        {
            return selPic;
        }

        public bool alwaysRefresh()
        {
            return (_behaviors & ALWAYS_REFRESH) != 0;
        }

        public bool isLoaded()
        {
            return pic != null;
        }

        public override bool canTick()
        {
            return _frames > 1;
        }

        public bool cacheImage()
        {
            return (_behaviors & NO_CACHE) == 0;
        }

        /// <summary>
        /// Animation runs only while focused or when ALWAYS_ANIMATE is set, and only while loops
        /// remain. Returns true only on the tick that changes the frame.
        /// </summary>
        public override bool tick(int scroll)
        {
            if (focused || _alwaysAnimate)
            {
                if (_repeat > 0)
                {
                    _tickCount++;
                    if (_tickCount >= _delayFactor)
                    {
                        _currentFrame = (sbyte)((_currentFrame + 1) % _frames);
                        // One loop is used up each time the last frame is reached. Example: 4
                        // frames starting at 0 with 1 loop show frames 1, 2 and 3, then stop on
                        // frame 3 once _repeat reaches 0.
                        if ((_currentFrame == _frames - 1) && (_repeat != sbyte.MaxValue))
                        {
                            _repeat--;
                        }
                        _tickCount = 0;
                        return true;
                    }
                }
            }
            return false;
        }

        public override int draw(Graphics g, int scroll)
        {
            if (needsRepaint)
            {
                MCSS.fillRect(g, bgcolor, xpos, (ypos - scroll), width, height);
                int ow = g.getClipWidth(),
                    oh = g.getClipHeight(),
                    ox = g.getClipX(),
                    oy = g.getClipY();
                // The clip top is held at 0 when the image is partly scrolled above the screen.
                int realY = ypos - scroll;
                if (realY < 0)
                {
                    realY = 0;
                }
                g.clipRect(xpos, realY, width, height);
                if (pic != null)
                {
                    if (focused)
                    {
                        if (selPic != null)
                        {
                            g.drawImage(selPic, xpos, ypos - scroll, Graphics.TOP | Graphics.LEFT);
                        }
                        else
                        {
                            // The picture is a strip of frames, each width pixels wide. Shifting
                            // it left by _currentFrame * width puts the current frame in the clip,
                            // so width 40 and frame 2 draw the strip at xpos - 80. The two nested
                            // rectangles then give a 2-pixel focus border inside the image.
                            g.drawImage(pic, xpos - ((_currentFrame * width)), ypos - scroll, Graphics.TOP | Graphics.LEFT);
                            g.setColor(_selectColor);
                            g.drawRect(xpos,ypos - scroll, width - 1, height - 1);
                            g.drawRect(xpos+1,ypos + 1 - scroll, width - 3, height - 3);
                        }
                    }
                    else if (_alwaysAnimate)
                    {
                        g.drawImage(pic, xpos - ((_currentFrame * width)), ypos - scroll, Graphics.TOP | Graphics.LEFT);
                    }
                    else
                    {
                        // When neither focused nor always animated, the strip's first frame is
                        // shown, whatever _currentFrame holds.
                        g.drawImage(pic, xpos, ypos - scroll, Graphics.TOP | Graphics.LEFT);
                    }
                }
                g.setClip(ox, oy, ow, oh);
                // The caption box lies outside the component, 2 pixels above the image, so it gets
                // its own clip after the image clip is restored. Near the page top the box is
                // placed at y 2, over the image.
                if ((_caption != null) && (focused))
                {
                    int captionTop = ypos - _captionHeight - 2;
                    if (captionTop < 0)
                    {
                        captionTop = 2;
                    }
                    g.setClip(xpos - this._captionOffset, captionTop - scroll, _captionWidth, _captionHeight);
                    MCSS.fillRect(g, bgcolor, xpos - this._captionOffset, captionTop - scroll, _captionWidth, _captionHeight);
                    g.setColor(_borderColor);
                    g.drawRect(xpos - this._captionOffset, captionTop - scroll, _captionWidth - 1, _captionHeight - 1);
                    _caption.drawString(g, xpos - _captionOffset + 2, captionTop + 3, scroll, Graphics.TOP | Graphics.LEFT, focused);
                    g.setClip(ox, oy, ow, oh);
                }
                needsRepaint = false;
            }
            return ypos + height;
        }

        public override Request pointerPressed(int x, int y)
        {
            resetParams(selected);
            return selected;
        }

        public override Request keyPressed(int gameAction, int key)
        {
            // FIRE selects; the link is returned only when this component has focus.
            if (gameAction == GenericReaderCanvas.FIRE)
            {
                resetParams(selected);
                if (!focused)
                {
                    return null;
                }
                return selected;
            }
            else if (selected != null)
            {
                if (selected.checkShortcut(key))
                {
                    resetParams(selected);
                    return selected;
                }
            }
            return null;
        }

        /// <summary>
        /// Only wallpaper images act here. A request in the same group that is not this image's own
        /// link gets the parameter credit=0 added.
        /// </summary>
        public override void fillRequest(Request r)
        {
            if (_isWallpaper)
            {
                if (r.checkGid(_gid))
                {
                    if (this.selected != r)
                    {
                        r.addParam("credit=" + 0);
                    }
                }
            }
        }

        /// <summary>
        /// Only an image with a link can take focus.
        /// </summary>
        public override bool canHaveFocus()
        {
            return selected != null;
        }

        public override Request getRequest()
        {
            return selected;
        }

        public override void printInfo()
        {
        }
    }
}
