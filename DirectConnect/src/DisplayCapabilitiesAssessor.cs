using System;
using System.IO;
using System.Xml.Linq;

namespace DirectConnect
{
    /// <summary>
    /// The assessor the services create: reads its settings from the DisplayCapabilities section
    /// of the application .config file.
    /// </summary>
    public class DisplayCapabilitiesAssessor : DCDisplayCapabilitiesAssessor
    {
        private const string SECTION_NAME = "DisplayCapabilities";

        public DisplayCapabilitiesAssessor()
            : base(LoadConfigSection())
        {
        }

        /// <summary>
        /// Null when the file or the section is missing; the assessor then builds defaults.
        /// </summary>
        private static XElement LoadConfigSection()
        {
            string configFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            if (string.IsNullOrEmpty(configFile) || !File.Exists(configFile))
            {
                return null;
            }
            return XElement.Load(configFile).Element(SECTION_NAME);
        }
    }
}
