/*
 * Drives MetroAppHelper over a loopback TCP connection and checks MetroCmd parsing on its own. The
 * helper is built on a thread that owns a Dispatcher and then pumps it, while accepting happens on
 * another thread or through a BeginAccept callback. Commands reach the handler given to
 * RegisterForMetroCmd, and status lines go back over the same socket. Each command is one ASCII
 * line: a leading number, a command name and, for StartSession, a MAC, ended by CRLF.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using DIoHelper;
using DMIoComm;
using Xunit;

namespace DirectConnect.Tests
{
    /// <summary>
    /// The Metro link as the program runs it: the helper is built on a thread with a dispatcher,
    /// listens on a worker thread, and hands each parsed command to the registered handler there.
    /// </summary>
    [Collection("MetroCmd")]
    public class MetroLinkTests
    {
        [Fact]
        public void CommandFromClientReachesHandlerAndStatusReachesClient()
        {
            var received = new TaskCompletionSource<MetroCmd>();
            MetroAppHelper helper = null;
            var ready = new ManualResetEventSlim();
            var uiThread = new Thread(() =>
            {
                // Reading CurrentDispatcher creates this thread's dispatcher before the helper is
                // built on it.
                Dispatcher uiDispatcher = Dispatcher.CurrentDispatcher;
                helper = new MetroAppHelper();
                helper.RegisterForMetroCmd((sender, e) => received.TrySetResult(((MetroEventArgs)e).cmdObj));
                new Thread(helper.StartListening) { IsBackground = true }.Start();
                // Set once listening has been started, though the socket may not be bound yet,
                // which is why Connect retries.
                ready.Set();
                // Pumps until InvokeShutdown at the end of the test, so the thread exits then.
                Dispatcher.Run();
            }) { IsBackground = true };
            uiThread.Start();
            ready.Wait();

            using (var client = Connect())
            {
                var stream = client.GetStream();
                byte[] line = Encoding.ASCII.GetBytes("635213452902953713 StartSession 00-11-22-33-44-55\r\n");
                stream.Write(line, 0, line.Length);

                Assert.True(received.Task.Wait(5000));
                Assert.Equal(UserCommand.StartSession, received.Task.Result.cmd);
                Assert.Equal("00-11-22-33-44-55", received.Task.Result.sinkMAC);

                var sink = new SinkDevice("00:11:22:33:44:55", "LG15UB99", 0);
                // The status comes back as one tab-separated line: field 1 the status name, field
                // 2 the sink's MAC turned from colon to dash form, field 3 its name.
                // ReceiveTimeout makes ReadLine fail after 5 s instead of hanging.
                helper.PostServerEvent(sink, DisplayStatus.Playing);
                client.ReceiveTimeout = 5000;
                string status = new StreamReader(stream, Encoding.ASCII).ReadLine();
                string[] fields = status.Split('\t');
                Assert.Equal("Playing", fields[1]);
                Assert.Equal("00-11-22-33-44-55", fields[2]);
                Assert.Equal("LG15UB99", fields[3]);
            }
            Dispatcher.FromThread(uiThread).InvokeShutdown();
        }

        [Fact]
        public void EachCommandInOneReadIsHandled()
        {
            var received = new BlockingCollection<MetroCmd>();
            var listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Port 0 lets the system pick a free port, so this test does not use the fixed port
            // the other one needs.
            listener.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            listener.Listen(1);
            var uiThread = new Thread(() =>
            {
                Dispatcher uiDispatcher = Dispatcher.CurrentDispatcher;
                var helper = new MetroAppHelper();
                helper.RegisterForMetroCmd((sender, e) => received.Add(((MetroEventArgs)e).cmdObj));
                // Accepting through the helper's own callback skips StartListening.
                listener.BeginAccept(helper.AcceptCallback, listener);
                // A frame of its own: on Mono, Dispatcher.Run's frame does not run again once the
                // other test has shut its dispatcher down.
                Dispatcher.PushFrame(new DispatcherFrame());
            }) { IsBackground = true };
            uiThread.Start();

            using (var client = new TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndPoint).Port))
            {
                // Both commands go in one write, so they may arrive in one read; each must still
                // reach the handler, in order.
                byte[] lines = Encoding.ASCII.GetBytes("635213452902953720 Play\r\n635213452902953721 StartSession 00-11-22-33-44-55\r\n");
                client.GetStream().Write(lines, 0, lines.Length);

                Assert.True(received.TryTake(out MetroCmd first, 5000));
                Assert.Equal(UserCommand.Play, first.cmd);
                Assert.True(received.TryTake(out MetroCmd second, 5000));
                Assert.Equal("00-11-22-33-44-55", second.sinkMAC);
            }
            Dispatcher.FromThread(uiThread).InvokeShutdown();
            listener.Close();
        }

        [Fact]
        public void MalformedOrRepeatedCommandIsDropped()
        {
            Assert.Null(MetroCmd.ParsingMetroCmd("635213452902953714"));
            Assert.Null(MetroCmd.ParsingMetroCmd("635213452902953715 StartSession"));
            Assert.Null(MetroCmd.ParsingMetroCmd("635213452902953716 Rewind"));
            Assert.Equal(UserCommand.Play, MetroCmd.ParsingMetroCmd("635213452902953717 Play").cmd);
            // The same line again gives null: a command whose leading number was already seen is
            // dropped, so every test line uses a new number.
            Assert.Null(MetroCmd.ParsingMetroCmd("635213452902953717 Play"));
        }

        /// <summary>
        /// Tries port 4221 every 100 ms; the filter lets the exception through on the 51st failure,
        /// about 5 s in.
        /// </summary>
        static TcpClient Connect()
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    return new TcpClient("127.0.0.1", 4221);
                }
                catch (SocketException) when (i < 50)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
