using System;
using System.Collections;
using Sybevo.EVLADEX.Burro;
using Microsoft.WindowsCE.Forms;
using com.sybevo.protocol;

namespace Sybevo.EVLADEX.GenericReader
{
	/// <remarks>Created from package com.sybevo.evladex.burro.
	/// </remarks>
	public class Page : IDisposable
	{
		/* Page attributes */
		private const sbyte ENABLE_FOUR_WAY_NAV = 1;
		private const sbyte CACHE_PAGE          = 2;
		private const sbyte SHOW_ASAP           = 4;
		/* End page attributes */

		private int SCROLL_AMOUNT;

		public int timer;
		public Request timerPage;

		/// <summary> Consider the page heigth and eigth constant.</summary>
		/// <remarks>
		/// Consider the page heigth and eigth constant. Values should be the
		/// same as the client canvas width and
		/// height.
		/// </remarks>
		private int height;

		private int width;

		private bool _hasLinks = false;
		public bool isShowing = false;

		public int id;
		public int uniqId;
		public sbyte version;
		private Request pendingRequest;

		private Component[] links;
		private sbyte linkIdx;

		private bool ticks;

		///<summary>Page options such as 4-way nav, cache, fast show</summary>
		private sbyte options;

		//We need to guard againt links not being in a rectangular grid.. eg picture, text
		//while text has links
		private bool fourWayNav;

		///<summary> Page transitions for future a feature.</summary>
		private sbyte transition;

		/// <summary>
		/// The components for this page are stored as one dimenstional array.
		/// </summary>
		/// <remarks>
		/// The components for this page are stored as one dimenstional array.
		/// Its size is the number of components of the incoming page.
		/// </remarks>
		private Component[] items;

		private int _scrollableTop;
		private int _scrollableHeight;
		private int _scroll;
		private int _scrollableViewPortHeight;
		private int _scrollableViewPortWidth;
		private int _startScroll;
		private int _endScroll;
		private bool _scrollable = false;

		private Footer _footer;
		private GenericReaderCanvas _canvas;

		private long showTime;

		private bool specialTouch;

		public void Dispose()
		{
			if (_footer != null)
			{
				_footer.Dispose();
			}
		}

		public Page(GenericReaderCanvas canvas, IncomingMsgPage page)
		{
			_canvas = canvas;
			_hasLinks = false;

			// A page dimension of 0 or less falls back to the canvas size.
			height = page.getHeight() > 0 ? page.getHeight() : canvas.pp_canvas_height;
			width = page.getWidth() > 0 ? page.getWidth() : canvas.pp_canvas_width;
			isShowing = false;
			id = page.getId();
			MCSS.page = this.id;
			version = page.getVersion();
			uniqId = page.getUniqueid();

			items = new Component[page.getComponents().Length];
			timer = page.getTimertime();
			timerPage = Request.getRequest(page.getTimerpage(), -1);
			options = page.getOptions();

			_scroll = page.getScrollval();
			fourWayNav = (((options & ENABLE_FOUR_WAY_NAV) == 0) ? false : true);

			if (page.getFooter() != null)
			{
				_footer = new Footer(canvas, page.getFooter());
			}
			else
			{
				// Pages narrower than the canvas with no footer of their own get a default CLOSE
				// footer.
				if (width != canvas.pp_canvas_width)
				{
					_footer = new Footer(canvas, null, "CLOSE", null, new Request(Request.BACK, 0, null, 0));
				}
				else _footer = null;
			}
			ticks = false;
			_scrollable = false;
			_startScroll = -1;
			_endScroll = -1;
			// Until setScroll runs, one scroll step equals the full page height.
			SCROLL_AMOUNT = height;
			_scrollableViewPortWidth = width;
			_scrollableViewPortHeight = height;
		}

		/// <summary> removes menu overlay listeners for items that were added by page</summary>
		public void resetMenuLabels()
		{
			if (_footer != null)
			{
				_footer.resetMenuLabels();
			}
			else
			{
				_canvas.resetMenuLabels(null, null);
			}
		}

		/// <summary>Get the Footer object for a given page</summary>
		/// <returns> Footer object for this<br /><b>Note:</b> If the return is null, then their is no footer in this page.
		/// </returns>
		public Footer getFooter()
		{
			return _footer;
		}

		/// <summary>Determines if the softkeys menu is open or not.</summary>
		/// <returns> True if the menu is open, false otherwise</returns>
		public bool menuOpen()
		{
			return _footer != null && _footer.menuOpen();
		}

		public void setScroll(int width, int svh, int start, int end)
		{
			_startScroll = start;
			// _endScroll is stored inclusive, so end is exclusive here.
			_endScroll = end - 1;
			_scrollableViewPortWidth = width;
			_scrollableViewPortHeight = svh;
			_scrollable = true;
			// The step is a quarter of the viewport height, never less than 20px. Example: a 200px
			// viewport scrolls 50px per step.
			SCROLL_AMOUNT = Math.Max((_scrollableViewPortHeight >> 2), 20);
		}

		/// <summary>
		/// Adds a component to the page, that is to be pin composed by some amount
		/// of pixels
		/// </summary>
		/// <param name="c">Add a component to the page</param>
		public void addComponent(Component c, int idx)
		{
			if (c.canTick())
			{
				ticks = true;
			}

			if (c.canHaveFocus())
			{
				// The links array starts at 10 slots and grows by 5 as needed. linkSetup later
				// trims it to linkIdx entries, and linkIdx doubles as the count until then.
				if (links == null)
					links = new Component[10];
				else if (linkIdx >= links.Length)
				{
					Component[] Temp = new Component[links.Length + 5];
					System.Array.Copy(links, Temp, links.Length);
					links = Temp;
				}

				links[linkIdx] = c;
				_hasLinks |= (c.getRequest() != null); //look for em!

				linkIdx++;
			}
			// Before setScroll runs, both bounds are -1, so no index is inside the scroll region.
			// The last component added in range sets _scrollableHeight.
			if (idx >= _startScroll && idx <= _endScroll)
			{
				c.setInScroll();
				//note that this sets the bottom of the scroll to the bottom most component
				_scrollableHeight = c.getYPos() + c.getHeight();
			}
			items[idx] = c;
		}

		public void footerSetup(Footer f)
		{
			if (_footer != null)
			{
				_footer.updateFooter(f);
				_footer.resetMenuLabels();
			}
		}

		private bool isSpecialTouch(Component c)
		{
			return c is UserInputComp ||
				c is SoundComp ||
				c is TabComp ||
				c is ImageMapComp ||
				c is CalendarComp ||
				c is RateItComp ||
				c is TableComp ||
				c is CameraComp ||
				c is TextComp;
		}

		/// <summary>
		/// Must run after every addComponent call. It trims links, clamps the default index to the
		/// last link, and fixes the initial scroll.
		/// </summary>
		public void linkSetup(sbyte defaultIdx, int defaultScroll)
		{
			_hasLinks = (links != null);

			if (_scrollable)
			{
				_scrollableTop = items[_startScroll].getYPos();
			}

			if (defaultScroll > 0)
			{
				// The initial scroll is capped so the viewport never runs past the end of the
				// scroll region.
				_scroll = Math.Min(_scrollableHeight - _scrollableViewPortHeight, defaultScroll);
			}

			if (_hasLinks)
			{
				Component[] Temp = new Component[linkIdx];
				System.Array.Copy(links, Temp, linkIdx);
				links = Temp;

				// An out-of-range default selects the last link.
				linkIdx = (defaultIdx < links.Length) ? defaultIdx : (sbyte)(links.Length - 1);

				if (_scroll == 0 && defaultIdx != 0)
				{
					links[linkIdx].setFocus(null);
					if (!linkInView(links[linkIdx])) showSelection(links[linkIdx].getCursor(), true);
				}
				else if (linkInView(links[linkIdx]))
				{
					links[linkIdx].setFocus(null);
				}
			}
		}

		public Component[] getLinks()
		{
			return links;
		}

		/// <summary>
		/// Marks the page as showing, shows its components and sizes the scroll bar
		/// </summary>
		public void show()
		{
			isShowing = true;
			showTime = System.Environment.TickCount;

			for (int i = 0; i < items.Length; i++) items[i].show();

			// The bar height is the viewport-to-content ratio scaled to the canvas height.
			// Example: 200/800 on a 320px canvas gives 80px. A zero _scrollableHeight gives an
			// infinite ratio.
			float newPercentage = (float)_scrollableViewPortHeight / (float)_scrollableHeight;
			float newPixHeight = newPercentage * _canvas.pp_canvas_height;
			_canvas.setScrollBarHeight((int)newPixHeight);
		}

		/// <summary>
		/// Reload a page after Viewing another page
		/// <br /><b>Note:</b> Does not run page transitions.
		/// </summary>
		public void setNeedsRepaint()
		{
			lock (_canvas.PAINT_LOCK)
			{
				for (int i = 0; i < items.Length; i++)
					items[i].needsRepaint = true;
			}
		}

		/// <summary>Take the details of this structure and paint then to canvas</summary>
		/// <param name="g">the Graphics object.</param>
		public void draw(Graphics g)
		{
			int scrY = 0;
			int y = 0;
			for (int i = 0; i < items.Length; i++)
			{
				if (i == _startScroll)
				{
					y = 0;
					scrY = _scroll;
					g.setClip(items[i].getXPos(), _scrollableTop, _scrollableViewPortWidth, _scrollableViewPortHeight);
				}

				// Components in the scroll region are drawn offset by _scroll and clipped to the
				// viewport. The clip is reset after _endScroll. Only components below the canvas are
				// skipped: a narrow page is shifted down to the middle of it.
				if (items[i] != null && (items[i].componentInViewCheck(_canvas.pp_canvas_height, scrY)))
				{
					y = Math.Max(y, items[i].draw(g, scrY));
				}

				if (i == _endScroll)
				{
					//reset height, in case scroll view port (svh) is not smaller than the scrollable components
					_scrollableHeight = y - _scrollableTop;
					scrY = 0;
					g.setClip(0, 0, width, height);
				}
			}

			if (_footer != null) _footer.drawFooter(g, canScrollUp(), canScrollDown());
		}

		/// <summary>Shifts all components on the page, used for animations and transitions
		/// </summary>
		/// <param name="x">the x amount to shift</param>
		/// <param name="y">the y amount to shift</param>
		public void shiftPage(int x, int y)
		{
			for (int i = 0; i < items.Length; i++)
				items[i].shift(x, y);
		}

		public void expandElement(int itemPos, int expandAmount, bool inScroll)
		{
		}

		/// <summary>
		/// Call back Handles a call back from servlet and distribute call back to
		/// the param index parameter, the run a repaint
		/// </summary>
		/// <remarks>
		/// it is up to the individual component to recieve a valid call backs (
		/// data ), and do something with it ie. imageComp -> get the image given
		/// userInputComp -> process username, password
		/// </remarks>
		/// <param name="up">
		/// the incmoing call back msg from the server build the request generic
		/// structure this is only comming drom certain
		/// </param>
		public void callBack(IncomingMsgResponseUpdate up)
		{
			int upId = up.getId();
			for (int i = 0; i < items.Length; i++)
			{
				if (items[i] != null && items[i].getId() == upId)
				{
					items[i].callBack(up);
					repaintNearComps(i);
					break;
				}
			}
		}

		/// <summary>Get the amount if components in this page</summary>
		public int size()
		{
			return items.Length;
		}

		public bool hasTimer()
		{
			return timer > 0;
		}

		public bool hasTick()
		{
			return ticks;
		}

		public bool tick()
		{
			bool hasUpdates = false;
			for (int i = 0; i < items.Length; i++)
			{
				if (items[i].canTick())
				{
					bool needsRepaint = items[i].tick(_scroll);
					hasUpdates |= needsRepaint;
					if (needsRepaint)
					{
						repaintNearComps(i);
					}
				}
			}
			return hasUpdates;
		}

		private void repaintNearComps(int i)
		{
			lock (_canvas.PAINT_LOCK)
			{
				int j;
				// Marks the component dirty, plus its neighbours back to the nearest earlier
				// ContentPanel, itself included. Forward, it marks up to but not including the
				// next ContentPanel.
				for (j = i; j >= 0; j--)
				{
					items[j].needsRepaint = true;
					// we want to repaint the first of the components that has a white background
					if (items[j] is ContentPanel)
						break;
				}
				for (j = i; j < items.Length; j++)
				{
					if (items[j] is ContentPanel && (j != i))
						break;
					items[j].needsRepaint = true;
				}
			}
		}

		private void repaintNearComps(Component c)
		{
			int i;
			for (i = 0; i < items.Length; i++)
			{
				if ((c == items[i]))
					break;
			}

			// If c is not found, i equals items.Length, so the backward loop starts out of range.
			repaintNearComps(i);
		}

		/// <summary>Set the page transition</summary>
		/// <param name="b">the code specifing the page transition</param>
		public void setTransition(sbyte b)
		{
			transition = b;
		}

		/// <summary>Get the page transition code</summary>
		public sbyte getTransition()
		{
			return transition;
		}

		public int getShowtime()
		{
			// TickCount wraps, but subtraction still gives the elapsed time within about 24 days.
			return (int)(System.Environment.TickCount - showTime);
		}

		public bool needsCache()
		{
			return (((options & CACHE_PAGE) == 0) ? false : true);
		}

		public bool showASAP()
		{
			return (((options & SHOW_ASAP) == 0) ? false : true);
		}

		/// <summary> pointerPressed Handles taps on softkeys menu</summary>
		/// <param name="amount">amount dragged</param>
		/// <param name="y">start y value</param>
		public void menuPointerDragged(int amount, int y)
		{
			_footer.menuPointerDragged(amount, y);
		}

		/// <summary> pointerPressed Handles taps on the canvas</summary>
		/// <param name="x">x position clicked</param>
		/// <param name="y">y position clicked</param>
		public void pointerPressed(int x, int y)
		{
			pendingRequest = null;
			//first check if a link has been clicked before checking components
			if (_footer != null)
			{
				bool footerMenuOpen = _footer.menuOpen();
				pendingRequest = _footer.pointerPressed(x, y);
				// The footer gets the tap first. The tap is consumed if it yields a request, or if
				// the menu was open before or after the tap.
				if (pendingRequest != null || footerMenuOpen || _footer.menuOpen())
				{
					return;
				}
			}

			for (int i = items.Length - 1; i >= 0; i--)
			{
				// Tap y is converted to content coordinates for components in the scroll region.
				// The later items, drawn on top, are tried first.
				int temp_y = y + (items[i].inScroll() ? _scroll : 0);
				MLink cursor = items[i].getCursor(Component.TOUCH);
				if (cursor.contains(x, temp_y))
				{
					pendingRequest = items[i].pointerPressed(x, temp_y);
				}
				if (pendingRequest != null) break;
			}

			if (links == null) return;

			bool found = false;
			int j;
			MLink cur = null;
			for (j = 0; j < links.Length; j++)
			{
				int temp_y = y + (links[j].inScroll() ? _scroll : 0);
				cur = links[j].getCursor(Component.TOUCH);
				if (cur.contains(x, temp_y))
				{
					found = true;
					break;
				}
			}

			if (found)
			{
				if ((linkIdx != j) || (!(links[linkIdx].hasFocus())))
				{
					links[linkIdx].removeFocus();
					repaintNearComps(links[linkIdx]);

					linkIdx = (sbyte)j;

					// The tap point becomes the focus hint for the newly selected link.
					links[linkIdx].setFocus(new MLink(x, y, 1, 1));
					repaintNearComps(links[linkIdx]);
					// Table components manage their own selection, so the page is not scrolled to
					// them.
					if (!(links[linkIdx] is TableComp))
					{
						showSelection(cur, true);
					}
				}
			}
		}

		/// <summary> Handles KeyRelease events...</summary>
		/// <param name="gameAction">a int value symbolizing the key pressed</param>
		/// <remarks> Replaces keyRepeated. There is no requirement that key events be paired;
		/// it is possible for release events to occur without corresponding press events, and vice
		/// versa. This may happen, for example, if some keys are mapped to other device functions
		/// (such as a fire alarm); in this case, the window will not receive the press event,
		/// but will receive the release event.
		/// </remarks>
		public void keyReleased(int gameAction)
		{
			// When the page has no links, key releases are forwarded to the components.
			if (!_hasLinks)
			{
				for (int i = 0; i < items.Length; i++)
				{
					if (items[i] != null)
					{
						items[i].keyReleased(gameAction);
					}
				}
			}
		}

		/// <summary>Key pressed event handler</summary>
		/// <param name="gameAction">the game action code assigned to the key that has been pressed</param>
		/// <param name="key">the key code value of the key pressed.</param>
		public void keyPressed(int gameAction, int key)
		{
			pendingRequest = null;
			if (_footer != null)
			{
				bool footerMenuOpen = _footer.menuOpen();
				pendingRequest = _footer.keyPressed(key, gameAction);
				if (pendingRequest != null || footerMenuOpen || _footer.menuOpen())
				{
					return;
				}
			}

			if (gameAction == GenericReaderCanvas.UP)
			{
				if (!_hasLinks)
				{
					scrollUp();
					for (int i = 0; i < items.Length; i++)
					{
						if (items[i] != null)
						{
							pendingRequest = items[i].keyPressed(gameAction, key);
							if (pendingRequest != null)
								break;
						}
					}
				}
				else
				{
					// When the focused link is partly above the viewport, UP scrolls toward it
					// instead of moving to another link. Focus is restored only once it is fully
					// shown.
					if (linkAboveView(links[linkIdx]))
					{
						if (showSelection(links[linkIdx].getCursor(gameAction), false))
							links[linkIdx].setFocus(null);
					}
					else if (links[linkIdx].scrollUpToNextLink())
					{
						MLink next = null;
						int p = 1;
						if (fourWayNav)
						{
							int leastDist = Int32.MaxValue;
							MLink cur = links[linkIdx].getCursor();
							// Walks backwards from the current link and scores each link on a
							// different row. The row distance is shifted left by 5 (times 32) so
							// that vertical distance outweighs horizontal offset. Example: one row
							// 20px up and 40px to the side scores 20*32+40 = 680.
							while (p <= linkIdx)
							{
								MLink nxtLink = links[linkIdx - p].getCursor(gameAction);
								//only worry about links on the next line and not in the same row as us
								if (nxtLink.y != cur.y)
								{
									/*
									  we need to add a multiplier because this gets used independantly of
									  links, and so, a link that's ~200px below another will be tested as
									  being closer than a link that's on the same row 60px away
									  1. first get the y distance, as the y distance is bigger than
									  x,get the dist into the millions to create a new range of
									  measurements
									  basically convert the posible 320x480 pixel plane in a huge plane
									  with the same ratio, so even with 320px of blank space there will
									  still be a closer link than 480px of blank space
									  2. now compute the value by getting te distance between the left
									  edge of cur and the right edge of cur->next and use the left-aligned
									  edge that has more pixels
									*/
									int val = (cur.y - nxtLink.y) << 5;
									if (cur.x > nxtLink.x)
									{ //cur is under next
										val += System.Math.Abs(cur.x + cur.w - (nxtLink.x + nxtLink.w));
									}
									else if (cur.x < nxtLink.x)
									{ //next is under cur
										val += System.Math.Abs(nxtLink.x - cur.x);
									}
									//store the next link with the smaller x difference
									if (val >= 0 && val < leastDist)
									{
										leastDist = val;
										next = nxtLink;
									}
									else if (next != null) //if we already have a link that's closer to the left edge of cur, then we found our link
									{
										break;
									}
								}
								p++; //increment secondary index
							}
							// The loop leaves p one past the last link examined, and callers use
							// links[linkIdx - p]. When the loop ends by break instead, p still
							// points at the worse link rather than the chosen one.
							p--; //we know for a fact that secondary link has links[linkIdx], so decrement
						}
						else if (linkIdx > 0)
						{
							next = links[linkIdx - p].getCursor(gameAction);
						}
						if (next != null)
						{
							// When moving from the scroll region to a link outside it, the scroll
							// region is scrolled to its end first, before the highlight leaves it.
							bool scrUp = links[linkIdx].inScroll() && !links[linkIdx - p].inScroll();
							if (scrUp && canScrollUp())
							{
								scrollUp();
							}
							else if (showSelection(next, false))
							{
								linkIdx -= (sbyte)p;
								links[linkIdx].setFocus(null);
							}
							else if (!links[linkIdx - p].inScroll())
							{
								//there is a link just above us, but outside our view. Moving selection there
								//completely
								links[linkIdx].removeFocus();
								linkIdx -= (sbyte)p;
								links[linkIdx].setFocus(null);
							}
						}
						else
						{
							scrollUp();
						}
					}
					else
					{
						showSelection(links[linkIdx].getCursor(gameAction), true);
					}
				}
			}
			else if (gameAction == GenericReaderCanvas.DOWN)
			{
				if (!_hasLinks)
				{
					scrollDown();
					for (int i = 0; i < items.Length; i++)
					{
						if (items[i] != null)
						{
							pendingRequest = items[i].keyPressed(gameAction, key);
							if (pendingRequest != null)
								break;
						}
					}
				}
				else
				{
					if (linkBelowView(links[linkIdx]))
					{
						if (showSelection(links[linkIdx].getCursor(gameAction), false))
							links[linkIdx].setFocus(null);
					}
					else if (links[linkIdx].scrollDownToNextLink())
					{
						MLink next = null;
						int p = 1;
						if (fourWayNav)
						{
							int leastDist = Int32.MaxValue;
							MLink cur = links[linkIdx].getCursor();
							// This mirrors the upward search, scanning forward from the current
							// link. The same row-versus-column weighting and the early break on
							// the first worse score apply.
							while (p < (links.Length - linkIdx))
							{
								MLink nxtLink = links[linkIdx + p].getCursor(gameAction);
								if (nxtLink.y != cur.y)
								{
									int val = (nxtLink.y - cur.y) << 5;
									if (cur.x > nxtLink.x)
									{ //cur is under next
										val += System.Math.Abs((cur.x) + (cur.w) - (nxtLink.x + nxtLink.w));
									}
									else if (cur.x < nxtLink.x)
									{ //next is under cur
										val += System.Math.Abs(nxtLink.x - cur.x);
									}
									//store the next link with the smaller x difference
									if (val >= 0 && val < leastDist)
									{
										leastDist = val;
										next = nxtLink;
									}
									else if (next != null)
									{
										break;
									}
								}
								p++;
							}
							// As in the upward case, p refers to links[linkIdx + p] in the moves
							// below.
							p--;
						}
						else if (linkIdx < links.Length - 1)
						{
							next = links[linkIdx + p].getCursor(gameAction);
						}
						if (next != null)
						{
							bool scrDown = links[linkIdx].inScroll() && !links[linkIdx + p].inScroll();
							if (scrDown && canScrollDown())
							{
								scrollDown();
							}
							else if (showSelection(next, false))
							{
								linkIdx += (sbyte)p;
								links[linkIdx].setFocus(null);
							}
							else if (!links[linkIdx + p].inScroll())
							{
								links[linkIdx].removeFocus();
								linkIdx += (sbyte)p;
								links[linkIdx].setFocus(null);
							}
						}
						else
						{
							scrollDown();
						}
					}
					else
					{
						showSelection(links[linkIdx].getCursor(gameAction), true);
					}
				}
			}
			else if (fourWayNav && (gameAction == GenericReaderCanvas.RIGHT) && _hasLinks)
			{
				MLink cur = links[linkIdx].getCursor();
				for (int i = linkIdx + 1; i < links.Length; i++)
				{
					MLink next = links[i].getCursor(gameAction);
					// Picks the first later link that starts at or right of the current link's
					// right edge and overlaps it vertically. The cursor of the old link is passed
					// as the focus hint.
					if ((cur.x + cur.w <= next.x) &&
						(cur.y + cur.h >= next.y) &&
						(cur.y < next.y + next.h))
					{
						links[linkIdx].removeFocus();
						linkIdx = (sbyte)i;
						links[linkIdx].setFocus(cur);
						break;
					}
				}
			}
			else if (fourWayNav && (gameAction == GenericReaderCanvas.LEFT) && _hasLinks)
			{
				MLink cur = links[linkIdx].getCursor();
				for (int i = linkIdx - 1; i >= 0; i--)
				{
					MLink next = links[i].getCursor(gameAction);
					// This is the mirror of RIGHT: the first earlier link lying wholly to the left
					// with vertical overlap.
					if ((cur.x >= next.x + next.w) &&
						(cur.y <= next.y + next.h) &&
						(cur.y + cur.h > next.y))
					{
						links[linkIdx].removeFocus();
						linkIdx = (sbyte)i;
						links[linkIdx].setFocus(cur);
						break;
					}
				}
			}
			else
			{
				for (int i = 0; i < items.Length; i++)
				{
					pendingRequest = items[i].keyPressed(gameAction, key);

					if (pendingRequest != null) break;
				}
			}

			setScrollBarIndexHeight();
		}

		public void setScrollBarIndexHeight()
		{
			// Index position is the fraction of content shown through the viewport bottom, scaled
			// to the canvas height.
			float newPercentage = (_scroll + _scrollableViewPortHeight) / (float)_scrollableHeight;
			float newPixHeight = newPercentage * _canvas.pp_canvas_height;
			_canvas.setScrollBarIndexHeight((int)newPixHeight);

			newPercentage = (float)_scrollableViewPortHeight / (float)_scrollableHeight;
			newPixHeight = newPercentage * _canvas.pp_canvas_height;
			_canvas.setScrollBarHeight((int)newPixHeight);
		}

		/// <summary>Do a behavior for a given id
		/// </summary>
		/// <param name="id">an id to search for to perform a behavior.</param>
		public void doBehavior(sbyte id)
		{
			for (int i = 0; i < items.Length; i++)
				items[i].doBehavior(id);
		}

		/// <summary>
		/// Check to see if <i>backspace</i> should clear the UserInputComp link
		/// object
		/// </summary>
		/// <returns> true if it should, false if escape should handle it.</returns>
		public bool checkIfBackClears()
		{
			return (links != null &&
				links[linkIdx] is UserInputComp &&
				((UserInputComp)links[linkIdx]).clearChar() == true);
		}

		/// <summary> Determine if this page can scroll up</summary>
		/// <returns>
		/// Boolean true if the page can scroll up, false if the page can not.
		/// </returns>
		/// <remarks>Created from package com.sybevo.evladex.burro.</remarks>
		public bool canScrollUp()
		{
			return (_scrollable && _scroll != 0);
		}

		/// <summary> Determine if this page can scroll down</summary>
		/// <returns>
		/// Boolean true if the page can scroll down, false if the page can not
		/// scroll down.
		/// </returns>
		/// <remarks>Created from package com.sybevo.evladex.burro.</remarks>
		public bool canScrollDown()
		{
			return (_scrollable && _scroll < (_scrollableHeight - _scrollableViewPortHeight));
		}

		/// <summary> Get the request object, if any components are referencing it</summary>
		/// <returns> Request object, a object that has information to make a client http request, to the server</returns>
		/// <remarks>Created from package com.sybevo.evladex.burro.</remarks>
		public Request getRequest()
		{
			// A request whose gid is -1 is returned without component data. All others collect
			// data from every component first.
			if (pendingRequest != null && !pendingRequest.checkGid(-1))
			{
				for (int i = 0; i < items.Length; i++)
					items[i].fillRequest(pendingRequest);
			}
			return pendingRequest;
		}

		public void scrollUp()
		{
			scrollUp(-1);
		}

		public void scrollUp(int amount)
		{
			if (_scrollable && _scroll > 0)
				_scroll -= Math.Min(amount < 0 ? SCROLL_AMOUNT : amount, _scroll);

			if (_hasLinks && !linkInView(links[linkIdx]))
			{
				links[linkIdx].removeFocus();
			}
			setScrollBarIndexHeight();
		}

		public void scrollDown()
		{
			scrollDown(-1);
		}

		public void scrollDown(int amount)
		{
			if (_scrollable && _scroll < (_scrollableHeight - _scrollableViewPortHeight))
				_scroll += Math.Min((amount < 0) ? SCROLL_AMOUNT : amount, (_scrollableHeight - _scrollableViewPortHeight) - _scroll);

			if (_hasLinks && !linkInView(links[linkIdx]))
			{
				links[linkIdx].removeFocus();
			}
			setScrollBarIndexHeight();
		}

		public bool hasLinks()
		{
			return _hasLinks;
		}

		public int getScroll()
		{
			return _scroll;
		}

		public void showCurrentSelection()
		{
			if (links != null)
			{
				Component c = links[getLinkIdx()];
				if (c != null)
				{
					showSelection(c.getCursor(), true);
					links[getLinkIdx()].setFocus(null);
				}
			}
		}

		/// <summary>
		/// Moves _scroll so the cursor lies inside the scroll viewport. Without force, a jump
		/// larger than SCROLL_AMOUNT is capped to one SCROLL_AMOUNT step and false is returned, so
		/// repeated key presses walk toward a distant link. Example: with SCROLL_AMOUNT 30, _scroll
		/// 0 and a needed scroll of 100, _scroll becomes 30 and the method returns false.
		/// </summary>
		private bool showSelection(MLink cursor, bool force)
		{
			//draw new selection cursor
			int top = cursor.y;
			int bottom = cursor.y + cursor.h;
			bool retValue = !_scrollable;

			//move the scroll one way or other....
			int viewBottom = _scrollableTop + _scrollableViewPortHeight;
			int temp = _scroll;
			if ((top - _scroll) < _scrollableTop)
			{
				temp = top - _scrollableTop;
			}
			else if ((bottom - _scroll) > viewBottom)
			{
				temp = bottom - viewBottom;
			}

			if (!force && (temp - _scroll) > SCROLL_AMOUNT)
			{
				_scroll += SCROLL_AMOUNT;
			}
			else if (!force && (_scroll - temp) > SCROLL_AMOUNT)
			{
				_scroll -= SCROLL_AMOUNT;
			}
			else
			{
				_scroll = temp;
				retValue = true;
			}

			// Clamps _scroll to the range 0 to _scrollableHeight minus the viewport height. When
			// the content is shorter than the viewport, that upper bound is negative, so Math.Max
			// pins _scroll to 0.
			if (_scroll < 0)
			{
				_scroll = 0;
			}
			else if (_scroll > (_scrollableHeight - _scrollableViewPortHeight))
			{
				_scroll = (int)Math.Max(0.0, _scrollableHeight - _scrollableViewPortHeight);
			}

			// The focused link loses focus whenever it has left the view. It also loses focus
			// after any completed unforced move, because callers set focus again on the link they
			// moved to.
			if ((!force && retValue != false) || (!linkInView(links[linkIdx])))
			{
				links[linkIdx].removeFocus();
			}

			setNeedsRepaint();

			return retValue;
		}

		private bool linkAboveView(Component link)
		{
			// Cursor y is in content coordinates, so subtracting _scroll gives its on-screen y.
			// Links outside the scroll region are never reported above or below the view.
			MLink mlink = link.getCursor();
			return link.inScroll() && (mlink.y - _scroll < _scrollableTop);
		}

		private bool linkBelowView(Component link)
		{
			MLink mlink = link.getCursor();
			return link.inScroll() && (((mlink.y + mlink.h) - _scroll) > (_scrollableTop + _scrollableViewPortHeight));
		}

		private bool linkInView(Component link)
		{
			return !linkAboveView(link) && !linkBelowView(link);
		}

		public sbyte getLinkIdx()
		{
			return linkIdx;
		}

		public Hashtable getCompData()
		{
			Hashtable ht = new Hashtable();
			for (int i = 0; i < items.Length; i++)
			{
				if (items[i] != null && items[i].hasCompData())
				{
					ht.Add(items[i].getId(), items[i].getCompData());
				}
			}

			return ht;
		}

		public int getWidth()
		{
			return width;
		}

		public int getHeight()
		{
			// This is the usable height, excluding the footer.
			return height - ((_footer != null) ? _footer.getHeight() : 0);
		}

		public void shutDown()
		{
			for (int i = 0; i < items.Length; i++)
			{
				items[i].shutDown();
			}

			GC.Collect();
		}

		public void doPause()
		{
			for (int i = 0; i < items.Length; i++)
				items[i].pause();
		}

		public void doResume()
		{
			for (int i = 0; i < items.Length; i++)
				items[i].resume();
		}

		private void printInfo()
		{
			if (_scrollable)
			{
				for (int i = 0; i < items.Length; i++)
				{
					items[i].printInfo();
				}
			}
		}

		public void resize()
		{
			for (int i = 0; i < items.Length; i++)
				items[i].resize();
		}
	}
}
