/*
 * Table component that builds an MTable from a DataInputStream. It can take focus to pick a row
 * and returns a Request carrying that row. When its delay is not negative, tick counts up to the
 * delay and asks MIDLET.sendTableCompUpdate for fresh data; callBack then writes the returned rows
 * into the table and restarts the count. The chosen row lives in selectedRow and is copied into
 * the table by setFocus, the scroll methods and getCursor.
 */
namespace Sybevo.EVLADEX.GenericReader
{
    using System;
    using Sybevo.EVLADEX.Burro;
    using Sybevo.EVLADEX.Jci;

    public class TableComp2 : Component
    {
        private const sbyte HEADER = 1;
        private const sbyte ROW = 2;
        private const sbyte SUBHEADER = 3;
        private const sbyte DONE = -1;
        private MTable table;
        private sbyte selectedRow;
        private Request linkID;
        /// <summary>
        /// Ticks between update requests; a negative value turns polling off, because canTick
        /// returns false.
        /// </summary>
        private short _delayFactor;
        /// <summary>
        /// Counts ticks toward _delayFactor; setting it to -999 holds off the next request for 999
        /// more ticks than the delay.
        /// </summary>
        private short _tickCount;

        /// <summary>
        /// Fields are read in a fixed order that must match the sender: row count, column count,
        /// the index of the column given width -1, border flag, delay, header count, then the
        /// optional header style position and headers. After that come a color position and one
        /// string per column for each row, an alignment byte for each column, and finally the
        /// Request.
        /// </summary>
        public TableComp2(DataInputStream dis)
            : base(dis)
        {
            MFont headerFont, font;
            font = MCSS.getFont(id, cid, 2);
            headerFont = MCSS.getFont(id, cid, 1);
            int selectedColor = MCSS.getColorPos(id, cid, 5);
            int gridColor = MCSS.getColor(id, cid, 4);
            // Negative counts are clamped to 0 so the arrays and loops below stay empty instead of
            // failing.
            int rows = Math.Max((int)dis.readByte(), 0);
            int cols = Math.Max((int)dis.readByte(), 0);
            int noGrid = dis.readByte();
            bool border = dis.readBoolean();
            int delay = dis.readShort();
            if (delay < 0)
            {
                _delayFactor = (short)delay;
            }
            else
            {
                // Seconds become ticks: a delay of 3 gives 3 * 1000 / MILLIS_PER_TICK.
                _delayFactor = (short)(delay * 1000 / GenericReaderCanvas.MILLIS_PER_TICK);
            }
            _tickCount = 0;

            int[] cellWidth = new int[cols];
            int headerRows = dis.readByte();
            // A header count of -1 means no header block follows, so no style position is read.
            if (headerRows != DONE)
            {
                table = new MTable(rows, cols, font,
                                   bgcolor, 4, width - 2);
                // Other negative counts give an empty array, and the loop reads no headers.
                string[] headers = new string[Math.Max(headerRows, 0)];
                int whPos = dis.readInt();
                MFont whFont = MCSS.getFont(-99, whPos, 2);
                for (int i = 0; i < headerRows; i++)
                {
                    headers[i] = dis.readUTF();
                    // Headers beyond the column count are still read to keep the stream aligned,
                    // but they do not set a column width.
                    if (i < cols)
                    {
                        cellWidth[i] = whFont.stringWidth(headers[i]);
                    }
                }
                table.setHeader(whFont, MCSS.getColorPos(-99, whPos, 6),
                                headers);
            }
            else
            {
                table = new MTable(rows, cols, font,
                                   bgcolor, 4,
                                   border ? width -2 : width);
            }

            if (border)
            {
                table.useGrid(gridColor);
            }

            for (int r = 0; r < rows; r++)
            {
                int pos = dis.readInt();
                table.setRowColor(r, MCSS.getColorPos(-99, pos, 3));
                for (int c = 0; c < cols; c++)
                {
                    string str = dis.readUTF();
                    table.set(r, c, str);
                    // Each column ends up as wide as its widest string, header included.
                    cellWidth[c] = Math.Max(cellWidth[c], font.stringWidth(str));
                }
            }
            for (int i = 0; i < cols; i++)
            {
                // Only the column whose index matches the byte read earlier gets width -1; if that
                // byte matches no column, every column uses its measured width.
                if (i == noGrid)
                {
                    table.setColumnWidth(i, -1);
                }
                else
                {
                    table.setColumnWidth(i, cellWidth[i]);
                }
                table.setColumnAlignment(i, dis.readByte());
            }

            linkID = new Request(dis);
            // A Request whose page is -1 stands for no link; the table then cannot take focus and
            // gets no selection styling.
            if (linkID.page == DONE)
            {
                linkID = null;
            }

            if (linkID != null)
            {
                selectedRow = 0;
                table.setSelectionColor(selectedColor);
                table.setSelectionFont(headerFont);
            }
        }

        public override int draw(Graphics g, int scroll)
        {
            int nextY = ypos;
            MCSS.fillRect(g, bgcolor, xpos, ypos - scroll, width, height - 1);
            // Returns the next free y: ypos plus the painted table height.
            nextY += table.paint(g, xpos, nextY - scroll);
            return nextY;
        }

        public override bool canHaveFocus()
        {
            return (linkID != null);
        }

        public override Request keyPressed(int gameAction, int key)
        {
            if (focused && gameAction == FIRE)
            {
                // Clearing first keeps row ids from piling up across repeated presses on the same
                // Request.
                linkID.clearAddedParams();
                linkID.addId(selectedRow);
                return linkID;
            }
            return null;
        }

        public override MLink getCursor()
        {
            MLink link;
            // When the table is not focused, the selection is set only long enough to measure its
            // top, then removed so no highlight stays on screen.
            if (!focused)
            {
                table.setSelection(selectedRow, -2);
                link = new MLink(xpos, ypos + table.getSelectionTop(),
                     width, table.getRowHeight());
                table.unsetSelection();
            }
            else
            {
                link = new MLink(xpos, ypos + table.getSelectionTop(),
                     width, table.getRowHeight());
            }
            return link;
        }

        public override bool scrollDownToNextLink()
        {
            bool ret = true;
            // Returns false when the selection moved inside the table and true when the caller
            // should move on; with 3 rows and row 2 selected, moving down returns true.
            if (focused && selectedRow < table.numberOfRows() - 1)
            {
                selectedRow++;
                table.setSelection(selectedRow, -2);
                ret = false;
            }
            return ret;
        }

        public override bool scrollUpToNextLink()
        {
            bool ret = true;
            if (focused && selectedRow > 0)
            {
                selectedRow--;
                table.setSelection(selectedRow, -2);
                ret = false;
            }
            return ret;
        }

        public override void removeFocus()
        {
            focused = false;
            table.unsetSelection();
        }

        public override void setFocus(MLink prev)
        {
            focused = true;
            table.setSelection(selectedRow, -2);
        }

        public override bool hasCompData()
        {
            // Row 0 is the starting selection, so only a different row is worth saving.
            return (selectedRow != 0);
        }

        public override object getCompData()
        {
            return selectedRow;
        }

        public override void setCompData(object s)
        {
            // Convert.ToSByte throws OverflowException for values outside -128 to 127.
            selectedRow = System.Convert.ToSByte(s);
        }

        public override bool canTick()
        {
            return (_delayFactor >= 0);
        }

        public override bool tick(GenericReaderCanvas c, int scroll)
        {
            _tickCount++;
            if (_tickCount >= _delayFactor)
            {
                // A true result parks the counter at -999; otherwise polling restarts from 0, and
                // callBack also resets it when data arrives.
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
            // Setting the counter to the delay makes the next tick send a request at once, since
            // tick increments before it compares.
            _tickCount = _delayFactor;
        }

        public override void pause()
        {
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

        public override void callBack(DataInputStream dis)
        {
            sbyte rowID;
            // Records repeat until a row id of -1; each one holds a color position followed by one
            // string per column.
            while ((rowID = dis.readByte()) != DONE)
            {
                int pos = dis.readInt();
                // Rows out of range are still read in full so the next record starts at the right
                // place.
                bool inRange = rowID >= 0 && rowID < table.numberOfRows();
                if (inRange)
                {
                    // A negative position falls back to this component's cid.
                    table.setRowColor(rowID, MCSS.getColorPos(-99, pos<0?cid:pos, 3));
                }
                for (int i = 0; i < table.numberOfColumns(); i++)
                {
                    string str = dis.readUTF();
                    if (inRange)
                    {
                        table.set(rowID, i, str);
                    }
                }
            }
            _tickCount = 0;
        }
    }
}
