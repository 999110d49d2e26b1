/*
 * Scrolls one line of styled text from right to left inside the component and, on a set period,
 * asks the midlet to fetch new text from the server. tick moves the text by a fixed step and
 * counts towards the next update request. callBack takes the server's reply, replaces or extends
 * the text, and restarts that count. The scroll position can be read out and put back through the
 * component-data methods, and draw repaints on every call.
 */
using System;
using com.sybevo.protocol;
using Sybevo.EVLADEX.Burro;

namespace Sybevo.EVLADEX.GenericReader
{
    /**
    * Component that scrolls a text as a ticker and asks the server for
    * updates of that text.
    **/
    public class TickerComp : Component
    {
        private const sbyte NONE = -1,
        REPLACE_NOW = 1,
        UPDATE = 2,
        APPEND_THEN_REPLACE = 3,
        APPEND = 4;
        private const sbyte SMOOTH_TICKER = 1,
        WORD_TICKER = 2;
        private MString _text;

        /// <summary>
        /// _currentScroll is how far the text has moved left, in pixels; the text starts at xpos +
        /// width - _currentScroll.
        /// </summary>
        private int _currentScroll, _scrollStep, _textWidth;
        private short _delayFactor, _tickCount;
        private sbyte _style,
        _yoffset;

        public TickerComp(IncomingMsgComponent comp)
            : base(comp)
        {
            IncomingMsgTickerComp tick = comp.getTicker();
            if (tick.getText() != null)
            {
                _text = new MString(getCSSIdentifier(), tick.getText(), int.MaxValue);
            }
            else
            {
                _text = new MString(getCSSIdentifier(), tick.getNicetext(), int.MaxValue);
            }
            // Centres the text vertically in the component.
            _yoffset = (sbyte)((height - _text.getHeight()) / 2);
            // The text first appears from the middle of the component.
            _currentScroll = width >> 1;
            // Pixels moved per tick, derived from the tick delay in hundredths. Example: 6 pixels
            // per tick with a 300 ms delay gives 6 / 3 = 2 pixels. A delay under 100 counts as 100.
            _scrollStep = Math.Max(1, tick.getPixelspertick() / Math.Max(1, tick.getTickdelay() / GenericReaderCanvas.MILLIS_PER_TICK));
            _textWidth = _text.getLength();
            int delay = tick.getUpdatedelay();
            // A negative update delay is kept as it is and turns off update requests in tick.
            // Otherwise seconds become ticks; for example, 30 seconds give 30000 / MILLIS_PER_TICK
            // ticks.
            if (delay < 0)
            {
                _delayFactor = (short)delay;
            }
            else
            {
                _delayFactor = (short)((delay * 1000) / GenericReaderCanvas.MILLIS_PER_TICK);
            }
            this._style = tick.getStyle();
        }

        public override bool canTick()
        {
            return true;
        }

        public override bool tick(int scroll)
        {
            _currentScroll += _scrollStep;
            // Wraps once the next step would carry the text's right end past the left edge. At 0
            // the text enters again from the right edge.
            if ((_currentScroll + _scrollStep) > (_textWidth + width))
            {
                _currentScroll = 0;
            }
            _tickCount++;
            // After a request is sent, the count is set far below zero so that no further request
            // goes out while the reply is awaited; callBack sets it back to 0. A failed send tries
            // again after another full delay.
            if ((_delayFactor >= 0) && (_tickCount >= _delayFactor))
            {
                if (MIDLET.sendTickerCompUpdate(this))
                {
                    _tickCount = -999;
                }
                else
                {
                    _tickCount = 0;
                }
            }
            return true;
        }

        public override int draw(Graphics g, int scroll)
        {
            MCSS.fillRect(g, bgcolor, xpos, (ypos - scroll), width, height);
            int posY = (ypos - scroll) + _yoffset;
            int oldX = g.getClipX(),
                oldY = g.getClipY(),
                oldH = g.getClipHeight(),
                oldW = g.getClipWidth();
            g.clipRect(xpos, ypos - scroll, width, height);
            _text.drawString(g, xpos - _currentScroll + width, posY, scroll, Graphics.TOP | Graphics.LEFT, true);
            g.setClip(oldX, oldY, oldW, oldH);
            return ypos + height;
        }

        public override Request keyPressed(int gameAction, int key)
        {
            return null;
        }

        public override bool hasCompData()
        {
            return true;
        }

        public override object getCompData()
        {
            return _currentScroll;
        }

        public override void setCompData(object s)
        {
            int intScroll = Convert.ToInt32(s);
            // A saved position past the wrap point, such as one taken before the text got shorter,
            // restarts at 0.
            _currentScroll = intScroll > (_textWidth + width) ? 0 : intScroll;
        }

        public override void shutDown()
        {
            // Stops update requests until callBack resets the count.
            _tickCount = -999;
        }

        public override void callBack(IncomingMsgResponseUpdate update)
        {
            IncomingMsgUpdateTicker response = update.getTicker();
            sbyte type = response.getUpdatetype();
            switch (type)
            {
                case REPLACE_NOW:
                    // REPLACE_NOW also restarts the scroll from the middle before the text is
                    // swapped.
                    _currentScroll = width >> 1;
                    goto case UPDATE;
                case UPDATE:
                    _text = new MString(getCSSIdentifier(), response.getTickertext(), int.MaxValue);
                    _textWidth = _text.getLength();
                    break;
                case APPEND_THEN_REPLACE:
                // Both append types add the server's text at the end of the text shown.
                case APPEND:
                    _text.append(getCSSIdentifier(), response.getTickertext(), int.MaxValue);
                    _textWidth = _text.getLength();
                    break;
            }
            // Any reply, even one with an unknown update type, restarts the count towards the next
            // update request.
            _tickCount = 0;
        }

        public override void printInfo()
        {
        }
    }
}
