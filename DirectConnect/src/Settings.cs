/*
 * Static helpers for application paths and for reading and writing appSettings entries in the
 * executable's configuration file. Reads convert the stored string to the requested type and fall
 * back on any failure; writes store the value's ToString text and refresh the cached section so
 * later reads see it.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace DirectConnect
{
    public static class Settings
    {
        public static string AppFolder
        {
            get
            {
                var assemblyFile = Assembly.GetExecutingAssembly().Location;
                return Path.GetDirectoryName(assemblyFile);
            }
        }

        public static string LocalAppDataFolder
        {
            get
            {
                var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // The trailing separator makes the result a folder path; ExperienceTracker
                // combines its file name onto it.
                return Path.Combine(localAppData, "Pritebex\\DirectConnect\\Data\\");
            }
        }

        public static T Get<T>(string name, T fallback)
        {
            try
            {
                var value = ConfigurationManager.AppSettings.Get(name);
                if (!string.IsNullOrEmpty(value))
                {
                    // Convert.ChangeType parses the text: "5" read as int gives 5, while "abc"
                    // throws FormatException, which is logged and yields the fallback.
                    return (T)Convert.ChangeType(value, typeof(T));
                }
            }
            catch (Exception ex)
            {
                Logging.Error("Unable to get application setting {0}: {1}", name, ex);
            }

            return fallback;
        }

        public static void Set<T>(string name, T value)
        {
            Set(name, value.ToString());
        }

        private static void Set(string name, string value)
        {
            try
            {
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                // An existing key is updated in place, otherwise it is added, so a name never
                // appears twice.
                if (config.AppSettings.Settings[name] != null)
                {
                    config.AppSettings.Settings[name].Value = value;
                }
                else
                {
                    config.AppSettings.Settings.Add(name, value);
                }

                config.Save(ConfigurationSaveMode.Modified);
                // Without the refresh, ConfigurationManager.AppSettings would keep returning the
                // value cached before the save.
                ConfigurationManager.RefreshSection("appSettings");
            }
            catch (Exception ex)
            {
                Logging.Warn("Unable to set application setting {0}: {1}", name, ex);
            }
        }
    }
}
