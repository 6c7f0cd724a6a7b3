// Stand-in for DCWcnHelper, the interop of wcndevice.idl (Windows Connect Now), and for a WPS enrollee reached through it.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace DCWcnHelper
{
    public enum tagWCN_ATTRIBUTE_TYPE
    {
        WCN_TYPE_ASSOCIATION_STATE = 1,
        WCN_TYPE_CONFIG_METHODS = 5,
        WCN_TYPE_DEVICE_NAME = 12,
    }

    public enum tagWCN_PASSWORD_TYPE
    {
        WCN_PASSWORD_TYPE_PUSH_BUTTON = 0,
        WCN_PASSWORD_TYPE_PIN = 1,
    }

    public interface WCNConnectNotify
    {
        void ConnectSucceeded();
        void ConnectFailed(int hrFailure);
    }

    public interface IWCNDevice
    {
        void GetIntegerAttribute(tagWCN_ATTRIBUTE_TYPE attributeType, out uint puInteger);
        void GetStringAttribute(tagWCN_ATTRIBUTE_TYPE attributeType, uint cchMaxString, IntPtr wszString);
        void SetPassword(tagWCN_PASSWORD_TYPE type, uint dwPasswordLength, IntPtr pbPassword);
        void SetNetworkProfile(string pszProfileXml);
        void Connect(WCNConnectNotify pNotify);
        void Unadvise();
    }

    /// <summary>
    /// A WPS enrollee: a PIN exchange ends at once, right or wrong; a push-button exchange waits until the
    /// enrollee's button is pushed. On success the enrollee holds the network profile it was given.
    /// </summary>
    public class WCNDevice : IWCNDevice
    {
        private const uint WPS_CONFIG_PUSHBUTTON = 0x0080;
        private const uint WPS_CONFIG_KEYPAD = 0x0100;
        private const int HRESULT_INVALID_PASSWORD = unchecked((int)0x80070056);

        private readonly string name;
        private readonly string pin;
        private bool buttonPushed;
        private tagWCN_PASSWORD_TYPE passwordType;
        private string password;
        private string profile;
        private WCNConnectNotify pending;
        public string networkProfile;

        public WCNDevice(string name, string pin)
        {
            this.name = name;
            this.pin = pin;
        }

        /// <summary>
        /// Any attribute other than config methods gives 0 here. WCN instead returns the device's
        /// actual value for each integer attribute.
        /// </summary>
        public void GetIntegerAttribute(tagWCN_ATTRIBUTE_TYPE attributeType, out uint puInteger)
        {
            if (attributeType == tagWCN_ATTRIBUTE_TYPE.WCN_TYPE_CONFIG_METHODS)
                puInteger = WPS_CONFIG_PUSHBUTTON | (pin != null ? WPS_CONFIG_KEYPAD : 0);
            else
                puInteger = 0; // association state: not associated
        }

        /// <summary>
        /// The attribute type is ignored and the device name is always written. WCN instead returns
        /// the string of the attribute that was asked for.
        /// </summary>
        public void GetStringAttribute(tagWCN_ATTRIBUTE_TYPE attributeType, uint cchMaxString, IntPtr wszString)
        {
            string s = name.Length < cchMaxString ? name : name.Substring(0, (int)cchMaxString - 1);
            char[] chars = (s + "\0").ToCharArray();
            Marshal.Copy(chars, 0, wszString, chars.Length);
        }

        public void SetPassword(tagWCN_PASSWORD_TYPE type, uint dwPasswordLength, IntPtr pbPassword)
        {
            lock (this)
            {
                passwordType = type;
                byte[] b = new byte[dwPasswordLength];
                Marshal.Copy(pbPassword, b, 0, b.Length);
                password = System.Text.Encoding.ASCII.GetString(b);
            }
        }

        public void SetNetworkProfile(string pszProfileXml)
        {
            lock (this)
            {
                profile = pszProfileXml;
            }
        }

        public void Connect(WCNConnectNotify pNotify)
        {
            lock (this)
            {
                pending = pNotify;
                if (passwordType == tagWCN_PASSWORD_TYPE.WCN_PASSWORD_TYPE_PIN)
                    Finish(password == pin);
                else if (buttonPushed)
                    Finish(true);
            }
        }

        public void Unadvise()
        {
            lock (this)
            {
                pending = null;
            }
        }

        public void PushButton()
        {
            lock (this)
            {
                buttonPushed = true;
                if (pending != null && passwordType == tagWCN_PASSWORD_TYPE.WCN_PASSWORD_TYPE_PUSH_BUTTON)
                    Finish(true);
            }
        }

        // Reports on a pool thread, as WCN calls back from its own thread.
        private void Finish(bool succeeded)
        {
            WCNConnectNotify notify = pending;
            pending = null;
            if (succeeded)
            {
                networkProfile = profile;
                buttonPushed = false;
                ThreadPool.QueueUserWorkItem(s => notify.ConnectSucceeded());
            }
            else
            {
                ThreadPool.QueueUserWorkItem(s => notify.ConnectFailed(HRESULT_INVALID_PASSWORD));
            }
        }
    }
}
