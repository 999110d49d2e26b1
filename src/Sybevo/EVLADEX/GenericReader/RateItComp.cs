using System;
using com.sybevo.protocol;
using Sybevo.EVLADEX.Burro;

namespace Sybevo.EVLADEX.GenericReader
{
    #region RateItComp
    /// <summary>
    /// Star rating that always draws _maxRating stars, with the first _currentRating of them lit.
    /// The rating moves between _minRating and _maxRating by keys or taps and is sent as
    /// "rate&lt;_rateid&gt;=&lt;rating&gt;".
    /// </summary>
    public class RateItComp : Component, Image2Pass, IDisposable
    {
        //onImage and offImage of the stars
        private Image _onImage, _offImage;
        //the lowest rating the component can show
        private sbyte _minRating;
        //the highest rating the component can show
        private sbyte _maxRating;
        //groupID for this rateItComp
        private sbyte _gid;
        //rating currently set
        private sbyte _currentRating;
        //the request launched when the component loses focus
        private Request _linkID;
        //whether the component is enabled or not
        private bool _enabled;
        //focus color
        private int _selectColor;
        //this._rateid will ref to the param key that this component has
        private sbyte _rateid;
        //This is the pixel in which the pointerUp is enabled
        private sbyte touchableYpos;
        public void Dispose()
        {

        }
        public RateItComp(IncomingMsgComponent comp)
            : base(comp)
        {
            IncomingMsgRateItComp m = comp.getRateit();
            this._selectColor = MCSS.getColor(getCSSIdentifier(), MCSS.SELECT_COLOR);

            this._minRating = m.getMinrating();
            this._maxRating = m.getMaxrating();
            this._enabled = m.getEnabled();
            this._rateid = m.getRateid(); //rateID
            this._gid = m.getGroupid();
            this._linkID = Request.getRequest(m.getSelect(), _gid);
            // Starts at the minimum, which hasCompData treats as nothing entered.
            this._currentRating = this._minRating;
        }


        public override int draw(Graphics g, int scroll)
        {
            MCSS.fillRect(g, this.bgcolor, xpos, ypos - scroll, width, height);

            //paint _currentRating
            if (this._onImage != null)
            {
                // Each star is offset by its own image width, so lit and unlit stars line up only
                // if both images share a width.
                for (int i = 0; i < this._currentRating; i++)
                {
                    g.drawImage(this._onImage, xpos + i * this._onImage.getWidth(), ypos - scroll, Graphics.TOP | Graphics.LEFT);
                }

            }
            //paint the rest
            if (this._offImage != null )
            {
                for (int i = this._currentRating; i < this._maxRating; i++)
                {
                    g.drawImage(this._offImage, xpos + i * this._offImage.getWidth(), ypos - scroll, Graphics.TOP | Graphics.LEFT);
                }
            }
            //outLine rect if enabled and component has focus
            if (this._enabled && this.focused)
            {
                g.setColor(this._selectColor);
                g.drawRect(xpos + 1, ypos + 1 - scroll, width - 2, height - 2);
            }
            touchableYpos = (sbyte)(ypos - scroll);
            return ypos + height;
        }

        //! RateItComp has a Caret if its enabled
        public override bool canHaveFocus()
        {
            return this._enabled;
        }

        /**
        * at _enabled == true and focus == true, left right to rate the component and enter to set the request. other wise
        * only shortcuts for the link are available
        **/
        public override Request keyPressed(int gameAction, int key)
        {
            if (this._enabled && this.focused)
            {
                if (gameAction == GenericReaderCanvas.LEFT)
                {
                    // Clamped, so LEFT at the minimum and RIGHT at the maximum leave the rating
                    // unchanged.
                    this._currentRating = (sbyte)Math.Max(this._minRating, this._currentRating - 1);
                }
                else if (gameAction == GenericReaderCanvas.RIGHT)
                {
                    this._currentRating = (sbyte)Math.Min(this._maxRating, this._currentRating + 1);
                }
                else if (gameAction == GenericReaderCanvas.FIRE)
                {
                    if (this._linkID != null)
                    {
                        // Params are reset before the id and the rate pair are added; for example,
                        // _rateid 3 and rating 4 give "rate3=4".
                        resetParams(this._linkID);
                        _linkID.addId(_currentRating);
                        this._linkID.addParam("rate" + this._rateid + "=" + this._currentRating);
                        return this._linkID;
                    }
                }
            }
            else if (this._linkID != null && this._linkID.checkShortcut(key))
            {
                 // A shortcut key submits the current rating even when the control is disabled or
                 // unfocused.
                 this._linkID.clearAddedParams();
                 _linkID.addId(_currentRating);
                 this._linkID.addParam("rate" + this._rateid + "=" + this._currentRating);
                 return this._linkID;
            }
            return null;
        }

        public override Request pointerPressed(int x, int y)
        {
            if (this.canHaveFocus())
            {
                // Maps the tap to a 1-based star. Width 100 with 5 stars gives 20 px per star, so
                // a tap 45 px in yields 3. Taps beyond the last star exceed _maxRating and are
                // ignored. width must be at least _maxRating or the divisor is zero.
                sbyte newValue = (sbyte)((x - xpos) / (width / _maxRating) + 1);
                if (newValue > 0 && newValue <= _maxRating)
                {
                    _currentRating = newValue;
                }
            }
            // The link request is returned whether or not the rating changed, carrying the rating as
            // on FIRE.
            if (this._linkID != null)
            {
                resetParams(this._linkID);
                _linkID.addId(_currentRating);
                this._linkID.addParam("rate" + this._rateid + "=" + this._currentRating);
            }
            return _linkID;
        }

        public override void fillRequest(Request r)
        {
            if (r.checkGid(this._gid) && this._linkID != r)
            {
                r.addParam("rate" + this._rateid + "=" + this._currentRating);
            }
        }

        public override bool hasCompData()
        {
            return this._enabled && this._currentRating != this._minRating;
        }
        public override Object getCompData()
        {
            return this._currentRating;
        }

        public override void setCompData(Object s)
        {
            // Convert.ToSByte throws OverflowException outside -128..127. The value is not clamped
            // to the rating range.
            this._currentRating = Convert.ToSByte(s);
        }
		
		//  /**
		//   * if canHaveFocus, link is returned
		//   */
        public override Request getRequest()
        {
            return this._linkID;
        }

		//----------------        IMAGE PASS        ---------------------------//
		
		/**
		 * swap pics with other instance
		 */
        public void swapWith(Image2Pass img)
        {
            // Pic becomes the lit star and SelPic the unlit one.
            this._onImage = img.getPic();
            this._offImage = img.getSelPic();
        }

        public Boolean alwaysRefresh()
        {
            return false;
        }

        public Boolean cacheImage()
        {
            return true;
        }

		/**
		 * there is no real rateItComp pic, onImage is returned
		 */
        public Image getPic()
        {
            return this._onImage;
        }

		/**
		* width of a single star
		*/
        public int getWidth()
        {
            // Integer width per star; for example, width 100 with 5 stars gives 20.
            return this.width / this._maxRating;
        }

        public Image getSelPic()
        {
            return this._offImage;
        }

		/**
		 * whether the real button is loaded or not
		 */
        public bool isLoaded()
        {
            return (this._onImage != null);
        }

		/**
		 * set onImage image
		 * @param b b array
		 * @param start start position of the array
		 * @param len lenght of the array
		 */
        public void loadImage(sbyte[] b, int start, int len)
        {
            this._onImage = Image.createImage(b, start, len);
        }

		/**
		 * set offImage image
		 * @param b b array
		 * @param start start position of the array
		 * @param len lenght of the array
		 */
        public void loadSelImage(sbyte[] b, int start, int len)
        {
            this._offImage = Image.createImage(b, start, len);
        }

        public override void printInfo()
        {

        }
    }
    #endregion
}
