/*
 * Applies Wi-Fi Display device settings to a WFD interface. Configure copies each field of the
 * supplied DCDisplayWFDDeviceInfo into the device-info subelement of the interface's display
 * information elements, then calls UpdateDisplayIEs.
 */
using Pritebex.DCWiFiDisplay;
using Pritebex.Toolkit;
using System;
namespace DirectConnect
{
    public static class DCWFDInterfaceExtensions
    {
        public static void Configure(this DCWFDInterface wfdInterface, DCDisplayWFDDeviceInfo wfdInfo)
        {
            var displayIE = wfdInterface.displayIEs;

            ConfigureDCWFDSettingDeviceInfo(displayIE.DCWFDDeviceInfoSub, wfdInfo);               

            wfdInterface.UpdateDisplayIEs();
            wfdInterface.UpdateDisplayIEs();
        }

        /// <summary>
        /// Copies the fields one to one, without validating or adjusting any value.
        /// </summary>
        public static void ConfigureDCWFDSettingDeviceInfo(DCWFDDeviceInfo ddInfo, DCDisplayWFDDeviceInfo wfdInfo)
        {
            // The type is converted to DCDisplayType by its numeric value, with no range check.
            ddInfo.type = (DCDisplayType)wfdInfo.Type;
            ddInfo.coupledSinkByWFDSink = wfdInfo.CoupledSinkByWFDSink;
            ddInfo.coupledSinkByWFDSource = wfdInfo.CoupledSinkByWFDSource;
            ddInfo.sessionAvailable = wfdInfo.SessionAvailable;
            ddInfo.supportWSD = wfdInfo.SupportWSD;
            ddInfo.preferP2P = wfdInfo.PreferP2P;
            ddInfo.supportHDCP = wfdInfo.SupportHDCP;
            ddInfo.supportSync = wfdInfo.SupportSync;
            ddInfo.tcpPortNumber = wfdInfo.TcpPortNumber;
            ddInfo.maxAverageThroughput = wfdInfo.MaxAverageThroughput;
            ddInfo.primarySinkNoAudioSupport = wfdInfo.PrimarySinkNoAudioSupport;
            ddInfo.sourceAudioOnlySupport = wfdInfo.SourceAudioOnlySupport;
            ddInfo.TDLSPersistentGroupIntended = wfdInfo.TDLSPersistentGroupIntended;
            ddInfo.TDLSPersistentGroupRevoke = wfdInfo.TDLSPersistentGroupRevoke;
            
        }
    }
}
