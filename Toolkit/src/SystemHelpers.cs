/*
 * Stateless helpers for WPF code: converting the cursor position to WPF units, OS bitness,
 * directory creation and pack URIs for resources compiled into an assembly.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace Pritebex.Toolkit
{
    public static class UIHelper
    {
        /// <summary>
        /// The cursor position in device-independent units, comparable with
        /// SystemParameters.WorkArea.
        /// </summary>
        public static Point GetPosition()
        {
            var position = System.Windows.Forms.Control.MousePosition;
            var screen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            // Scales pixels by the primary screen's ratio: at 150% scaling a 1920-pixel-wide
            // screen reports PrimaryScreenWidth 1280, so cursor x 960 becomes 640. The same ratio
            // is used for positions on other monitors.
            return new Point(position.X * SystemParameters.PrimaryScreenWidth / screen.Width,
                             position.Y * SystemParameters.PrimaryScreenHeight / screen.Height);
        }
    }

    public static class Wow
    {
        public static bool Is64BitOperatingSystem
        {
            get { return Environment.Is64BitOperatingSystem; }
        }
    }

    public static class DirectoryInfoExtensions
    {
        /// <summary>
        /// Creates the directory and any missing parent.
        /// </summary>
        public static void CreateRecursively(this DirectoryInfo directory)
        {
            // Climbs to the first existing ancestor, then creates each level on the way back down.
            if (directory.Parent != null && !directory.Parent.Exists)
            {
                directory.Parent.CreateRecursively();
            }
            if (!directory.Exists)
            {
                directory.Create();
            }
        }
    }

    public static class AssemblyExtensions
    {
        /// <summary>
        /// The pack URI of a resource compiled into the assembly, e.g.
        /// "pack://application:,,,/DirectDisplay;component/Resources/L10n/DirectConnect.en-US.xaml".
        /// </summary>
        public static Uri GetFullPackUri(this Assembly assembly, string path)
        {
            // Leading slashes are trimmed, so "/Images/a.png" and "Images/a.png" give the same
            // URI. Only the simple assembly name is used, without version or key.
            return new Uri(string.Format("pack://application:,,,/{0};component/{1}",
                                         assembly.GetName().Name, path.TrimStart('/')), UriKind.Absolute);
        }
    }
}
