/*
 * Event kinds shared by the discovery helpers, and the handler signature they raise.
 * DCEnumNetShare uses only the two SMB values, passing the server name or an error text as the
 * description.
 */
namespace DCFDHelper
{
    public enum DCFDEventType
    {
        EVENT_DEVICE_ADDED,
        EVENT_DEVICE_REMOVED,
        EVENT_FD_ERROR,
        EVENT_PNP_WFD_DEVICE_ADDED,
        EVENT_PNP_WFD_DEVICE_REMOVED,
        EVENT_PNP_WFD_DEVICE_UPDATED,
        EVENT_WCN_START,
        EVENT_WCN_BUSY,
        EVENT_WCN_TIMEOUT,
        EVENT_WCN_ERROR,
        EVENT_WCN_WPSDISCOVERY,
        EVENT_WCN_WPSPROVISION,
        EVENT_WCN_WPSFAILED,
        EVENT_WCN_WPSSUCCEED,
        EVENT_SMB_SHARES_FOUND,
        EVENT_SMB_ERROR,
    }

    /// <summary>
    /// sender is the DCFunctionDiscovery or the DCEnumNetShare that raised the event.
    /// </summary>
    public delegate void DCFDEventHandler(object sender, DCFDEventArgs e);
}
