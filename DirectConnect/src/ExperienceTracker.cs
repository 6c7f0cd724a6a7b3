/*
 * Keeps a list of remembered devices in memory and mirrors it to an XML file under the local
 * application data folder. The constructor fills the list from the file, and each successful add
 * or remove queues a rewrite of the whole file on a thread-pool thread. Callers read the list
 * through a read-only wrapper, so it changes only through AddHistoryDevice and
 * RemoveHistoryDevice. Adds match old entries by P2P address, while removes match by MAC address.
 */
using System.Linq;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Pritebex.Toolkit;

namespace DirectConnect
{
    public class ExperienceTracker : IExperienceTracker
    {
        /// <summary>
        /// Entries keep insertion order: an updated device is appended at the end, so the last
        /// entry is the most recently added one.
        /// </summary>
        private readonly ObservableCollection<HistoryDevice> _historyDevices;
        /// <summary>
        /// Wraps the same collection, so callers see every change and its notifications but cannot
        /// modify it.
        /// </summary>
        private readonly ReadOnlyObservableCollection<HistoryDevice> _readonlyHistoryDevices;
        private readonly object _flushLock = new object();
        /// <summary>
        /// Newest snapshot to save; it is read and written only under _flushLock.
        /// </summary>
        private HistoryDevice[] _latestDevices;

        public ExperienceTracker()
        {
            _historyDevices = new ObservableCollection<HistoryDevice>();
            _readonlyHistoryDevices = new ReadOnlyObservableCollection<HistoryDevice>(_historyDevices);

            LoadHistoryDevices();
        }

        public ReadOnlyObservableCollection<HistoryDevice> HistoryDevices
        {
            get { return _readonlyHistoryDevices; }
        }

        public bool AddHistoryDevice(HistoryDevice device)
        {
            // Both addresses are required; a device lacking either is rejected without touching
            // the list or the file.
            if (device == null || string.IsNullOrEmpty(device.MacAddress) || string.IsNullOrEmpty(device.P2PMacAddress))
            {
                return false;
            }

            // Devices are keyed by P2P address with a case-sensitive comparison, so re-adding one
            // replaces the first match instead of creating a duplicate.
            var old = _historyDevices.FirstOrDefault(d => d.P2PMacAddress.Equals(device.P2PMacAddress));
            if (old != null)
            {
                _historyDevices.Remove(old);
            }

            // The time is stamped before the add, so the saved copy carries the new access time.
            device.LastAccessTime = DateTime.Now;
            _historyDevices.Add(device);
            FlushHistoryDevices();

            Logging.Info("ExperienceTracker: History device {0} updated.", device.DeviceName);

            return true;
        }

        public bool RemoveHistoryDevice(HistoryDevice device)
        {
            // Removal matches on MacAddress only; apart from DeviceName, which is logged, other
            // fields of the passed device are ignored.
            var old = _historyDevices.FirstOrDefault(d => d.MacAddress.Equals(device.MacAddress));
            if (old != null && _historyDevices.Remove(old))
            {
                FlushHistoryDevices();
                Logging.Info("ExperienceTracker: History device {0} removed.", device.DeviceName);

                return true;
            }
            else
            {
                // No matching entry means nothing changed, so no flush is queued.
                Logging.Warn("ExperienceTracker: Remove history device {0} failed.", device.DeviceName);

                return false;
            }
        }

        private void FlushHistoryDevices()
        {
            // The snapshot is taken on the calling thread, so the background write never
            // enumerates the live collection. Writes take turns under the lock and each saves the
            // newest snapshot, so an older one cannot finish last.
            var source = _historyDevices.ToArray();
            lock (_flushLock)
            {
                _latestDevices = source;
            }
            ThreadPool.QueueUserWorkItem((state) =>
            {
                try
                {
                    // FileMode.Create truncates any existing file, so each write replaces the
                    // whole history with one complete array.
                    lock (_flushLock)
                    using (FileStream stream = new FileStream(HistoryDevicesFilePath, FileMode.Create, FileAccess.Write))
                    {
                        var serializer = new XmlSerializer(typeof(HistoryDevice[]));
                        serializer.Serialize(stream, _latestDevices);
                    }
                }
                catch (Exception ex)
                {
                    // Write failures are only logged; the in-memory list is unaffected and the
                    // next flush writes a fresh full snapshot.
                    Logging.Error("FlushHistoryDevices: {0}", ex);
                }
            }, source);
        }

        private void LoadHistoryDevices()
        {
            try
            {
                // A missing or malformed file lands in the catch below, which leaves the list
                // empty on first start.
                using (StreamReader sr = new StreamReader(HistoryDevicesFilePath))
                {
                    var serializer = new XmlSerializer(typeof(HistoryDevice[]));
                    var devs = (HistoryDevice[])serializer.Deserialize(sr);

                    // Clear runs only after a successful deserialize, so a failed read never
                    // discards existing entries.
                    _historyDevices.Clear();
                    foreach (var dev in devs)
                    {
                        _historyDevices.Add(dev);
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Warn("LoadHistoryDevices: {0}", ex);
            }
        }

        private string HistoryDevicesFilePath
        {
            get
            {
                var dataFolder = Settings.LocalAppDataFolder;
                var di = new DirectoryInfo(dataFolder);
                // This runs on every access, so the folder is ensured before each load and each
                // flush.
                di.CreateRecursively();

                return Path.Combine(dataFolder, "HistoryDevices.xml");
            }
        }
    }
}
