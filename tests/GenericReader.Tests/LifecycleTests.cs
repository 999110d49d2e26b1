using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using JciServer;
using Sybevo.EVLADEX.GenericReader;
using Sybevo.EVLADEX.Jci;
using Xunit;

namespace GenericReader.Tests
{
    /// <summary>
    /// The program's own life through its window and reader: pause and resume, reconnect, restart
    /// after the forced timeout, size changes, exit, the hidden info screens and the error popups.
    /// Server events come as JCI frames on the phone's connection. Needs a display (xvfb-run).
    /// </summary>
    [Collection("window")]
    public class LifecycleTests
    {
        static Msg Req(int page)
        {
            return new Msg(9).SInt(1, page);
        }

        /// <summary>A page with one text and a footer whose left soft key opens page next and whose
        /// right one, when given, opens a menu.</summary>
        static Msg Page(int id, int next, Msg rsk = null)
        {
            Msg footer = new Msg(29).Str(2, "Next").List(4, Req(next));
            if (rsk != null)
                footer.Str(3, "Menu").List(7, rsk);
            return new Msg(8).Int(1, id).List(10, footer)
                .List(11, new Msg(10).Int(1, id * 10).Short(5, 200).Short(6, 20).List(23, new Msg(24).Str(2, "Page " + id)));
        }

        /// <summary>What the window system raises on the window: OnActivated, OnDeactivate.</summary>
        static void Raise(GenericReaderCanvas canvas, string handler)
        {
            typeof(GenericReaderCanvas).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(canvas, new object[] { EventArgs.Empty });
        }

        /// <summary>The text of the popup in front (resuming popup first), its wrapped lines joined.</summary>
        static string PopupText(GenericReaderCanvas canvas)
        {
            object popup = Phone.get(canvas, "resumingPopup") ?? Phone.get(canvas, "popUpMessage");
            return popup == null ? null : string.Join(" ", ((ArrayList)Phone.get(popup, "message")).ToArray());
        }

        static bool Shows(Phone phone, string text)
        {
            string shown = PopupText(phone.canvas);
            return shown != null && Regex.Replace(shown, " +", " ").Trim() == Regex.Replace(text, " +", " ");
        }

        static void Keys(Phone phone, string keys)
        {
            foreach (char c in keys)
                phone.canvas.keyPressed(c);
        }

        /// <summary>A JCI frame from the server on the phone's current connection.</summary>
        static void Frame(Phone phone, int type, params byte[] payload)
        {
            Server.writeFrame(((TcpClient)Phone.get(phone, "client")).GetStream(), 4, type, payload);
        }

        static byte[] Utf(byte[] head, string text)
        {
            MemoryStream m = new MemoryStream();
            DataOutputStream d = new DataOutputStream(m);
            d.write(head);
            d.writeUTF(text);
            d.Flush();
            return m.ToArray();
        }

        [Fact]
        public void DeactivationPausesTheTimerAndDrawingUntilActivatedAgain()
        {
            using (Phone phone = new Phone())
            {
                // page 1 opens page 2 one second after it shows; the client prefetches page 2 at once
                phone.receive(Page(1, 5).Int(8, 1000).List(9, Req(2)));
                Assert.Equal(2, new Fields(phone.next()).at(1));
                phone.receive(Page(2, 5));

                Raise(phone.canvas, "OnActivated");
                Raise(phone.canvas, "OnDeactivate");
                Assert.Null(Phone.get(phone.canvas, "_thread"));
                phone.canvas.resetMenuLabels("Other", null);
                Thread.Sleep(2000);
                // the timer stood still while the window was deactivated
                Assert.Equal(1, phone.canvas.showing.id);
                Raise(phone.canvas, "OnActivated");

                Assert.NotNull(Phone.get(phone.canvas, "_thread"));
                Assert.Equal("&Next", ((MenuItem)Phone.get(phone.canvas, "_nativeLeftMenuItem")).Text);
                // and goes on from where it stopped: page 2, fetched ahead, is shown
                Harness.waitFor(() => phone.canvas.showing.id == 2);
            }
        }

        [Fact]
        public void ATimerThatRanOutIsNotStartedAgainByAPauseAndResume()
        {
            using (Phone phone = new Phone())
            {
                // page 2, asked for ahead, does not come
                phone.receive(Page(1, 5).Int(8, 300).List(9, Req(2)));
                Assert.Equal(2, new Fields(phone.next()).at(1));
                object screen = Phone.get(phone.canvas, "currScreen");
                Thread.Sleep(1000);

                Raise(phone.canvas, "OnActivated");
                Raise(phone.canvas, "OnDeactivate");
                Raise(phone.canvas, "OnActivated");
                Assert.Same(screen, Phone.get(phone.canvas, "currScreen"));
                Assert.Null(Phone.get(screen, "timer"));
            }
        }

        [Fact]
        public void ALostSessionResumesOnYesAndAPausedOneReplaysThePendingRequest()
        {
            using (Phone phone = new Phone())
            {
                phone.receive(Page(1, 2));
                ((TcpClient)Phone.get(phone, "client")).Close();
                Harness.waitFor(() => PopupText(phone.canvas) != null);
                Assert.Contains("Try to resume?", PopupText(phone.canvas));

                // YES: the session comes back (the phone answers the new AUTHENTICATE) and the popup goes
                phone.canvas.keyPressed(phone.canvas.getLSK());
                Harness.waitFor(() => phone.reader.isJciConnected() && !phone.canvas.isPopupShowing() && !phone.reader._isPaused);

                // an error of the application pauses without a popup; the next link resumes and is sent
                Frame(phone, 0x8000 | JCI.MSG_TYPE_GME_NOTIFY_WKR_MESSAGE, Utf(new byte[] { JCI.JCI_ERROR_UNSPECIFIED_APPLICATION }, ""));
                Harness.waitFor(() => !phone.reader.isJciConnected());
                Assert.False(phone.canvas.isPopupShowing());
                phone.canvas.keyPressed(phone.canvas.getLSK());
                Assert.Equal(2, new Fields(phone.next()).at(1));
                Harness.waitFor(() => !phone.canvas.isPopupShowing());
            }
        }

        [Fact]
        public void TheForcedTimeoutRestartsTheApplicationOnTheLiveSession()
        {
            using (Phone phone = new Phone())
            {
                phone.reader.getPage(new Request(1, 0, null, 0), false);
                phone.next();
                phone.receive(Page(1, 2));
                phone.canvas.keyPressed(phone.canvas.getLSK());
                phone.next();
                Assert.True(phone.canvas.hasBack());

                // JCI-TIMEOUT of 1 ms, armed as a key press arms it
                Phone.set(phone.reader, "_jciTimeout", 1);
                phone.reader.setJciTimeout();
                Assert.Equal("setup2", new DataInputStream(phone.next()).readUTF());

                Assert.False(phone.canvas.hasBack());
                Assert.Null(phone.canvas.showing);
                Assert.True(phone.reader.isJciConnected());
                Assert.True(Shows(phone, "Could not resume current session. Restarting application. Press EXIT to quit."));
            }
        }

        [Fact]
        public void ProcessErrorCountsErrorsAndKeepsTheSessionForOtherErrors()
        {
            using (Phone phone = new Phone())
            {
                for (int i = 1; i <= 3; i++)
                {
                    Frame(phone, 0x8000 | JCI.MSG_TYPE_GME_NOTIFY_WKR_MESSAGE, Utf(new byte[] { 5 }, "Odd " + i));
                    Harness.waitFor(() => Shows(phone, "Odd " + i + "(2)"));
                }
                Assert.True(phone.reader.isJciConnected());
                Frame(phone, 0x8000 | JCI.MSG_TYPE_GME_NOTIFY_WKR_MESSAGE, Utf(new byte[] { 5 }, "Odd 4"));
                Harness.waitFor(() => Shows(phone, "No connection currently available.  Please try again later."));
            }
        }

        [Fact]
        public void AnOrientationFlipSendsTheNewSizeAndThePageAgain()
        {
            using (Phone phone = new Phone())
            {
                phone.reader.getPage(new Request(1, 0, null, 0), false);
                phone.next();
                phone.receive(Page(1, 2));

                // the canvas is the window's client area, below its menu bar
                phone.canvas.Size = new System.Drawing.Size(321, 248);
                Fields size = new Fields(phone.next());
                Assert.Equal(new object[] { 321, phone.canvas.ClientSize.Height }, new[] { size.at(1), size.at(2) });
                Assert.Equal(1, new Fields(phone.next()).at(1));

                // wider but still landscape: a new buffer only; the next message is the flip back
                phone.canvas.Size = new System.Drawing.Size(331, 248);
                Assert.Equal(331, ((System.Drawing.Bitmap)Phone.get(phone.canvas, "buffer")).Width);
                phone.canvas.Size = new System.Drawing.Size(248, 321);
                size = new Fields(phone.next());
                Assert.Equal(new object[] { 248, phone.canvas.ClientSize.Height }, new[] { size.at(1), size.at(2) });
            }
        }

        [Fact]
        public void ExitDisconnectsAndShowsTheOutroWhichEndsTheProgram()
        {
            using (Phone phone = new Phone())
            {
                phone.receive(Page(1, MsgProtocol.LINK_EXIT));
                phone.canvas.keyPressed(phone.canvas.getLSK());
                Assert.Equal(GenericReaderCanvas.PP_SCREEN_OUTRO, phone.canvas.ppGetScreen());
                Assert.Null(Phone.get(phone.reader, "_jci"));
                // the outro quits after its three seconds; the test stops it there, as the program's
                // Application.Exit would end the message loops of the tests after it
                ((Sybevo.EVLADEX.GenericReader.Screen.MyTimer)Phone.get(Phone.get(phone.canvas, "currScreen"), "timer")).deactivate();
            }
        }

        [Fact]
        public void InfoAndCreditScreensOpenOnlyWhileTheRightSoftKeyReadsClose()
        {
            List<Form> shown = new List<Form>();
            bool watching = true;
            Thread watcher = new Thread(() =>
            {
                // closes each message box the keys open
                while (watching)
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                        if ((f.Text == "INFO" || f.Text == "CREDIT") && !shown.Contains(f))
                        {
                            shown.Add(f);
                            f.BeginInvoke(new Action(f.Close));
                        }
                    Thread.Sleep(200);
                }
            });
            using (Phone phone = new Phone())
            {
                Msg menu = new Msg(30).Strs(2, "Two").List(3, Req(2)).Byte(4, 1);
                phone.receive(Page(1, 2, menu));
                watcher.Start();
                try
                {
                    Keys(phone, "#**#");
                    phone.canvas.keyPressed(phone.canvas.getRSK());
                    Keys(phone, "#**#");
                    Keys(phone, "#***#*#");
                    phone.canvas.keyPressed(phone.canvas.getRSK());
                    Keys(phone, "#**#");
                }
                finally
                {
                    watching = false;
                    watcher.Join();
                }
                Assert.Equal(new[] { "INFO", "CREDIT" }, shown.Select(f => f.Text));
            }
        }

        [Fact]
        public void ServerMessagesErrorsAndBadMessagesEndInTheClientsPopups()
        {
            using (Phone phone = new Phone())
            {
                phone.reader.getPage(new Request(1, 0, null, 0), false);
                phone.next();
                phone.receive(Page(1, 2));
                phone.canvas.keyPressed(phone.canvas.getLSK());
                phone.next();

                // a JCI popup message (8193): dialog type 1, category EXCEPTION_URL
                Frame(phone, JCI.MSG_TYPE_CLT_NOTIFY_MESSAGE, Utf(new byte[] { 1, MsgProtocol.EXCEPTION_URL }, "Update at http://127.0.0.1/new"));
                Harness.waitFor(() => Shows(phone, "Update at"));
                Request exit = (Request)Phone.get(Phone.get(Phone.get(phone.canvas, "popUpMessage"), "footer"), "_rskRequest");
                Assert.Equal(new object[] { MsgProtocol.LINK_LAUNCHURL, "http://127.0.0.1/new" }, new object[] { exit.page, exit._params });

                // EXCEPTION_QUIT: the page asked for is dropped from the history
                Frame(phone, JCI.MSG_TYPE_CLT_NOTIFY_MESSAGE, Utf(new byte[] { 1, MsgProtocol.EXCEPTION_QUIT }, "Gone"));
                Harness.waitFor(() => Shows(phone, "Gone"));
                Assert.False(phone.canvas.hasBack());

                // any other category: the whole text in a plain popup
                Frame(phone, JCI.MSG_TYPE_CLT_NOTIFY_MESSAGE, Utf(new byte[] { 1, 1 }, "News at http://127.0.0.1/n"));
                Harness.waitFor(() => Shows(phone, "News at http://127.0.0.1/n"));

                // a message of no known type
                Frame(phone, JCI.MSG_TYPE_GME_NOTIFY_WKR_MESSAGE, 99, 0, 0);
                Harness.waitFor(() => (PopupText(phone.canvas) ?? "").EndsWith("(4)"));

                // a critical error frame ends the session and offers to resume
                Frame(phone, 0x8000 | JCI.MSG_TYPE_CLT_NOTIFY_CRITICAL_ERROR, Utf(new byte[] { 5 }, "Server failure."));
                Harness.waitFor(() => Shows(phone, "Server failure. Try to resume?  NO will exit application."));
                Assert.False(phone.reader.isJciConnected());
            }
        }
    }
}
