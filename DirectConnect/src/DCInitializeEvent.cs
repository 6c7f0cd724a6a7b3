using System.Linq;
using Pritebex.DCWlan;
using Pritebex.Toolkit;

namespace DirectConnect
{
    /// <summary>
    /// Brings the state machine up: picks the adapter the adapters manager offers, hands it to
    /// DCResetAdapterEvent (P2PEnabled with an adapter, P2PDisabled without), then runs the
    /// command lines queued at start.
    /// </summary>
    [DCStateRegistration(DCState.NotInitialized)]
    public sealed class DCInitializeEvent : DCEventBase<Nil>
    {
        public override void OnEnter(Nil payload)
        {
            IDCContext context = this.Context;
            context.GoTo(DCState.Initializing);

            DCAdapter adapter = context.AdaptersManager.adapters.FirstOrDefault();
            Logging.Info("DCInitializeEvent: adapter {0}.", adapter);

            // DCResetAdapterEvent is accepted from P2PDisabled on.
            context.GoTo(DCState.P2PDisabled);
            context.FireEvent<DCResetAdapterEvent>(adapter);

            CommandLineService commandLine = ServiceLocator.GetInstance<CommandLineService>();
            if (commandLine != null)
            {
                commandLine.ExecuteQueuedCommands();
            }
        }
    }
}
