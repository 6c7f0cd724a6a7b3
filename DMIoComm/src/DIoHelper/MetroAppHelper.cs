using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;
using System.Diagnostics;

using DMIoComm;
using System.Net;
using System.Net.Sockets;
using System.Windows.Threading;

namespace DIoHelper
{
    /// <summary>
    /// Per-connection receive state; the buffer is reused for every read on that socket.
    /// </summary>
    public class StateObject
    {
        // Client socket.
        public Socket workSocket = null;
        // Size of receive buffer.
        public const int BufferSize = 1024;
        // Receive buffer.
        public byte[] buffer = new byte[BufferSize];
        // Received data string.
        public StringBuilder sb = new StringBuilder();
    }
    public class MetroEventArgs : EventArgs
    {
        public MetroCmd cmdObj;
        public MetroEventArgs(MetroCmd command)
        {
            cmdObj = command;
        }
    }

    public class MetroAppHelper
    {
        #region Properties and delegate
        TraceSource _traceSrc = new TraceSource("IOHelperTrace");

        /// <summary>
        /// Gates the accept loop so only one BeginAccept is pending at a time.
        /// </summary>
        public ManualResetEvent allDone = new ManualResetEvent (false);

        Dispatcher _dispatcher = null;
        
        List<Socket> _clientHandlers = new List<Socket>();
       
        Socket _listener;
        

        public delegate void MetroCmdEventHandler(object sender, EventArgs evt);
        private event MetroCmdEventHandler metroCmdHandler;
        #endregion

        #region Metro Communication
        /// <summary>
        /// Blocks the calling thread forever, so it must run on a worker thread, not the UI thread.
        /// </summary>
        public void StartListening()
        {
            IPAddress ipAddress = IPAddress.Parse(IOComm.hostIp);
            IPEndPoint localEndPoint = new IPEndPoint(ipAddress, IOComm.acceptPort);

            _listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
      
            try
            {
                _listener.Bind(localEndPoint);
                // Backlog of 100 pending connections.
                _listener.Listen(100);

                while (true)
                {
                    // Set the event to nonsignaled state.
                    allDone.Reset();

                    // Start an asynchronous socket to listen for connections.
                    _traceSrc.TraceInformation("Waiting for a connection...");
                    _listener.BeginAccept(
                        new AsyncCallback(AcceptCallback),
                        _listener);

                    // Wait until a connection is made before continuing.
                    allDone.WaitOne();
                }
            }
            catch (Exception e)
            {
                _traceSrc.TraceInformation(e.ToString());
            }
        }

        
        public void AcceptCallback(IAsyncResult ar)
        {   
            // Signal the main thread to continue.
            allDone.Set();

            Socket listener = (Socket)ar.AsyncState;
            Socket handler = listener.EndAccept(ar);
            lock (_clientHandlers)
            {
                _clientHandlers.Add(handler);
            }
            // Create the state object.
            StateObject state = new StateObject();
            state.workSocket = handler;
            handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                new AsyncCallback(ReadCallback), state);
        }
        
        public void ReadCallback(IAsyncResult ar)
        {
            String content = String.Empty;

            // Retrieve the state object and the handler socket
            // from the asynchronous state object.
            StateObject state = (StateObject)ar.AsyncState;
            Socket handler = state.workSocket;

            // Read data from the client socket. 
            try
            {
                
                int bytesRead = handler.EndReceive(ar);
                

                // A zero-byte read means the peer closed the connection.
                if (bytesRead > 0)
                {
                    // There  might be more data, so store the data received so far.
                    state.sb.Append(Encoding.ASCII.GetString(
                        state.buffer, 0, bytesRead));

                    // Check for end-of-file tag. If it is not there, read 
                    // more data.
                    content = state.sb.ToString();
                    // Each command ends with "\r\n"; one read may hold several commands and the
                    // start of the next, so every complete command is handled in turn.
                    if (content.IndexOf("\r\n") > -1)
                    {
                        // All the data has been read from the 
                        // client. Trace it.
                        _traceSrc.TraceInformation("Read {0} bytes from socket. \n Data : {1}", content.Length, content);

                        // The text after the last terminator is the start of a command still to come.
                        string[] cmdStrs = content.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                        for (int n = 0; n < cmdStrs.Length - 1; n++)
                        {
                            content = cmdStrs[n];
                            MetroCmd cmdObj = MetroCmd.ParsingMetroCmd(content);
                            if (cmdObj != null)
                            {
                                MetroEventArgs argsObj = new MetroEventArgs(cmdObj);
                                // Copied to a local so a concurrent unregister cannot null it between
                                // the check and the call.
                                MetroCmdEventHandler handlers = metroCmdHandler;
                                if (_dispatcher != null
                                    && handlers != null)
                                {
                                    // Handlers run on the dispatcher of the thread that built this
                                    // object; if that thread had no dispatcher, commands are dropped.
                                    _dispatcher.BeginInvoke(DispatcherPriority.Normal, handlers, this, argsObj);
                                }
                            }
                            else
                            {
                                _traceSrc.TraceInformation("Duplicated Metro file changed event or invalid cmd string, ignore!");
                            }
                        }
                    }
                    else
                    {
                        // Not all data received. Get more.
                        handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                        new AsyncCallback(ReadCallback), state);
                        return;
                    }

                }
                else
                {
                    _traceSrc.TraceInformation("Connection is broken");
                    handler.Close();
                    lock (_clientHandlers)
                    {
                        _clientHandlers.Remove(handler);
                    }
                    return;
                }
                // The handled commands are removed; a partly received command stays for the next read.
                state.sb.Remove(0, state.sb.ToString().LastIndexOf("\r\n") + 2);
                for (int i = 0; i < StateObject.BufferSize; i++)
                    state.buffer[i] = 0;
                handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                        new AsyncCallback(ReadCallback), state);
            }
            catch (SocketException)
            {
                _traceSrc.TraceInformation("Connection is broken");
                handler.Close();
                lock (_clientHandlers)
                {
                    _clientHandlers.Remove(handler);
                }
            }
            
        }

        /// <summary>
        /// ASCII encoding turns any non-ASCII character in a sink name into '?'.
        /// </summary>
        private void Send(Socket handler, String data)
        {
            // Convert the string data to byte data using ASCII encoding.
            byte[] byteData = Encoding.ASCII.GetBytes(data);

            // Begin sending the data to the remote device.
            handler.BeginSend(byteData, 0, byteData.Length, 0,
                new AsyncCallback(SendCallback), handler);
        }

        private void SendCallback(IAsyncResult ar)
        {
            try {
                // Retrieve the socket from the state object.
                Socket handler = (Socket)ar.AsyncState;

                // Complete sending the data to the remote device.
                int bytesSent = handler.EndSend(ar);
                _traceSrc.TraceInformation("Sent {0} bytes to client.", bytesSent);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        #endregion

        public MetroAppHelper()
        {            
            _traceSrc.TraceInformation("Metro IO Helper started");
            // Captures the creating thread's dispatcher, so construct this on the UI thread.
            _dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            
        }

        /// <summary>
        /// Runs on the finalizer thread and tries to tell clients the display is not running before
        /// closing the sockets.
        /// </summary>
        ~MetroAppHelper()
        {
            PostServerEvent(null,DisplayStatus.NotRunning);
            if (_listener != null)
                _listener.Close();
            if (_clientHandlers != null
                && _clientHandlers.Count > 0)
            {                
                lock (_clientHandlers)
                {
                    if (_clientHandlers.Count > 0)
                    {
                        foreach (Socket handler in _clientHandlers.ToList())
                        {
                            // A client may already be disconnected, or its socket finalized first;
                            // the rest are still closed.
                            try
                            {
                                handler.Shutdown(SocketShutdown.Both);
                            }
                            catch (Exception)
                            {
                            }
                            handler.Close();
                            _clientHandlers.Remove(handler);
                        }
                    }
                }                
            }
        }

        public void PostServerEvent(SinkDevice sink,DisplayStatus status)
        {
            _traceSrc.TraceInformation("posting event:"+status.ToString());
            string serverString = DeskServerStatus.FormatServerStatusString(sink,status);
            serverString = serverString + "\r\n";//add termination
           // Copied under the lock that the accept and read callbacks take, so a connect or
           // disconnect during the loop does not break the enumeration.
           List<Socket> sockets;
           lock (_clientHandlers)
               sockets = _clientHandlers.ToList();
           foreach (var socket in sockets)
            {
                
                try
                {
                    Send(socket, serverString);
                    
                }
                catch (Exception e)
                {
                    _traceSrc.TraceInformation("Failed to send for posting event:"+e.Message);
                    continue;
                }
            }
        }

        //For semetro
        public void RegisterForMetroCmd(MetroCmdEventHandler handler,String pkgName = null)
        {
            metroCmdHandler += handler;
        }
        
        public void UnRegisterForMetroCmd(String pkgName, MetroCmdEventHandler handler)
        {
            metroCmdHandler -= handler;
        }
    }
}
