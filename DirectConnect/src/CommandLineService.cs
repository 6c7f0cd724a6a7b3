/*
 * Keeps the program to one instance per session and routes command lines to the instance that owns
 * them. Run takes a named mutex. The owner starts a background pipe listener; a later process sees
 * the mutex already exists, so Process sends its arguments down the pipe instead. In the owner,
 * arguments wait in ICommandLineContext and become commands only once ExecuteQueuedCommands has
 * run. Lines read from the pipe are posted to the context's synchronization context, so Process
 * handles them on that thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Net.NetworkInformation;
using System.Threading;
using Pritebex.Toolkit;

namespace DirectConnect
{
    /// <summary>
    /// Single-instance gate. The first instance holds a named mutex and listens on a named pipe;
    /// a later start finds the mutex, sends its arguments down the pipe and exits. Arguments wait
    /// in the ICommandLineContext queue until the state machine is initialized, then run as
    /// IAppCommands.
    /// </summary>
    internal sealed class CommandLineService : ICommandLineHandler
    {
        /// <summary>
        /// Shared by mutex and pipe. The pipe name appends the session ID, and the mutex lives in
        /// the per-session Local namespace, so each session has its own instance.
        /// </summary>
        private const string INSTANCE_NAME = "DirectDisplay-{7A10F9C8-DC31-41fc-BA3F-5254BF8E48C6}-CommandLine";

        private Mutex _mutex;
        private bool _isRunning;
        /// <summary>
        /// Set by ExecuteQueuedCommands and never cleared; until then arguments only pile up in the
        /// queue.
        /// </summary>
        private bool _isReady;

        /// <summary>
        /// True when another instance already runs in this session.
        /// </summary>
        public bool IsRunning
        {
            get { return _isRunning; }
        }

        private static string PipeName
        {
            get { return INSTANCE_NAME + "-" + System.Diagnostics.Process.GetCurrentProcess().SessionId; }
        }

        public void Run()
        {
            bool created;
            // initiallyOwned is true, so the first instance holds the mutex; keeping it in a field
            // keeps it alive with the service.
            _mutex = new Mutex(true, @"Local\" + INSTANCE_NAME, out created);
            // created is false when another process already holds the name; this one then forwards
            // its arguments.
            _isRunning = !created;
            if (created)
            {
                Thread thread = new Thread(Listen);
                thread.IsBackground = true;
                thread.Start();
            }
        }

        public void Process(string[] args)
        {
            // Null or empty arguments are dropped before either path.
            if (args == null || args.Length == 0)
            {
                return;
            }

            if (_isRunning)
            {
                Send(args);
                return;
            }

            // Queued even when ready, so earlier pending lines run first, in order.
            ServiceLocator.GetInstance<ICommandLineContext>().QueueCommand(args);
            if (_isReady)
            {
                ExecuteQueuedCommands();
            }
        }

        /// <summary>
        /// Called once the state machine is initialized; from then on arguments run as they come.
        /// </summary>
        internal void ExecuteQueuedCommands()
        {
            // Set before draining, so every Process call from now on drains at once.
            _isReady = true;
            ICommandLineContext context = ServiceLocator.GetInstance<ICommandLineContext>();
            string[] args;
            // Drains until GetCommand returns null; arguments that fail to parse are skipped, not
            // kept.
            while ((args = context.GetCommand()) != null)
            {
                IAppCommand command = CreateCommand(args);
                if (command != null)
                {
                    command.Execute();
                }
            }
        }

        /// <summary>
        /// The desktop shortcut passes the sink MAC address as its only argument; anything else is
        /// ignored.
        /// </summary>
        private static IAppCommand CreateCommand(string[] args)
        {
            try
            {
                // Parse serves only as a check, and only args[0] is looked at; upper-casing and
                // turning colons into dashes makes aa:bb:cc:dd:ee:ff into AA-BB-CC-DD-EE-FF.
                PhysicalAddress.Parse(args[0].ToUpper().Replace(':', '-'));
            }
            catch (FormatException)
            {
                Logging.Warn("CommandLineService: Unknown argument {0}.", args[0]);
                return null;
            }
            // The argument is passed on as typed, not in its normalized form.
            return new DCP2PConnectingCommand(args[0]);
        }

        private void Send(string[] args)
        {
            try
            {
                using (NamedPipeClientStream client = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
                {
                    // Waits at most 3 seconds for the owner; a timeout or any other failure is
                    // only logged, and the arguments are not delivered.
                    client.Connect(3000);
                    // One line per argument. Disposing the writer flushes and closes the pipe,
                    // which gives the listener its end of stream.
                    using (StreamWriter writer = new StreamWriter(client))
                    {
                        foreach (string arg in args)
                        {
                            writer.WriteLine(arg);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Warn("CommandLineService: Unable to pass the arguments on: {0}", ex.Message);
            }
        }

        private void Listen()
        {
            while (true)
            {
                NamedPipeServerStream server;
                try
                {
                    // A fresh server stream serves each client and is disposed after reading; if
                    // one can't be created, the listener stops for good.
                    server = new NamedPipeServerStream(PipeName, PipeDirection.In);
                }
                catch (Exception ex)
                {
                    Logging.Warn("CommandLineService: Unable to listen for other instances: {0}", ex.Message);
                    return;
                }

                using (server)
                {
                    try
                    {
                        server.WaitForConnection();
                        List<string> args = new List<string>();
                        using (StreamReader reader = new StreamReader(server))
                        {
                            string line;
                            // Reads until the client closes; an argument containing a line break
                            // arrives as two.
                            while ((line = reader.ReadLine()) != null)
                            {
                                args.Add(line);
                            }
                        }
                        ICommandLineContext context = ServiceLocator.GetInstance<ICommandLineContext>();
                        // Process runs on the context's captured thread, or inline on this
                        // listener thread when none was captured.
                        context.Post(state => Process((string[])state), args.ToArray());
                    }
                    catch (IOException ex)
                    {
                        // Only IO errors are caught; the loop then waits for the next client.
                        Logging.Warn("CommandLineService: {0}", ex.Message);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Queues command lines and posts callbacks to the thread that created it (the UI thread).
    /// </summary>
    internal sealed class CommandLineContext : ICommandLineContext
    {
        private readonly ConcurrentQueue<string[]> _commands = new ConcurrentQueue<string[]>();
        /// <summary>
        /// Captured at construction, so the context must be built on the thread that should run
        /// posted callbacks; null if that thread had none.
        /// </summary>
        private readonly SynchronizationContext _sync = SynchronizationContext.Current;

        public void QueueCommand(string[] args)
        {
            _commands.Enqueue(args);
        }

        public string[] GetCommand()
        {
            string[] args;
            // Null when the queue is empty, which ends the drain loop in ExecuteQueuedCommands.
            return _commands.TryDequeue(out args) ? args : null;
        }

        public void Post(Action<object> callback, object state)
        {
            if (_sync != null)
            {
                _sync.Post(s => callback(s), state);
            }
            else
            {
                callback(state);
            }
        }
    }
}
