using Pritebex.DCWlan;

namespace DirectConnect
{
    /// <summary>
    /// Represent P2P device connect result state
    /// </summary>
    public enum DCP2PConnectResultState
    {
        /// <summary>
        /// Unknown is the default value before any result is known.
        /// </summary>
        Unknown,
        Success,
        Timeout,
        Failed,
    }

    /// <summary>
    /// Represent P2P connection request type
    /// </summary>
    public enum DCP2PConnectionRequestType
    {
        /// <summary>
        /// Which peer-to-peer procedure a connection uses: a new connection, joining a group, an
        /// invitation, or reinviting a persisted group.
        /// </summary>
        P2PConnect,
        P2PJoin,
        P2PInvite,
        P2PInvitePersistedGroup,
    }

    /// <summary>
    /// Represent P2P device discovered notification
    /// </summary>
    public delegate void DCP2PDeviceDiscoveredHandler(object sender, DCP2PDevice device);
}
