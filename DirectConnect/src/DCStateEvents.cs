/*
 * Defines the event handlers of the direct-connect state machine. Each class is registered by
 * attribute for the states in which it may fire, and its OnEnter takes a typed payload and acts
 * through the shared IDCContext. Handlers read what they need from the current state's context
 * before calling GoBack or GoTo, so those values are in hand after the transition, and then report
 * outcomes to the wizard with FireWizardEvent. Inviting a peer creates a DCP2PInvitingContext
 * whose dispatcher timer raises a timeout event. Authentication, a failed invitation and a timeout
 * each return the machine to P2PHosted. Disconnection runs on a background thread guarded by a
 * static flag.
 */
using Pritebex.Toolkit;
using System;

using Pritebex.DCWlan;
using System.Threading;
namespace DirectConnect
{
    /// <summary>
    /// Registered for the three client-side connecting states; its OnEnter has an empty body, so it
    /// takes no action there.
    /// </summary>
    [DCStateRegistration(DCState.P2PJoining)]
    [DCStateRegistration(DCState.P2PConnecting)]
    [DCStateRegistration(DCState.P2PReinvoking)]
    public sealed class DCConnectedToNetworkEvent : DCEventBase<Nil>
    {
        public override void OnEnter(Nil payload)
        {
        }
    }

    [DCStateRegistration(DCState.P2PConnected)]
    [DCStateRegistration(DCState.P2PInviting)]
    [DCStateRegistration(DCState.P2PHosted)]
    [DCStateRegistration(DCState.P2PHostedConnecting)]
    [DCStateRegistration(DCState.P2PConnectedScanning)]
    [DCStateRegistration(DCState.P2PHostedScanning)]
    public sealed class DCDeviceLeft : DCEventBase<string>
    {
        /// <summary>
        /// Forwards the leaving device's address to the connected context in every listed group
        /// state, hosted or client, and makes no state change itself.
        /// </summary>
        public override void OnEnter(string deviceAddress)
        {
            DCP2PConnectedContext connectedContext = this.Context.GetP2PConnectedContext();
            connectedContext.OnDeviceLeft(deviceAddress);
        }
    }

    [DCStateRegistration(DCState.P2PInviting)]
    [DCStateRegistration(DCState.P2PHostedConnecting)]
    [DCStateRegistration(DCState.P2PConnectedScanning)]
    [DCStateRegistration(DCState.P2PHostedScanning)]
    [DCStateRegistration(DCState.P2PConnected)]
    [DCStateRegistration(DCState.P2PHosted)]
    public sealed class DCDeviceAuthenticated : DCEventBase<string>
    {
        /// <summary>
        /// Records the authentication in the connected context first. Then, only if a connection
        /// was pending as host (P2PHostedConnecting or P2PInviting), it finishes that connection:
        /// it takes the pending context's remote device, returns to P2PHosted and sends the wizard
        /// a Success result. In the other registered states only the record is made.
        /// </summary>
        public override void OnEnter(string deviceAddress)
        {
            IDCContext context = this.Context;

            DCP2PConnectedContext connectedContext = context.GetP2PConnectedContext();
            connectedContext.OnDeviceAuthenticated(deviceAddress);

            if (context.State == DCState.P2PHostedConnecting)
            {
                DCP2PConnectingContext connectingContext = context.GetStateContext<DCP2PConnectingContext>();

                // complete connecting
                DCP2PDevice remoteDevice = connectingContext.RemoteDevice;

                // The remote device was read before GoBack, so the result can still name it after
                // the pending state is left.
                context.GoBack(DCState.P2PHosted);

                DCP2PConnectResult result = new DCP2PConnectResult(remoteDevice, DCP2PConnectResultState.Success);
                context.FireWizardEvent<DCWizardConnectCompletedEvent>(result);
            }
            else if (context.State == DCState.P2PInviting)
            {
                DCP2PInvitingContext invitingContext = context.GetStateContext<DCP2PInvitingContext>();

                // complete connecting
                DCP2PDevice remoteDevice = invitingContext.RemoteDevice;

                // Ends the same way as the hosted-connect branch, but the device comes from the
                // inviting context.
                context.GoBack(DCState.P2PHosted);

                DCP2PConnectResult result = new DCP2PConnectResult(remoteDevice, DCP2PConnectResultState.Success);
                context.FireWizardEvent<DCWizardConnectCompletedEvent>(result);
            }
        }
    }

    [DCStateRegistration(DCState.P2PConnecting)]
    [DCStateRegistration(DCState.P2PJoining)]
    [DCStateRegistration(DCState.P2PConnected)]
    [DCStateRegistration(DCState.P2PConnectedScanning)]
    public sealed class DCDisconnectedFromNetworkEvent : DCEventBase<Nil>
    {
        public override void OnEnter(Nil payload)
        {
            IDCContext context = Context;
            // for wps pbc all the state can be handled on these state.
            // for pin/in/it can be handled successful on connecting and joining state.           
            var isClient = context.State == DCState.P2PConnecting || context.State == DCState.P2PJoining || context.GetIsP2PClient();

            if (isClient == true)
            {
                DCWlanVInterface virtualInterface = context.WlanVInterface;
                DCHostVInterface hostInterface = virtualInterface.hostInterface;
                //if the interface is not removed
                if (hostInterface != null)
                {
                    virtualInterface.hostInterface.DisconnectNetwork();
                }
                // The state moves to P2PEnabled whether or not there was a host interface to
                // disconnect.
                Context.GoTo(DCState.P2PEnabled);
            }
        }
    }

    [DCStateRegistration(DCState.P2PReinvoking)]
    [DCStateRegistration(DCState.P2PHostedConnecting)]
    [DCStateRegistration(DCState.P2PConnecting)]
    [DCStateRegistration(DCState.P2PJoining)]
    public sealed class DCP2PCancelConnectingEvent : DCEventBase<Nil>
    {
        /// <summary>
        /// Fired from the reinvoking failure path of DCP2PInvitationResultEvent; its OnEnter itself
        /// does nothing.
        /// </summary>
        public override void OnEnter(Nil payload)
        {
        }
    }

    [DCStateRegistration(DCState.P2PConnecting)]
    [DCStateRegistration(DCState.P2PJoining)]
    public sealed class DCP2PConnectCompletedEvent : DCEventBase<DCP2PVInterface.P2PConnectionResult>
    {
        public override void OnEnter(DCP2PVInterface.P2PConnectionResult error)
        {
            // Only failure codes are handled; a success code leaves the state unchanged. On
            // failure the connecting context's remote device is kept, the machine drops to
            // P2PEnabled and the wizard gets a Failed result.
            if (error != DCP2PVInterface.P2PConnectionResult.P2P_WPS_CONNECT_SUCCESS)
            {
                IDCContext context = this.Context;

                DCState state = context.State;
                DCP2PConnectingContext connectingContext = context.GetStateContext<DCP2PConnectingContext>();
                DCP2PDevice remoteDevice = connectingContext.RemoteDevice;

                context.GoTo(DCState.P2PEnabled);
                DCP2PConnectResult result = new DCP2PConnectResult(connectingContext.RemoteDevice, DCP2PConnectResultState.Failed);
                context.FireWizardEvent<DCWizardConnectCompletedEvent>(result);
            }
        }
    }

    [DCStateRegistration(DCState.P2PInviting)]
    [DCStateRegistration(DCState.P2PReinvoking)]
    public sealed class DCP2PInvitationResultEvent : DCEventBase<DCP2PVInterface.P2PInvitationResult>
    {
        /// <summary>
        /// In P2PReinvoking, an established link starts the pending persistent group. Link failure,
        /// a response failure or a plain sent result each cancel connecting and report Failed to
        /// the wizard, and any other result is ignored because the switch has no default. In
        /// P2PInviting, the same three results return to P2PHosted and send no wizard report from
        /// here.
        /// </summary>
        public override void OnEnter(DCP2PVInterface.P2PInvitationResult result)
        {
            IDCContext context = this.Context;

            // For the reinvoking state only check link established
            if (context.State == DCState.P2PReinvoking)
            {
                switch (result)
                {
                    case DCP2PVInterface.P2PInvitationResult.P2P_INVITATION_LINK_ESTABLISHED:
                        {
                            var connectingContext = context.GetStateContext<DCP2PConnectingContext>();
                            connectingContext.StartPendingPersistGroup();
                        }
                        break;
                    case DCP2PVInterface.P2PInvitationResult.P2P_INVITATION_LINK_FAILED:
                    case DCP2PVInterface.P2PInvitationResult.P2P_INVITATION_SENT:
                    case DCP2PVInterface.P2PInvitationResult.P2P_INVITATION_RESP_FAIL:
                        {
                            var connectingContext = context.GetStateContext<DCP2PConnectingContext>();
                            DCP2PDevice remoteDevice = connectingContext.RemoteDevice;

                            // The remote device is read before the cancel event fires, so the
                            // Failed result can still name it.
                            context.FireEvent<DCP2PCancelConnectingEvent>();
                            DCP2PConnectResult connResult = new DCP2PConnectResult(remoteDevice, DCP2PConnectResultState.Failed);
                            context.FireWizardEvent<DCWizardConnectCompletedEvent>(connResult);
                        }
                        break;
                }
                // Returning here keeps reinvoking results out of the inviting branch below.
                return;
            }
            if (result == DCP2PVInterface.P2PInvitationResult.P2P_INVITATION_LINK_FAILED ||
                result == DCP2PVInterface.P2PInvitationResult.P2P_INVITATION_RESP_FAIL ||
                result == DCP2PVInterface.P2PInvitationResult.P2P_INVITATION_SENT)
            {
                DCP2PInvitingContext invitingContext = context.GetStateContext<DCP2PInvitingContext>();

                context.GoBack(DCState.P2PHosted);
            }
        }
    }

    [DCStateRegistration(DCState.P2PHosted)]
    public sealed class DCP2PInvitePeerEvent : DCEventBase<DCP2PDevice>
    {
        /// <summary>
        /// Passed to DCP2PInvitingContext as seconds, which arms a 150-second DispatcherTimer; a
        /// value of 0 would create no timer.
        /// </summary>
        private const uint P2P_INVITE_TIMEOUT = 150; // second

        /// <summary>
        /// Sends the invitation, then enters P2PInviting with a new context that owns the timeout
        /// timer, then informs the wizard. The timer starts in the context's constructor, so the
        /// countdown has begun before GoTo runs.
        /// </summary>
        public override void OnEnter(DCP2PDevice device)
        {
            IDCContext context = this.Context;

            // send invitation
            DCP2PVInterface p2pVirtualInterface = context.P2PVInterface;
            p2pVirtualInterface.InvitePeer(device);

            // go to state invitting
            DCP2PInvitingContext invitingContext = new DCP2PInvitingContext(device, context, P2P_INVITE_TIMEOUT);
            context.GoTo(DCState.P2PInviting, invitingContext);

            // report to WZD
            context.FireWizardEvent<DCWizardConnectInvitedEvent>(device);
        }
    }

    /// <summary>
    /// Holds at most one earlier state context. Push overwrites any held one without calling its
    /// OnExit, Pop returns it and clears it, and Peek returns it without clearing. OnExit passes
    /// the exit on to the held context, so exiting this context also exits the one stacked under
    /// it.
    /// </summary>
    public class DCStackedStateContext : IDCStackedStateContext
    {
        private IDCStateContext _lastStateContext;

        public void Push(IDCStateContext context)
        {
            _lastStateContext = context;
        }

        public IDCStateContext Pop()
        {
            var ret = _lastStateContext;
            _lastStateContext = null;
            return ret;
        }

        public IDCStateContext Peek()
        {
            return _lastStateContext;
        }

        #region IDCStateContext Members

        public virtual void OnExit()
        {
            if (_lastStateContext != null)
            {
                _lastStateContext.OnExit();
                _lastStateContext = null;
            }
        }

        #endregion
    }

    /// <summary>
    /// Context for P2PInviting. It keeps the invited device and, when the timeout is above zero, a
    /// DispatcherTimer that raises DCP2PInvitePeerTimeoutEvent once. The timer ticks on the
    /// dispatcher of the thread that constructed this context.
    /// </summary>
    public class DCP2PInvitingContext : DCStackedStateContext
    {
        public DCP2PInvitingContext(DCP2PDevice device, IDCContext context, uint timeout)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            _context = context;

            this.RemoteDevice = device;

            // With a timeout of 0 no timer is created, so only a result or another event can end
            // the inviting state.
            if (timeout > 0)
            {
                _timeoutTimer = new System.Windows.Threading.DispatcherTimer();
                _timeoutTimer.Interval = TimeSpan.FromSeconds(timeout);
                _timeoutTimer.Tick += TimeoutTimer_Tick;
                _timeoutTimer.Start();
            }
        }

        private System.Windows.Threading.DispatcherTimer _timeoutTimer;

        /// <summary>
        /// Unhooks and drops the timer before firing, so the tick runs only once and a later OnExit
        /// finds nothing to stop. The stacked context from Peek becomes the timeout event's
        /// payload.
        /// </summary>
        private void TimeoutTimer_Tick(object sender, EventArgs e)
        {
            _timeoutTimer.Tick -= TimeoutTimer_Tick;
            _timeoutTimer.Stop();
            _timeoutTimer = null;

            _context.FireEvent<DCP2PInvitePeerTimeoutEvent>(this.Peek());
        }

        public DCP2PDevice RemoteDevice { get; private set; }

        #region IDCStateContext Members

        /// <summary>
        /// Stops and unhooks the timer so no timeout fires after the state is left. It then
        /// releases the machine context and lets the base class exit any stacked context.
        /// </summary>
        public override void OnExit()
        {
            if (_timeoutTimer != null)
            {
                _timeoutTimer.Stop();
                _timeoutTimer.Tick -= TimeoutTimer_Tick;
                _timeoutTimer = null;
            }

            _context = null;

            base.OnExit();
        }
        #endregion

        private IDCContext _context;
    }

    [DCStateRegistration(DCState.P2PInviting)]
    public sealed class DCP2PInvitePeerTimeoutEvent : DCEventBase<DCP2PConnectedContext>
    {
        /// <summary>
        /// Reads the inviting context before GoBack, returns to P2PHosted and reports Timeout for
        /// the invited device. The payload is not read.
        /// </summary>
        public override void OnEnter(DCP2PConnectedContext previousStateContext)
        {
            IDCContext context = this.Context;
            DCP2PInvitingContext invitingContext = context.GetStateContext<DCP2PInvitingContext>();

            context.GoBack(DCState.P2PHosted);

            DCP2PConnectResult connResult = new DCP2PConnectResult(invitingContext.RemoteDevice, DCP2PConnectResultState.Timeout);
            context.FireWizardEvent<DCWizardConnectCompletedEvent>(connResult);
        }
    }

    [DCStateRegistration(DCState.P2PEnabled)]
    [DCStateRegistration(DCState.P2PScanning)]
    public sealed class DCP2PStartNewConnectionEvent : DCEventBase<DCP2PDevice>
    {
        /// <summary>
        /// Stops any scan and passes the chosen device to the wizard to set up the connection; this
        /// handler calls no GoTo.
        /// </summary>
        public override void OnEnter(DCP2PDevice device)
        {
            IDCContext context = this.Context;
            context.StopScanning();

            // Report the event to WizardController.
            context.FireWizardEvent<DCWizardConnectSetupEvent>(device);
        }
    }

    [DCStateRegistration(DCState.P2PConnected)]
    [DCStateRegistration(DCState.P2PConnectedScanning)]
    [DCStateRegistration(DCState.P2PHosted)]
    [DCStateRegistration(DCState.P2PHostedScanning)]
    public sealed class DCP2PDisconnectEvent : DCEventBase<Nil>
    {
        /// <summary>
        /// Runs one disconnect at a time. The static flag is shared by all instances, so a request
        /// that arrives while a disconnect is running is dropped. The work runs on a background
        /// thread, so the caller is not blocked and the process does not wait for it on exit.
        /// </summary>
        public override void OnEnter(Nil payload)
        {
            if (_isDisconnecting == false)
            {
                Logging.Info("DCP2PDisconnectEventstarted");
                _isDisconnecting = true;
                ParameterizedThreadStart threadStart = new ParameterizedThreadStart(OnThreadDisconnect);
                Thread thread = new Thread(threadStart);
                thread.IsBackground = true;
                thread.Start(null);
            }
            
        }
        private static bool _isDisconnecting = false;
        /// <summary>
        /// Stops scanning, tells the wizard a disconnect is under way, and disconnects the host
        /// interface if there is one. Clearing the flag at the end lets a later request start; the
        /// state is not changed here.
        /// </summary>
        private void OnThreadDisconnect(object obj)
        {
            IDCContext context = Context;
            context.StopScanning();
            context.FireWizardEvent<DCWizardDisconnectingEvent>();

            DCWlanVInterface vInterface = context.WlanVInterface;
            DCHostVInterface hostInterface = vInterface.hostInterface;
            if (hostInterface != null)
            {
                vInterface.hostInterface.DisconnectNetwork();
            }
            Logging.Info("DCP2PDisconnectEvent ended");
            _isDisconnecting = false;
        }
    }
}
