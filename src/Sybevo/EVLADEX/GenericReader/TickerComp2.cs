/*
 * Horizontally scrolling line of text that moves 8 pixels per tick across its box and wraps back
 * once the whole text has passed. Like the table component, it can poll for new text through
 * MIDLET.sendTickerCompUpdate every _delayFactor ticks. callBack then replaces or extends the text
 * and restarts the count.
 */
namespace Sybevo.EVLADEX.GenericReader
{	
	using System;
	using Sybevo.EVLADEX.Burro;

	public class TickerComp2 : Component
	{
		private const sbyte NONE = -1;
		private const sbyte REPLACE_NOW = 1;
		private const sbyte UPDATE = 2;
		private const sbyte APPEND_THEN_REPLACE = 3;
		private const sbyte APPEND = 4;
		private const sbyte SMOOTH_TICKER = 1;
		private const sbyte WORD_TICKER = 2;
		private MFont _font;
		private string _text;
		private int _currentScroll;
		private int _scrollStep;
		private int _textWidth;
		private short _delayFactor;
		private short _tickCount;
		private sbyte _style;
		public TickerComp2(Jci.DataInputStream dis):base(dis)
		{
			_font = MCSS.getFont(id, cid, 1);
			_text = dis.readUTF();
			// Scrolling starts at half the width, so the text first appears from the middle of the
			// box.
			_currentScroll = width >> 1;
			_scrollStep = 8;
			_textWidth = _font.stringWidth(_text);
			int delay = dis.readByte();
			if (delay < 0)
			{
				_delayFactor = (short) delay;
			}
			else
			{
				// A positive delay is given in seconds and becomes a count of ticks, for example 5
				// * 1000 / MILLIS_PER_TICK; a negative delay is kept as is.
				_delayFactor = (short)(delay * 1000 / GenericReaderCanvas.MILLIS_PER_TICK);
			}
			_style = dis.readByte();
		}
		
		public override bool canTick()
		{
			return true;
		}

		public override bool tick(GenericReaderCanvas c, int scroll)
		{
			_currentScroll += _scrollStep;
			// Wraps before the next step would pass textWidth + width, the point where the text
			// has fully left the box. With width 100 and text 200 wide, a scroll of 298 fails the
			// check because 298 + 8 exceeds 300, so it goes back to 0.
			if (_currentScroll + _scrollStep > _textWidth + width)
			{
				_currentScroll = 0;
			}
			_tickCount++;
			// A negative delay means no updates from the server.
			if (_delayFactor >= 0 && _tickCount >= _delayFactor)
			{
				if (MIDLET.sendTickerCompUpdate(this))
				{
					// was the last entry in the list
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
			MCSS.fillRect(g, bgcolor, xpos, ypos - scroll, width, height);
			// Centers the text vertically in the box.
			int textY = ypos - scroll + (height - _font.getHeight()) / 2;
			int startX = g.getClipX();
			int startY = g.getClipY();
			int startHeight = g.getClipHeight();
			int startWidth = g.getClipWidth();
			g.clipRect(xpos, ypos - scroll, width, height);
			// At scroll 0 the text starts at the right edge and moves left as the scroll grows.
			// The clip saved above is restored afterwards so other components draw normally.
			_font.drawString(g, _text, xpos - _currentScroll + width, textY, 20);
			g.setClip(startX, startY, startWidth, startHeight);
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
		
		public override System.Object getCompData()
		{
			return _currentScroll;
		}
		
		public override void setCompData(System.Object s)
		{
			int scroll = System.Convert.ToInt32(s);
			// A restored scroll beyond the wrap point restarts at 0.
			_currentScroll = scroll > _textWidth + width?0:scroll;
		}
		
		public override void shutDown()
		{
			_tickCount = - 999;
		}
		
		public override void callBack(Jci.DataInputStream dis)
		{
			// Unknown types read nothing further, but they still reset the tick count below.
			sbyte type = dis.readByte();
			switch (type)
			{
				
				// Restarts the scroll at half the width, then falls through to read and measure
				// the new text.
				case REPLACE_NOW: 
					_currentScroll = width >> 1;
					goto case UPDATE;
				
				case UPDATE: 
					_text = dis.readUTF();
					_textWidth = _font.stringWidth(_text);
					break;

                case APPEND:
					_text += dis.readUTF();
					_textWidth = _font.stringWidth(_text);
					break;
				
				case APPEND_THEN_REPLACE: 
                    _text += dis.readUTF();
					_textWidth = _font.stringWidth(_text);
					break;
			}
			_tickCount = 0;
		}
	}
}
