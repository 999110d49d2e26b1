using System;
using System.Drawing;
using System.IO;
using com.sybevo.protocol;
using Sybevo.EVLADEX.Burro;
using Sybevo.EVLADEX.GenericReader;
using Xunit;
using Graphics = Sybevo.EVLADEX.Burro.Graphics;

namespace GenericReader.Tests
{
    /// <summary>
    /// Table, ticker, canvas, calendar, check box, tab bar and the refresh event, each on a page the
    /// phone is sent, driven with keys and taps, with what the phone sends read back; then the rules
    /// they rest on (MTable layout, MCalendar dates, the ticker's update types).
    /// </summary>
    [Collection("window")]
    public class FormAndUpdateTests
    {
        const int Fire = GenericReaderCanvas.FIRE, Down = GenericReaderCanvas.DOWN, Left = GenericReaderCanvas.LEFT, Right = GenericReaderCanvas.RIGHT;

        /// <summary>The canvas's width: a page as wide gets no footer of its own and is not centred.</summary>
        const int Width = 248;

        public FormAndUpdateTests()
        {
            // Every test starts from the same font sizes, so the heights read from MFont and MCSS,
            // and the tap positions built on them, match what the page lays out.
            MFont.setFontSize(10, 12, 15);
        }

        static Msg Comp(int id, int y, int h, int tag, Msg sub)
        {
            // Every component is 240 wide; y and h are the only geometry that varies.
            return new Msg(10).Int(1, id).Short(4, y).Short(5, 240).Short(6, h).List(tag, sub);
        }

        static Msg PageMsg(int id, params Msg[] comps)
        {
            return new Msg(8).Int(1, id).Short(4, Width).Short(5, 320).List(11, comps);
        }

        static Msg Link(int page, string param)
        {
            return new Msg(9).SInt(1, page).Str(3, param);
        }

        static Msg Text(int id, int y, string text, int gid, Msg link)
        {
            return Comp(id, y, 20, 23, new Msg(24).Str(2, text).Byte(3, gid).List(4, link));
        }

        static Msg Table(int delay)
        {
            return new Msg(23).Byte(1, 3).Byte(2, 2).Byte(3, 0).Bool(4, true).Short(5, delay)
                .Strs(7, "Name", "Score").Strs(8, "Ann", "12", "Bob", "7", "Cy", "30")
                .Ints(9, 0, 0, 0).Bytes(10, new byte[] { 4, 8 }).List(11, Link(9, "from=table"));
        }

        static Msg Calendar(int day)
        {
            return Comp(401, 30, 170, 12, new Msg(11).Short(1, 2024).Byte(2, 1).Byte(3, day)
                .List(4, Link(9, "from=calendar")).Byte(5, 4).Byte(6, 3));
        }

        static Msg Check(int id, int y, int style, int behavior)
        {
            return Comp(id, y, 20, 14, new Msg(14).Str(2, "c" + id).Byte(4, style).Byte(5, 5).Byte(6, behavior));
        }

        static void Keys(Phone phone, params int[] keys)
        {
            foreach (int k in keys)
                phone.canvas.keyPressed(k);
        }

        static void Tap(Phone phone, int x, int y)
        {
            phone.canvas.pointerPressed(x, y);
            phone.canvas.pointerReleased(x, y);
        }

        /// <summary>The next page request the phone sent, skipping update requests.</summary>
        static Fields NextPage(Phone phone)
        {
            Fields f;
            // Only messages of type 4 are returned; every other message is read and dropped.
            while ((f = new Fields(phone.next())).getMessageType() != 4) { }
            return f;
        }

        [Fact]
        public void TableAsksForItsRowsTakesTheUpdateAndSendsTheSelectedRow()
        {
            using (Phone phone = new Phone())
            {
                Msg page = PageMsg(1, Comp(101, 30, 100, 22, Table(1)));
                phone.receive(page);

                OutgoingMsgRequestUpdate ask = OutgoingMessageFactory.mk_RequestUpdate();
                ask.setId(101);
                OutgoingMsgUpdateTable size = OutgoingMessageFactory.mk_UpdateTable();
                size.setNumofrows(3);
                size.setNumofcols(2);
                ask.setTable(size);
                Assert.Equal(ask.getMessage(), phone.next());

                // Only row 1 is replaced; rows 0 and 2 keep their values.
                phone.receive(new Msg(33).Int(1, 101).List(3, new Msg(35).Bytes(1, new byte[] { 1 }).Ints(2, 0).Strs(3, "Bob (new)", "99")));
                MTable table = (MTable)Phone.get(phone.canvas.showing.getLinks()[0], "table");
                Assert.Equal(new[] { "Ann", "12", "Bob (new)", "99", "Cy", "30" }, table.getValues());

                Keys(phone, Down, Fire);
                Fields request = NextPage(phone);
                Assert.Equal(9, request.at(1));
                // Row indices go out zigzag coded, so row 1 is sent as 2 and row 2 as 4.
                Assert.Equal(2, request.at(2)); // row 1, zigzag coded
                Assert.Equal("from=table", request.at(3));

                // taps on the header and below the last row pick no row; one on the last row does
                phone.receive(page);
                // The table's top is its component's y plus the header and 3; each row then takes
                // its height plus 3.
                int top = 30 + table.getHeaderHeight() + 3, row = table.getRowHeight() + 3;
                Tap(phone, 50, 31);
                Tap(phone, 50, top + 3 * row + 1);
                Tap(phone, 50, top + 2 * row + 1);
                Assert.Equal(4, NextPage(phone).at(2));
            }
        }

        [Fact]
        public void TickerAsksForNewTextAndAppendsIt()
        {
            using (Phone phone = new Phone())
            {
                // the second ticker moves every 50 ms, a step of its own each time
                phone.receive(PageMsg(2, Comp(201, 30, 20, 24, new Msg(25).Str(2, "ab").Short(3, 100).Byte(4, 2).Byte(5, 1)),
                    Comp(202, 60, 20, 24, new Msg(25).Str(2, "fast").Short(3, 50).Byte(4, 2).Byte(5, -1))));

                OutgoingMsgRequestUpdate ask = OutgoingMessageFactory.mk_RequestUpdate();
                ask.setId(201);
                // Only ticker 201 has its update request checked as the first message.
                Assert.Equal(ask.getMessage(), phone.next());

                phone.receive(new Msg(33).Int(1, 201).List(2, new Msg(34).Byte(1, 4).Str(2, "cd")));
                MString text = (MString)Phone.get(((Component[])Phone.get(phone.canvas.showing, "items"))[0], "_text");
                // The length is the sum of both widths, so update type 4 appends "cd" instead of
                // replacing "ab".
                Assert.Equal(new MString(201, "ab", int.MaxValue).getLength() + new MString(201, "cd", int.MaxValue).getLength(), text.getLength());
            }
        }

        [Fact]
        public void CanvasAsksForItsItemsAndDrawsThemWhereEachReplyPutsThem()
        {
            // A fresh version gives this run its own image cache directory, which the finally
            // block removes.
            string version = "canvas" + Guid.NewGuid().ToString("N");
            try
            {
                using (Phone phone = new Phone())
                {
                    // the setup brings the image caches; the style sheet it then asks for is not needed
                    phone.receive(new Msg(1).Int(1, 3).Str(4, version).Int(10, 1000000));
                    // The style-sheet request is read and dropped.
                    phone.next();
                    phone.receive(PageMsg(3, Comp(301, 30, 150, 13, new Msg(12).Short(1, 1).Short(2, 100).Short(3, 120)
                        .List(5, new Msg(13).Int(1, 310).Short(2, 8)))));

                    OutgoingMsgImage image = OutgoingMessageFactory.mk_Image();
                    image.setImageid(310);
                    image.setParam1(8);
                    image.setParam2(8);
                    OutgoingMsgSecondPass pass = OutgoingMessageFactory.mk_SecondPass();
                    pass.setImages(new System.Collections.ArrayList { image });
                    pass.setPageid(3);
                    Assert.Equal(pass.getMessage(), phone.next());
                    phone.receive(new Msg(31, true).Int(1, 310).Int(2, 8).Int(3, 8).Bytes(4, RedSquare()).Bool(6, true));

                    OutgoingMsgRequestUpdate ask = OutgoingMessageFactory.mk_RequestUpdate();
                    ask.setId(301);
                    OutgoingMsgUpdateCanvas items = OutgoingMessageFactory.mk_UpdateCanvas();
                    items.setIds(new[] { 310 });
                    items.setRatiox(100);
                    items.setRatioy(120);
                    ask.setCanvas(items);
                    // The canvas asks for its items only after the image has arrived, and it
                    // repeats the 100 and 120 ratios from its own message.
                    Assert.Equal(ask.getMessage(), phone.next());

                    phone.receive(Move(40, 30));
                    // Canvas items are placed relative to the component, so y 30 in the reply is
                    // drawn at 30 + 30 = 60.
                    Assert.True(RedAt(phone, 40, 60));
                    phone.receive(Move(100, 100));
                    Assert.True(RedAt(phone, 100, 130));
                    // The item is moved, not copied: its old place shows no red any more.
                    Assert.False(RedAt(phone, 40, 60));
                }
            }
            finally
            {
                // The cache sits beside the assembly. It is deleted recursively even if the test
                // fails.
                Directory.Delete(Path.Combine(Path.GetDirectoryName(typeof(Page).Assembly.Location), "cache_reader_" + version), true);
            }
        }

        static Msg Move(int x, int y)
        {
            return new Msg(33).Int(1, 301).List(5, new Msg(37).List(1, new Msg(38).Int(1, 310).Short(2, x).Short(3, y)));
        }

        static byte[] RedSquare()
        {
            using (Bitmap b = new Bitmap(8, 8))
            using (MemoryStream png = new MemoryStream())
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b))
                    g.Clear(Color.Red);
                b.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                return png.ToArray();
            }
        }

        static bool RedAt(Phone phone, int x, int y)
        {
            using (Bitmap b = new Bitmap(240, 320))
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b))
                    lock (phone.canvas.PAINT_LOCK)
                        phone.canvas.showing.draw(new Graphics(g, 320));
                Color c = b.GetPixel(x, y);
                // Thresholds are used instead of exact red so that small colour shifts in drawing
                // still count.
                return c.R > 200 && c.G < 60 && c.B < 60;
            }
        }

        [Fact]
        public void CalendarSendsTheYearMonthAndDayPickedWithKeys()
        {
            using (Phone phone = new Phone())
            {
                phone.receive(PageMsg(4, Calendar(14)));
                // year 2025, then January, then the grid at the 1st (a Wednesday), two days on
                Keys(phone, Right, Down, Left, Down, Right, Right, Fire);
                Fields request = NextPage(phone);
                Assert.Equal(9, request.at(1));
                // The month is zero-based, so 0 is January, and the date is sent as
                // month/day/year.
                Assert.Equal("from=calendar|calendar3=0/3/2025", request.at(3));
            }
        }

        [Fact]
        public void CalendarDateGoesWithAnotherLinkOfItsGroupAndWithATappedDay()
        {
            Msg page = PageMsg(4, Calendar(0), Text(402, 210, "Send", 4, Link(9, "from=send")));
            using (Phone phone = new Phone())
            {
                phone.receive(page);
                // Calendar(0) gives no day, so the cursor starts on the 1st.
                Tap(phone, 238, 32); // the year's right arrow: February 2025, cursor on the 1st
                Tap(phone, 10, 215);
                Assert.Equal("from=send|calendar3=1/1/2025", NextPage(phone).at(3));

                phone.receive(page);
                // the first cell of the second week: February 4th 2024
                int h = MCSS.getFont(401, MCSS.MFONT_UNSEL).getHeight();
                // Three lines of h + 2 and the first week's row of h + 3 lie above the second
                // week, and the extra 1 lands inside it.
                Tap(phone, 1, 30 + 3 * (h + 2) + (h + 3) + 1);
                Assert.Equal("from=calendar|calendar3=1/4/2024", NextPage(phone).at(3));

                // without a request of its own FIRE and a tapped day send nothing; the date goes
                // with the other link of its group
                phone.receive(PageMsg(4, Comp(401, 30, 170, 12, new Msg(11).Short(1, 2024).Byte(2, 1).Byte(5, 4).Byte(6, 3)),
                    Text(402, 210, "Send", 4, Link(9, "from=send"))));
                Component calendar = phone.canvas.showing.getLinks()[0];
                Assert.True(calendar.hasFocus());
                // A null result means no request was made.
                Assert.Null(calendar.keyPressed(Fire, 0));
                Assert.Null(calendar.pointerPressed(1, 30 + 3 * (h + 2) + (h + 3) + 1));
                Tap(phone, 10, 215);
                Assert.Equal("from=send|calendar3=1/4/2024", NextPage(phone).at(3));
            }
        }

        [Fact]
        public void RadioButtonsClearTheOthersOfTheirGroupAndAllGoWithTheForm()
        {
            using (Phone phone = new Phone())
            {
                phone.receive(PageMsg(5, Check(501, 30, 0, 0), Check(502, 55, 0, 0), Check(503, 85, 1, 7), Check(504, 110, 1, 7),
                    Text(506, 165, "Order", 5, Link(9, "from=order"))));
                // 501 and 502 are plain check boxes, while 503 and 504 share group 7, so checking
                // 504 clears 503. The last Down reaches the Order link.
                Keys(phone, Fire, Down, Down, Fire, Down, Fire, Down, Fire);
                Assert.Equal("from=order|501=True|502=False|503=False|504=True", NextPage(phone).at(3));
            }
        }

        [Fact]
        public void TabBarFollowsThePreviousAndNextRequests()
        {
            Msg tabs = PageMsg(6, Comp(601, 30, 20, 21, new Msg(22).Strs(1, "One", "Two", "Three")
                .List(2, Link(67, "next")).List(3, Link(66, "prev")).Byte(4, 1).Byte(5, 1).Byte(6, -1)));
            using (Phone phone = new Phone())
            {
                phone.receive(tabs);
                // Right follows the next link (67), and a tap at the left edge follows the
                // previous link (66).
                Keys(phone, Right);
                Assert.Equal(67, NextPage(phone).at(1));

                phone.receive(tabs);
                Tap(phone, 3, 40);
                Assert.Equal(66, NextPage(phone).at(1));
            }
        }

        [Fact]
        public void RefreshEventAsksForThePageAgainAndKeepsWhatWasChecked()
        {
            Msg page = PageMsg(7, Check(701, 30, 0, 0), Check(702, 55, 0, 0));
            using (Phone phone = new Phone())
            {
                // The page is asked for first, so the refresh event for page 7 has a page to ask
                // for again.
                phone.reader.getPage(new Request(7, 0, null, 0), false);
                NextPage(phone);
                phone.receive(page);
                Page before = phone.canvas.showing;
                Keys(phone, Down, Fire);

                phone.receive(new Msg(44).Ints(1, 7));
                Assert.Equal(7, NextPage(phone).at(1));
                phone.receive(page);
                // The page is rebuilt, yet the checks and the focus on the second box (link index
                // 1) carry over.
                Assert.NotSame(before, phone.canvas.showing);
                Assert.Equal("False", phone.canvas.showing.getCompData()[701]);
                Assert.Equal("True", phone.canvas.showing.getCompData()[702]);
                Assert.Equal(1, phone.canvas.showing.getLinkIdx());
            }
        }

        [Fact]
        public void TableLayoutGivesTheRestToTheExtraSpaceColumn()
        {
            MFont font = MFont.getDefaultLiteFont();
            int h = font.getHeight();
            MTable table = new MTable(2, 3, font, 0, Graphics.LEFT, 100);
            table.setHeader(font, 0, new[] { "a", "b", "c" });
            table.setColumnWidth(0, 20);
            table.setColumnWidth(1, MTable.EXTRA_SPACE);
            table.setColumnWidth(2, 30);
            table.layout();

            // each other column costs its width, its padding and its margin
            Assert.Equal(100 - (20 + 3) - (30 + 3), table.getColumnWidth(1));
            // Every column adds its width plus 3 and the last loses 1, so 23 + 47 + 33 - 1 = 102,
            // which is more than the 100 asked for.
            Assert.Equal(23 + 47 + 33 - 1, table.getWidth());
            Assert.Equal((h + 3) * 3 - 1, table.getHeight());
            table.setSelection(1, MTable.SELECT_ENTIRE_ROW);
            // Above row 1 lie the header and row 0, at h + 3 each.
            Assert.Equal((h + 3) * 2, table.getSelectionTop());
            using (Bitmap b = new Bitmap(120, 100))
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b))
                Assert.Equal(table.getHeight(), table.paint(new Graphics(g, 100), 0, 0));
        }

        [Fact]
        public void CalendarLaysOutEachMonthFromItsFirstWeekday()
        {
            MFont font = MFont.getDefaultLiteFont();
            // Month 11 is December, because months are zero-based. Weekdays count from Sunday as
            // 0.
            MCalendar c = new MCalendar(2023, 11, font, font, 0, 0, 240);
            Assert.Equal(new[] { "S", "M", "T", "W", "T", "F", "S" }, c.getHeaders());
            // December 2023: Friday the 1st to Sunday the 31st, six weeks
            Assert.Equal(5, c.getFirstDay());
            Assert.Equal(0, c.getLastDay());
            Assert.Equal(6, c.numberOfRows());
            c.setDay(31);
            Assert.Equal(5, c.getSelectedRow());
            Assert.Equal(31, c.getDay());
            // The 31st is the first cell of the sixth week, at index 5 * 7 = 35.
            Assert.Equal("31", c.getValues()[5 * 7]);

            // into the next year: January 2024 starts on a Monday, and a new month on its 1st
            c.setYear(2024);
            c.setMonth(0);
            Assert.Equal(1, c.getFirstDay());
            // Changing the month puts the day back on the 1st.
            Assert.Equal(1, c.getDay());
            Assert.Equal(5, c.numberOfRows());

            c.setMonth(1);
            Assert.Equal(29, c.getDaysInMonth());
            c.setYear(2015);
            Assert.Equal(28, c.getDaysInMonth());
            // February 2015 starts on a Sunday and has 28 days, so it fills exactly four weeks.
            Assert.Equal(0, c.getFirstDay());
            Assert.Equal(4, c.numberOfRows());
        }

        [Fact]
        public void TickerUpdateTypesReplaceOrAppendTheText()
        {
            TickerComp t = (TickerComp)Component.parseComponent((IncomingMsgComponent)Comp(201, 0, 20, 24,
                new Msg(25).Str(2, "ab").Short(3, 100).Byte(4, 5).Byte(5, -1)).Parse());
            // The same id 201 gives these strings the ticker's font, so their widths are
            // comparable.
            Func<string, int> width = s => new MString(201, s, int.MaxValue).getLength();
            Func<int> length = () => ((MString)Phone.get(t, "_text")).getLength();
            Action<int, string> update = (type, s) => t.callBack((IncomingMsgResponseUpdate)new Msg(33).Int(1, 201)
                .List(2, new Msg(34).Byte(1, type).Str(2, s)).Parse());

            t.tick(0);
            update(2, "xyz");
            Assert.Equal(width("xyz"), length());
            Assert.Equal(125, t.getCompData()); // an update keeps the place
            update(1, "q");
            Assert.Equal(width("q"), length());
            // Replacing the text resets the place to 120, half of the component's 240 width.
            Assert.Equal(120, t.getCompData()); // replace now starts again from the middle
            update(4, "rs");
            Assert.Equal(width("q") + width("rs"), length());
            // Types 3 and 4 both append.
            update(3, "t");
            Assert.Equal(width("q") + width("rs") + width("t"), length());
            // An unknown update type leaves the text as it was.
            update(-1, "u");
            Assert.Equal(width("q") + width("rs") + width("t"), length());
        }
    }
}
