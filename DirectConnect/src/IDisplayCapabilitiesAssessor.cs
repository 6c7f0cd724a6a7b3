/*
 * Produces the source configuration and WFD device info used for display sessions.
 */
using System.Linq.Expressions;
namespace DirectConnect
{
    public interface IDisplayCapabilitiesAssessor
    {
        DisplaySourceConfiguration BuildSourceConfiguration();
        DCDisplayWFDDeviceInfo BuildWFDDeviceInfo();
    }
}
