using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using com.sybevo.protocol;
using Sybevo.EVLADEX.GenericReader;
using Sybevo.EVLADEX.Jci;
using Xunit;
using Reader = Sybevo.EVLADEX.GenericReader.GenericReader;

namespace GenericReader.Tests
{
    /// <summary>
    /// The input component on a page built as GenericReader builds one. The canvas is never
    /// constructed (that needs a display): the page only reads its size and paint lock.
    /// </summary>
    public class InputTests
    {
        /// <summary>
        /// Each '|'-separated entry is what one key cycles through, key 0 first, so key 4 gives g,
        /// h, i, 4 and key 0 gives a space and then 0.
        /// </summary>
        const string ThreeTap = " 0|.,1|abc2|def3|ghi4|jkl5|mno6|pqrs7|tuv8|wxyz9|*|#";
        const int Id = 21;

        /// <summary>
        /// Words remembered by a field go to this file beside the test assembly, so tests that
        /// remember words delete it before and after they run.
        /// </summary>
        static readonly string MemoryFile = Path.Combine(Path.GetDirectoryName(typeof(MemoryThreeTap).Assembly.Location), "Mem3Tap.xml");

        public InputTests()
        {
            // What the canvas sets for a small screen and what the style sheet brings.
            Sybevo.EVLADEX.Burro.MFont.setFontSize(10, 12, 15);
            // The table is static and one test swaps it, so it is set again before every test.
            MemoryThreeTap.parseThreeTap(ThreeTap);
        }

        /// <summary>A UserInputComp (26) message; words, when given, make its word list.</summary>
        static Msg Input(int config = 0, int max = 20, int gid = 3, params string[] words)
        {
            // Field 2 is the maximum length, 3 the config flags, 4 the group; group 3 matches the
            // link in AnotherLinkOfTheGroupCarriesTheText.
            Msg m = new Msg(26).Short(2, max).Byte(3, config).Byte(4, gid);
            if (words.Length > 0)
                m.Bytes(5, Words(words));
            // FIRE on the input follows this request to page 9 with param "q=1", and the text is
            // appended to that param.
            return m.List(6, new Msg(9).SInt(1, 9).Str(3, "q=1"));
        }

        static Page PageWith(Msg input, params Msg[] more)
        {
            // The component id is what keys the text in the page data and in the "21=..." param.
            List<Msg> comps = new List<Msg> { new Msg(10).Int(1, Id).Short(4, 100).Short(5, 200).Short(6, 24).List(25, input) };
            comps.AddRange(more);
            // The page is 240 by 320, the size given to the canvas below.
            IncomingMsgPage msg = (IncomingMsgPage)new Msg(8).Int(1, 1).Short(4, 240).Short(5, 320).List(11, comps.ToArray()).Parse();

            // The constructor is skipped because it needs a display.
            GenericReaderCanvas canvas = (GenericReaderCanvas)FormatterServices.GetUninitializedObject(typeof(GenericReaderCanvas));
            // The finalizer would run on an object whose constructor never ran.
            GC.SuppressFinalize(canvas);
            // The page locks on this while it works, so it must not be null.
            canvas.PAINT_LOCK = new object();
            canvas.pp_canvas_width = 240;
            canvas.pp_canvas_height = 320;

            Page page = new Page(canvas, msg);
            // Components go in first and links are set up after them, so every link of the page is
            // found.
            for (int i = 0; i < page.size(); i++)
                page.addComponent(Component.parseComponent(msg.getComponents()[i]), i);
            page.linkSetup(msg.getDefaultlink(), msg.getScrollval());
            return page;
        }

        static void Keys(Page page, string keys)
        {
            foreach (char c in keys)
                page.keyPressed(c, c);
        }

        static void Ticks(Page page, int n)
        {
            for (int i = 0; i < n; i++)
                page.tick();
        }

        static string Text(Page page)
        {
            // Page data is keyed by component id; the input's value is its text.
            return (string)page.getCompData()[Id];
        }

        /// <summary>Draws the page (the completion list opens when drawn), then up n times and FIRE.</summary>
        static Request Pick(Page page, int up)
        {
            // The drawing goes to a bitmap; only drawing opens the completion list.
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(240, 320))
            using (System.Drawing.Graphics sg = System.Drawing.Graphics.FromImage(bmp))
                page.draw(new Sybevo.EVLADEX.Burro.Graphics(sg, 320));
            for (int i = 0; i < up; i++)
                page.keyPressed(GenericReaderCanvas.UP, GenericReaderCanvas.UP);
            page.keyPressed(GenericReaderCanvas.FIRE, GenericReaderCanvas.FIRE);
            // Null when FIRE only took a completion and no request was made.
            return page.getRequest();
        }

        [Fact]
        public void NumberKeysTypeThroughTheThreeTapTable()
        {
            Page page = PageWith(Input());
            // "44" gives h; four ticks end that cycle, so "444" starts a new letter, i, and a
            // different key, 0, starts a space at once.
            Keys(page, "44");
            Ticks(page, 4);
            Keys(page, "444");
            Keys(page, "0");
            Assert.Equal("hi ", Text(page));
        }

        [Fact]
        public void KeyboardLettersAreTypedAsTheyAre()
        {
            Page page = PageWith(Input());
            Keys(page, "Hi x");
            Assert.Equal("Hi x", Text(page));
        }

        [Fact]
        public void ADirectKeyLayoutTypesWhereTheCursorStands()
        {
            // With one digit per key there is nothing to cycle, so keyboard letters are typed
            // where the cursor stands.
            MemoryThreeTap.parseThreeTap("0123456789");
            try
            {
                Page page = PageWith(Input());
                Keys(page, "ac");
                // The cursor moves between a and c; b goes there and d follows it after one tick:
                // "abdc".
                page.keyPressed(GenericReaderCanvas.LEFT, GenericReaderCanvas.LEFT);
                Keys(page, "b");
                Ticks(page, 1);
                Keys(page, "d");
                Assert.Equal("abdc", Text(page));

                // a key that types no digit leaves the cursor where it is
                page = PageWith(Input(config: 0x02));
                Keys(page, "13");
                page.keyPressed(GenericReaderCanvas.LEFT, GenericReaderCanvas.LEFT);
                Keys(page, "x2");
                Assert.Equal("123", Text(page));
            }
            finally
            {
                // Other tests expect the three-tap table again.
                MemoryThreeTap.parseThreeTap(ThreeTap);
            }
        }

        [Fact]
        public void FireFollowsTheSelectedRequestWithTheText()
        {
            Page page = PageWith(Input());
            Keys(page, "go");
            page.keyPressed(GenericReaderCanvas.FIRE, GenericReaderCanvas.FIRE);
            Request r = page.getRequest();
            Assert.Equal(9, r.page);
            // The request's own param comes first, then "id=text" after a '|'.
            Assert.Equal("q=1|21=go", r._params);
        }

        [Fact]
        public void AnotherLinkOfTheGroupCarriesTheText()
        {
            Msg link = new Msg(10).Int(1, 22).Short(4, 240).Short(5, 200).Short(6, 20)
                .List(23, new Msg(24).Str(2, "Send").Byte(3, 3).List(4, new Msg(9).SInt(1, 5)));
            Page page = PageWith(Input(), link);
            Keys(page, "me");
            // DOWN moves the focus from the input to the link.
            page.keyPressed(GenericReaderCanvas.DOWN, GenericReaderCanvas.DOWN);
            page.keyPressed(GenericReaderCanvas.FIRE, GenericReaderCanvas.FIRE);
            Request r = page.getRequest();
            Assert.Equal(5, r.page);
            // Only the text is sent: "q=1" belongs to the input's own request, not to this link.
            Assert.Equal("21=me", r._params);
        }

        [Fact]
        public void BackDeletesACharacterBeforeItGoesBack()
        {
            Page page = PageWith(Input());
            Keys(page, "ab");
            // True while there was a character to delete; false once the text is empty, so BACK
            // may then leave the page.
            Assert.True(page.checkIfBackClears());
            Assert.Equal("a", Text(page));
            Assert.True(page.checkIfBackClears());
            Assert.False(page.checkIfBackClears());
        }

        [Fact]
        public void ACompletionIsPickedFromTheWordList()
        {
            Page page = PageWith(Input(words: new[] { "cat", "car", "dog" }));
            Keys(page, "ca");
            // "ca" matches car and cat; two UPs land on car, and the pick makes no request.
            Assert.Null(Pick(page, 2));
            Assert.Equal("car", Text(page));
        }

        [Fact]
        public void WordListUpdateReplacesTheCompletions()
        {
            Page page = PageWith(Input(words: new[] { "cat", "car" }));
            Keys(page, "ca");
            // Message 33 updates component Id; its 36 part brings a new word list.
            Msg update = new Msg(33).Int(1, Id).List(4, new Msg(36).Bytes(1, Words("cab", "cad")));
            page.callBack((IncomingMsgResponseUpdate)update.Parse());
            // With cab and cad in place of cat and car, one UP lands on cad, which the old list
            // never held.
            Pick(page, 1);
            Assert.Equal("cad", Text(page));
        }

        [Fact]
        public void AWordTypedOnceIsOfferedAgainAfterARestart()
        {
            // A file from an earlier run would already offer the word.
            File.Delete(MemoryFile);
            try
            {
                // Config 0x04 remembers the text when it is sent.
                Page page = PageWith(Input(config: 0x04));
                Keys(page, "hello");
                page.keyPressed(GenericReaderCanvas.FIRE, GenericReaderCanvas.FIRE);
                page.getRequest();

                // A new page with the same id reads the remembered word back from the file.
                page = PageWith(Input(config: 0x04));
                Keys(page, "he");
                Assert.Null(Pick(page, 1));
                Assert.Equal("hello", Text(page));
            }
            finally
            {
                File.Delete(MemoryFile);
            }
        }

        [Fact]
        public void TwoRememberedFieldsSentTogetherAreBothKept()
        {
            File.Delete(MemoryFile);
            try
            {
                // A second field, id 24, remembering with flag 0x08.
                Msg city = new Msg(10).Int(1, 24).Short(4, 130).Short(5, 200).Short(6, 24).List(25, Input(config: 0x08));
                Page page = PageWith(Input(config: 0x04), city);
                Keys(page, "ann");
                page.keyPressed(GenericReaderCanvas.DOWN, GenericReaderCanvas.DOWN);
                Keys(page, "tom");
                page.keyPressed(GenericReaderCanvas.FIRE, GenericReaderCanvas.FIRE);
                // Both fields are sent in one request, in page order.
                Assert.Equal("q=1|21=ann|24=tom", page.getRequest()._params);
                string kept = File.ReadAllText(MemoryFile);
                Assert.Contains(">ann<", kept);
                Assert.Contains(">tom<", kept);
            }
            finally
            {
                File.Delete(MemoryFile);
            }
        }

        [Fact]
        public void EventCleanupDeletesTheMemoryBesideTheProgram()
        {
            // The memory file holds an entry before the cleanup message arrives.
            File.WriteAllText(MemoryFile, "<Mem3Tap><ABCDEF21>hello</ABCDEF21></Mem3Tap>");
            string cwd = Environment.CurrentDirectory;
            // With the working directory moved away, the delete has to find the file beside the
            // program, not relative to the working directory.
            Environment.CurrentDirectory = Path.GetTempPath();
            try
            {
                // Message 39 with the component id is the event cleanup.
                byte[] cleanup = new Msg(39).SInt(1, Id).getMessage();
                new Reader(null).processCommand(JCI.MSG_TYPE_GME_NOTIFY_WKR_MESSAGE, new DataInputStream(new MemoryStream(cleanup)));
                Assert.False(File.Exists(MemoryFile));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                File.Delete(MemoryFile);
            }
        }

        [Fact]
        public void ThreeTapCyclesUntilItsTimeRunsOut()
        {
            Page page = PageWith(Input());
            // Key 2 cycles a, b, c, 2: the fifth press wraps back to a and the sixth gives b.
            Keys(page, "22222");
            Assert.Equal("a", Text(page));
            Keys(page, "2");
            Assert.Equal("b", Text(page));
            // Three ticks keep the cycle open, so the next 2 turns b into c.
            Ticks(page, 3);
            Keys(page, "2");
            Assert.Equal("c", Text(page));
            // Four ticks close it, so the next 2 starts a new letter; "3" is another key and
            // starts d at once.
            Ticks(page, 4);
            Keys(page, "2");
            Assert.Equal("ca", Text(page));
            Keys(page, "3");
            Assert.Equal("cad", Text(page));
        }

        [Fact]
        public void NumericFieldTakesDigitsOnly()
        {
            Page page = PageWith(Input(config: 0x02));
            // In a numeric field the number keys type their digits without cycling.
            Keys(page, "44x7");
            Assert.Equal("447", Text(page));
        }

        [Fact]
        public void MaxLengthStopsNewCharactersButNotTheCycle()
        {
            // With max 2, "abc" keeps "ab", and another new letter is refused.
            Page page = PageWith(Input(max: 2));
            Keys(page, "abc");
            Assert.Equal("ab", Text(page));
            Keys(page, "2");
            Assert.Equal("ab", Text(page));
            // BACK leaves "a"; "22" then types a new letter and cycles it to b.
            page.checkIfBackClears();
            Keys(page, "22");
            Assert.Equal("ab", Text(page));
            // At the maximum the open cycle still changes its own letter: b becomes c.
            Keys(page, "2");
            Assert.Equal("ac", Text(page));
        }

        [Fact]
        public void WordListFindsTheWordsStartingWithTheText()
        {
            // The runtime lets a byte[] be cast through Array to sbyte[] with the same bytes.
            WordList list = new WordList((sbyte[])(Array)Words("dog", "cat", "car", "cart"));
            // The match ignores case and the result is sorted.
            Assert.Equal(new[] { "car", "cart", "cat" }, list.getWords("Ca"));
            Assert.Equal(new[] { "car", "cart", "cat", "dog" }, list.getWords(""));
            Assert.Equal(new[] { "cart" }, list.getWords("car"));
            // A word that only matches itself gives null: only longer words are returned, and
            // "car" itself is left out of its own result.
            Assert.Null(list.getWords("cat"));
            Assert.Null(list.getWords("x"));
        }

        /// <summary>
        /// A ternary search tree node: lo and hi hold other characters at this position, eq the
        /// next one.
        /// </summary>
        class Node { public char c; public bool end; public Node lo, eq, hi; }

        /// <summary>
        /// Packs words the way WordList reads them: depth first, each node's character (high bit
        /// set where a word ends) and then its flags (4 less, 2 equal, 1 greater).
        /// </summary>
        static byte[] Words(params string[] words)
        {
            // Words are inserted in the given order, so the order shapes the tree but not the
            // words it holds.
            Node root = null;
            foreach (string w in words)
                root = Add(root, w, 0);
            List<byte> data = new List<byte>();
            Write(root, data);
            return data.ToArray();
        }

        static Node Add(Node n, string w, int i)
        {
            // A new node takes the current character, so the checks below always go on to eq or
            // end.
            if (n == null) n = new Node { c = w[i] };
            if (w[i] < n.c) n.lo = Add(n.lo, w, i);
            else if (w[i] > n.c) n.hi = Add(n.hi, w, i);
            else if (i + 1 < w.Length) n.eq = Add(n.eq, w, i + 1);
            else n.end = true;
            return n;
        }

        static void Write(Node n, List<byte> data)
        {
            // The high bit marks a word end, so characters must be below 0x80.
            data.Add((byte)(n.c | (n.end ? 0x80 : 0)));
            data.Add((byte)((n.lo != null ? 4 : 0) | (n.eq != null ? 2 : 0) | (n.hi != null ? 1 : 0)));
            // Children follow their node in the order lo, eq, hi: depth first, as WordList reads
            // them.
            foreach (Node k in new[] { n.lo, n.eq, n.hi })
                if (k != null) Write(k, data);
        }
    }
}
