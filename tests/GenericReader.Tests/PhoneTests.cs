using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using com.sybevo.protocol;
using Sybevo.EVLADEX.GenericReader;
using Sybevo.EVLADEX.Jci;
using Xunit;
using Reader = Sybevo.EVLADEX.GenericReader.GenericReader;

namespace GenericReader.Tests
{
    /// <summary>
    /// The server's events the phone answers: address book, location, vibrate, camera and web view,
    /// each through the program's window and reader. They need a display: xvfb-run -a dotnet test.
    /// </summary>
    [Collection("window")]
    public class PhoneTests
    {
        /// <summary>
        /// The reader looks for contacts.txt and gps.txt beside its own assembly, so the tests
        /// write them there.
        /// </summary>
        private static readonly string Folder = Path.GetDirectoryName(typeof(Reader).Assembly.Location);

        [Fact]
        public void AddressBookSendsTheNamesStartingWithThePhraseAndTheirNumbers()
        {
            // Per the expected answer, an entry with no number is left out and an empty first name
            // leaves only the last name. The phrase must start the full name, so "Anna Jo" is not
            // sent. The third column is the work number and the fourth the mobile. "Jon Late"
            // matches but is not sent, because the answer stops at the 3 given under tag 1.
            File.WriteAllLines(Path.Combine(Folder, "contacts.txt"), new[] {
                "John;Smith;111;222", "Jo;Nobody", ";Jones;333", "Anna;Jo;555", "Joe;Bloggs;;444", "Jon;Late;666" });
            try
            {
                using (Phone phone = new Phone())
                {
                    phone.receive(new Msg(47).Short(1, 3).Str(2, "Jo"));

                    OutgoingMsgAddressBook expected = OutgoingMessageFactory.mk_AddressBook();
                    expected.setName(new[] { "John Smith", "Jones", "Joe Bloggs" });
                    expected.setPhonenumber(new[] { "Work:111|Mobile:222", "Work:333", "Mobile:444" });
                    Assert.Equal(expected.getMessage(), phone.next());
                }
            }
            finally
            {
                File.Delete(Path.Combine(Folder, "contacts.txt"));
            }
        }

        [Fact]
        public void AddressBookWithoutMatchSaysNoNames()
        {
            using (Phone phone = new Phone())
            {
                phone.receive(new Msg(47).Str(2, "Zed"));

                OutgoingMsgAddressBook expected = OutgoingMessageFactory.mk_AddressBook();
                expected.setMessage("No Names");
                Assert.Equal(expected.getMessage(), phone.next());
            }
        }

        [Fact]
        public void LocationSendsTheGpsPositionInMicroDegrees()
        {
            // Only the first two numbers reach the answer; the third plays no part in it.
            File.WriteAllText(Path.Combine(Folder, "gps.txt"), "51.5007 -0.1246 35\n");
            try
            {
                using (Phone phone = new Phone())
                {
                    phone.receive(new Msg(46).Byte(1, 1));

                    OutgoingMsgLocation expected = OutgoingMessageFactory.mk_Location();
                    expected.setLatitude(51.5007);
                    expected.setLongitude(-0.1246);
                    Assert.Equal(expected.getMessage(), phone.next());
                }
            }
            finally
            {
                File.Delete(Path.Combine(Folder, "gps.txt"));
            }
        }

        [Fact]
        public void LocationWithoutGpsSaysNotSupportedAndLetsTheNextRequestGo()
        {
            using (Phone phone = new Phone())
            {
                Phone.set(phone.reader, "supportGPS", false);
                phone.receive(new Msg(46).Byte(1, -1));

                OutgoingMsgLocation expected = OutgoingMessageFactory.mk_Location();
                expected.setMessage("Location Not Supported");
                Assert.Equal(expected.getMessage(), phone.next());

                // the loading of a negative behaviour ends with the answer, so requests are not held
                phone.reader.getPage(new Request(7, 0, null, 0), false);
                // This page request goes out at once only if the refused location request has not
                // left the reader holding requests.
                OutgoingMsgRequestPage page = OutgoingMessageFactory.mk_RequestPage();
                page.setPageid(7);
                Assert.Equal(page.getMessage(), phone.next());
            }
        }

        /// <summary>
        /// The vibrator writes to file descriptor 1 itself rather than through Console.Out, so
        /// catching it means redirecting the descriptor with libc.
        /// </summary>
        [DllImport("libc")] private static extern int dup(int fd);
        [DllImport("libc")] private static extern int dup2(int fd, int fd2);
        [DllImport("libc")] private static extern int open(string path, int flags, int mode);
        [DllImport("libc")] private static extern int close(int fd);

        [Fact]
        public void VibrateSwitchesTheVibratorOnThenOff()
        {
            // the vibrator stand-in prints to the process's standard output
            string file = Path.GetTempFileName();
            string[] lines = new string[0];
            using (Phone phone = new Phone())
            {
                // Keep a copy of the real standard output so the finally block can put it back for
                // the test runner.
                int saved = dup(1);
                // 0x241 is O_WRONLY | O_CREAT | O_TRUNC on Linux, and 420 is mode 0644.
                int fd = open(file, 0x241, 420);
                dup2(fd, 1);
                // After dup2 the file stays open through descriptor 1, so this second handle is no
                // longer needed.
                close(fd);
                try
                {
                    phone.receive(new Msg(42).Byte(1, 1));
                    // The "off" line comes some time after "on". Polling up to 50 × 100 ms gives
                    // it 5 seconds before the assert reports what arrived.
                    for (int i = 0; i < 50 && lines.Length < 2; i++)
                    {
                        Thread.Sleep(100);
                        lines = File.ReadAllLines(file).Where(l => l.StartsWith("Vibrator")).ToArray();
                    }
                }
                finally
                {
                    dup2(saved, 1);
                    close(saved);
                    File.Delete(file);
                }
            }
            Assert.Equal(new[] { "Vibrator (LED 1): on", "Vibrator (LED 1): off" }, lines);
        }

        [Fact]
        public void CameraSendsThePictureThenFollowsItsRequestWithItsGroup()
        {
            // The camera's link asks for page 9, and the camera is in group 2 (tag 28, byte 1).
            // The check box below is in group 2 as well, so its value rides along with the
            // request.
            Msg camera = new Msg(10).Int(1, 21).Short(3, 10).Short(4, 10).Short(5, 100).Short(6, 60)
                .List(27, new Msg(28).Byte(1, 2).List(2, new Msg(9).SInt(1, 9).SInt(2, 3)));
            Msg checkBox = new Msg(10).Int(1, 22).Short(3, 10).Short(4, 80).Short(5, 100).Short(6, 20)
                .List(14, new Msg(14).Str(2, "Share").Bool(3, true).Byte(5, 2));
            using (Phone phone = new Phone())
            {
                phone.receive(new Msg(8).Int(1, 5).List(11, camera, checkBox));
                Assert.IsType<CameraComp>(phone.canvas.showing.getLinks()[0]);

                // The picture's name is not known beforehand, so the new file is found by
                // comparing listings. Single fails if FIRE saved none or more than one.
                string[] before = Directory.GetFiles(Folder, "picture*.jpg");
                phone.canvas.keyPressed(GenericReaderCanvas.FIRE);
                string picture = Directory.GetFiles(Folder, "picture*.jpg").Except(before).Single();
                try
                {
                    OutgoingMsgCamera expected = OutgoingMessageFactory.mk_Camera();
                    expected.setDatatype("jpeg");
                    // The runtime lets a byte[] pass as sbyte[] through an object cast, keeping
                    // the same bytes.
                    expected.setData((sbyte[])(Array)File.ReadAllBytes(picture));
                    Assert.Equal(expected.getMessage(), phone.next());
                }
                finally
                {
                    File.Delete(picture);
                }

                // The picture comes first, then the camera's page request, carrying check box 22's
                // value as "22=True".
                Fields request = new Fields(phone.next());
                Assert.Equal(4, request.getMessageType());
                Assert.Equal(9, request.at(1));
                Assert.Equal("22=True", request.at(3));
            }
        }

        [Fact]
        public void WebViewShowsTheBrowserOverItsPlaceUntilTheNextPage()
        {
            Msg web = new Msg(10).Int(1, 31).Short(3, 0).Short(4, 40).Short(5, 200).Short(6, 150)
                .List(28, new Msg(48).Str(1, "http://127.0.0.1/page"));
            Msg text = new Msg(10).Int(1, 32).Short(5, 200).Short(6, 20).List(23, new Msg(24).Str(2, "Next"));
            using (Phone phone = new Phone())
            {
                phone.receive(new Msg(8).Int(1, 5).List(11, web));
                WebBrowser browser = Assert.Single(phone.canvas.Controls.OfType<WebBrowser>());
                // The bounds are tags 3 to 6 of the component: x 0, y 40, width 200, height 150.
                Assert.Equal(new System.Drawing.Rectangle(0, 40, 200, 150), browser.Bounds);

                phone.receive(new Msg(8).Int(1, 6).List(11, text));
                // Showing the next page takes the browser off the canvas.
                Assert.Empty(phone.canvas.Controls.OfType<WebBrowser>());
            }
        }
    }
}
