/*
 * Holds one remembered device as public read-write properties, the shape XmlSerializer writes to
 * and reads from the history file.
 */
using System;

namespace DirectConnect
{
    public class HistoryDevice
    {
        public string DeviceName { get; set; }
        public string FriendlyName { get; set; }
        public Pritebex.DCWlan.DCDeviceType DeviceType { get; set; }
        public string MacAddress { get; set; }
        public string P2PMacAddress { get; set; }
        public DateTime CreationTime
        {
            get { return _creationTime; }
            set { _creationTime = value; }
        }
        public DateTime LastAccessTime
        {
            get { return _lastAccessTime; }
            set { _lastAccessTime = value; }
        }

        /// <summary>
        /// Both times start at construction; a device read from the file gets the stored values
        /// instead when the file contains them.
        /// </summary>
        private DateTime _creationTime = DateTime.Now;
        private DateTime _lastAccessTime = DateTime.Now;
    }
}
