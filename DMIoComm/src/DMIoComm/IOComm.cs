/*
 * Holds the shared constants of the text protocol: command words, status words, the loopback
 * address and port the listener binds, and two file names. It also builds, on first read, a cached
 * list of temporary-state folders under the local application data Packages directory, one for
 * each subfolder whose name starts with a fixed prefix.
 */
using System.IO;
using System.Collections.Generic;
using System;

namespace DMIoComm
{
    class IOComm
    {
        const string cmdFileName = "sample.txt";
        const string serverFileName = "display.txt";
        public const string cmdPlay = "Play";
        public const string cmdStop = "Stop";
        public const string cmdStartSession = "StartSession";
        public const string cmdStopSession = "StopSession";
        public const string cmdGetStatus = "GetStatus";
        public const string cmdProximitySession = "ProximitySession";

        /// <summary>
        /// Status words go in the second tab-separated field of a server status string and are
        /// matched with Contains when it is read back.
        /// </summary>
        public const string statusPlaying = "Playing";
        public const string statusStopped = "Stopped";
        public const string statusNotRunning = "NotRunning";
        public const string statusError = "Error";
        public const string statusOpened = "Opened";
        public const string statusClosed = "Closed";
        public const string hostIp = "127.0.0.1";
        public const int acceptPort = 4221;
        

        /// <summary>
        /// Stays null until IOFileFolderPaths is first read; after that the same list is returned,
        /// so folders created later are not picked up.
        /// </summary>
        static List<string> _metroPackagePaths = null;
        public static string metroCmdFilePath
        {
            get
            { 
                return "";
            }
        }

        public static List<string> IOFileFolderPaths
        {
            get
            {
                
                if (_metroPackagePaths == null)
                {
                    string PackageFolder = Environment.GetFolderPath(
                        Environment.SpecialFolder.LocalApplicationData);
                    PackageFolder += @"\Packages";
                                       
                    // Only immediate subfolders whose names start with the prefix match, because
                    // of the trailing wildcard; if Packages does not exist, the call throws and
                    // the cache stays null.
                    _metroPackagePaths = new List<string>(
                        Directory.EnumerateDirectories(
                            PackageFolder,"talvavan.renvotix.wifidisplay*"));
                    
                    for (int i = 0; i < _metroPackagePaths.Count; i++)
                    {
                        // A folder Packages\abc_1 becomes Packages\abc_1\TempState.
                        _metroPackagePaths[i] += @"\TempState";
                    }                  
                }
                return _metroPackagePaths;   
                
            }
        }

        public static string CmdFileName { get { return cmdFileName; } }
        public static string ServerFileName { get { return serverFileName; } }
    }
}
