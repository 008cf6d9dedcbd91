/*
 * Tests the CAN library updater against a local HTTP server. The server sends whatever body the
 * files map holds for a path and answers 404 for any other path. One test checks when an update
 * counts as available, and the other checks that a refused download leaves the local library file
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GALLATRO.CANLib;
using Xunit;

namespace CANIO_Setup.Tests
{
    public class CANLibUpdaterTests : IDisposable
    {
        readonly HttpListener server = new HttpListener();
        readonly Dictionary<string, string> files = new Dictionary<string, string>();
        readonly string root;

        public CANLibUpdaterTests()
        {
            // Binding to port 0 lets the system pick a free port, which is then released so the
            // HTTP listener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            root = "http://127.0.0.1:" + port + "/";
            server.Prefixes.Add(root);
            server.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (server.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, and that ends this
                // background thread.
                try { context = server.GetContext(); }
                catch { return; }
                string body;
                context.Response.StatusCode = files.TryGetValue(context.Request.Url.AbsolutePath, out body) ? 200 : 404;
                // On a 404 the body is null, so an empty response is sent.
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            server.Close();
        }

        static string Library(DateTime stamp)
        {
            // The served libraries differ only in their TimeStamp, written in ticks.
            return "<CANLIB TimeStamp=\"" + stamp.Ticks + "\"><CONPOINT ID=\"09\" Name=\"Unsigned\" /></CANLIB>";
        }

        [Fact]
        public void UpdateIsAvailableOnlyWhenTheServersLibraryIsNewer()
        {
            Catalogues.Build();
            files["/newer.xml"] = Library(new DateTime(2030, 1, 1));
            files["/older.xml"] = Library(new DateTime(2020, 1, 1));

            Assert.True(CANLibUpdater.IsUpdateAvailable(root + "newer.xml", CANLib.CANLib.FileName));
            Assert.False(CANLibUpdater.IsUpdateAvailable(root + "older.xml", CANLib.CANLib.FileName));
            // A local file that does not exist counts as older than any server copy, while a path
            // the server answers with 404 never offers an update.
            Assert.True(CANLibUpdater.IsUpdateAvailable(root + "older.xml", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())));
            Assert.False(CANLibUpdater.IsUpdateAvailable(root + "missing.xml", CANLib.CANLib.FileName));
        }

        [Fact]
        public void UnsignedLibraryIsRefusedAndTheLocalOneKept()
        {
            files["/CANLib.xml"] = Library(new DateTime(2030, 1, 1));
            string local = Catalogues.WriteTemp(Library(new DateTime(2020, 1, 1)), ".xml");

            Assert.False(CANLibUpdater.GetUpdate(root + "CANLib.xml", local, null));
            // The downloaded text is still kept in dl_cl.txt in the temp folder, while the local
            // file keeps its old content.
            Assert.Equal(files["/CANLib.xml"], File.ReadAllText(Path.Combine(Path.GetTempPath(), "dl_cl.txt")));
            Assert.Equal(Library(new DateTime(2020, 1, 1)), File.ReadAllText(local));
        }
    }
}
