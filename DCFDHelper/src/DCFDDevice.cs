/*
 * Holds device records as plain public fields, with a subtype adding connection state, a second
 * MAC and a group id, plus event arguments that pair an event type with an arbitrary payload. Two
 * devices are equal when their category, name, uuid, IP address and device URI match and their
 * runtime types are identical.
 */
using System;
using System.Net.NetworkInformation;

namespace DCFDHelper
{
    public class DCFDDevice
    {
        public string name = "";
        public string uuid = "";
        public string friendlyName = "";
        public string ipAddress = "";
        public string deviceUri = "";
        public string catergory = "";
        public string manufacturer = "";
        public string deviceModel = "";
        public PhysicalAddress mac = PhysicalAddress.None;

        public override bool Equals(object x)
        {
            if (x == null)
            {
                return false;
            }
            // Exact runtime type match means a base device never equals a DCFD_WFDDevice with the
            // same fields.
            if (this.GetType() != x.GetType())
            {
                return false;
            }

            var casted = x as DCFDDevice;

            return this.catergory == casted.catergory
                && this.name == casted.name
                && this.uuid == casted.uuid
                && this.ipAddress == casted.ipAddress
                && this.deviceUri == casted.deviceUri;
        }

        public override int GetHashCode()
        {
            // Both hashed fields are also compared in Equals, so equal devices always hash alike.
            return uuid.GetHashCode() ^ ipAddress.GetHashCode();
        }
    }

    public class DCFD_WFDDevice : DCFDDevice
    {
        public bool isConnected = false;
        public PhysicalAddress netMac = PhysicalAddress.None;
        public string groupId = "";
    }

    

    public class DCFDEventArgs : EventArgs
    {
        private DCFDEventType _type;

        private object _description;

        public DCFDEventArgs(DCFDEventType t, object desc)
        {
            this._type = t;
            this._description = desc;
        }

        public string description
        {
            get
            {
                // Returns the payload's ToString text, while event_obj returns the payload object
                // itself.
                return this._description.ToString();
            }
        }

        public DCFDEventType type
        {
            get
            {
                return this._type;
            }
        }

        public object event_obj
        {
            get
            {
                return this._description;
            }
        }

    }
}
