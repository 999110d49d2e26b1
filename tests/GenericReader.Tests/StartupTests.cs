using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using JciServer;
using Sybevo.EVLADEX.GenericReader;
using Sybevo.EVLADEX.Jci;
using Xunit;

namespace GenericReader.Tests
{
    /// <summary>
    /// The start-up job against the stand-in content server, and the JCI rules it rests on. The
    /// client reads its port from the copy of GenericReader.xml beside the program here, so each
    /// test writes the port of its server into that copy. Needs a display (xvfb-run).
    /// </summary>
    public class StartupTests
    {
        private static readonly string dir = Path.GetDirectoryName(typeof(JCI).Assembly.Location);

        [Fact]
        public void ClientGetsSetupStyleSheetAndFirstPage()
        {
            Server server = new Server(Path.Combine(dir, "site", "site.xml"), 0);
            server.start();
            Harness.usePort(server.getPort());
            // Caches left by an earlier run would let the client skip the server, so they are
            // removed to make it fetch setup, style sheet and page.
            foreach (string cache in Directory.GetDirectories(dir, "cache_*"))
                Directory.Delete(cache, true);
            // the window is shown on the test's own thread, as the other window tests do
            GenericReaderCanvas canvas = new GenericReaderCanvas();
            canvas.Show();
            try
            {
                // No Application.Run drives this thread, so the window's messages are pumped here
                // while waiting.
                Harness.waitFor(() => { Application.DoEvents(); return canvas.showing != null; });
                Assert.Equal(1, canvas.showing.id);
                Assert.Equal(4, canvas.showing.size());
                Assert.NotNull(canvas.showing.getFooter());
                // This colour can only have come from the style sheet the server sent.
                Assert.Equal(0xD8E4F4, MCSS.getColor(50, MCSS.BG_COLOR));
            }
            finally
            {
                canvas.ppMIDlet.Dispose();
                canvas.cleanUp();
                canvas.Dispose();
                server.stop();
            }
        }

        [Fact]
        public void NothingButTheHandshakeLeavesBeforeTheSessionId()
        {
            using (Peer peer = new Peer())
            {
                // A worker message is queued while there is no session yet.
                DataOutputStream d = peer.jci.getMessage(4, JCI.MSG_TYPE_GME_WKR_MESSAGE);
                d.write(new byte[] { 1, 2, 3 });
                peer.jci.sendMessage();
                Thread.Sleep(1000);
                // After a second nothing but the handshake may have arrived, so no byte waits on
                // the socket.
                Assert.Equal(0, peer.client.Available);

                // Only once the authenticated notice arrives may the queued message follow.
                peer.send(JCI.MSG_TYPE_USR_NOTIFY_AUTHENTICATED, 0, 0, 0, 7, 0, 0, 0, 0, 0, 0);
                Assert.Equal(new byte[] { 1, 2, 3 }, peer.expect(JCI.MSG_TYPE_GME_WKR_MESSAGE));
                // the queue opens with the session id, before the reader is told
                Harness.waitFor(() => { lock (peer.notif.commands) return peer.notif.commands.Contains(JCI.MSG_TYPE_USR_NOTIFY_AUTHENTICATED); });
            }
        }

        [Fact]
        public void AnErrorFrameReachesProcessErrorAndEndsTheSession()
        {
            using (Peer peer = new Peer())
            {
                // The type carries the high bit 0x8000, which marks an error frame. The expected
                // text shows the bit stripped, 5 taken as the error number and the rest read as a
                // length-prefixed string.
                peer.send(0x8000 | JCI.MSG_TYPE_CLT_NOTIFY_CRITICAL_ERROR, 5, 0, 4, (byte)'b', (byte)'o', (byte)'o', (byte)'m');
                Harness.waitFor(() => peer.notif.errors.Count > 0);
                Assert.Equal(JCI.MSG_TYPE_CLT_NOTIFY_CRITICAL_ERROR + " 5 boom", peer.notif.errors[0]);
                Assert.False(peer.jci.isConnected());
            }
        }

        [Fact]
        public void GoodbyeClosesTheConnection()
        {
            using (Peer peer = new Peer())
            {
                peer.send(JCI.MSG_TYPE_COMM_GOODBYE);
                int type;
                // Keep-alives may still come until the client closes; readFrame returns null once
                // the stream ends.
                while (Server.readFrame(peer.stream, out type) != null)
                    Assert.Equal(JCI.MSG_TYPE_COMM_KEEPALIVE, type);
                Assert.False(peer.jci.isConnected());
                Assert.Empty(peer.notif.errors);
            }
        }

        [Fact]
        public void DisconnectSaysGoodbyeAndAfterTheServersGoodbyeTheClientConnectsAgain()
        {
            using (Peer peer = new Peer())
            {
                peer.jci.disconnect();
                peer.expect(JCI.MSG_TYPE_COMM_GOODBYE);
                peer.send(JCI.MSG_TYPE_COMM_GOODBYE);
                // Both flags must settle, or connect may find a session still closing.
                Harness.waitFor(() => !peer.jci.isDisconnecting() && !peer.jci.isConnected());

                peer.jci.connect();
                // The client connects again to the same listener and opens with a fresh
                // AUTHENTICATE.
                using (TcpClient again = peer.listener.AcceptTcpClient())
                {
                    again.ReceiveTimeout = 10000;
                    int type;
                    Assert.NotNull(Server.readFrame(again.GetStream(), out type));
                    Assert.Equal(JCI.MSG_TYPE_USR_AUTHENTICATE, type);
                    Assert.Empty(peer.notif.errors);
                }
            }
        }

        [Fact]
        public void TheJciIdComesOverHttpWithTheProxyHeaderAndAFailedPostIsReported()
        {
            // Binding to port 0 and stopping again yields a free port for the HTTP listener, which
            // cannot pick one itself.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            HttpListener http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Harness.usePort(((IPEndPoint)listener.LocalEndpoint).Port);
            Harness.setting(JCI.JCI_AUTH_URL, "http://127.0.0.1:" + port + "/id");
            // The proxy header setting names the header, and the setting under that name holds its
            // value.
            Harness.setting(JCI.JCI_HTTP_PROXY_HEADER, "X-Online-Host");
            Harness.setting("X-Online-Host", "gateway:80");
            Recorder notif = new Recorder();
            JCI jci = new JCI(new Sybevo.EVLADEX.GenericReader.GenericReader(null), notif, null);
            try
            {
                jci.connect();
                HttpListenerContext post = http.GetContext();
                Assert.Equal("gateway:80", post.Request.Headers["X-Online-Host"]);
                MemoryStream answer = new MemoryStream();
                // The id "http" is sent as a length-prefixed string inside a NOTIFY_JCI_ID frame.
                Server.writeFrame(answer, 0, JCI.MSG_TYPE_USR_NOTIFY_JCI_ID, new byte[] { 0, 4, (byte)'h', (byte)'t', (byte)'t', (byte)'p' });
                post.Response.ContentLength64 = answer.Length;
                post.Response.OutputStream.Write(answer.ToArray(), 0, (int)answer.Length);
                post.Response.Close();

                using (TcpClient client = listener.AcceptTcpClient())
                {
                    client.ReceiveTimeout = 10000;
                    int type;
                    DataInputStream auth = new DataInputStream(Server.readFrame(client.GetStream(), out type));
                    Assert.Equal(JCI.MSG_TYPE_USR_AUTHENTICATE, type);
                    // The first string of AUTHENTICATE is passed over; the second must be the id
                    // from the post.
                    auth.readUTF();
                    Assert.Equal("http", auth.readUTF());
                }
                // The first client goes before the second is made.
                jci.Dispose();

                // with nothing to answer the post, the session fails and says so
                http.Stop();
                jci = new JCI(new Sybevo.EVLADEX.GenericReader.GenericReader(null), notif, null);
                jci.connect();
                Harness.waitFor(() => { lock (notif.errors) return notif.errors.Count > 0; });
            }
            finally
            {
                jci.Dispose();
                http.Close();
                listener.Stop();
                Harness.setting(JCI.JCI_AUTH_URL, null);
                Harness.setting(JCI.JCI_HTTP_PROXY_HEADER, null);
                Harness.setting("X-Online-Host", null);
            }
        }

        /// <summary>
        /// The client adds from its own threads while the test reads, so every access takes the
        /// list's lock.
        /// </summary>
        private class Recorder : JCINotification
        {
            public readonly List<string> errors = new List<string>();
            public readonly List<int> commands = new List<int>();
            public void processError(int type, int nError, string message) { lock (errors) errors.Add(type + " " + nError + " " + message); }
            public void processCommand(int type, DataInputStream data) { lock (commands) commands.Add(type); }
        }

        /// <summary>
        /// A JCI client on loopback, with the test as its server, past OBTAIN_JCI_ID and up to the
        /// AUTHENTICATE it sends.
        /// </summary>
        private class Peer : IDisposable
        {
            public readonly Recorder notif = new Recorder();
            public readonly JCI jci;
            public readonly TcpClient client;
            public readonly Stream stream;
            public readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

            public Peer()
            {
                listener.Start();
                // No auth URL is set here, so the id is obtained over this socket with
                // OBTAIN_JCI_ID.
                Harness.usePort(((IPEndPoint)listener.LocalEndpoint).Port);
                jci = new JCI(new Sybevo.EVLADEX.GenericReader.GenericReader(null), notif, null);
                jci.connect();
                client = listener.AcceptTcpClient();
                // A missing frame then fails the test within 10 seconds instead of hanging it.
                client.ReceiveTimeout = 10000;
                stream = client.GetStream();
                expect(JCI.MSG_TYPE_USR_OBTAIN_JCI_ID);
                send(JCI.MSG_TYPE_USR_NOTIFY_JCI_ID, 0, 1, (byte)'j');
                expect(JCI.MSG_TYPE_USR_AUTHENTICATE);
            }

            public byte[] expect(int type)
            {
                int t;
                byte[] p;
                // Keep-alives can arrive between any two frames, so they are skipped before the
                // type is checked.
                while ((p = Server.readFrame(stream, out t)) != null && t == JCI.MSG_TYPE_COMM_KEEPALIVE)
                    ;
                Assert.Equal(type, t);
                return p;
            }

            public void send(int type, params byte[] payload)
            {
                Server.writeFrame(stream, 0, type, payload);
            }

            public void Dispose()
            {
                // The client goes first so it stops before its socket and the listener are closed.
                jci.Dispose();
                client.Close();
                listener.Stop();
            }
        }
    }
}
