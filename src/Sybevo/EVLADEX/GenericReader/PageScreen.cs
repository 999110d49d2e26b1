using Sybevo.EVLADEX.Burro;

namespace Sybevo.EVLADEX.GenericReader
{
    /**
    * Screen to draw the normal pages
    **/	
    public class PageScreen : Screen
    {
        /// <summary>
        /// showing is the page in front. underlayPage is drawn below it, and transition is drawn
        /// below or above depending on _state.
        /// </summary>
        private Page showing, transition, underlayPage;
        /// <summary>
        /// _state: 0 draws the transition under the page, 1 draws it over the page, 2 draws the
        /// underlay, and -1 draws only the showing page.
        /// </summary>
        private sbyte _state;
        private int scrollY, scrollX;
        private bool scrolled;

        public override void Dispose()
        {
            if (showing != null)
            {
                showing.Dispose();
            }
            if (transition != null)
            {
                transition.Dispose();
            }
            if (underlayPage != null)
            {
                underlayPage.Dispose();
            }
        }

        public PageScreen(GenericReaderCanvas canvas, Page showing, Page under)
            : base(canvas)
        {
            this.showing = showing;

            if (under != null)
            {
                underlayPage = under;
                _state = 2;
            }
            else
            {
                underlayPage = null;
                _state = -1;
            }
            // The timer is started before show(); timerExpired later loads showing.timerPage.
            startTimer(showing.timer);
            this.showing.show();
        }

        public void addTransitionPage(Page trans, sbyte state)
        {
            _state = state;
            transition = trans;
        }

        public override void exit()
        {
            stopTimer();
            showing.shutDown();
            showing.isShowing = false;
        }

        /**
        * Called from the regular canvas paint method to draw the page,
        * together with its underlay or transition page.
        *
        * @param g Graphics object to use to draw on the screen
        */
        public override void draw(Graphics g)
        {
            // Nothing is drawn while a video is playing, so the video is not painted over.
            if ((showing != null) && (!getMidlet().hasVideo))
            {
                g.setClip(0, 0, getCanvasWidth(), getCanvasHeight());
                // While a page slides in or out, both pages move, so both are drawn whole.
                if (transition != null)
                {
                    transition.setNeedsRepaint();
                    showing.setNeedsRepaint();
                }
                if (_state == 0)
                {
                    transition.draw(g);
                }
                else if (_state == 2)
                {
                    underlayPage.draw(g);
                }
                // A page narrower than the canvas is drawn on a greyed-out background, like a
                // dialog. The grey-out covers it each time, so all of it is drawn again.
                if (showing.getWidth() < getCanvasWidth())
                {
                    greyoutScreen(g);
                    showing.setNeedsRepaint();
                }
                showing.draw(g);
                if (_state == 1)
                {
                    transition.draw(g);
                }
                g.setClip(0, 0, getCanvasWidth(), getCanvasHeight());
            }
        }

        /**
        * Called from the regular canvas keypressed method. The back and
        * clear keys may take the user back to the previous screen.
        *
        * @param keyCode Key code that was pressed on the keypad
        * @param gameAction Assigned game key
        */
        public override void keyPressed(int keyCode, int gameAction)
        {
            if (showing == null)
            {
                return;
            }
            if (getBackKey() == keyCode || getClearKey() == keyCode)
            {
                if (!showing.menuOpen())
                {
                    bool useClearKey = false;
                    // When only one of back and clear is mapped, that key first asks the page
                    // whether it clears. When both are mapped, the clear key always counts as
                    // clear, and back goes back.
                    if (getBackKey() == 0 ^ getClearKey() == 0)
                    {
                        useClearKey = showing.checkIfBackClears();
                    }
                    else if (getClearKey() == keyCode)
                    {
                        showing.checkIfBackClears();
                        useClearKey = true;
                    }
                    // Going back happens only when the page did not use the key to clear; either
                    // way the key is not passed on to the page.
                    if (!useClearKey)
                    {
                        _canvas.goBack();
                        return;
                    }
                    return;
                }
            }
            // The page handles the key first, then any request it produced is followed.
            showing.keyPressed(gameAction, keyCode);
            Request r = showing.getRequest();
            if (r != null)
            {
                getMidlet().getPage(r, r.keepInBack());
            }
        }

        /**
        * This method is called when a pointer is pressed. The position is
        * remembered and passed on to the showing page.
        *
        * @param xPos offset to the screen where the pointer was pressed
        * @param yPos offset to the screen where the pointer was pressed
        */
        public override void pointerPressed(int xPos, int yPos)
        {
            if (showing != null)
            {
                // The press point is kept as the start of a drag.
                scrollY = yPos;
                scrollX = xPos;
                showing.pointerPressed(xPos, yPos);
            }
            scrolled=false;
        }

        /**
         * This method is called when the pointer is released. When the
         * pointer was not dragged, the request of the showing page is followed.
         *
         * @param xPos offset to the screen where the pointer was released
         * @param yPos offset to the screen where the pointer was released
         */
        public override void pointerReleased(int xPos, int yPos)
        {
            // A release at the end of a drag does not follow the link.
            if (showing != null && !scrolled)
            {
                scrollY = yPos;
                scrollX = xPos;
                Request r = showing.getRequest();
                if (r != null)
                {
                    getMidlet().getPage(r, r.keepInBack());
                }
            }
            scrolled=false;
        }

        /**
         * This method is called when the pointer is dragged. It scrolls the
         * page, or moves the menu sideways when the menu is open.
         *
         * @param xPos offset to the screen where the pointer was moved.
         * @param yPos offset to the screen where the pointer was moved.
         */
        public override void pointerDragged(int xPos, int yPos)
        {
            if (showing != null)
            {
                if (!showing.menuOpen())
                {
                    int directionY = yPos - scrollY;
                    // Moves of 15 pixels or less are treated as jitter. scrollY is still updated,
                    // so small moves do not add up into a scroll.
                    if (System.Math.Abs(directionY) > 15)
                    {
                        scrolled=true;
                        if (directionY < 0)
                        {
                            // Dragging upward (negative delta) scrolls the content down by the
                            // same distance.
                            showing.scrollDown(directionY * -1);
                        }
                        else
                        {
                            showing.scrollUp(directionY);
                        }
                        showing.setScrollBarIndexHeight();
                    }
                    scrollY = yPos;
                }
                else
                {
                    // With the menu open, sideways drags move the menu instead of scrolling the
                    // page.
                    int directionX = xPos - scrollX;
                    if (System.Math.Abs(directionX) > 15)
                    {
                        scrolled = true;
                        showing.menuPointerDragged(directionX, yPos);
                        setNeedsRepaint();
                    }
                    scrollX = xPos;
                }
            }
        }

        /**
        * Called each time the timer expires.
        */
        public override void timerExpired()
        {
            getMidlet().getPage(showing.timerPage, false);
        }

        protected override void doPause()
        {
            if (underlayPage != null)
            {
                underlayPage.doPause();
            }
            showing.doPause();
        }

        protected override void doResume()
        {
            if (underlayPage != null)
            {
                underlayPage.doResume();
            }
            showing.doResume();
        }

        public void resetMenuLabels()
        {
            if (showing != null)
            {
                showing.resetMenuLabels();
            }
            else
            {
                // If showing is null, underlayPage is assumed to be set here.
                underlayPage.resetMenuLabels();
            }
        }

        public void setNeedsRepaint()
        {
            if (showing != null)
            {
                showing.setNeedsRepaint();
            }
            else if (underlayPage != null)
            {
                underlayPage.setNeedsRepaint();
            }
        }
    }
}
