/*
 * Shows a list of server-supplied choices and turns key presses and taps into the chosen Request.
 * The constructor keeps only names whose request could be built and fixes the layout. Style DOCK
 * draws a strip of icons cut from one image, which loadImage or swapWith supplies before
 * calcImages sizes it. Any other style draws a bordered, numbered, scrollable list at the
 * bottom-left or bottom-right. show resets selection and scroll, keyPressed and pointerPressed
 * move the selection or return a Request, and keyPressed hides the menu when it returns one.
 */
using System;
using Sybevo.EVLADEX.Burro;

namespace Sybevo.EVLADEX.GenericReader
{
	public class Menu:Image2Pass, System.IDisposable
	{
		private int _width;
		private int _height;
		private int _size;

		/// <summary>
		/// DOCK and DOCK_LEFT share the value 0. _style is compared with DOCK, while _orientation
		/// is compared with the four DOCK_ values.
		/// </summary>
		private const sbyte DOCK = 0; 
		private const sbyte DOCK_LEFT = 0;
		private const sbyte DOCK_RIGHT = 1;
		private const sbyte DOCK_TOP = 2;
		private const sbyte DOCK_BOTTOM = 3;

		private int _lineHeight;
		private int _arrowHeight;
	    private int _selected;
	    /// <summary>
	    /// Horizontal offset of item names in list style, wide enough for the "8. " prefix plus 4
	    /// pixels.
	    /// </summary>
	    private int _itemOffset;
	    private string[] _items;//every item is one line
		private Request[] _requests;
		private sbyte _startItem;//index of the first item
		private sbyte _maxDisplay;//max size can be displayed
		private MFont _selFont;
		private MFont _unselFont;
		private int _bgColor;
		private int _borderColor;
		private int _selectColor;
		private int _displayHeight;
		private int _displayWidth;

		private sbyte _style;
		private int _yPos;
		/// <summary>
		/// Number of rows the list window has been moved down from _startItem.
		/// </summary>
		private int _scroll; // numer of moved scroll
		private const int ROUNDED_CORNER_SIZE = 2;
		private int state;
	    
		private bool _isShowing;

		private GenericReaderCanvas _canvas;

		public void Dispose()
		{
		}

		/**
		 * Constructs a menu from the given <code>IncomingMsgPageMenu</code>
		 *
		 * @param canvas The canvas on which the menu will be displayed.
		 * @param menu The menu description from the server.
		 *
		 */
		private long pressTime;
		public Menu(GenericReaderCanvas canvas, int footerHeight,
			com.sybevo.protocol.IncomingMsgPageMenu menu)
		{
			// The argument is replaced by 0, so _yPos, the bottom edge that both styles are drawn
			// up from, equals the canvas height.
			footerHeight = 0;
			_canvas = canvas;
			_scroll = 0;
			state = 0;
			
			_unselFont = MCSS.getFont(-1, 2);
			_selFont = MCSS.getFont(-1, 1);
			_bgColor = MCSS.getColorPos(-1, 3);
			_borderColor = MCSS.getColor(-1, 4);
			_selectColor = MCSS.getColor(-1, 5);

			// One pixel of spacing between rows.
			_lineHeight = _unselFont.getHeight() + 1;
			_size = menu.getNames().Length;
			_requests = new Request[_size];
			_items = new string[_size];
			int realSize = 0;

			// get rid of any menus for which we don't have enough info to 
			// create a request.
			
			for (int i =0 ; i<_size; i++)
			{
				// Entries without a request are skipped and later ones are packed forward. For
				// example, with 4 names and a null request for name 2, names 0, 1 and 3 end up at
				// indices 0, 1 and 2, and realSize is 3.
				_requests[realSize] = Request.getRequest(menu.getRequests()[i], menu.getGroupid());

				if (_requests[realSize] != null)
				{
					_items[realSize] = menu.getNames()[i];
					realSize++;
				}
			}
		
			// Trims both arrays to the entries that produced a request, keeping them and _size the
			// same length.
			if (realSize != _size)
			{
				_size = realSize;
				string[] tmpItems = new string[realSize];
				System.Array.Copy(_items, tmpItems, realSize);
				_items = tmpItems;

				Request[] tmpRequests = new Request[realSize];
				System.Array.Copy(_requests, tmpRequests, realSize);
				_requests = tmpRequests;
			}

			_style = menu.getStyle();
		
			_displayWidth = canvas.pp_canvas_width;
			_displayHeight = canvas.pp_canvas_height;
			_yPos = _displayHeight - footerHeight ;
		    if (_style == DOCK)
			{
				// Dock layout comes from the server message. Width, icon size and arrow size are
				// computed in calcImages once the image arrives.
				_orientation = menu.getDockorientation();	 
				_imageId = menu.getDockimgid();
				_imageHeight = menu.getMenuimgheight(); 
			}
			else
			{
				_itemOffset = _unselFont.stringWidth("8. ") + 4;
				// With a 15-pixel row the arrow is (15>>1)-2 = 5 pixels high. With _yPos at 300,
				// _maxDisplay below is (300-4-10-4)/15 = 18 rows.
				_arrowHeight = (_lineHeight>>1) - 2;

				// Calculates the maximum number of line that can be displayed. 
				//4 - The height from the menu arrow to line[0] of MENU
				_maxDisplay = (sbyte)((_yPos - 4 - (_arrowHeight<<1) - 4 )/_lineHeight);

				_width = 0;
				for (int i = _startItem; i < _items.Length; i++)
				{
					// Only the first ten rows are measured with a number prefix. Later rows are
					// measured by the name alone, after the number column draw leaves for them.
					if (i < 10) //prefix "0. "
					{
						_width = System.Math.Max(_unselFont.stringWidth(i + ". " + _items[i]) +
								 8, _width);
					}
					else
					{
						_width = System.Math.Max(_itemOffset + _unselFont.stringWidth(_items[i]) +
								 4, _width);
					}
				}

				// Continuing the example, 5 items give a height of 5*15+2 = 77 pixels. With 30
				// items only 18 rows fit, giving 18*15+10+8 = 288 pixels for the rows plus both
				// arrow areas.
				if (_size <= _maxDisplay)
					_height = (_size * _lineHeight) + 2;
				else
					_height = (_maxDisplay * _lineHeight) 
							  + (_arrowHeight<<1) + 4 + 4;
		   }
		}
		
		/// <summary>
		/// Copies showing state, selection and scroll from m, so this menu continues at the same
		/// position.
		/// </summary>
		public void updateMenu(Menu m)
		{
	       _isShowing = m._isShowing;
	       _selected = m._selected;
	       _scroll = m._scroll;
		}

		/// <summary>
		/// Takes another Image2Pass's picture as the icon strip and recomputes the dock geometry
		/// from it.
		/// </summary>
		public void swapWith(Image2Pass img)
		{
			_menuImage = img.getPic();
			calcImages();
		}

		public Image getPic()
		{
			return _menuImage;
		}

		public Image getSelPic()
		{
			return null; 
		}

		/// <summary>
		/// A dock cannot be drawn until its icon strip exists, while a list needs no image.
		/// </summary>
		public bool isLoaded()
		{
			return (_style==DOCK) ? _menuImage != null : true;
		}

		public void loadImage(sbyte[] b, int start, int len)
		{
			_menuImage = Image.createImage(b, start,len);
			calcImages();
		}

		private void calcImages()
		{
			// The image is _size icons side by side. For example, a 240-pixel-wide image with 6
			// items gives 40-pixel icons. It needs at least one item, or the division fails.
			_iconHeight = _menuImage.getHeight();
			_iconWidth = _menuImage.getWidth()/_size;

			_height =  _iconHeight;
	   
			switch(_orientation)
			{
				case DOCK_TOP:
				case DOCK_BOTTOM:
						// The selected icon starts half an icon left of the screen centre. A
						// 40-pixel icon gives an arrow of 40/4+2 = 12 pixels.
						_arrowCenter = _displayWidth >> 1;
						_iconCurrentPos = _arrowCenter  - (_iconWidth>>1);
						_arrowHeight = (_iconWidth>>2) + 2;	
					break;
				case DOCK_LEFT:
				case DOCK_RIGHT:
						// A vertical dock is one icon column wide, and the label and arrow are
						// placed beside that column.
						_width = _iconWidth ;
						_arrowCenter = _displayHeight >>1;
						_iconCurrentPos = _arrowCenter  - (_iconHeight>>1) ;
						_arrowHeight = (_iconHeight>>2) + 2;	
					break;
			}
	   }


		public void loadSelImage(sbyte[] b, int start, int len)
		{
		}

		private int _imageHeight = -1;
		/// <summary>
		/// Docks return the height given by the server; lists keep -1. getId follows the same rule.
		/// </summary>
		public int getHeight()
		{
			return _imageHeight;
		}
		
		public int getWidth()
		{
			return 0;
		}

		private int _imageId = -1;
		public int getId()
		{
			return _imageId;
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
			return _style == DOCK;
		}
	
		/// <summary>
		/// Each showing starts from the first item with no scrolling.
		/// </summary>
		public void show()
		{
	        _startItem = 0;
			_selected = 0;
		    _isShowing = true;
			_scroll = 0;
		}

		public void hide()
		{
			_isShowing = false;
		}

		
		/**
		 * Returns true if this menu is currently showing.
		 */
		public bool isShowing()
		{
	        return _isShowing;
		}
		
	      public void exit()
	      {
	      }
	      
		  private Image _menuImage;
		  private int _iconCurrentPos;
		  private int _iconHeight;
		  private int _iconWidth;
		  private sbyte _orientation;
		  private int _arrowCenter;

		public void draw(Graphics g, bool menuOnLeft)
		{
			//DOCK
			if (_style == DOCK)
			{
				// The caller's clip is saved so that each per-icon clip can be undone.
				int clipX = g.getClipX();
				int clipY = g.getClipY();
				int clipW = g.getClipWidth();
				int clipH = g.getClipHeight();

	            switch(_orientation)
				{
					// The first walk draws the selected icon at _iconCurrentPos and the following
					// items to its right, wrapping through checkIcon. It stops once the next slot
					// lies past the screen edge.
					case DOCK_BOTTOM://draw doc from bottom to top
						int top = _yPos;
						int le = _iconCurrentPos;
						int sel = _selected;
						for (int count = 0; count < _size; )
						{
							if (le > _displayWidth+_iconWidth)
								break;
							// The clip exposes only one slot, and the strip is shifted left by sel
							// icons. For example, with le 100, sel 2 and 40-pixel icons the image
							// starts at x 20, so its pixels 80 to 119 (icon 2) fill the slot at
							// 100 to 139.
							g.setClip(le, top - _iconHeight, _iconWidth, _iconHeight);
							sel = checkIcon(sel);
							g.drawImage(_menuImage, 
													le - (sel * _iconWidth), 
													top,
													Graphics.BOTTOM | Graphics.LEFT);
							g.setClip(clipX, clipY, clipW, clipH);
							le += _iconWidth;
							if (count == (_size-1))
								count = 0;
							count ++;
							sel ++;
						}

						// The second walk fills slots to the left of the selection with the
						// preceding items, wrapping from the first item to the last.
						le = _iconCurrentPos - _iconWidth;
						sel = _selected -1 ;
						for (int count = 0; count < _size; )
						{
							if (le < -_iconWidth)
								break;
							g.setClip(le, top - _iconHeight, _iconWidth, _iconHeight);
							sel = checkIcon(sel);
							g.drawImage(_menuImage, 
													le - (sel * _iconWidth), 
													top,
													Graphics.BOTTOM | Graphics.LEFT);
							g.setClip(clipX, clipY, clipW, clipH);
							le -= _iconWidth;
							if (count == (_size-2))
								count = 0;
							count ++;
							sel -- ;
						}
				
						// draw selected item
						g.setColor(this._borderColor);
						// The label box is a border rectangle with a fill one pixel inside it,
						// centred horizontally just above the strip.
						g.drawRect(( _displayWidth >>1) - (_selFont.stringWidth(_items[_selected]) >> 1) - 4,
								top - _height - _lineHeight - 6,
								_selFont.stringWidth(_items[_selected]) + 7, _lineHeight + 3);
						g.setColor(_selectColor);
						g.fillRect(( _displayWidth >>1) - (_selFont.stringWidth(_items[_selected]) >> 1) - 3,
								top - _height - _lineHeight - 5,
								_selFont.stringWidth(_items[_selected]) + 6, _lineHeight + 2);

						// Each arrow row is one pixel wider on each side. The border rows are
						// drawn first and the fill rows one row further in, which leaves an
						// outline around a triangle that narrows toward the strip.
						for (int i = 0; i < _arrowHeight - 1; i++)
						{
							g.setColor(_borderColor);
							g.drawLine( _arrowCenter - i,
										(top - _height + (_arrowHeight - 5)) - i, 
										_arrowCenter + i, 
										(top - _height + (_arrowHeight - 5)) - i);
						}

						for (int i = 0; i < _arrowHeight - 2; i++)
						{
							g.setColor(_selectColor);
						    g.drawLine( _arrowCenter - i, 
										(top - _height + _arrowHeight - 6) - i, 
										_arrowCenter + i, 
										(top - _height + _arrowHeight - 6) - i);
						}

						_selFont.drawString(g, 
											_items[_selected], 
											( _displayWidth >>1) - (_selFont.stringWidth(_items[_selected]) >> 1),
											top - _height - _lineHeight - 3,
											Graphics.TOP | Graphics.LEFT);
						break;
					case DOCK_TOP: /// Draw doc from top to bottom
						int yTop = 0;
						le = _iconCurrentPos;
						sel = _selected;
						for (int count = 0; count < _size; )
						{
							if (le > _displayWidth+_iconWidth)
								break;
							g.setClip(le, yTop, _iconWidth, _iconHeight);
							sel = checkIcon(sel);
							g.drawImage(_menuImage, 
													le - (sel * _iconWidth), 
													yTop,
													Graphics.TOP | Graphics.LEFT);
							g.setClip(clipX, clipY, clipW, clipH);
							le += _iconWidth;
							if (count == (_size-1))
								count = 0;
							count ++;
							sel ++;
						}

						le = _iconCurrentPos - _iconWidth;
						sel = _selected -1 ;
						for (int count = 0; count < _size; )
						{
							if (le < -_iconWidth)
								break;
							g.setClip(le, yTop, _iconWidth, _iconHeight);
							sel = checkIcon(sel);
							g.drawImage(_menuImage, 
													le - (sel * _iconWidth), 
													yTop,
													Graphics.TOP | Graphics.LEFT);
							g.setClip(clipX, clipY, clipW, clipH);
							le -= _iconWidth;
							if (count == (_size-2))
								count = 0;
							count ++;
							sel -- ;
						}
						// draw selected item
						g.setColor(this._borderColor);
						g.drawRect((_displayWidth >>1) - (_selFont.stringWidth(_items[_selected]) >> 1) - 4,
								yTop + _height + 2,
								_selFont.stringWidth(_items[_selected]) + 7, _lineHeight + 3);
						g.setColor(_selectColor);
						g.fillRect((_displayWidth >>1) - (_selFont.stringWidth(_items[_selected]) >> 1) - 3,
								yTop + _height + 3,
								_selFont.stringWidth(_items[_selected]) + 6, _lineHeight + 2);

						for (int i = 0; i < _arrowHeight - 1; i++)
						{
							g.setColor(_borderColor);
							g.drawLine( _arrowCenter - i, 
										yTop + _height -(_arrowHeight - 4) + i, 
										_arrowCenter + i, 
										yTop + _height - (_arrowHeight - 4) + i);
						}

						for (int i = 0; i < _arrowHeight - 2; i++)
						{
							g.setColor(_selectColor);
							g.drawLine( _arrowCenter - i , 
										yTop + _height -(_arrowHeight - 5) + i, 
										_arrowCenter + i, 
										yTop + _height - (_arrowHeight - 5) + i);
						}
						_selFont.drawString(g, 
											_items[_selected], 
											(_displayWidth >>1) - (_selFont.stringWidth(_items[_selected]) >> 1),
											yTop + _height + 6,
											Graphics.TOP | Graphics.LEFT);
						break;
	
					case DOCK_LEFT://draw the menu at left hand side
						int dockHeight = _yPos;
						// A vertical dock clips the whole column once. Each icon is drawn at x =
						// -(sel*_iconWidth), so icon sel of the strip lands in the column.
						g.setClip(0, 0, _iconWidth, dockHeight);
						le = _iconCurrentPos;
						sel = _selected;
						for (int count = 0; count < _size; )
						{
							if (le > _displayHeight+_iconHeight)
								break;
							sel = checkIcon(sel);
							g.drawImage(_menuImage, -(sel*_iconWidth), le, Graphics.TOP | Graphics.LEFT);

							le += _iconHeight;
							if (count == (_size-1))
								count = 0;
							count ++;
							sel ++;
						}

						le = _iconCurrentPos - _iconHeight;
						sel = _selected -1 ;
						for (int count = 0; count < _size; )
						{
							if (le < -_iconHeight)
								break;
							sel = checkIcon(sel);
							g.drawImage(_menuImage, -(sel*_iconWidth), le, Graphics.TOP | Graphics.LEFT);

							le -= _iconHeight;
							if (count == (_size-1))
								count = 0;
							count ++;
							sel -- ;
						}

						// The clip is restored before the label, which lies outside the column.
						g.setClip(clipX, clipY, clipW, clipH);
						// draw selected item
						g.setColor(this._borderColor);
						// The label box sits just right of the column, centred vertically on the
						// screen like the selected icon.
						g.drawRect(_width+2,
								( _displayHeight >>1) - (_selFont.getHeight() >> 1) - 2,
								_selFont.stringWidth(_items[_selected]) + 7, _lineHeight + 3);
						g.setColor(_selectColor);
						g.fillRect(_width+3,
								( _displayHeight >>1) - (_selFont.getHeight() >> 1) -1 ,
								_selFont.stringWidth(_items[_selected]) + 6, _lineHeight + 2);

						for (int i = 0; i < _arrowHeight - 1; i++)
						{
							g.setColor(_borderColor);
							g.drawLine(_width-(_arrowHeight - 4) + i,
								 _arrowCenter - i, 
								_width-(_arrowHeight - 4) + i, 
								 _arrowCenter + i);
						}

						for (int i = 0; i < _arrowHeight - 2; i++)
						{
							g.setColor(_selectColor);
							g.drawLine(_width-(_arrowHeight - 5) + i,
									 _arrowCenter - i, 
									_width-(_arrowHeight - 5) + i, 
									 _arrowCenter + i);
						}
						_selFont.drawString(g, 
											_items[_selected], 
											_width + 6,
											( _displayHeight >>1) - (_selFont.getHeight() >> 1) + 1,
											Graphics.TOP | Graphics.LEFT);
						break;
					case DOCK_RIGHT://draw the menu at right hand side
						dockHeight = _yPos;
						g.setClip(_displayWidth - _iconWidth, 0, _iconWidth, dockHeight);
						le = _iconCurrentPos;
						sel = _selected;
						for (int count = 0; count < _size; )
						{
							if (le > _displayHeight+_iconHeight)
								break;
							sel = checkIcon(sel);
							// Same placement as the left dock, shifted by the column's left edge
							// at _displayWidth - _iconWidth.
							g.drawImage(_menuImage, _displayWidth-_iconWidth -(sel*_iconWidth), le, Graphics.TOP | Graphics.LEFT);

							le += _iconHeight;
							if (count == (_size-1))
								count = 0;
							count ++;
							sel ++;
						}

						le = _iconCurrentPos - _iconHeight;
						sel = _selected -1 ;
						for (int count = 0; count < _size; )
						{
							if (le < -_iconHeight)
								break;
							sel = checkIcon(sel);
							g.drawImage(_menuImage, (_displayWidth - _iconWidth) -(sel*_iconWidth), le, Graphics.TOP | Graphics.LEFT);
							le -= _iconHeight;
							if (count == (_size-1))
								count = 0;
							count ++;
							sel -- ;
						}
					
						g.setClip(clipX, clipY, clipW, clipH);
						// draw selected item
						g.setColor(this._borderColor);
						// The box is mirrored so that its right side ends _width+3 pixels from the
						// screen's right edge.
						g.drawRect(_displayWidth - (_width + 3) - (_selFont.stringWidth(_items[_selected]) + 7),
								( _displayHeight >>1) - (_selFont.getHeight() >> 1) - 2,
								_selFont.stringWidth(_items[_selected]) + 7, _lineHeight + 3);
						g.setColor(_selectColor);
						g.fillRect(_displayWidth - (_width + 3) - (_selFont.stringWidth(_items[_selected]) + 6),
								( _displayHeight >>1) - (_selFont.getHeight() >> 1) -1 ,
								_selFont.stringWidth(_items[_selected]) + 6, _lineHeight + 2);

						for (int i = 0; i < _arrowHeight - 1; i++)
						{
							g.setColor(_borderColor);
							g.drawLine(_displayWidth - (_width-(_arrowHeight - 5)) - i,
								 _arrowCenter - i, 
								_displayWidth - (_width - (_arrowHeight - 5)) - i, 
								 _arrowCenter + i);
						}

						for (int i = 0; i < _arrowHeight - 2; i++)
						{
							g.setColor(_selectColor);
							g.drawLine(_displayWidth - (_width-(_arrowHeight - 6)) - i  ,
									 _arrowCenter - i, 
									_displayWidth - (_width-(_arrowHeight - 6)) - i , 
									 _arrowCenter + i);
						}
						// The RIGHT anchor right-aligns the text, ending it _width+6 pixels from
						// the screen edge.
						_selFont.drawString(g, 
											_items[_selected], 
											_displayWidth - (_width + 6),
											( _displayHeight >>1) - (_selFont.getHeight() >> 1) + 1,
											Graphics.TOP | Graphics.RIGHT);
						break;
					}
					
			} else {
				// ANYTHING NOT DOCK
				int left = menuOnLeft ? 0 : _displayWidth-(_width);
				// The list's bottom border lies on _yPos.
				int top = _yPos - _height;

				// border area
				MCSS.fillRect(g, this._bgColor, left, top + ROUNDED_CORNER_SIZE, _width, _height - ROUNDED_CORNER_SIZE);
				// draw rounded upper border?
				for (int i = 1; i <= 2; i++) {
					// The two background rows inset the top corners. Row 1 starts one pixel in and
					// row 2 two pixels in, which rounds the shape that the border corner pixels
					// below follow.
					MCSS.fillRect(g, _bgColor, left + i, top + ROUNDED_CORNER_SIZE - i, _width - (i + 1), 1);
				}
	                
				g.setColor(this._borderColor);
				// top line
				g.drawLine(left + ROUNDED_CORNER_SIZE, top, left + (_width - ROUNDED_CORNER_SIZE), top);
				// left line
				g.drawLine(left, top + ROUNDED_CORNER_SIZE, left, top + _height);
				// bottom line 
				g.drawLine(left, top + _height, left + _width, top + _height);
				// right line
				g.drawLine(left + _width, top + ROUNDED_CORNER_SIZE, left + _width, top + _height);
 
				// rounded upper border?
				for (int i = 1; i <= 2; i++) {
					g.drawLine(left+i, top + ROUNDED_CORNER_SIZE - i, left + i, top + ROUNDED_CORNER_SIZE - i);
					g.drawLine(left+(_width - i), top + ROUNDED_CORNER_SIZE - i, left + (_width - i), top + ROUNDED_CORNER_SIZE - i);
				}

				top += ROUNDED_CORNER_SIZE;

				// draw arrow if there are too many menuitems
				if (_size > _maxDisplay) {
					// The up arrow appears only after scrolling down. Otherwise the same height is
					// skipped so that the rows stay in place.
					if (_scroll > 0) {
						g.setColor(_selFont.getColor());
							
						// Rows grow from 1 pixel wide by 2 each step, so the point is at the top.
						int arrowWidth = 1;
						top++; //pixel gap between border and arrow
						for (int i = 0; i < _arrowHeight; i++) {
	
							g.drawLine(left + (_width >> 1) - (arrowWidth >> 1), top,
										left + (_width >> 1) + (arrowWidth >> 1), top);
							arrowWidth += 2;
							top++;
						}		
						top++;
					} else {
						top += _arrowHeight + 2 ;
					}
				}
				
				MFont font;
				// Draws at most _maxDisplay rows, starting at the scrolled position and stopping
				// at the last item.
				for (int i = System.Math.Min(_items.Length, _startItem + _scroll + _maxDisplay), j = _startItem + _scroll; j < i; j++) {
	                
					if (j == _selected) {
						font = _selFont;
					} else {
						font = _unselFont;
					}
					// Only rows 0 to 8 get the labels "1. " to "9. ", matching the number keys
					// handled in keyPressed.
					if (j < 9)
					{
						string counter = System.Convert.ToString(j+1) + ". ";
						font.drawString(g, counter, left + 4, top + 1, Graphics.TOP | Graphics.LEFT);
					}
					font.drawString(g, _items[j], left + _itemOffset, top + 1, Graphics.TOP | Graphics.LEFT);
					top += _lineHeight;
				}
			
				// draw arrow if there are too many menu items
				if (_size > _maxDisplay) {
					// The down arrow appears only while items remain below the window.
					if (_startItem + _scroll + _maxDisplay < _items.Length) {
						g.setColor(_selFont.getColor());
						// Drawn widest first. An arrow height of 5 gives rows 9, 7, 5, 3 and 1
						// pixels wide, pointing down.
						int arrowWidth = ((_arrowHeight-1)<<1)+1;
						top++;//pixel gap between border and arrow
						for (int i = 0; i < _arrowHeight; i++) {

							g.drawLine(left + (_width >> 1) - (arrowWidth >> 1), top,
										left + (_width >> 1) + (arrowWidth >> 1), top);
							arrowWidth -= 2;
							top++;
						}
						top++;
					} else {
						top += _arrowHeight + 2;
					}
				}
			}
		}
	   
		/// <summary>
		/// Any negative index becomes the last item, and any index at or past _size becomes 0. The
		/// draw walks step by one, so this wraps them around the strip.
		/// </summary>
		private int checkIcon(int index)
		{
			if (index < 0)
				return _size -1;
			else if (index >= _size)
				return 0;
			else
				return index;
		}
	   
		public int size()
		{
			if (_items != null)
				return _items.Length;
			return 0;
		}


		public string getItem( int index)
		{
			return _items[index];
		}

		public string[] getItems()
		{
			return _items;
		}

		public Request getRequest(int pos)
		{
			return _requests[pos];
		}

		public int getSelected()
		{
			return _selected;
		}

		public void scrollUp()
		{
			if (_scroll > 0)
				_scroll--;

		}

		public void scrollDown()
		{
			// For example, 25 items with 18 rows shown allow a scroll of at most 7, which leaves
			// items 7 to 24 visible.
			if (_scroll < _size - _maxDisplay)
				_scroll++;
		}

		public void selectNextItem()
		{
			// A dock wraps from the last item back to the first.
			if ( _style == DOCK)
			{
				_selected ++;
				if (_selected >= _size) 
				{
					_selected = 0;
				}
			} else {	
				// The list stops at its last item. When the selection moves below the visible
				// window, the window scrolls one row, so moving to row 18 of an 18-row window
				// scrolls by 1.
				if (_selected < _items.Length - 1) 
				{
					_selected++;
	
					if (_selected >= _scroll + _maxDisplay) 
					{
						this.scrollDown();
					}
				}
			}
		}

		public void selectPrevItem()
		{
			if (_style == DOCK)
			{
				_selected --;
				if ( _selected < 0) 
				{
					_selected = _size -1 ;
				}
			} else {	
				if (_selected > _startItem) 
				{
					_selected--;
					if (_selected < _startItem + _scroll) 
					{
						this.scrollUp();
					}
				}
			}
		}
		
		public bool isDocked()
		{
			return _style == DOCK;
		}

		public Request keyPressed(int keyCode, int gameAction)
		{
			int index = -1;
			// Keys 1 to 9 pick items 0 to 8 directly in list style. The subtraction treats the
			// codes from KEY_NUM1 to KEY_NUM9 as consecutive.
			if ((!isDocked()) && (keyCode >= GenericReaderCanvas.KEY_NUM1 && keyCode <= GenericReaderCanvas.KEY_NUM9))
			{
				index = keyCode - GenericReaderCanvas.KEY_NUM1;
			}
			else if (gameAction == GenericReaderCanvas.FIRE)
			{
				index = getSelected();
			}

			// Navigation runs only when no valid index came from a number key or FIRE. A valid
			// index whose request is null returns null without moving.
			if (index >= 0 && index < size())
			{
				Request req = _requests[index];
				if (req != null)
				{
					hide();

					return req;
				}
			}
			else if (gameAction == GenericReaderCanvas.LEFT || gameAction == GenericReaderCanvas.UP)
			{
				selectPrevItem();
			}
			else if (gameAction == GenericReaderCanvas.RIGHT || gameAction == GenericReaderCanvas.DOWN)
			{
				selectNextItem();
			}
			return null;
		}

		/// <summary>
		/// Returns the item drawn in the strip's slot under x. Slots are counted from the centre
		/// one, which holds the selection, and wrap as draw wraps the strip, so an item drawn
		/// twice is found at both places.
		/// </summary>
		public int menuPointerPressed(int x, int y)
		{
			int slot = (int)Math.Floor((double)(x - _iconCurrentPos) / _iconWidth);
			// C# % keeps the sign of a negative operand, so the value is wrapped twice. For
			// example, with _iconCurrentPos 100, 40-pixel icons and x 30, slot is floor(-70/40) =
			// -2. With _selected 1 and 6 items, (1-2)%6 = -1, plus 6 gives 5, and 5%6 = 5.
			return ((_selected + slot) % _size + _size) % _size;
		}

		public void menuPointerDragged(int amount, int y)
		{
			// Drags above the top of a strip ending at _yPos are ignored. A positive amount steps
			// back, while zero or a negative amount steps forward.
			int top = _yPos - _iconHeight;
			if (y < top)
			   return;
			if (amount > 0)
			{
				selectPrevItem();
			}
			else
			{
				selectNextItem();
			}
		}

		public Request pointerPressed(int x, int y, bool menuOnLeft)
		{
		    Request req = null;

			if (_style == DOCK)
			{
				switch (_orientation)
				{
					case DOCK_BOTTOM:
					// A bottom dock returns the tapped slot's request directly, without changing
					// _selected or hiding the menu.
					if (y  < _yPos  - _iconHeight)
						return req;

					req = _requests[menuPointerPressed(x, y)];
	            	break;

					case DOCK_TOP:
						if (y > _iconHeight)
						{
							return req;
						}
						
						// Taps left of the centre slot step back, taps right of it step forward,
						// and a tap inside it fires the selection through keyPressed, which hides
						// the menu.
						if (x < (_displayWidth  >>1) - (_iconWidth>>1))
						{
						  selectPrevItem();
						}
						else if (x > (_displayWidth  >>1) + (_iconWidth>>1))
						{
							selectNextItem();
						}
						else
						{
							  req = keyPressed(0, GenericReaderCanvas.FIRE);		
						}
						break;

					case DOCK_LEFT:
						if (x  > _iconWidth)
							return req;

						if (y < (_displayHeight >> 1) - (_iconHeight>>1) )
						{
							  selectPrevItem();
						}
						else if (y > (_displayHeight >> 1) + (_iconHeight>>1) )
						{
							selectNextItem();
						}
						else
						{
							  req = keyPressed(0, GenericReaderCanvas.FIRE);		
						}
						break;

					case DOCK_RIGHT:
						int rightEdge = _displayWidth - _iconWidth;
						if (x < rightEdge)
							return req;
			
						if (y < (_displayHeight >> 1) - (_iconHeight>>1) )
						{
							  selectPrevItem();
						}
						else if (y > (_displayHeight >> 1) + (_iconHeight>>1) )
						{
							selectNextItem();
						}
						else
						{
							  req = keyPressed(0, GenericReaderCanvas.FIRE);		
						}
						break;
				}				
				return req;
		   	}

			/// Other type of Menu
			int top = _yPos - _height;

			//Check area only left and bottom of menu
			if ((menuOnLeft ? x > this._width : x < (this._displayWidth - this._width))
					|| y < top )
			{
				return req;
			}
			
			// When arrows are shown, a tap in the top arrow area scrolls up and a tap in the
			// bottom arrow area scrolls down, and neither selects a row.
			if (this._size > this._maxDisplay)
			{
				top += this._arrowHeight + 4;
				if (y < top)
				{
					this.scrollUp();
					return null;
				}
				else if (y > _yPos - _arrowHeight - 2)
				{
					this.scrollDown();
					return null;
				}
			}
			else
			{
				// Without arrows the rows start below the rounded top border, as draw puts them.
				top += ROUNDED_CORNER_SIZE;
			}
			// For example, with top at 200, 15-pixel rows and y at 232, the tap hits row (32/15) =
			// 2 of the window, which is item 2 + _scroll.
			int pressItem = (y - top) / this._lineHeight + this._scroll;
			if (pressItem < _items.Length)
			{
				this._selected = pressItem;
				// The tapped row becomes the selection, and then keyPressed returns its request
				// and hides the menu.
				req = this.keyPressed(0, GenericReaderCanvas.FIRE);
			}

			return req;
		}
	}
}
