using System;
using System.Collections.Generic;

namespace DirectConnect
{
    /// <summary>
    /// A Interface to execute an application command.
    /// </summary>
    public interface IAppCommand
    {
        /// <summary>
        /// Runs one application action; arguments are bound when the command is built.
        /// </summary>
        void Execute();
    }

    /// <summary>
    /// A Interface to process command lines that have been parsed.
    /// </summary>
    internal interface ICommandLineHandler
    {
        /// <summary>
        /// Receives arguments already split into tokens; a handler sees them in command-line order.
        /// </summary>
        void Process(string[] args);
    }

    /// <summary>
    /// A Interface to queue command line arguments to a context.
    /// </summary>
    internal interface ICommandLineContext
    {
        /// <summary>
        /// Queue a command-line arguments
        /// </summary>
        /// <param name="args">command line arguments</param>
        void QueueCommand(string[] args);

        /// <summary>
        /// Get a command-line arguments in the queue 
        /// </summary>
        string[] GetCommand();

        /// <summary>
        /// Post a callback to UI thread.
        /// </summary>
        /// <param name="callback">Callback function</param>
        /// <param name="state">State passing as argument.</param>
        void Post(System.Action<object> callback, object state);
    }
}
