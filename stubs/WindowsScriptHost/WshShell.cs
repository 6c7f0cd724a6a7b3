// Stand-in for the Windows Script Host object model (WScript.Shell, IWshRuntimeLibrary) used off Windows.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface WshShell
    {
        object CreateShortcut(string PathLink);
    }

    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string WorkingDirectory { get; set; }
        int WindowStyle { get; set; }
        void Save();
    }

    public class WshShellClass : WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    /// <summary>
    /// Keeps the shortcut's settings; Save writes them as "Name=Value" lines to the link path.
    /// </summary>
    public class WshShortcut : IWshShortcut
    {
        private readonly string _fullName;

        public WshShortcut(string fullName)
        {
            _fullName = fullName;
        }

        public string TargetPath { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
        public int WindowStyle { get; set; }

        public void Save()
        {
            File.WriteAllLines(_fullName, new[]
            {
                "TargetPath=" + TargetPath,
                "Arguments=" + Arguments,
                "WorkingDirectory=" + WorkingDirectory,
                "WindowStyle=" + WindowStyle
            });
        }
    }
}
