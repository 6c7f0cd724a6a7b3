/*
 * Reports product versions of the application's companion binaries and of a system driver for
 * display in the About box. The constructor resolves two base folders once: the folder holding the
 * executing assembly and the system drivers folder. Each version property rebuilds its path and
 * reads the file's version resource on every get. A version that cannot be read comes back as null
 * instead of an exception, so a missing or unreadable file leaves that field empty.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using Pritebex.Toolkit;

namespace DirectConnect
{
    public class AboutBoxModel : ObservableObject
    {
        /// <summary>
        /// The folder of the executing assembly, so the sibling executables and DLLs are found next
        /// to the app regardless of the current directory.
        /// </summary>
        private string AppFolder { get; set; }
        private string DriversFolder { get; set; }

        public AboutBoxModel()
        {
            this.AppFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            var system32 = Environment.SystemDirectory;
            this.DriversFolder = Path.Combine(system32, "drivers");
        }

        public string DirectDisplayVersion
        {
            get
            {
                var path = Path.Combine(this.AppFolder, "DirectDisplay.exe");
                return GetFileProductVersion(path);
            }
        }

        public string AppSdkVersion
        {
            get
            {
                var path = Path.Combine(this.AppFolder, "DCWlan12.dll");
                return GetFileProductVersion(path);
            }
        }

        public string DirectDisplayServerVersion
        {
            get
            {
                var path = Path.Combine(this.AppFolder, @"DDServerFiles\DirectDisplayServer.exe");
                return GetFileProductVersion(path);
            }
        }

        public string SupplicantVersion
        {
            get
            {
                var path = Path.Combine(this.AppFolder, @"DCWpaSupplicant.exe");
                return GetFileProductVersion(path);
            }
        }

        public string DriverVersion
        {
            get
            {
                // The driver file name depends on the OS bitness reported by Wow, so the 64-bit
                // name is looked up on a 64-bit OS even when this process is 32-bit.
                var driverName = Wow.Is64BitOperatingSystem ? "athw8x.sys" : "athw8.sys";
                var driverPath = Path.Combine(this.DriversFolder, driverName);                
                return GetFileProductVersion(driverPath);
            }
        }

        /// <summary>
        /// Wraps FileVersionInfo.GetVersionInfo so that any failure, such as a missing file, is
        /// logged and turned into null. A file without a version resource can also yield a null
        /// ProductVersion.
        /// </summary>
        private static string GetFileProductVersion(string path)
        {
            try
            {
                var info = FileVersionInfo.GetVersionInfo(path);
                return info.ProductVersion;
            }
            catch (Exception ex)
            {
                Logging.Error("Exception on getting the file '{0}' product version: {1}.", path, ex);
            }
            return null;
        }

        /// <summary>
        /// Loads the assembly at the given path and returns its full display name (name, version,
        /// culture and public key token).
        /// </summary>
        private static string GetAssemblyFileVersion(string path)
        {
            var assembly = Assembly.LoadFile(path);

            AssemblyName name = assembly.GetName();
            Version version = name.Version;

            return name.FullName;
        }
    }
}
