using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using JciServer;
using Sybevo.EVLADEX.GenericReader;
using Sybevo.EVLADEX.Jci;
using Xunit;

namespace GenericReader.Tests
{
    /// <summary>
    /// Moving between pages: pages are fed to the program's reader as the server sends them, keys
    /// and taps go to its window, and the pages it then asks for are read back. Each request waits
    /// for a page before the next one goes, so every test answers each request with a page.
    /// Needs a display: xvfb-run -a dotnet test.
    /// </summary>
    [Collection("window")]
    public class NavigationTests
    {
        /// <summary>
        /// Field 1 is the page, 2 the number, 3 the param, 4 the shortcut key, 5 the confirm text;
        /// extra 6 instead of 4 is what the fetch-ahead tests give their links.
        /// </summary>
        static Msg Req(int page, int num = 0, string param = null, char shortcut = '\0', string confirm = null, int extra = 4)
        {
            Msg m = new Msg(9).SInt(1, page).SInt(2, num).Byte(4, shortcut).Byte(6, extra);
            if (param != null) m.Str(3, param);
            if (confirm != null) m.Str(5, confirm);
            return m;
        }

        /// <summary>A text component 20 high at y, a link when it has a request.</summary>
        static Msg Text(int id, int y, Msg req = null, int gid = -1, int height = 20)
        {
            Msg t = new Msg(24).Str(2, "text " + id).Byte(3, gid);
            if (req != null) t.List(4, req);
            return new Msg(10).Int(1, id).Short(4, y).Short(5, 200).Short(6, height).List(23, t);
        }

        /// <summary>A page of the canvas' size unless its width and height are given.</summary>
        static Msg Page(int id, Msg footer, params Msg[] comps)
        {
            Msg m = new Msg(8).Int(1, id).List(11, comps);
            // The footer, with the soft keys, goes in field 10.
            return footer == null ? m : m.List(10, footer);
        }

        /// <summary>Page id with one link, to page.</summary>
        static Msg Link(int id, int page) { return Page(id, null, Text(id * 10, 0, Req(page))); }

        /// <summary>
        /// Field 1 of a sent request is the page asked for.
        /// </summary>
        static int PageOf(byte[] sent) { return (int)new Fields(sent).at(1); }

        /// <summary>
        /// OnMouseMove is protected, so it is reached by reflection, as a real move would reach it.
        /// </summary>
        static void Move(GenericReaderCanvas canvas, MouseButtons button, int x, int y)
        {
            typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(canvas, new object[] { new MouseEventArgs(button, 0, x, y, 0) });
        }

        [Fact]
        public void ALinkIsFollowedByFireByItsKeyAndByATapWithTheFormOfItsGroup()
        {
            using (Phone phone = new Phone())
            {
                // A tick box in group 3, the group of link 11, so its value goes with that link.
                Msg box = new Msg(10).Int(1, 12).Short(4, 20).Short(5, 200).Short(6, 20).List(14, new Msg(14).Str(2, "tick").Byte(5, 3));
                Msg home = Page(1, null, Text(11, 0, Req(3, 5, "a=1", '1'), 3), box, Text(13, 40, Req(4)));
                phone.receive(home);
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                Fields f = new Fields(phone.next());
                Assert.Equal(3, f.at(1));
                Assert.Equal(10, f.at(2)); // content 5, written zigzag
                // The link's param, then the form of its group: the unticked box as "12=False".
                Assert.Equal("a=1|12=False", f.at(3));

                // The page is sent again, since each request waits for a page before the next one
                // goes.
                phone.receive(home);
                phone.canvas.keyPressed('1');
                Assert.Equal(3, PageOf(phone.next()));

                phone.receive(home);
                // y 45 lies in the link at y 40, 20 high.
                phone.canvas.pointerPressed(10, 45);
                phone.canvas.pointerReleased(10, 45);
                Assert.Equal(4, PageOf(phone.next()));
            }
        }

        [Fact]
        public void AConfirmedLinkAsksFirstYesFollowsItAndNoStays()
        {
            using (Phone phone = new Phone())
            {
                Msg home = Page(1, null, Text(11, 0, Req(4, confirm: "Sure?")), Text(12, 20, Req(5, shortcut: '5')));
                phone.receive(home);
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                Assert.True(phone.canvas.isPopupShowing());
                // The right soft key answers NO.
                phone.canvas.keyPressed(GenericReaderCanvas.KEY_RIGHT_SOFT);
                Assert.False(phone.canvas.isPopupShowing());
                // NO sent nothing: the next request is the other link's
                phone.canvas.keyPressed('5');
                Assert.Equal(5, PageOf(phone.next()));

                // YES by a tap on the left of the popup's soft-key strip
                phone.receive(home);
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                // Two pixels above the bottom lies in the popup's soft-key strip.
                int bottom = phone.canvas.pp_canvas_height - 2;
                phone.canvas.pointerPressed(10, bottom);
                phone.canvas.pointerReleased(10, bottom);
                Assert.False(phone.canvas.isPopupShowing());
                Assert.Equal(4, PageOf(phone.next()));
            }
        }

        [Fact]
        public void BackReturnsToThePreviousPageWithOrWithoutAFooter()
        {
            using (Phone phone = new Phone())
            {
                Msg back = new Msg(29).Str(2, "Back").List(4, Req(Request.BACK));
                phone.receive(Page(1, back, Text(11, 0, Req(2))));
                // a BACK soft key with no history is dropped, with its label
                Assert.Equal("", phone.canvas.Menu.MenuItems[0].Text);
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                Assert.Equal(2, PageOf(phone.next()));
                phone.receive(Link(2, 3));
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                Assert.Equal(3, PageOf(phone.next()));

                // full width and no footer
                phone.receive(Page(3, null, Text(31, 0)));
                // The page has no footer, and KEY_CLEAR still goes back.
                Assert.Null(phone.canvas.showing.getFooter());
                phone.canvas.keyPressed(GenericReaderCanvas.KEY_CLEAR);
                Assert.Equal(2, PageOf(phone.next()));

                // with the history empty nothing is sent, and the page still works
                phone.receive(Link(2, 3));
                phone.canvas.keyPressed(GenericReaderCanvas.KEY_CLEAR);
                Assert.Equal(2, phone.canvas.showing.id);
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                Assert.Equal(3, PageOf(phone.next()));

                // a narrow page gets a CLOSE soft key that goes back
                phone.receive(Page(5, null, Text(51, 0)).Short(4, 100).Short(5, 80));
                // The "&" is the menu's mnemonic mark, added to every label.
                Assert.Equal("&CLOSE", phone.canvas.Menu.MenuItems[1].Text);
                phone.canvas.keyPressed(GenericReaderCanvas.KEY_RIGHT_SOFT);
                Assert.Equal(2, PageOf(phone.next()));
            }
        }

        [Fact]
        public void SoftKeysFollowTheirRequestOrOpenAMenuChosenByDigitArrowsFireOrTap()
        {
            using (Phone phone = new Phone())
            {
                Msg menu = new Msg(30).Byte(4, 1).Strs(2, "three", "four", "five").List(3, Req(3), Req(4), Req(5));
                // Field 6 holds the left soft key's menu; 3 and 5 give the right soft key its
                // label and request.
                Msg home = Page(1, new Msg(29).Str(2, "Menu").List(6, menu).Str(3, "Nine").List(5, Req(9)), Text(11, 0));
                phone.receive(home);
                Assert.Equal("&Menu", phone.canvas.Menu.MenuItems[0].Text);
                Assert.Equal("&Nine", phone.canvas.Menu.MenuItems[1].Text);

                phone.canvas.keyPressed(GenericReaderCanvas.KEY_LEFT_SOFT);
                Assert.True(phone.canvas.showing.menuOpen());
                // While the menu is open the left soft key closes it.
                Assert.Equal("&CLOSE", phone.canvas.Menu.MenuItems[0].Text);
                // Digit 2 picks the second entry, to page 4.
                phone.canvas.keyPressed('2');
                Assert.Equal(4, PageOf(phone.next()));

                phone.receive(home);
                phone.canvas.keyPressed(GenericReaderCanvas.KEY_LEFT_SOFT);
                // Two DOWNs from the first entry reach the third, to page 5.
                phone.canvas.keyPressed(GenericReaderCanvas.DOWN);
                phone.canvas.keyPressed(GenericReaderCanvas.DOWN);
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                Assert.Equal(5, PageOf(phone.next()));

                // the list stands on the bottom left: a tap on its first row
                phone.receive(home);
                phone.canvas.keyPressed(GenericReaderCanvas.KEY_LEFT_SOFT);
                int line = MCSS.getFont(-1, 2).getHeight() + 1;
                int y = phone.canvas.pp_canvas_height - 3 * line - 2 + line / 2;
                phone.canvas.pointerPressed(5, y);
                phone.canvas.pointerReleased(5, y);
                Assert.Equal(3, PageOf(phone.next()));

                phone.receive(home);
                // The right soft key's native menu item follows its request.
                phone.canvas.nativeRightMenuItemClick(null, EventArgs.Empty);
                Assert.Equal(9, PageOf(phone.next()));
            }
        }

        [Fact]
        public void ATimerPageMovesOnToItsTimerPageFetchedAhead()
        {
            using (Phone phone = new Phone())
            {
                // Field 8 is the time in milliseconds and field 9 the request that follows it;
                // that page is asked for at once.
                phone.receive(Page(7, null, Text(71, 0)).Int(8, 1000).List(9, Req(8)));
                Assert.Equal(8, PageOf(phone.next()));
                phone.receive(Link(8, 9));
                // The page fetched ahead waits in memory until the time runs out.
                Assert.Equal(7, phone.canvas.showing.id);
                Harness.waitFor(() => phone.canvas.showing.id == 8 && phone.canvas.showing.isShowing);
                Thread.Sleep(200);
                // shown from memory: the next request is the one of its link
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                Assert.Equal(9, PageOf(phone.next()));
            }
        }

        [Fact]
        public void KeysMoveTheFocusAndScrollAndADragScrollsWithoutFollowingALink()
        {
            using (Phone phone = new Phone())
            {
                Msg[] comps = new Msg[11];
                // A component as wide as the canvas above the rows.
                comps[0] = new Msg(10).Int(1, 20).Short(4, 20).Short(5, phone.canvas.pp_canvas_width).Short(6, 100)
                    .List(15, new Msg(16).Bool(4, true).Short(5, 100).Short(6, 11));
                for (int i = 1; i <= 10; i++)
                    comps[i] = Text(20 + i, 20 + 30 * (i - 1), Req(100 + i), height: 30);
                phone.receive(Page(9, null, comps));
                Page page = phone.canvas.showing;

                // Four DOWNs move the focus past the visible rows, so the page scrolls.
                for (int i = 0; i < 4; i++)
                    phone.canvas.keyPressed(GenericReaderCanvas.DOWN);
                Assert.True(page.getLinkIdx() > 0);
                Assert.True(page.getScroll() > 0);

                // a move with no button held is no drag
                int scroll = page.getScroll();
                // No button is held, so the moves do not scroll.
                Move(phone.canvas, MouseButtons.None, 10, 30);
                Move(phone.canvas, MouseButtons.None, 10, 110);
                Assert.Equal(scroll, page.getScroll());

                phone.canvas.pointerPressed(10, 110);
                scroll = page.getScroll();
                // A drag from y 110 to 60 scrolls by the 50 between them.
                Move(phone.canvas, MouseButtons.Left, 10, 60);
                phone.canvas.pointerReleased(10, 60);
                Assert.Equal(scroll + 50, page.getScroll());

                // the release after the drag followed nothing: the next request is a tapped row's
                int row = (25 - 20 + page.getScroll()) / 30 + 1;
                phone.canvas.pointerPressed(10, 25);
                phone.canvas.pointerReleased(10, 25);
                Assert.Equal(100 + row, PageOf(phone.next()));
            }
        }

        [Fact]
        public void AFlaggedLinkIsFetchedAheadAndShownFromMemory()
        {
            using (Phone phone = new Phone())
            {
                // The flagged link's page is asked for as soon as page 1 arrives.
                phone.receive(Page(1, new Msg(29).Str(3, "One").List(5, Req(1)), Text(11, 0, Req(12, extra: 6))));
                Assert.Equal(12, PageOf(phone.next()));
                phone.receive(Page(12, new Msg(29).Str(3, "Twelve").List(5, Req(1)), Text(121, 0, Req(13))));
                // Page 12 is kept in memory; page 1 and its footer stay shown.
                Assert.Equal(1, phone.canvas.showing.id);
                Assert.Equal("&One", phone.canvas.Menu.MenuItems[1].Text);

                // FIRE shows page 12 without a request, so the next request is its link's.
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                Assert.Equal(12, phone.canvas.showing.id);
                Assert.Equal("&Twelve", phone.canvas.Menu.MenuItems[1].Text);
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                Assert.Equal(13, PageOf(phone.next()));
            }
        }

        [Fact]
        public void ALinkFollowedWhileAPageIsFetchedAheadIsAskedForOnceThatPageIsIn()
        {
            using (Phone phone = new Phone())
            {
                phone.receive(Page(2, null, Text(21, 0, Req(3, extra: 6)), Text(22, 20, Req(5, shortcut: '5'))));
                Assert.Equal(3, PageOf(phone.next()));
                // Key 5 is pressed while page 3 is still on its way.
                phone.canvas.keyPressed('5');
                phone.receive(Link(3, 1));
                // The request for 5 goes only after page 3 has come in.
                Assert.Equal(5, PageOf(phone.next()));
                phone.receive(Link(5, 1));
                Assert.Equal(5, phone.canvas.showing.id);
            }
        }

        [Fact]
        public void TheServerRedirectsAndCleansTheHistory()
        {
            using (Phone phone = new Phone())
            {
                // history 2 3 4, on page 5
                phone.receive(Link(1, 2));
                // Each FIRE follows the page's one link, so p is asked for and then sent.
                for (int p = 2; p <= 5; p++)
                {
                    phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                    Assert.Equal(p, PageOf(phone.next()));
                    phone.receive(Link(p, p + 1));
                }
                phone.receive(new Msg(39).SInt(1, MsgProtocol.CLEANUP_GLOBAL).SInt(2, 1));
                // After this cleanup BACK from page 5 skips page 4 and asks for 3.
                phone.canvas.keyPressed(GenericReaderCanvas.KEY_CLEAR);
                Assert.Equal(3, PageOf(phone.next()));
                phone.receive(Link(3, 4));

                // Message 45 sends the reader to page 6 with number 2 and param "r=1".
                phone.receive(new Msg(45).SInt(1, 6).SInt(2, 2).Str(3, "r=1"));
                Fields f = new Fields(phone.next());
                Assert.Equal(6, f.at(1));
                Assert.Equal(4, f.at(2)); // content 2, written zigzag
                Assert.Equal("r=1", f.at(3));

                // page 0: back to page 2, asked again as a refresh
                phone.receive(Link(6, 7));
                phone.receive(new Msg(45).SInt(1, 0));
                Assert.Equal(2, PageOf(phone.next()));
                phone.receive(Link(2, 3));
                // After the redirect to page 0 there is no history left.
                Assert.False(phone.canvas.hasBack());
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                Assert.Equal(3, PageOf(phone.next()));
            }
        }

        [Fact]
        public void HistoryIsClearedAllOrDownToTheCurrentPage()
        {
            using (Phone phone = new Phone())
            {
                // 1, 2, 3, then 2 again: history 2 3
                Msg two = Page(2, null, Text(21, 0, Req(3)));
                phone.receive(Link(1, 2));
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                phone.next();
                phone.receive(two);
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                phone.next();
                phone.receive(Link(3, 2));
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                phone.next();
                phone.receive(two);

                // down to the current page: the entry for page 2 stays
                phone.receive(new Msg(39).SInt(1, MsgProtocol.CLEANUP_GLOBAL).SInt(2, MsgProtocol.CLEARBACK_AND_1));
                phone.canvas.keyPressed(GenericReaderCanvas.KEY_CLEAR);
                Assert.Equal(2, PageOf(phone.next()));

                phone.receive(two);
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                phone.next();
                phone.receive(Link(3, 4));
                Assert.True(phone.canvas.hasBack());
                // This cleanup empties the history.
                phone.receive(new Msg(39).SInt(1, MsgProtocol.CLEANUP_GLOBAL).SInt(2, MsgProtocol.CLEARBACK_ONLY));
                Assert.False(phone.canvas.hasBack());
            }
        }

        /// <summary>
        /// Link 11 carries the product name "other" as its param; the right soft key is Exit.
        /// </summary>
        private const string AppSite = @"<site>
  <setup><m type='ResponseSetup'><int id='pageId'>1</int><string id='appVersion'>nav</string></m></setup>
  <startup><m type='ResponseLoading'/></startup>
  <page id='1'><m type='Page'><int id='id'>1</int>
    <list id='components'><m type='Component'><int id='id'>11</int><short id='width'>100</short><short id='height'>20</short>
      <list id='text'><m type='TextComp'><string id='text'>other</string>
        <list id='select'><m type='Request'><sint id='pageNum'>-9996</sint><string id='param'>other</string></m></list></m></list></m></list>
    <list id='footer'><m type='PageFooter'><string id='rskLabel'>Exit</string>
      <list id='rskRequest'><m type='Request'><sint id='pageNum'>-9999</sint></m></list></m></list></m></page>
</site>";

        [Fact]
        public void ANewAppLinkStartsASessionForItsProductAndExitReturnsToTheFirst()
        {
            string dir = Path.GetDirectoryName(typeof(JCI).Assembly.Location);
            string site = Path.Combine(Path.GetTempPath(), "nav-site.xml");
            File.WriteAllText(site, AppSite);
            StringWriter log = new StringWriter();
            // The server and the window thread both write to the log.
            TextWriter stdout = Console.Out, synced = TextWriter.Synchronized(log);
            Console.SetOut(synced);
            // Port 0 here; the port in use is read back with getPort.
            Server server = new Server(site, 0);
            server.start();
            Harness.usePort(server.getPort());
            GenericReaderCanvas canvas = null;
            // WinForms needs a single-threaded apartment for the window and its message loop.
            Thread ui = new Thread(() => { canvas = new GenericReaderCanvas(); Application.Run(canvas); });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // the log is read under the lock its writes take
            Func<string, int> sessions = product => { lock (synced) return log.ToString().Split(new[] { "product=" + product + " " }, StringSplitOptions.None).Length - 1; };
            try
            {
                // the loading ends just after the page is shown
                Harness.waitFor(() => canvas != null && canvas.showing != null);
                Thread.Sleep(500);
                // The window is touched only on its own thread.
                canvas.Invoke(new Action(() => canvas.keyPressed(GenericReaderCanvas.FIRE)));
                Harness.waitFor(() => sessions("other") == 1 && canvas.showing != null);
                Thread.Sleep(500);

                canvas.Invoke(new Action(() => canvas.keyPressed(GenericReaderCanvas.KEY_RIGHT_SOFT)));
                // Exit starts a second session for the first product; no new one starts for
                // "other".
                Harness.waitFor(() => sessions("reader") == 2 && canvas.showing != null);
                Assert.Equal(1, sessions("other"));
            }
            finally
            {
                // Closing the window ends Application.Run, so the thread can be joined.
                canvas.Invoke(new Action(canvas.Close));
                ui.Join(5000);
                server.stop();
                Console.SetOut(stdout);
                // The page caches are named after the site's appVersion, "nav".
                foreach (string cache in Directory.GetDirectories(dir, "cache_*_nav"))
                    Directory.Delete(cache, true);
                File.Delete(site);
            }
        }
    }
}
