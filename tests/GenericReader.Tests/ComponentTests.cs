using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using com.sybevo.protocol;
using Sybevo.EVLADEX.GenericReader;
using Xunit;
using Reader = Sybevo.EVLADEX.GenericReader.GenericReader;

namespace GenericReader.Tests
{
    /// <summary>
    /// Text, panel, shape, images and their caches, image map, rate-it and a dock menu's icons on
    /// pages the reader gets from a loopback server, as the program builds and drives them. They
    /// need a display.
    /// </summary>
    [Collection("window")]
    public class ComponentTests
    {
        /// <summary>
        /// The reader keeps its cache folders here, one per application version, named
        /// cache_*_version.
        /// </summary>
        private static readonly string Folder = Path.GetDirectoryName(typeof(Reader).Assembly.Location);
        // the style sheet's colours: 0 background, 1 border, 2 selection
        private static readonly Color White = Color.FromArgb(255, 255, 255), Navy = Color.FromArgb(0, 0, 128), Orange = Color.FromArgb(255, 136, 0);
        private static readonly Color Red = Color.FromArgb(255, 0, 0), Grey = Color.FromArgb(128, 128, 128);

        /// <summary>
        /// Twelve cells split by |, each holding the characters of one key. MemoryThreeTap keeps
        /// its map statically, so tests that load another map parse this one again afterwards.
        /// </summary>
        private const string ThreeTap = " 0|.,1|abc2|def3|ghi4|jkl5|mno6|pqrs7|tuv8|wxyz9|*|#";

        private static int Zigzag(int i)
        {
            // This is the sint coding of the style sheet's colour lists. For example, 0x000080
            // goes out as 0x100, and -1 goes out as 1.
            return (i << 1) ^ (i >> 31);
        }

        private static Msg StyleSheet(string keys = ThreeTap)
        {
            // Each item sets one style property (type) to the entry pos of field 4's colours: 0
            // white, 1 navy, 2 orange.
            Func<int, int, Msg> item = (type, pos) => new Msg(4).Byte(1, type).Short(3, pos);
            return new Msg(3).List(1, item(0, 0), item(1, 1), item(3, 0), item(4, 1), item(5, 2))
                .Ints(4, Zigzag(0xFFFFFF), Zigzag(0x000080), Zigzag(0xFF8800)).Short(5, 2)
                .List(6, new Msg(7).Bytes(1, new byte[3]).Ints(2, Zigzag(0x303030), Zigzag(0xFFFFFF)).Shorts(3, 0, 1).Bool(4, true))
                .Str(7, keys);
        }

        /// <summary>
        /// Answers the setup with this application version, then the style sheet if the reader asks
        /// for it, up to its request for the first page; the version's file cache is emptied first
        /// unless kept. Returns the type of its answer to the setup.
        /// </summary>
        private static int Start(Phone phone, string version, bool keep = false, Msg styleSheet = null)
        {
            // A cache kept from an earlier run lets the reader take the style sheet from disk and
            // ask straight for the page (type 4), which the restart tests rely on.
            if (!keep)
                foreach (string d in Directory.GetDirectories(Folder, "cache_*_" + version))
                    Directory.Delete(d, true);
            phone.receive(new Msg(1).Int(1, 1).Str(4, version).Bool(5, true).Int(10, 1000000));
            int first = new Fields(phone.next()).getMessageType();
            // Type 2 is the reader asking for the style sheet. Type 4, checked here and by Sent,
            // is its page request.
            if (first == 2)
            {
                phone.receive(styleSheet ?? StyleSheet());
                Assert.Equal(4, new Fields(phone.next()).getMessageType());
            }
            return first;
        }

        private static Msg Comp(int id, int x, int y, int w, int h, int tag, Msg body)
        {
            return new Msg(10).Int(1, id).Short(3, x).Short(4, y).Short(5, w).Short(6, h).List(tag, body);
        }

        private static Msg Link(int page, string param = null)
        {
            // A signed int, so negative page ids such as the back link in the dock test fit.
            Msg r = new Msg(9).SInt(1, page);
            return param == null ? r : r.Str(3, param);
        }

        private static Msg PageMsg(int id, params Msg[] comps)
        {
            // Tag 1 is IncomingMsgPage's T_ID and 11 its T_COMPONENTS.
            return new Msg(8).Int(1, id).List(11, comps);
        }

        private static byte[] Png(int w, int h, Color c)
        {
            using (Bitmap b = new Bitmap(w, h))
            using (MemoryStream m = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(b))
                    g.Clear(c);
                b.Save(m, ImageFormat.Png);
                return m.ToArray();
            }
        }

        private static Msg ImageMsg(int id, int w, int h, byte[] png, byte[] sel = null, bool done = true)
        {
            Msg m = new Msg(31, true).Int(1, id).Int(2, w).Int(3, h).Bytes(4, png);
            // done is set only on the last image of a second-pass answer.
            return (sel == null ? m : m.Bytes(5, sel)).Bool(6, done);
        }

        /// <summary>What the reader sends to ask for images, given as id, width, height triples.</summary>
        private static byte[] SecondPass(int page, params int[] images)
        {
            OutgoingMsgSecondPass m = OutgoingMessageFactory.mk_SecondPass();
            ArrayList list = new ArrayList();
            // images must hold whole triples. One or two values left over throw
            // IndexOutOfRangeException.
            for (int i = 0; i < images.Length; i += 3)
            {
                OutgoingMsgImage img = OutgoingMessageFactory.mk_Image();
                img.setImageid(images[i]);
                img.setParam1(images[i + 1]);
                img.setParam2(images[i + 2]);
                list.Add(img);
            }
            m.setImages(list);
            m.setPageid(page);
            return m.getMessage();
        }

        /// <summary>The page showing, drawn whole as the draw thread draws it.</summary>
        private static Bitmap Draw(Phone phone)
        {
            Bitmap b = new Bitmap(phone.canvas.pp_canvas_width, phone.canvas.pp_canvas_height);
            using (Graphics g = Graphics.FromImage(b))
                lock (phone.canvas.PAINT_LOCK)
                {
                    // PAINT_LOCK keeps the reader's own draw thread off the page while this copy
                    // is drawn. Marking the page for repaint makes it draw everything.
                    phone.canvas.showing.setNeedsRepaint();
                    phone.canvas.showing.draw(new Sybevo.EVLADEX.Burro.Graphics(g, b.Height));
                }
            return b;
        }

        private static void AssertColor(Color expected, Color actual)
        {
            // Colours are compared as ARGB values, because Color's own equality also compares
            // names, so Color.Magenta would never equal a pixel read back.
            Assert.Equal(expected.ToArgb(), actual.ToArgb());
        }

        private static Fields Sent(Phone phone)
        {
            // at(1) is the page asked for, and at(3) the link's parameter string.
            Fields f = new Fields(phone.next());
            Assert.Equal(4, f.getMessageType());
            return f;
        }

        [Fact]
        public void TextPanelAndShapeAreDrawnInTheirStylesAndLinkedOnesFollowTheirLinks()
        {
            using (Phone phone = new Phone())
            {
                Start(phone, "text");
                int w = phone.canvas.pp_canvas_width;
                Msg rich = new Msg(24).List(1, new Msg(15).Str(2, "Rich"), new Msg(15).Int(1, 50).Short(3, 40).Str(2, "styled"));
                Msg page = PageMsg(1,
                    Comp(1, 0, 0, w, 200, 15, new Msg(16)),
                    Comp(2, 0, 0, w, 20, 23, rich),
                    Comp(3, 10, 20, 60, 20, 19, new Msg(20).Byte(2, 30).Byte(3, 10)),
                    Comp(4, 0, 40, w, 20, 23, new Msg(24).Str(2, "Next").List(4, Link(7))),
                    Comp(5, 0, 60, w, 40, 15, new Msg(16).List(3, Link(8))));
                phone.receive(page);

                Bitmap shot = Draw(phone);
                AssertColor(Navy, shot.GetPixel(12, 22));     // the rectangle, in the border colour
                AssertColor(White, shot.GetPixel(50, 22));    // the rest of the shape's place
                AssertColor(Orange, shot.GetPixel(w - 2, 42)); // the focused text
                AssertColor(White, shot.GetPixel(w - 2, 62));  // the panel, not focused

                // Focus starts on the linked text, so FIRE follows its link to page 7.
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                Assert.Equal(7, Sent(phone).at(1));
                // The page is sent again so the tap lands on it. (20, 80) lies inside the linked
                // panel, which spans y 60 to 100.
                phone.receive(page);
                phone.canvas.pointerPressed(20, 80);
                phone.canvas.pointerReleased(20, 80);
                Assert.Equal(8, Sent(phone).at(1));
            }
        }

        [Fact]
        public void AScrollablePanelScrollsTheComponentsItCountsItselfIncluded()
        {
            using (Phone phone = new Phone())
            {
                Start(phone, "scroll");
                int w = phone.canvas.pp_canvas_width;
                // The panel's field 6 counts 3 components from itself on, so A and B scroll with
                // it and C does not.
                phone.receive(PageMsg(5,
                    Comp(1, 0, 0, w, 200, 15, new Msg(16)),
                    Comp(2, 0, 20, w, 80, 15, new Msg(16).Bool(4, true).Short(5, 40).Short(6, 3)),
                    Comp(3, 0, 20, w, 40, 23, new Msg(24).Str(2, "A").List(4, Link(7))),
                    Comp(4, 0, 60, w, 40, 23, new Msg(24).Str(2, "B").List(4, Link(8))),
                    Comp(5, 0, 70, w, 40, 23, new Msg(24).Str(2, "C").List(4, Link(9)))));
                Component[] links = phone.canvas.showing.getLinks();
                Assert.Equal(new[] { true, true, false }, links.Select(c => c.inScroll()));

                phone.canvas.keyPressed(GenericReaderCanvas.DOWN);
                Assert.Equal(20, phone.canvas.showing.getScroll());
                phone.canvas.keyPressed(GenericReaderCanvas.DOWN);
                Assert.Equal(40, phone.canvas.showing.getScroll());
                Assert.True(links[1].hasFocus());
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                Fields r = Sent(phone);
                Assert.Equal(8, r.at(1));
                // at(6) carries the panel's scroll at the moment the link is followed.
                Assert.Equal(40, r.at(6));
            }
        }

        [Fact]
        public void WhatAScrolledPanelHoldsIsDrawnWhereItMovedAndItsLastOneEndsThePanel()
        {
            using (Phone phone = new Phone())
            {
                Start(phone, "scrolled");
                // This is the map tile at (0, 0): (0 + 128) << 8 plus 0 + 128 gives 32896.
                int w = phone.canvas.pp_canvas_width, tile = (128 << 8) + 128;
                // a 40 px view over a bordered text, a one-tile map and a sound ending at 140
                phone.receive(PageMsg(6,
                    Comp(1, 0, 0, w, 200, 15, new Msg(16)),
                    Comp(2, 0, 20, w, 40, 15, new Msg(16).Bool(4, true).Short(5, 40).Short(6, 4)),
                    Comp(3, 0, 40, 100, 30, 23, new Msg(24).Str(2, "x")).Shorts(9, 2, 2, 2, 2),
                    Comp(4, 120, 50, 20, 20, 17, new Msg(18).Byte(1, 1).Byte(2, 1).Short(7, 20)),
                    Comp(5, 0, 90, w, 50, 20, new Msg(21).Str(1, "song.mp3"))));
                Assert.Equal(SecondPass(6, tile, 20, 4), phone.next());
                phone.receive(ImageMsg(tile, 20, 4, Png(20, 20, Red)));
                Draw(phone);
                phone.canvas.showing.scrollDown(100);
                // Asked for 100, the scroll stops at 80. The last held component ends at 140, and
                // the panel starts at 20 and shows 40, so 140 - 20 - 40.
                Assert.Equal(140 - 20 - 40, phone.canvas.showing.getScroll());

                // Going back up 60 leaves a scroll of 20, so everything the panel holds is drawn
                // 20 px above its place.
                phone.canvas.showing.scrollUp(60);
                Bitmap shot = Draw(phone);
                AssertColor(Navy, shot.GetPixel(50, 20));  // the text's top border, 20 up
                AssertColor(White, shot.GetPixel(50, 40)); // inside the text
                AssertColor(Red, shot.GetPixel(130, 35));  // the tile, 20 up
            }
        }

        [Fact]
        public void ImagesComeInTheSecondPassThenFromMemoryAndAfterARestartFromDisk()
        {
            Msg page = null;
            using (Phone phone = new Phone())
            {
                Assert.Equal(2, Start(phone, "images"));
                int w = phone.canvas.pp_canvas_width;
                page = PageMsg(2,
                    Comp(1, 0, 0, w, 40, 15, new Msg(16).Bool(1, true).List(3, Link(7))),
                    Comp(2, 10, 50, 30, 10, 16, new Msg(17).Byte(3, 3).Byte(4, 1).Byte(5, 127).List(2, Link(8))));
                phone.receive(page);
                Assert.Equal(SecondPass(2, 1, w, 40, 2, 30, 10), phone.next());
                phone.receive(ImageMsg(1, w, 40, Png(20, 10, Red), null, false));
                phone.receive(ImageMsg(2, 30, 10, Png(90, 10, Grey)));
                Assert.All(phone.canvas.showing.getLinks(), c => Assert.True(((Image2Pass)c).isLoaded()));

                // The same page again comes from memory: the images are loaded at once and nothing
                // is asked.
                phone.receive(page);
                Assert.All(phone.canvas.showing.getLinks(), c => Assert.True(((Image2Pass)c).isLoaded()));
                Bitmap shot = Draw(phone);
                AssertColor(Red, shot.GetPixel(w / 2, 5));   // the panel's image stays centred
                AssertColor(Orange, shot.GetPixel(5, 5));
                // Had the resent page caused a second pass, that message would be read here
                // instead and would fail Sent's type check.
                phone.reader.getPage(new Request(9, 0, null, 0), false);
                Assert.Equal(9, Sent(phone).at(1));          // nothing was asked before
            }
            using (Phone phone = new Phone())
            {
                Assert.Equal(4, Start(phone, "images", true));      // the style sheet comes from disk
                phone.receive(page);
                // After the restart the images come from the disk cache, again with no second
                // pass.
                Assert.All(phone.canvas.showing.getLinks(), c => Assert.True(((Image2Pass)c).isLoaded()));
                phone.reader.getPage(new Request(9, 0, null, 0), false);
                Assert.Equal(9, Sent(phone).at(1));
            }
        }

        [Fact]
        public void AnimatedImagesMoveAFrameEveryDelayWhileTheyLoopOrHaveFocus()
        {
            Func<Msg, Component> image = m => Component.parseComponent((IncomingMsgComponent)Comp(1, 0, 0, 10, 10, 16, m).Parse());
            Component always = image(new Msg(17).Byte(3, 3).Byte(4, 1).Byte(5, 1).Int(8, 200));
            // With this image, every second tick moves a frame.
            Assert.Equal(new[] { false, true, false, true, false, false }, Enumerable.Range(0, 6).Select(i => always.tick(0)));

            // Without focus this image never moves, and setFocus(null) is enough to start it.
            Component onFocus = image(new Msg(17).Byte(3, 3).Byte(5, 127).Int(8, 100));
            Assert.False(onFocus.tick(0));
            onFocus.setFocus(null);
            Assert.True(onFocus.tick(0));
        }

        [Fact]
        public void CacheKeysAreIdWidthHeightAndStyleSheetAndLoading()
        {
            using (Phone phone = new Phone())
            {
                Start(phone, "keys");
                phone.receive(new Msg(2));
                phone.receive(PageMsg(6,
                    Comp(5, 0, 0, 20, 10, 16, new Msg(17)),
                    Comp(6, 0, 10, 20, 10, 16, new Msg(17).Byte(4, 4)),
                    Comp(7, 0, 20, 50, 10, 18, new Msg(19).Byte(2, 5)),
                    Comp(8, 0, 30, 16, 16, 17, new Msg(18).Byte(1, 1).Byte(2, 1).Short(7, 16))));
                // The rate-it, 50 px wide with five stars, asks for one 10x10 star. The map tile
                // (0, 0) is id 32896.
                Assert.Equal(SecondPass(6, 5, 20, 10, 6, 20, 10, 7, 10, 10, 32896, 16, 8), phone.next());
                byte[] png = Png(4, 4, Red);
                phone.receive(ImageMsg(5, 20, 10, png, null, false));
                phone.receive(ImageMsg(6, 20, 10, png, null, false));
                phone.receive(ImageMsg(7, 10, 10, png, null, false));
                phone.receive(ImageMsg(32896, 16, 8, png));

                string cache = Directory.GetDirectories(Folder, "cache_*_keys").Single();
                // Files are named id x width x height. Image 6 is answered but leaves no file.
                // Ordinal order puts digits before the underscore.
                Assert.Equal(new[] { "32896x16x8.sav", "5x20x10.sav", "7x10x10.sav", "_C_.sav", "_L_.sav" },
                    Directory.GetFiles(cache).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));

                // a file written again moves to the end of the cache's list and stands there once
                phone.receive(ImageMsg(5, 20, 10, png, null, false));
                // content is the file cache's private list in write order, read by reflection.
                ArrayList content = (ArrayList)Phone.get(Phone.get(phone.reader, "fileCache"), "content");
                Assert.Equal(5, content.Count);
                Assert.Equal("5x20x10.sav", Path.GetFileName((string)content[4]));
            }
        }

        [Fact]
        public void AStyleSheetFromDiskTypesWithTheTwoTapKeysItCameWith()
        {
            const string twoTap = " 0|erER1|tyTY2|uiUI3|dfDF4|ghGH5|jkJK6|cvCV7|bnBN8|mM9|*|#|qwQW!|opOP.|asAS?|lL,|zxZX@";
            using (Phone phone = new Phone())
                Start(phone, "twotap", false, StyleSheet(twoTap));
            // The two-tap map has 17 cells against ThreeTap's 12. Since ThreeTap is parsed again
            // before the restart, the second check holds only if the style sheet from disk brings
            // its own keys back.
            Assert.Equal(17, MemoryThreeTap.THREE_TAP.Length);
            MemoryThreeTap.parseThreeTap(ThreeTap);
            using (Phone phone = new Phone())
                Assert.Equal(4, Start(phone, "twotap", true));
            Assert.Equal(17, MemoryThreeTap.THREE_TAP.Length);
            MemoryThreeTap.parseThreeTap(ThreeTap);
        }

        [Fact]
        public void StyleSheetScopesWhoseNumbersRunTogetherStayApart()
        {
            Func<int, int, Msg> item = (type, pos) => new Msg(4).Byte(1, type).Short(3, pos);
            // page 2 with component 15 and page 21 with component 5
            MCSS.parseMCSS((IncomingMsgResponseMCSS)new Msg(3).List(1, item(3, 0))
                .List(3, new Msg(6).Int(1, 2).List(2, new Msg(5).Int(1, 15).List(2, item(3, 1))),
                         new Msg(6).Int(1, 21).List(2, new Msg(5).Int(1, 5).List(2, item(3, 2))))
                .Ints(4, Zigzag(0xFFFFFF), Zigzag(0x000080), Zigzag(0xFF8800)).Short(5, 1)
                .List(6, new Msg(7).Bytes(1, new byte[3]).Ints(2, Zigzag(0x303030)).Shorts(3, 0).Bool(4, true)).Parse());
            // Joined as digits, both scopes would read 215, yet each must find its own colour.
            MCSS.page = 2;
            Assert.Equal(0x000080, MCSS.getColor(15, MCSS.BG_COLOR));
            MCSS.page = 21;
            Assert.Equal(0xFF8800, MCSS.getColor(5, MCSS.BG_COLOR));
            // Component 15 has no scope on page 21, so the sheet-wide item gives colour 0, white.
            Assert.Equal(0xFFFFFF, MCSS.getColor(15, MCSS.BG_COLOR));
        }

        [Fact]
        public void FontsMeasureEveryCharacterAndWrapIntoAnyWidth()
        {
            Sybevo.EVLADEX.Burro.MFont.setFontSize(10, 12, 15);
            Sybevo.EVLADEX.Burro.MFont lite = Sybevo.EVLADEX.Burro.MFont.getDefaultLiteFont();
            ArrayList lines = null;
            // Wrapping into 1 px, where no character fits, must still end, with one character per
            // line.
            Assert.True(Harness.ends(() => lines = lite.wrap("ab", 1)), "wrap did not end");
            Assert.Equal(new[] { "a", "b" }, lines.Cast<string>());

            // a bitmap font without accents: 94 glyphs 4 px wide, then the strip
            byte[] strip = Png(94 * 4, 10, Grey);
            MemoryStream blob = new MemoryStream();
            blob.Write(new byte[] { 1, 0, 0, 0, 10, 8, 3, 0 }, 0, 8);
            // 95 big-endian offsets bound the 94 glyphs: glyph i spans i*4 to i*4+4, and the last
            // offset is 376.
            for (int i = 0; i < 95; i++)
                blob.Write(new byte[] { (byte)(i * 4 >> 8), (byte)(i * 4) }, 0, 2);
            blob.Write(new byte[] { (byte)(strip.Length >> 8), (byte)strip.Length, 0, 0, 0xFF, 0xFF, 0, 0 }, 0, 8);
            blob.Write(strip, 0, strip.Length);
            Sybevo.EVLADEX.Burro.MFont font = new Sybevo.EVLADEX.Burro.MFont((sbyte[])(Array)blob.ToArray(), 0, false);
            // A character the font lacks still measures, here as wide as '.'.
            Assert.Equal(font.stringWidth("."), font.stringWidth("ß"));
            using (Bitmap b = new Bitmap(40, 20))
            using (Graphics g = Graphics.FromImage(b))
                Assert.Equal(8, font.drawString(new Sybevo.EVLADEX.Burro.Graphics(g, 20), "ç¿", 0, 0, 20));
        }

        [Fact]
        public void TransparentPaletteEntriesOfAPngTurnMagenta()
        {
            // 2x1, palette red and white, the white entry fully transparent
            string hex = "89504e470d0a1a0a0000000d4948445200000002000000010803000000c3fc8fb800000006504c5445ff0000ffffff411d34110000000274524e53ff00e5b7304a0000000b49444154789c636060040000040002bf7a3f4a0000000049454e44ae426082";
            sbyte[] png = Enumerable.Range(0, hex.Length / 2).Select(i => (sbyte)Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
            Bitmap b = Sybevo.EVLADEX.Burro.Image.createImage(png, 0, png.Length).getImage();
            AssertColor(Red, b.GetPixel(0, 0));
            AssertColor(Color.Magenta, b.GetPixel(1, 0));
        }

        [Fact]
        public void ImageMapAsksForTheTilesThatComeIntoViewAndSendsItsCentre()
        {
            // Each axis is offset by 128, one byte apiece. For example, tile(1, 0) is 129 << 8
            // plus 128, which gives 33152.
            Func<int, int, int> tile = (x, y) => ((x + 128) << 8) + (y + 128);
            Func<int[], int[]> asked = ids => ids.SelectMany(id => new[] { id, 8, 30 }).ToArray();
            Action<Phone, int[]> answer = (phone, ids) =>
            {
                for (int i = 0; i < ids.Length; i++)
                    phone.receive(ImageMsg(ids[i], 8, 30, Png(8, 8, Grey), null, i == ids.Length - 1));
            };
            using (Phone phone = new Phone())
            {
                Start(phone, "map");
                phone.receive(PageMsg(3, Comp(30, 0, 0, 24, 24, 17, new Msg(18).Byte(1, 3).Byte(2, 3)
                    .Byte(3, -2).Byte(4, 2).Byte(5, -2).Byte(6, 2).Short(7, 8).Byte(8, 4).List(9, Link(9, "map=1")))));
                // The 3x3 tiles round (0, 0) are asked column by column from the left, each column
                // from y 1 down to -1.
                int[] view = { tile(-1, 1), tile(-1, 0), tile(-1, -1), tile(0, 1), tile(0, 0), tile(0, -1), tile(1, 1), tile(1, 0), tile(1, -1) };
                Assert.Equal(SecondPass(3, asked(view)), phone.next());
                answer(phone, view);

                phone.canvas.keyPressed(GenericReaderCanvas.RIGHT);
                // Moving right brings in column 2 over two second passes: two tiles first, then
                // the third on its own.
                Assert.Equal(SecondPass(3, asked(new[] { tile(2, 1), tile(2, 0) })), phone.next());
                answer(phone, new[] { tile(2, 1), tile(2, 0) });
                Assert.Equal(SecondPass(3, asked(new[] { tile(2, -1) })), phone.next());
                answer(phone, new[] { tile(2, -1) });

                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                Fields r = Sent(phone);
                Assert.Equal(9, r.at(1));
                // The link's parameter is followed by the centre tile after the move, x 1 and y 0.
                Assert.Equal("map=1|1,0", r.at(3));
            }
        }

        [Fact]
        public void RateItShowsStarsFromTheSecondPassAndSendsTheRatingOnFireOrTap()
        {
            using (Phone phone = new Phone())
            {
                Start(phone, "rate");
                Msg page = PageMsg(4, Comp(40, 0, 0, 50, 10, 18, new Msg(19).Byte(2, 5).Byte(4, 2).List(5, Link(9)).Byte(6, 7)));
                phone.receive(page);
                Assert.Equal(SecondPass(4, 40, 10, 10), phone.next());
                phone.receive(ImageMsg(40, 10, 10, Png(10, 10, Red), Png(10, 10, Grey)));

                phone.canvas.keyPressed(GenericReaderCanvas.RIGHT);
                phone.canvas.keyPressed(GenericReaderCanvas.RIGHT);
                // After two RIGHTs the rating is 2, so the first two stars (x 0 to 20) show the
                // first picture and the third shows the second picture.
                Bitmap shot = Draw(phone);
                AssertColor(Red, shot.GetPixel(15, 5));
                AssertColor(Grey, shot.GetPixel(25, 5));
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                // The name comes from field 6 (7), and the value is the rating.
                Assert.Equal("rate7=2", Sent(phone).at(3));

                phone.receive(page);
                // x 45 falls in the fifth 10 px star, so the rating is 5.
                phone.canvas.pointerPressed(45, 5);
                phone.canvas.pointerReleased(45, 5);
                Assert.Equal("rate7=5", Sent(phone).at(3));
            }
        }

        [Fact]
        public void ATapOnTheCentreIconOfABottomDockOrOnTheOneRightOfItOpensThatItem()
        {
            using (Phone phone = new Phone())
            {
                Start(phone, "dock");
                // four 40 px icons in one strip, which wraps on the wider screen
                Msg dock = new Msg(30).Byte(4, 0).Int(5, 70).Byte(6, 3).Short(7, 40)
                    .Strs(2, "a", "b", "c", "d").List(3, Link(3), Link(4), Link(5), Link(6));
                Msg page = PageMsg(1, Comp(11, 0, 0, 50, 20, 23, new Msg(24).Str(2, "text"))).List(10, new Msg(29).Str(2, "Dock").List(6, dock));
                phone.receive(page);
                Assert.Equal(SecondPass(1, 70, 0, 40), phone.next());
                // The strip is 160 px wide, four icons of 40.
                phone.receive(ImageMsg(70, 0, 40, Png(160, 40, Grey)));

                // back, with no page to go back to, is dropped: the selection wraps over two items
                Msg twoLeft = new Msg(30).Byte(4, 0).Int(5, 71).Byte(6, 3).Short(7, 40)
                    .Strs(2, "a", "back", "c").List(3, Link(3), Link(-9997), Link(5));
                phone.receive(PageMsg(1, Comp(11, 0, 0, 50, 20, 23, new Msg(24).Str(2, "text"))).List(10, new Msg(29).Str(2, "Dock").List(6, twoLeft)));
                Assert.Equal(SecondPass(1, 71, 0, 40), phone.next());
                // With back dropped, the strip holds two icons, 80 px.
                phone.receive(ImageMsg(71, 0, 40, Png(80, 40, Grey)));
                phone.canvas.keyPressed(GenericReaderCanvas.KEY_LEFT_SOFT);
                // Two RIGHTs over the two items left come back to the first, page 3.
                phone.canvas.keyPressed(GenericReaderCanvas.RIGHT);
                phone.canvas.keyPressed(GenericReaderCanvas.RIGHT);
                Draw(phone);
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                Assert.Equal(3, Sent(phone).at(1));

                // y lies in the 40 px dock at the bottom. A tap on the centre icon opens the first
                // item, and a tap 40 px to its right opens the second.
                int y = phone.canvas.pp_canvas_height - 20, centre = phone.canvas.pp_canvas_width / 2;
                for (int i = 0; i < 2; i++)
                {
                    phone.receive(page);
                    phone.canvas.keyPressed(GenericReaderCanvas.KEY_LEFT_SOFT);
                    phone.canvas.pointerPressed(centre + 40 * i, y);
                    phone.canvas.pointerReleased(centre + 40 * i, y);
                    Assert.Equal(3 + i, Sent(phone).at(1));
                }
            }
        }
    }
}
