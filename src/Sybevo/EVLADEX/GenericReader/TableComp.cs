/*
 * Shows a server-described grid of text rows as a page component, lets the user pick a row by keys
 * or touch, and can poll the server for fresh cell contents. The constructor copies the incoming
 * table description into an MTable and sizes its columns. It sets up row selection only when a
 * fire request exists. The focus, cursor and scroll methods all move selectedRow and mirror it
 * into the table's selection, and keyPressed or pointerPressed send that row index as the request
 * id. tick counts toward _delayFactor and asks MIDLET to send an update, and callBack applies the
 * reply and restarts the count.
 */
using System;

using Sybevo.EVLADEX.Burro;

namespace Sybevo.EVLADEX.GenericReader
{
	public class TableComp : Component
	{
		private Sybevo.EVLADEX.Burro.MTable table;
		/// <summary>
		/// Index of the chosen row. It starts at 0, is sent as the request id, and also serves as
		/// the component's saved data.
		/// </summary>
		private sbyte selectedRow;
		/// <summary>
		/// Request fired for a chosen row. Null means the table only displays and can't take focus.
		/// </summary>
		private Request linkID = null;
		private int _delayFactor;		// tenth of seconds
		/// <summary>
		/// Ticks since the last update request. The value -999 parks it far below any delay, so the
		/// next request needs at least 999 more ticks.
		/// </summary>
		private int _tickCount;

		public TableComp(com.sybevo.protocol.IncomingMsgComponent comp)
			: base(comp)
		{
			com.sybevo.protocol.IncomingMsgTableComp tcomp = comp.getTable();
			MFont font = MCSS.getFont(getCSSIdentifier(), MCSS.MFONT_UNSEL);

			int delay = tcomp.getDelay();
			if (delay < 0)
			{
				// A negative delay is kept as it is and turns polling off through canTick.
				_delayFactor = delay;
			}
			else
			{
				// Converts the delay into tenth-second ticks. For example, a delay of 3 gives
				// (3*1000)/100 = 30 ticks.
				_delayFactor = (delay * 1000) / GenericReaderCanvas.MILLIS_PER_TICK;
			}
			int rows = tcomp.getNumrows();
			int cols = tcomp.getNumcolumns();
			_tickCount = 0;
			// Each column's width starts at its header text width and grows to fit its widest body
			// cell.
			int[] minWidth = new int[cols];
			table = new MTable(rows, cols, font, bgcolor, Graphics.LEFT, width - 2);

			// If there is a header (the name is not null), use it
			if (tcomp.getHeadertext() != null)
			{
				MFont headerFont = MCSS.getFont(tcomp.getHeadercid(), MCSS.MFONT_UNSEL);
				table.setHeader(headerFont, MCSS.getColorPos(tcomp.getHeadercid(), MCSS.UNSELECT_COLOR), tcomp.getHeadertext());
				// The header text holds one entry per column, so it needs at least cols entries.
				for (int x = 0; x < minWidth.Length; ++x)
				{
					minWidth[x] = headerFont.stringWidth(tcomp.getHeadertext()[x]);
				}
			}

			if (tcomp.getUsesgrid())
			{
				table.useGrid(MCSS.getColor(getCSSIdentifier(), MCSS.BORDER_COLOR));
			}
			for (int row = 0; row < rows; ++row)
			{
				table.setRowColor(row, MCSS.getColorPos(tcomp.getRowcolor()[row], MCSS.BG_COLOR));
				for (int col = 0; col < cols; ++col)
				{
					// Body text is row-major: with 3 columns, row 1 column 2 is entry 1*3+2 = 5.
					String t = tcomp.getBodytext()[row * cols + col];
					table.set(row, col, t);
					minWidth[col] = System.Math.Max(minWidth[col], font.stringWidth(t));
				}
			}
			for (int col = 0; col < cols; ++col)
			{
				if (col == tcomp.getExtraspace()) // special case to make the grid right
				{
					table.setColumnWidth(col, MTable.EXTRA_SPACE);
				}
				else
				{
					table.setColumnWidth(col, minWidth[col]);
				}
				table.setColumnAlignment(col, (sbyte)tcomp.getRowalignment()[col]);
			}
			linkID = Request.getRequest(tcomp.getFirerequest(), -1);
			// Only a non-null request enables the selection colors, focus and firing.
			if (linkID != null)
			{
				selectedRow = 0;
				table.setSelectionColor(MCSS.getColorPos(getCSSIdentifier(), MCSS.SELECT_COLOR));
				table.setSelectionFont(MCSS.getFont(getCSSIdentifier(), MCSS.MFONT_SEL));
			}

			// Layout runs after every cell text and column width above has been set.
			table.layout();
		}

		public override int draw(Sybevo.EVLADEX.Burro.Graphics g, int scroll)
		{
			int y = ypos;
			// Clears the component's area, one pixel short of its height, before painting. The
			// value returned is ypos plus the height that table.paint reports.
			MCSS.fillRect(g, bgcolor, xpos, ypos - scroll, width, height - 1);
			y += table.paint(g, xpos, y - scroll);
			needsRepaint = false;
			return y;
		}

		public override bool canHaveFocus()
		{
			return linkID != null;
		}

		public override Request keyPressed(int gameAction, int key)
		{
			// FIRE fires the link. Focus is only possible when linkID is non-null, so
			// dereferencing it here relies on focused staying false otherwise.
			if (focused && gameAction == GenericReaderCanvas.FIRE)
			{
				linkID.clearAddedParams();
				linkID.addId(selectedRow);
				return linkID;
			}
			return null;
		}

		public override Request pointerPressed(int x, int y)
		{
			if (canHaveFocus())
			{
				// The component's top in buffer coordinates. The header adds 2 padding plus 1
				// line, and each row adds 2 padding plus 1 grid line when the grid is on. For
				// example, a header of 10 and grid rows of 12 give 13 and 15, so a tap 44 below
				// the top lands in row (44-13)/15 = 2.
				int i = ypos + getBufferY();
				int headerHeight = table.getHeaderHeight() + 2 + 1;
				int rowHeight = table.getRowHeight() + 2 + (table.usesGrid() ? 1 : 0);
				// A tap on the header or below the last row picks no row.
				if (y < i + headerHeight || (y - (i + headerHeight)) / rowHeight >= table.numberOfRows())
				{
					return null;
				}
				selectedRow = (sbyte)((y - (i + headerHeight)) / rowHeight); // row pressed
				table.setSelection(selectedRow, MTable.SELECT_ENTIRE_ROW);
				linkID.clearAddedParams();
				linkID.addId(selectedRow);
				return linkID;
			}
			return null;
		}

		public override Sybevo.EVLADEX.Burro.MLink getCursor(int direction)
		{
			Sybevo.EVLADEX.Burro.MLink r;
			if (direction == TOUCH)
			{
				r = new Sybevo.EVLADEX.Burro.MLink(xpos, ypos, width, height);
			}
			else if (focused)
			{
				r = new Sybevo.EVLADEX.Burro.MLink(xpos, ypos + table.getSelectionTop(), width, table.getRowHeight());
			}
			else if (direction == GenericReaderCanvas.UP)
			{
				// Entering from below (UP) selects the last row, and entering from above
				// (DOWN) selects the first. The selection is set only to measure its top
				// and is cleared straight away.
				selectedRow = (sbyte)(table.numberOfRows() - 1);
				table.setSelection(selectedRow, MTable.SELECT_ENTIRE_ROW);
				r = new Sybevo.EVLADEX.Burro.MLink(xpos, ypos + table.getSelectionTop(), width, table.getRowHeight());
				table.unsetSelection();
			}
			else if (direction == GenericReaderCanvas.DOWN)
			{
				selectedRow = 0;
				table.setSelection(selectedRow, MTable.SELECT_ENTIRE_ROW);
				r = new Sybevo.EVLADEX.Burro.MLink(xpos, ypos + table.getSelectionTop(), width, table.getRowHeight());
				table.unsetSelection();
			}
			else if (direction == GenericReaderCanvas.LEFT || direction == GenericReaderCanvas.RIGHT)
			{
				r = new Sybevo.EVLADEX.Burro.MLink(xpos, ypos, width, height);
			}
			else
			{
				table.setSelection(selectedRow, MTable.SELECT_ENTIRE_ROW);
				r = new Sybevo.EVLADEX.Burro.MLink(xpos, ypos + table.getSelectionTop(), width, table.getRowHeight());
				table.unsetSelection();
			}
			return r;
		}

		public override bool scrollDownToNextLink()
		{
			bool result = true;
			// Returns false when the move stays inside the table. It returns true, letting the
			// caller leave, when the table is unfocused or already on its last row.
			if (focused && selectedRow < table.numberOfRows() - 1)
			{
				selectedRow++;
				table.setSelection(selectedRow, MTable.SELECT_ENTIRE_ROW);
				result = false;
			}
			return result;
		}

		public override bool scrollUpToNextLink()
		{
			bool result = true;
			// Works like scrollDownToNextLink: it returns false while a row above exists, and true
			// at row 0 or without focus.
			if (focused && selectedRow > 0)
			{
				selectedRow--;
				table.setSelection(selectedRow, MTable.SELECT_ENTIRE_ROW);
				result = false;
			}
			return result;
		}

		public override void removeFocus()
		{
			focused = false;
			table.unsetSelection();
		}

		public override void setFocus(Sybevo.EVLADEX.Burro.MLink prev)
		{
			focused = true;
			if (prev != null)
			{
				// Picks the first row whose span overlaps the previous cursor rectangle, using the
				// same 3-pixel padding as pointerPressed. With no overlap or no prev, the earlier
				// selectedRow stays.
				int y = ypos + table.getHeaderHeight() + 3;
				for (sbyte row = 0; row < table.numberOfRows(); row++)
				{
					if (prev.y + prev.h >= y && prev.y < y + table.getRowHeight())
					{
						selectedRow = row;
						break;
					}
					y += table.getRowHeight() + 3;
				}
			}
			table.setSelection(selectedRow, MTable.SELECT_ENTIRE_ROW);
		}

		public override bool hasCompData()
		{
			// Row 0 counts as no data, so only a move off the first row is reported.
			return selectedRow != 0;
		}

		public override System.Object getCompData()
		{
			return selectedRow;
		}

		public override void setCompData(System.Object s)
		{
			// The unboxing needs the object to hold a sbyte, which is what getCompData returns.
			selectedRow = (sbyte)s;
		}

		public override bool canTick()
		{
			// Polling is off only for a negative delay. A delay of 0 makes every tick send.
			return (_delayFactor >= 0);
		}

		public override bool tick(int scroll)
		{
			_tickCount++;
			// A successful send parks the count at -999 until callBack resets it. A failed send
			// restarts the count at 0, so the retry waits a full delay.
			if (_tickCount >= _delayFactor)
			{
                if (MIDLET.sendTableCompUpdate(this))
                {
					_tickCount = -999;
				}
				else
				{
					_tickCount = 0;
				}
			}
			return false;
		}

		public override void resume()
		{
			// Setting the count to the delay makes the very next tick send at once.
			_tickCount = _delayFactor;
		}

		public override void pause()
		{
			// Parks the count in the same way as a successful send, which holds back the next
			// request.
			_tickCount = -999;
		}

		public override void shutDown()
		{
			_tickCount = -999;
		}


        public int getNumRows()
        {
            return table.numberOfRows();
        }

        public int getNumCols()
        {
            return table.numberOfColumns();
        }

        public override void callBack(com.sybevo.protocol.IncomingMsgResponseUpdate up)
        {
            // manage all the updates for cells
            com.sybevo.protocol.IncomingMsgUpdateTable updt = up.getTable();
            // row : which rows need to be updated (index start at 0)
            sbyte[] row = updt.getRownum();

            // Entry i of the update fills table row row[i]. Its cells are read from position
            // i*columns in the items array, not from the row number.
            for (int i = 0; i < row.Length; i++)
            {
                // Changing CSS color table for the row :
                int css_num = updt.getRowcid()[i];
                // Only a positive style id changes the row color; 0 or less keeps the current
                // color.
                if (css_num > 0)
                {
                    table.setRowColor(row[i], MCSS.getColorPos(css_num,
                            MCSS.BG_COLOR));
                }
                // Set the text of the new row
                for (int j = 0; j < table.numberOfColumns(); ++j)
                {
                    table.set(row[i], j, updt
                            .getTableitems()[(i * table.numberOfColumns())
                            + j]);
                }
            }
            // Restarts the polling count, which the send may have parked at -999.
            _tickCount = 0;
        }
        public override void printInfo()
        {
        }
	}
}
