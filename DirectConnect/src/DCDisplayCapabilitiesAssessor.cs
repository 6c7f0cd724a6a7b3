/*
 * Turns an XML configuration section into the source configuration and WFD device info structs
 * used for wireless display sessions. The constructor stores the section and subscribes to
 * IndicatorService's static session-connect event. When NotifySessionConnect fires, the handler
 * may replace the section by loading a named settings file, so later Build calls read the new XML.
 * Both Build methods start from a default struct and fill fields from child elements. On an
 * exception they log it and return whatever was filled so far.
 */
using System;
using Pritebex.DCWiFiDisplay;
using System.Xml.Linq;
namespace DirectConnect
{
    public class IndicatorService
    {
        public delegate void SessionConnectJetioEventHandler(object sender, string jetio, string fileName);
        /// <summary>
        /// The event is static, so every subscribed assessor receives each notification and stays
        /// referenced by the event.
        /// </summary>
        public static event SessionConnectJetioEventHandler OnSessionConnectJetioEventHandler;
        public static void NotifySessionConnect(object sender, string jetio, string fileName)
        {
            // Null means no subscribers, and invoking a null delegate would throw.
            if (OnSessionConnectJetioEventHandler != null)
            {
                OnSessionConnectJetioEventHandler(sender, jetio, fileName);
            }
        }
    }

    public class DCDisplayCapabilitiesAssessor : IDisplayCapabilitiesAssessor
    {
        private XElement m_displayConfig = null;
        public DCDisplayCapabilitiesAssessor(XElement configSection)
        {
            m_displayConfig = configSection;

            // Because each instance subscribes here, every NotifySessionConnect reloads the
            // configuration in every live assessor.
            IndicatorService.OnSessionConnectJetioEventHandler += new IndicatorService.SessionConnectJetioEventHandler(IndicatorService_OnSessionConnectJetioEventHandler);

        }

        /// <summary>
        /// Exceptions from XElement.Load, such as a missing or malformed file, are not caught here
        /// and reach the caller of NotifySessionConnect. When the path equals the application's
        /// configuration file, the current section is kept.
        /// </summary>
        void IndicatorService_OnSessionConnectJetioEventHandler(object sender, string jetio, string fileName)
        {
            // The name comes without its extension; both the comparison and the load append
            // ".settings", so the file checked is the file loaded.
            if (System.IO.Path.Combine(DC.GetSupportPath(), fileName + ".settings") != AppDomain.CurrentDomain.SetupInformation.ConfigurationFile)
                m_displayConfig = XElement.Load(System.IO.Path.Combine(DC.GetSupportPath(), fileName + ".settings"));
        }
        #region IDisplayCapabilitiesAssessor Members

        public DisplaySourceConfiguration BuildSourceConfiguration()
        {
            DisplaySourceConfiguration configuration = new DisplaySourceConfiguration();

            try
            {
                // A null section is turned into an exception so the catch logs it, and the caller
                // still gets the default-valued struct.
                if (m_displayConfig == null)
                    throw new ArgumentException("Error Read display configuration");

                // Transport Protocol to use for UDP media streams
                XElement transportTypeElem = m_displayConfig.Element("TransportType");
                if (transportTypeElem != null)
                {
                    string v = transportTypeElem.Value;
                    // Matching is by case-insensitive substring, and the first match wins.
                    // "MPEG2-TS" gives MPEG2TS and "Jetico" gives JETICO, while any other text,
                    // including "RTP" or an empty element, falls through to RTP. A missing element
                    // leaves the field at its default.
                    if (v.ToLower().Contains("mpeg"))
                    {
                        configuration.TransportType = DDTransportType.DD_TRANSPORTTYPE_MPEG2TS;
                    }
                    else if (v.ToLower().Contains("none"))
                    {
                        configuration.TransportType = DDTransportType.DD_TRANSPORTTYPE_NONE;
                    }
                    else if (v.ToLower().Contains("jetico"))
                    {
                        configuration.TransportType = DDTransportType.DD_TRANSPORTTYPE_JETICO;
                    }
                    else
                    {
                        configuration.TransportType = DDTransportType.DD_TRANSPORTTYPE_RTP;
                    }
                    DebugLog.Write(DebugLog.TAG_WFD, "TransportType:" + v);// debug
                }



                // Video encoder type to use
                XElement vEncoderTypeElem = m_displayConfig.Element("VideoEncoderType");
                if (vEncoderTypeElem != null)
                {
                    // Only a value containing "mpeg4" selects AVC; "H264" or any other text
                    // selects EMO_NONE.
                    if (vEncoderTypeElem.Value.ToLower().Contains("mpeg4"))
                    {
                        configuration.VideoEncoderType = DDVideoEncoderType.MPEG4_AVC;
                    }
                    else
                    {
                        configuration.VideoEncoderType = DDVideoEncoderType.EMO_NONE;
                    }
                }

                // Audio encoder type to be used for the source connection
                XElement aEncoderTypeElem = m_displayConfig.Element("AudioEncoderType");
                if (aEncoderTypeElem != null)
                {
                    // lpcm is tested before mpeg, so "LPCM" gives LPCM and "MPEG4-AAC" gives
                    // MPEG4_AAC; any other text gives EAO_NONE.
                    if (aEncoderTypeElem.Value.ToLower().Contains("lpcm"))
                    {
                        configuration.AudioEncoderType = DDAudioEncoderType.LPCM;
                    }
                    else if (aEncoderTypeElem.Value.ToLower().Contains("mpeg"))
                    {
                        configuration.AudioEncoderType = DDAudioEncoderType.MPEG4_AAC;
                    }
                    else
                    {
                        configuration.AudioEncoderType = DDAudioEncoderType.EAO_NONE;
                    }
                }

                // UIBC enabled
                XElement uibcEnabled = m_displayConfig.Element("UIBCEnabled");
                if (uibcEnabled != null)
                {
                    // Convert.ToBoolean accepts only "true" or "false", ignoring case. "1" or
                    // "yes" throws FormatException, which skips the remaining elements, so
                    // hardware acceleration keeps its default.
                    configuration.UIBCEnabled = Convert.ToBoolean(uibcEnabled.Value);
                }

                // is hw acceleration enabled
                XElement hw = m_displayConfig.Element("VideoEncoderHwAccelEnabled");
                if (hw != null)
                    configuration.VideoEncoderHwAccelEnabled = Convert.ToBoolean(hw.Value);
                else
                    configuration.VideoEncoderHwAccelEnabled = false;
            }
            catch (Exception ex)
            {
                DebugLog.Write(DebugLog.TAG_WFD, true, "Error builduing source configuration: {0}.",
                                ex.Message);
            }

            return configuration;
        }

        public DCDisplayWFDDeviceInfo BuildWFDDeviceInfo()
        {
            DCDisplayWFDDeviceInfo wfdDeviceInfo = new DCDisplayWFDDeviceInfo();

            try
            {
                // A null section or a missing WFDDeviceInfo element makes the next line throw
                // NullReferenceException, and the catch then returns the all-default struct.
                XElement info = m_displayConfig.Element("WFDDeviceInfo");

                XElement typeElement = info.Element("Type");
                // A missing child element gives 0 or false. A value that fails to convert throws,
                // and every field after it keeps its default. For example, Type "abc" leaves all
                // later flags false even when they are present.
                wfdDeviceInfo.Type = (typeElement == null) ? 0 : Convert.ToInt32(typeElement.Value);

                XElement field = info.Element("CoupledSinkByWFDSink");
                wfdDeviceInfo.CoupledSinkByWFDSink = (field == null) ? false : Convert.ToBoolean(field.Value);

                field = info.Element("CoupledSinkByWFDSource");
                wfdDeviceInfo.CoupledSinkByWFDSource = (field == null) ? false : Convert.ToBoolean(field.Value);

                field = info.Element("SessionAvailable");
                wfdDeviceInfo.SessionAvailable = (field == null) ? false : Convert.ToBoolean(field.Value);

                field = info.Element("SupportWSD");
                wfdDeviceInfo.SupportWSD = (field == null) ? false : Convert.ToBoolean(field.Value);

                field = info.Element("PreferP2P");
                wfdDeviceInfo.PreferP2P = (field == null) ? false : Convert.ToBoolean(field.Value);

                field = info.Element("SupportHDCP");
                wfdDeviceInfo.SupportHDCP = (field == null) ? false : Convert.ToBoolean(field.Value);

                field = info.Element("SupportSync");
                wfdDeviceInfo.SupportSync = (field == null) ? false : Convert.ToBoolean(field.Value);

                field = info.Element("PrimarySinkNoAudioSupport");
                wfdDeviceInfo.PrimarySinkNoAudioSupport = (field == null) ? false : Convert.ToBoolean(field.Value);

                field = info.Element("SourceAudioOnlySupport");
                wfdDeviceInfo.SourceAudioOnlySupport = (field == null) ? false : Convert.ToBoolean(field.Value);

                field = info.Element("TDLSPersistentGroupIntended");
                wfdDeviceInfo.TDLSPersistentGroupIntended = (field == null) ? false : Convert.ToBoolean(field.Value);

                field = info.Element("TDLSPersistentGroupRevoke");
                wfdDeviceInfo.TDLSPersistentGroupRevoke = (field == null) ? false : Convert.ToBoolean(field.Value);

                field = info.Element("TcpPortNumber");
                // Convert.ToInt32 parses decimal text only, so "0x1C44" throws instead of yielding
                // a port.
                wfdDeviceInfo.TcpPortNumber = (field == null) ? 0 : Convert.ToInt32(field.Value);

                field = info.Element("MaxAverageThroughput");
                wfdDeviceInfo.MaxAverageThroughput = (field == null) ? 0 : Convert.ToInt32(field.Value);
            }
            catch (Exception ex)
            {
                DebugLog.Write(DebugLog.TAG_WFD, true, "Error builduing wfd device info: {0}.",
                               ex.Message);
            }

            return wfdDeviceInfo;
        }

        #endregion
    }
}
