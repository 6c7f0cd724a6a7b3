/*
 * Routes an incoming P2P connection request by the current state. While inviting, or while
 * hosted-connecting to the same device that sent the request, it backs out to the hosted state and
 * then processes the request. In other states an invitation to a persisted group is accepted
 * without asking, and any other request goes to the wizard for the user to answer. A request that
 * arrives while hosted-connecting from a different device is ignored.
 */
using System;
using System.Windows;
using Pritebex.DCWlan;

namespace DirectConnect
{
    [DCStateRegistration(DCState.P2PEnabled)]
    [DCStateRegistration(DCState.P2PScanning)]
    [DCStateRegistration(DCState.P2PConnected)]
    [DCStateRegistration(DCState.P2PHostedConnecting)]
    [DCStateRegistration(DCState.P2PInviting)]
    [DCStateRegistration(DCState.P2PConnectedScanning)]
    [DCStateRegistration(DCState.P2PHosted)]
    [DCStateRegistration(DCState.P2PHostedScanning)]
    public sealed class DCP2PConnectionRequestEvent : DCEventBase<DCP2PConnectionRequestArgs>
    {
        public override void OnEnter(DCP2PConnectionRequestArgs args)
        {
            var context = Context;
            var state = context.State;

            // The state checks come before the request-type check, so a persisted-group invite in
            // these two states still goes through GoBack first.
            if (state == DCState.P2PInviting)
            {
                context.GoBack(DCState.P2PHosted);
                context.ProcessConnectionRequest(args);
            }
            else if (state == DCState.P2PHostedConnecting)
            {
                var connectingContext = context.GetStateContext<DCP2PConnectingContext>();
                // The connecting context must exist in this state; its remote device address is
                // compared with the requesting device's address.
                if (connectingContext.RemoteDevice.Address.Equals(args.Request.deviceAddr))
                {
                    context.GoBack(DCState.P2PHosted);
                    context.ProcessConnectionRequest(args);
                }
            }
            else if (args.RequestType == DCP2PConnectionRequestType.P2PInvitePersistedGroup)
            {
                // Auto accept
                context.ProcessConnectionRequest(args);
            }
            else
            {
                context.FireWizardEvent<DCWizardConnectRequestEvent>(args);
            }
        }
    }

    /// <summary>
    /// Pairs a request with its type; both properties are set only by the constructor.
    /// </summary>
    public class DCP2PConnectionRequestArgs
    {
        public DCP2PConnectionRequestArgs(DCP2PConnectionRequest request, DCP2PConnectionRequestType type)
        {
            Request = request;
            RequestType = type;
        }

        public DCP2PConnectionRequest Request { get; private set; }

        public DCP2PConnectionRequestType RequestType { get; private set; }
    }
}
