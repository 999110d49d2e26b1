using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using AxWMPLib;
using Sybevo.EVLADEX.GenericReader;
using Xunit;
using Reader = Sybevo.EVLADEX.GenericReader.GenericReader;

namespace GenericReader.Tests
{
    /// <summary>
    /// Sound and video pages through the program's window and reader, with the media player and
    /// PlaySound stand-ins as their peers. The window is shown, as the program shows it, so that
    /// it can take the focus back from a player it removes. Needs a display (xvfb-run).
    /// </summary>
    [Collection("window")]
    public class MediaTests
    {
        /// <summary>
        /// GenericReader.xml, the settings the video test changes, lives in this folder.
        /// </summary>
        private static readonly string Folder = Path.GetDirectoryName(typeof(Reader).Assembly.Location);

        static Msg Page(int id, params Msg[] comps)
        {
            return new Msg(8).Int(1, id).List(11, comps);
        }

        static Msg Sound(string source, int config)
        {
            // Field 1 of the sound part is its source, field 2 its config.
            return new Msg(10).Int(1, 21).Short(4, 30).Short(5, 200).Short(6, 50)
                .List(20, new Msg(21).Str(1, source).Byte(2, config));
        }

        static Phone Shown()
        {
            Phone phone = new Phone();
            // A shown window can take the focus back when a player is removed.
            phone.canvas.Show();
            return phone;
        }

        /// <summary>Lets the window handle what the player posted until it reports the status.</summary>
        static void Status(Phone phone, string status)
        {
            // The player's notices arrive as window messages, so they are handled here on the test
            // thread.
            Harness.waitFor(() => { Application.DoEvents(); return phone.canvas.getMediaStatus() == status; });
        }

        [Fact]
        public void SoundFromUrlPlaysPausesAndChangesTheVolumeByKey()
        {
            string song = Path.GetTempFileName();
            try
            {
                using (Phone phone = Shown())
                {
                    phone.receive(Page(5, Sound(song, 1)));
                    Status(phone, "Playing");
                    AxWindowsMediaPlayer player = phone.canvas.Controls.OfType<AxWindowsMediaPlayer>().Single();
                    Assert.Equal(song, player.URL);
                    Assert.Equal("invisible", player.uiMode);

                    // FIRE toggles between pause and play.
                    phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                    Assert.Equal("Paused", phone.canvas.getMediaStatus());
                    phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                    Assert.Equal("Playing", phone.canvas.getMediaStatus());

                    // From 100, two STARs give 60 and a POUND gives 80: steps of 20.
                    phone.canvas.keyPressed(GenericReaderCanvas.KEY_STAR);
                    phone.canvas.keyPressed(GenericReaderCanvas.KEY_STAR);
                    Assert.Equal(60, phone.canvas.getMediaVolume());
                    phone.canvas.keyPressed(GenericReaderCanvas.KEY_POUND);
                    Assert.Equal(80, phone.canvas.getMediaVolume());
                }
            }
            finally
            {
                File.Delete(song);
            }
        }

        /// <summary>
        /// The descriptor itself is redirected, so output written past Console.Out is caught too.
        /// </summary>
        [DllImport("libc")] private static extern int dup(int fd);
        [DllImport("libc")] private static extern int dup2(int fd, int fd2);
        [DllImport("libc")] private static extern int open(string path, int flags, int mode);
        [DllImport("libc")] private static extern int close(int fd);

        /// <summary>The lines the process prints to its standard output while the action runs.</summary>
        static string[] Printed(Action action)
        {
            string file = Path.GetTempFileName();
            int saved = dup(1);
            // 0x241 is O_WRONLY | O_CREAT | O_TRUNC on Linux; 420 is mode 0644.
            int fd = open(file, 0x241, 420);
            dup2(fd, 1);
            // Descriptor 1 now points at the file, so the extra descriptor is no longer needed.
            close(fd);
            try
            {
                action();
            }
            finally
            {
                // Restored in finally, so a failing action does not leave standard output in the
                // file.
                dup2(saved, 1);
                close(saved);
            }
            string[] lines = File.ReadAllLines(file);
            File.Delete(file);
            return lines;
        }

        [Fact]
        public void SoundWithoutSourceAsksForItsSoundAndPlaysWhatComes()
        {
            // a RIFF file of 36 bytes: what PlaySound is given from memory
            byte[] wav = new byte[] { (byte)'R', (byte)'I', (byte)'F', (byte)'F', 28, 0, 0, 0 }.Concat(new byte[28]).ToArray();
            using (Phone phone = Shown())
            {
                // An empty source makes the page ask for the sound: message 5 with component 21 in
                // field 3.
                phone.receive(Page(5, Sound("", 1)));
                Fields second = new Fields(phone.next());
                Assert.Equal(5, second.getMessageType());
                Assert.Equal(21, second.at(3));

                // Message 32 brings the sound: its MIME type, its bytes and the component it
                // belongs to.
                phone.receive(new Msg(32).Str(1, "audio/x-wav").Bytes(2, wav).Int(3, 21));
                string[] lines = Printed(() => phone.canvas.keyPressed(GenericReaderCanvas.FIRE));
                Assert.Equal(new[] { "PlaySound: 36 bytes from memory, flags 0x5" }, lines);
            }
        }

        [Fact]
        public void PagePauseAndSoundEventsReachThePlayer()
        {
            string song = Path.GetTempFileName();
            try
            {
                using (Phone phone = Shown())
                {
                    phone.receive(Page(5, Sound(song, 1)));
                    Status(phone, "Playing");

                    // the error popup pauses the page, and so its sound
                    phone.canvas.POPUP_errorshow("Connection lost!");
                    Assert.Equal("Paused", phone.canvas.getMediaStatus());

                    phone.receive(new Msg(41).Byte(1, MsgProtocol.SOUND_RESUME));
                    // RESUME leaves the sound paused; PLAY is what starts it again.
                    Assert.Equal("Paused", phone.canvas.getMediaStatus());
                    phone.receive(new Msg(41).Byte(1, MsgProtocol.SOUND_PLAY));
                    Assert.Equal("Playing", phone.canvas.getMediaStatus());
                    phone.receive(new Msg(41).Byte(1, MsgProtocol.SOUND_SHUTDOWN));
                    // SHUTDOWN removes the player from the window.
                    Assert.Empty(phone.canvas.Controls.OfType<AxWindowsMediaPlayer>());
                }
            }
            finally
            {
                File.Delete(song);
            }
        }

        static void Settings(Dictionary<string, string> values)
        {
            string file = Path.Combine(Folder, "GenericReader.xml");
            XmlDocument x = new XmlDocument();
            x.Load(file);
            foreach (KeyValuePair<string, string> v in values)
            {
                // An existing key is removed first, so it never appears twice.
                XmlElement e = x.DocumentElement[v.Key];
                if (e != null)
                    x.DocumentElement.RemoveChild(e);
                // A null value only removes the key.
                if (v.Value != null)
                    x.DocumentElement.AppendChild(x.CreateElement(v.Key)).InnerText = v.Value;
            }
            x.Save(file);
        }

        [Fact]
        public void VideoTakesTheScreenFullScreenBySettingAndLeavesWithItsPage()
        {
            string clip = Path.GetTempFileName();
            // Video-URL replaces the clip's own source, so the player gets this file, not
            // "/no/such/clip.mp4".
            Settings(new Dictionary<string, string> { { "Video-URL", clip }, { "Video-Landscape-Full-Screen", "true" } });
            try
            {
                using (Phone phone = Shown())
                {
                    phone.receive(Page(5, new Msg(10).Int(1, 21).Short(5, 200).Short(6, 150)
                        .List(26, new Msg(27).Str(1, "/no/such/clip.mp4").Short(2, 100).Short(3, 160))));
                    Status(phone, "Playing");
                    AxWindowsMediaPlayer player = phone.canvas.Controls.OfType<AxWindowsMediaPlayer>().Single();
                    Assert.Equal(clip, player.URL);
                    // Full screen here means the whole canvas, not the 100 by 160 the component
                    // asks for.
                    Assert.Equal(new System.Drawing.Size(phone.canvas.pp_canvas_width, phone.canvas.pp_canvas_height), player.Size);
                    Assert.True(phone.reader.hasVideo);

                    // the stand-in's screen orientation follows the display's shape
                    System.Drawing.Rectangle screen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                    bool landscape = screen.Width > screen.Height;
                    Assert.Equal(landscape, player.fullScreen);
                    Assert.Equal(landscape ? "none" : "full", player.uiMode);

                    // The wheel steps the volume by 20 as well.
                    phone.canvas.keyPressed(GenericReaderCanvas.WHEEL_DOWN);
                    Assert.Equal(80, player.settings.volume);
                    phone.canvas.keyPressed(GenericReaderCanvas.WHEEL_UP);
                    Assert.Equal(100, player.settings.volume);

                    // A new page removes the player and clears its URL.
                    phone.receive(Page(6, new Msg(10).Int(1, 31).Short(5, 200).Short(6, 20).List(23, new Msg(24).Str(2, "Next"))));
                    Assert.Empty(phone.canvas.Controls.OfType<AxWindowsMediaPlayer>());
                    Assert.Equal("", player.URL);
                }
            }
            finally
            {
                // Both keys are removed again, so later tests see the settings as before.
                Settings(new Dictionary<string, string> { { "Video-URL", null }, { "Video-Landscape-Full-Screen", null } });
                File.Delete(clip);
            }
        }
    }
}
