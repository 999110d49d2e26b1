/*
 * Renders and drives a date picker with a year row, a month row and a day grid drawn by an
 * MCalendar, and turns the chosen date into a request parameter. A selection mode (year, month or
 * day) decides what LEFT/RIGHT keys, taps and the scroll methods change. The grid cell is kept as
 * a row/column pair that is pushed into the MCalendar with setSelection. draw records where the
 * grid starts and getCursor reads that value, so a draw must come before day-mode cursor queries.
 * FIRE, or a tap on a valid day, returns the launch request with a "calendarN=month/day/year"
 * parameter whose month is the 0-based index.
 */
using System;
using Sybevo.EVLADEX.Burro;
using com.sybevo.protocol;

namespace Sybevo.EVLADEX.GenericReader
{	
	class CalendarComp: Component
	{
		/// <summary>
		/// Indexed by the 0-based month field, so that field must stay within 0..11 for draw to
		/// work.
		/// </summary>
		private static String[] MONTH_NAMES = {"January","February","March","April","May","June","July","August","September","October","November","December"};

		//Select Font------------------------------------------------------------------------------------------
		private const sbyte CALENDAR_SELECT_YEAR = 0;
		private const sbyte CALENDAR_SELECT_MONTH = 1;
		private const sbyte CALENDAR_SELECT_DAY = 2;

		private MCalendar CALENDAR_Calendar;
		private sbyte CALENDAR_Selected;
		/// <summary>
		/// Row and column of the chosen grid cell, with the column kept in 0..6; they survive
		/// unsetSelection, so focus can return to the same day.
		/// </summary>
		private sbyte CALENDAR_SelectedR;
		private sbyte CALENDAR_SelectedC;
		/// <summary>
		/// Unscrolled y of the grid's top, written by draw and added to MCalendar.getSelectionTop
		/// in getCursor.
		/// </summary>
		private int CALENDAR_CalendarTop;
		private short CALENDAR_Year;
		private sbyte CALENDAR_Month;
		private sbyte CALENDAR_Day;

		//Button
		Request linkID; 
		MFont bodyFont;
		//Text Settings
	    
		private int selectColor;
		private int arrowColor;

	    /// <summary>
	    /// Cursor rectangle for the year or month row; the constructor makes it span both header
	    /// rows, and the scroll methods narrow it to one row.
	    /// </summary>
	    MLink textBound;

		/// <summary>
		/// True while the initial date from the message is shown; it stops year and month mode from
		/// reporting true in scrollDownToNextLink, and the first downward scroll in day mode only
		/// clears it.
		/// </summary>
		private bool _hasDefaultDay;

		// Groupid
		sbyte _gid;

		sbyte _calendarid;

        /// <summary>
        /// Every colour comes from MCSS under this component's CSS identifier. selectColor is kept
        /// as a position so that MCSS.fillRect can draw a gradient, while arrowColor is resolved to
        /// an RGB value for setColor.
        /// </summary>
        public CalendarComp(IncomingMsgComponent comp): base(comp)
		{
 			//add Buttondata
			IncomingMsgCalendarComp d = comp.getCalendar();

			//Get Text Settings --------------------------------------	
			MFont bodyFont = MCSS.getFont(getCSSIdentifier(),MCSS.MFONT_UNSEL);
			int unselectColor = MCSS.getColorPos(getCSSIdentifier(), MCSS.UNSELECT_COLOR);

			this.bodyFont =bodyFont;

			int backgroundColor = MCSS.getColorPos(getCSSIdentifier(), MCSS.BG_COLOR);
			selectColor = MCSS.getColorPos(getCSSIdentifier(), MCSS.SELECT_COLOR);
			arrowColor = MCSS.getColor(getCSSIdentifier(), MCSS.BORDER_COLOR);

			CALENDAR_Year = d.getYear();
			CALENDAR_Month = d.getMonth();
			CALENDAR_Day = d.getDay();

			CALENDAR_Calendar = new MCalendar(CALENDAR_Year, CALENDAR_Month, bodyFont, 
				bodyFont, unselectColor, backgroundColor, width);

			_gid = d.getGroupid();
			_calendarid = d.getCalendarid();

			linkID = Request.getRequest(d.getLaunchrequest(), _gid);

			// Without a launch request the picker keeps no initial selection and FIRE/tap on a day
			// returns null.
			if(linkID!=null) {

				CALENDAR_Selected = CALENDAR_SELECT_YEAR;

				CALENDAR_Calendar.setSelectionColor(selectColor);
				// A positive day places the selection on that date; otherwise the cursor goes to
				// the month's first day, in row 0 at the first day's column.
				if (CALENDAR_Day > 0) {
					updateCalendarSelection();
					_hasDefaultDay = true;
				} else {
					resetCalendarSelection();
				}
			}

			textBound = new MLink(xpos, ypos,width, (bodyFont.getHeight()+2) * 2);
		}

		/// <summary>
		/// Draws only when needsRepaint, returning the y just below the grid or 0 when nothing was
		/// drawn. The highlighted row gets an arrow triangle at each end: with a 12-pixel font,
		/// fHeight is 14 and arrowSize 9, so 7 vertical lines of height 1, 3, … 13 form each
		/// triangle.
		/// </summary>
		public override int draw(Graphics g, int scroll){

			if (needsRepaint){
				//Draw w/ Image--------------------------------------------------------------------
				base.draw(g,scroll);

				//increment global cordinates
				int y = ypos + getBufferY();
				int x = xpos + getBufferX();
				int maxwidth = width-getBufferWidth();
				
				int fHeight=bodyFont.getHeight()+2;
				int arrowSize=fHeight/2+2;

				if (CALENDAR_Selected == CALENDAR_SELECT_YEAR && focused){
					MCSS.fillRect(g, selectColor, x, y-scroll, maxwidth, fHeight);

					int h = y+fHeight/2;

					g.setColor(arrowColor);
					for (int i=0; i<arrowSize-2;i++){
						g.drawLine(x+1+i, h-i-scroll,    x+1+i, h+i-scroll);
						g.drawLine(x+maxwidth-2-i, h-i-scroll, x+maxwidth-2-i, h+i-scroll);
					}
				}
				
				// The anchor centres the text horizontally at x+(maxwidth>>1), top-aligned.
				bodyFont.drawString(g,Convert.ToString(CALENDAR_Year),x+(maxwidth>>1),y+2-scroll, Graphics.TOP | Graphics.HCENTER);

				y+=fHeight;

				if (CALENDAR_Selected == CALENDAR_SELECT_MONTH && focused){
					MCSS.fillRect(g, selectColor, x, y-scroll, maxwidth, fHeight);

					int h = y+fHeight/2;

					g.setColor(arrowColor);
					for (int i=0; i<arrowSize-2;i++){
						g.drawLine(x+1+i, h-i-scroll,    x+1+i, h+i-scroll);
						g.drawLine(x+maxwidth-2-i, h-i-scroll, x+maxwidth-2-i, h+i-scroll);
					}
				}

				bodyFont.drawString(g,MONTH_NAMES[CALENDAR_Month],x+(maxwidth>>1),y+2-scroll, Graphics.TOP | Graphics.HCENTER);
				y+=fHeight;
				// Stored before the grid is painted, in unscrolled coordinates, for getCursor.
				CALENDAR_CalendarTop = y;

				y+= CALENDAR_Calendar.paint(g, xpos, y-scroll);
				return y;
			}
			return 0;
		}

		/// <summary>
		/// Focusable with a launch request, or when its group id is not -1.
		/// </summary>
		public override bool canHaveFocus(){
			return (linkID!=null || _gid !=-1);
		}

		public override Request getRequest(){
			return linkID;
		}

		/// <summary>
		/// Adds the current date to a request of the same group. It skips this component's own
		/// launch request, because keyPressed and pointerPressed already write the parameter there.
		/// </summary>
		public override void fillRequest(Request r) {
			if (r.checkGid(_gid)) {
				if(linkID != r) {
					r.addParam("calendar" + _calendarid + "=" + CALENDAR_Month +
						"/" + CALENDAR_Calendar.getDay() + "/" + CALENDAR_Year);
				}
			}
		}

		public override Request keyPressed(int gameAction, int key){
			if (focused) {
				// FIRE in year or month mode sends day 1 of the shown month; clearAddedParams
				// first drops any parameter left from an earlier send.
				if (gameAction == GenericReaderCanvas.FIRE && linkID != null) {
					switch (CALENDAR_Selected) {
						case CALENDAR_SELECT_YEAR:
						case CALENDAR_SELECT_MONTH:
							linkID.clearAddedParams();
							linkID.addParam("calendar" + _calendarid +"="+CALENDAR_Month+"/1/"+
								CALENDAR_Year);
						return linkID;
						case CALENDAR_SELECT_DAY:
							linkID.clearAddedParams();
							linkID.addParam("calendar" + _calendarid +"="+CALENDAR_Month+"/"+
								CALENDAR_Calendar.getDay()+"/"+CALENDAR_Year);
						return linkID;
					}
				} else if (gameAction == GenericReaderCanvas.LEFT) {
					switch (CALENDAR_Selected) {
						case CALENDAR_SELECT_YEAR:
						// The year stops at 0 going left; going right it has no upper bound here.
						if (CALENDAR_Year > 0) {
							CALENDAR_Year--;
							CALENDAR_Calendar.setYear(CALENDAR_Year);
							resetCalendarSelection();
						}
						break;
						case CALENDAR_SELECT_MONTH:
						if (CALENDAR_Month == 0) {
							CALENDAR_Month = 11;
						} else {
							CALENDAR_Month--;
						}
						CALENDAR_Calendar.setMonth(CALENDAR_Month);
						resetCalendarSelection();
						break;
						case CALENDAR_SELECT_DAY:
						// Moves one column left within the row; in row 0 it stops at the first
						// day's column, so the cursor never lands on an empty leading cell.
						if (CALENDAR_SelectedC > 0) {
							if (CALENDAR_SelectedR > 0 || CALENDAR_SelectedC > CALENDAR_Calendar.getFirstDay()){
								CALENDAR_SelectedC--;
								CALENDAR_Calendar.setSelection(CALENDAR_SelectedR, CALENDAR_SelectedC);
							}
						}
						break;
					}
				} else if (gameAction == GenericReaderCanvas.RIGHT) {
					switch (CALENDAR_Selected) {
						case CALENDAR_SELECT_YEAR:
						CALENDAR_Year++;
						CALENDAR_Calendar.setYear(CALENDAR_Year);
						resetCalendarSelection();
						break;
						case CALENDAR_SELECT_MONTH:
						if (CALENDAR_Month == 11) {
							CALENDAR_Month = 0;
						} else {
							CALENDAR_Month++;
						}
						CALENDAR_Calendar.setMonth(CALENDAR_Month);
						resetCalendarSelection();
						break;
						case CALENDAR_SELECT_DAY:
						// Moves right up to column 6; in the last row it stops at the column
						// returned by getLastDay.
						if (CALENDAR_SelectedC < 6) {
							if (CALENDAR_SelectedR < CALENDAR_Calendar.numberOfRows()-1 
								|| CALENDAR_SelectedC < CALENDAR_Calendar.getLastDay()){
								CALENDAR_SelectedC++;
								CALENDAR_Calendar.setSelection(CALENDAR_SelectedR,
									CALENDAR_SelectedC);
							}
						}
						break;
					}
				}
			}	
			return null;
		}

		/// <summary>
		/// Hit-tests by vertical band: the first row-height is the year row, the second is the
		/// month row, and anything lower is the grid. In the header rows a tap near either edge
		/// steps the value as LEFT/RIGHT do, while a tap elsewhere only selects the row.
		/// </summary>
		public override Request pointerPressed(int x, int y){
			if (canHaveFocus()) {
				int height = bodyFont.getHeight() + 2;
				int arrowSize = height / 2 + 2;
				int ypos = this.ypos + getBufferY();
				int xpos = this.xpos + getBufferX();
				int w = width - getBufferWidth();
											
				if (y < ypos + height) {
					//YEAR SELECTED--------------------------------------------------------------
					CALENDAR_Calendar.unsetSelection();
					CALENDAR_Selected = CALENDAR_SELECT_YEAR;
                    //select the tap
									
					if (x >= xpos && x <= xpos + arrowSize + 5) {				
						if (CALENDAR_Year > 0) {
							CALENDAR_Year--;
							CALENDAR_Calendar.setYear(CALENDAR_Year);
							resetCalendarSelection();
						}
					} else if (x <= xpos + w && x >= this.xpos + w - arrowSize - 5) {
						CALENDAR_Year++;
						CALENDAR_Calendar.setYear(CALENDAR_Year);					
						resetCalendarSelection();
					}
				} else if (y < ypos + height * 2) {
					//MONTH SELECTED--------------------------------------------------------------
					CALENDAR_Calendar.unsetSelection();
					CALENDAR_Selected = CALENDAR_SELECT_MONTH;
										
					if (x >= xpos && x <= xpos + arrowSize) {
						if (CALENDAR_Month == 0) {
							CALENDAR_Month = 11;
						} else {
							CALENDAR_Month--;
						}
						
						CALENDAR_Calendar.setMonth(CALENDAR_Month);
						
						resetCalendarSelection();
					} else if (x <= xpos + w - 2 && x >= this.xpos + w - 2 - arrowSize) {
						if (CALENDAR_Month == 11) {
							CALENDAR_Month = 0;
						} else {
							CALENDAR_Month++;
						}
						
						CALENDAR_Calendar.setMonth(CALENDAR_Month);
						
						resetCalendarSelection();
					}
				} else {
					//DAY SELECTED--------------------------------------------------------------							
					sbyte oC = CALENDAR_SelectedC;
					sbyte oR = CALENDAR_SelectedR;
					CALENDAR_Selected = CALENDAR_SELECT_DAY;
					// Cell size is taken as column width or row height plus 3. For example, with
					// 20-pixel columns a tap 50 pixels right of the content edge gives column
					// 50/23 = 2. The grid is taken to start three row-heights below the top.
					CALENDAR_SelectedC = (sbyte)((x-xpos)/(CALENDAR_Calendar.getColumnWidth(0) + 3));
					CALENDAR_SelectedR = (sbyte)((y-ypos-height*3) / (CALENDAR_Calendar.getRowHeight() + 3));
					CALENDAR_Calendar.setSelection(CALENDAR_SelectedR, CALENDAR_SelectedC);
					
					// A tap on an empty cell yields a day outside 1..getDaysInMonth, so the
					// previous cell is restored and no request is returned.
					int day = CALENDAR_Calendar.getDay();
					if (1 > day || CALENDAR_Calendar.getDaysInMonth() < day) {
						CALENDAR_SelectedC = oC;
						CALENDAR_SelectedR = oR;
						CALENDAR_Calendar.setSelection(oR, oC);
					} else if (linkID != null)
					{
						linkID.clearAddedParams();
						linkID.addParam("calendar" + _calendarid + "=" + CALENDAR_Month + "/" + day + "/" + CALENDAR_Year);
						return linkID;
					}
				} 			
			}
			return null;
		}

		/// <summary>
		/// Puts the cursor on the month's first day (row 0, at its weekday column); it is called
		/// after each year or month change so that an old cell is not carried into the new layout.
		/// </summary>
		private void resetCalendarSelection(){
			CALENDAR_SelectedR = 0;
			CALENDAR_SelectedC = CALENDAR_Calendar.getFirstDay();
		}

		/// <summary>
		/// Rectangle the canvas should focus or scroll to: the whole component for TOUCH; the
		/// header row or the selected grid row while focused; and, when unfocused, either the
		/// selected day row (for UP) or the year row.
		/// </summary>
		public override MLink getCursor(int direction){
						
			MLink cursor = null;
			
			if(direction==TOUCH)
			{
					cursor = new MLink(xpos,ypos,width,height);
			}
			else if (focused){
				
				if (CALENDAR_Selected == CALENDAR_SELECT_YEAR || CALENDAR_Selected == CALENDAR_SELECT_MONTH) {
					cursor =  textBound;
				} else {
					cursor = new MLink(xpos, CALENDAR_Calendar.getSelectionTop() + CALENDAR_CalendarTop, width, CALENDAR_Calendar.getRowHeight());					
				}
			} else {
				// UP, entering from below, targets the selected day row; selection is set
				// only to measure it and then cleared.
				if (direction==GenericReaderCanvas.UP) {
					CALENDAR_Calendar.setSelection(CALENDAR_SelectedR,CALENDAR_SelectedC);
					cursor = new MLink(xpos, CALENDAR_Calendar.getSelectionTop() + CALENDAR_CalendarTop, width,CALENDAR_Calendar.getRowHeight());
					CALENDAR_Calendar.unsetSelection();

				} else {
					cursor = new MLink(xpos,ypos,width,bodyFont.getHeight()+2);
				}
			}
			return cursor;
		}

		/// <summary>
		/// The returned flag is true when unfocused, at the bottom of the grid, and in year or
		/// month mode unless a default day is shown. Focused calls also step from year to month to
		/// day, and then down the grid rows.
		/// </summary>
		public override bool scrollDownToNextLink(){
			bool scroll = false;
			
			if (focused){
				switch (CALENDAR_Selected) {
					case CALENDAR_SELECT_YEAR:
						if (!_hasDefaultDay) {
							scroll = true;
						}	
						CALENDAR_Selected = CALENDAR_SELECT_MONTH;
						textBound = new MLink(xpos, ypos+bodyFont.getHeight()+2,width, bodyFont.getHeight()+2);
					break;
					case CALENDAR_SELECT_MONTH:
						if (!_hasDefaultDay) {
							scroll = true;
						}	
						CALENDAR_Selected = CALENDAR_SELECT_DAY;
						CALENDAR_Calendar.setSelection(CALENDAR_SelectedR, CALENDAR_SelectedC);
					break;
					case CALENDAR_SELECT_DAY:
						if (_hasDefaultDay) {
							_hasDefaultDay = false;
							scroll = true;
						} else {
							int rows = CALENDAR_Calendar.numberOfRows();
							// Rows before the last two always step down. The row before last steps
							// down too, clamping the column to getLastDay when the column lies
							// beyond it.
							if (CALENDAR_SelectedR < rows - 2) {
								CALENDAR_SelectedR++;
							} else if (CALENDAR_SelectedR < rows - 1) {
								if (CALENDAR_SelectedC <= CALENDAR_Calendar.getLastDay()) {
									CALENDAR_SelectedR++;
								} else if (CALENDAR_SelectedC > CALENDAR_Calendar.getLastDay()) {
									CALENDAR_SelectedR++;
									CALENDAR_SelectedC = CALENDAR_Calendar.getLastDay();
								}
							} else {
								CALENDAR_Calendar.unsetSelection();
								scroll = true;
							}
							CALENDAR_Calendar.setSelection(CALENDAR_SelectedR, CALENDAR_SelectedC);
						}
					break;
				}		
			} else {
				scroll = true;
			}

			return scroll;
    	}
		
		/// <summary>
		/// Mirror of the downward walk: day rows step up to the first row, then to month, then to
		/// year, where it returns true. Moving into row 0 keeps the column only if it is at or past
		/// the first day; otherwise the column snaps to getFirstDay.
		/// </summary>
		public override bool scrollUpToNextLink(){			
			bool scroll = false;
			
			if (focused){
				switch (CALENDAR_Selected) {
					case CALENDAR_SELECT_YEAR:
						scroll = true;
					break;
					case CALENDAR_SELECT_MONTH:
						CALENDAR_Selected = CALENDAR_SELECT_YEAR;
						textBound = new MLink(xpos, ypos,width, bodyFont.getHeight()+2);
					break;
					case CALENDAR_SELECT_DAY:
						if (CALENDAR_SelectedR > 0 && (CALENDAR_SelectedR > 1 || CALENDAR_SelectedC >= CALENDAR_Calendar.getFirstDay())){
							CALENDAR_SelectedR--;
							CALENDAR_Calendar.setSelection(CALENDAR_SelectedR, CALENDAR_SelectedC);
						} else if (CALENDAR_SelectedC < CALENDAR_Calendar.getFirstDay()) {
							CALENDAR_SelectedR--;
							CALENDAR_SelectedC = CALENDAR_Calendar.getFirstDay();
							CALENDAR_Calendar.setSelection(CALENDAR_SelectedR, CALENDAR_SelectedC);
						} else {
							CALENDAR_Selected = CALENDAR_SELECT_MONTH;
							CALENDAR_Calendar.unsetSelection();
							textBound = new MLink(xpos, ypos+bodyFont.getHeight()+2,width,
								bodyFont.getHeight()+2);
						}
					break;
				}		
			} else {
				scroll = true;
			}
			
			return scroll;
			
		}

		public override void removeFocus(){
			focused = false;
			CALENDAR_Calendar.unsetSelection();
		}
			
		/// <summary>
		/// Picks the mode from where the previous cursor rectangle overlaps this component
		/// vertically: the year band, the month band or a grid row. In a grid row the first cell
		/// holding a day becomes selected (getFirstDay for row 0, column 0 otherwise). A null prev
		/// leaves the previous mode unchanged.
		/// </summary>
		public override void setFocus(MLink prev){
            int height = bodyFont.getHeight() + 2;
			int ypos = this.ypos + getBufferY();			
			focused = true;	

			if (prev != null) {
				if (prev.y + prev.h >= ypos && prev.y < ypos+height) {
					CALENDAR_Selected = CALENDAR_SELECT_YEAR;

				} else if (prev.y + prev.h >= ypos+height && prev.y < ypos+height*2 ) {
					CALENDAR_Selected = CALENDAR_SELECT_MONTH;
					return;

				} else {
					CALENDAR_Selected = CALENDAR_SELECT_DAY;
					int sy = ypos + height * 3;
					for (sbyte i = 0; i < CALENDAR_Calendar.numberOfRows(); i++) {
						if (prev.y + prev.h >= sy && prev.y < sy+CALENDAR_Calendar.getRowHeight()) {
							CALENDAR_SelectedR = i;
							if (i == 0) {
								CALENDAR_SelectedC = CALENDAR_Calendar.getFirstDay();
							} else {
								CALENDAR_SelectedC = 0;
							}
							CALENDAR_Calendar.setSelection(CALENDAR_SelectedR,CALENDAR_SelectedC);
							return;
						}
						sy += CALENDAR_Calendar.getRowHeight()+3;
					}
				}
			}
		}

		/// <summary>
		/// Lets MCalendar place the stored date and reads back its row and column; called only when
		/// the message gives a positive day.
		/// </summary>
		private void updateCalendarSelection() {
			CALENDAR_Calendar.setYear(CALENDAR_Year);
			CALENDAR_Calendar.setMonth(CALENDAR_Month);
			CALENDAR_Calendar.setDay(CALENDAR_Day);
			CALENDAR_SelectedR = (sbyte)CALENDAR_Calendar.getSelectedRow();	
			CALENDAR_SelectedC = (sbyte)CALENDAR_Calendar.getSelectedColumn();	
		}

		public override void printInfo(){
		}
 	}
}
