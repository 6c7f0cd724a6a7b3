/*
 * Cancels a pending invitation: registered only for P2PInviting, entering it returns the state
 * machine to P2PHosted through GoBack.
 */
using Pritebex.Toolkit;

namespace DirectConnect
{
    [DCStateRegistration(DCState.P2PInviting)]
    public sealed class DCP2PCancelInvitingEvent : DCEventBase<Nil>
    {
        public override void OnEnter(Nil payload)
        {
            IDCContext context = this.Context;
            DCP2PInvitingContext invitingContext = context.GetStateContext<DCP2PInvitingContext>();

            context.GoBack(DCState.P2PHosted);
        }
    }
}
