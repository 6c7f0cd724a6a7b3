/*
 * Backs the options window: it builds option pages from classes marked with
 * OptionRegistrationAttribute and acts as their shared options cache. Options are read and written
 * by category ("p2p", "dhcp", "display"). An edit that differs from the stored value is held in
 * that category's pending dictionary, and an edit back to the stored value removes the entry.
 * UpdateOptionsCommand, enabled while any entry is pending, writes p2p and dhcp edits into the
 * host profile from IDCContext and display edits into Settings, then pushes the P2P config and
 * saves the profile. DCContextExtensions give IDCContext helpers that tolerate missing interfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Reflection;
using Pritebex.Toolkit;
using Pritebex.DCWlan;

namespace DirectConnect.Options
{
    public class OptionsWindowModel: PageableWindowModel, IOptionsCache
    {
        public OptionsWindowModel()
        {
            // The command must exist before HostProfile is assigned, because the HostProfile
            // setter calls RaiseCanExecuteChanged on it.
            this.UpdateOptionsCommand = new DelegateCommand<object>(this.UpdateOptions, this.CanUpdateOptions);

           var context = ServiceLocator.GetInstance<IDCContext>();
           // A null profile, or one missing its p2p or dhcp settings, leaves the p2p and dhcp
           // dictionaries null. Those categories then return fallbacks and refuse edits.
           this.HostProfile = context.GetHostProfile();
        }

        protected override object[] ImportPages()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var results = Registration.Scan<OptionRegistrationAttribute>(assembly)
                .OrderBy(result => ((OptionRegistration)result.Attributes.First()).OrderIndex)
                .Select(result => CreatePage(result));

            return results.ToArray();
        }

        private object CreatePage(Registration registration)
        {
            // Each page view model is given this window model as its constructor argument, so its
            // class needs a matching public constructor and can use this object as its options
            // cache.
            var viewModel = Activator.CreateInstance(registration.Type, this);
            var attribute = registration.Attributes.First() as OptionRegistration; 
            var view = (FrameworkElement)Activator.CreateInstance(attribute.ViewType); 
            view.DataContext = viewModel;
            return view;
        }

        #region UpdateOptionsCommand

        DelegateCommand<object> _updateOptionsCommand;
        public DelegateCommand<object> UpdateOptionsCommand
        {
            get { return _updateOptionsCommand; }
            private set { _updateOptionsCommand = value; }
        }

        /// <summary>
        /// Pending values are written into public instance properties (p2p) or fields (dhcp) by
        /// name, and unknown names are skipped. Each dictionary is cleared as soon as it is applied.
        /// </summary>
        void UpdateOptions(object parameter)
        {
            var p2pType = typeof(DCP2PConfig);
            var p2pConfig = HostProfile != null ? HostProfile.p2pSettings : null;
            // Without a host profile only display options are held, so only they are applied.
            if (p2pConfig != null)
            {
                foreach (var pair in _p2pOptions)
                {
                    var property = p2pType.GetProperty(pair.Key, BindingFlags.Public | BindingFlags.Instance);
                    if (property != null)
                    {
                        property.SetValue(p2pConfig, pair.Value);
                    }
                }
                _p2pOptions.Clear();

                var dhcpType = typeof(DCDhcpConfig);
                // dhcpSettings is not null here, because the HostProfile setter keeps a profile
                // only when both settings objects exist.
                var dhcpConfig = HostProfile.dhcpSettings;
                foreach (var pair in _dhcpOptions)
                {
                    var field = dhcpType.GetField(pair.Key, BindingFlags.Public | BindingFlags.Instance);
                    if (field != null)
                    {
                        field.SetValue(dhcpConfig, pair.Value);
                    }
                }
                _dhcpOptions.Clear();
            }

            foreach (var pair in _displayOptions)
            {
                // Display values are stored as their ToString text; for example, a pending int 3
                // is saved as "3".
                Settings.Set<string>(pair.Key, pair.Value.ToString());
            }
            _displayOptions.Clear();

            // The profile is saved only if the P2P interface accepted the updated config. When
            // UpdateP2PConfig fails, the edits stay applied to the in-memory profile but are not
            // saved.
            var context = ServiceLocator.GetInstance<IDCContext>();
            if (p2pConfig != null && context.UpdateP2PConfig(p2pConfig))
            {
                context.SaveHostProfile(this.HostProfile);
            }
        }

        bool CanUpdateOptions(object parameter)
        {
            // The null checks matter because the p2p and dhcp dictionaries exist only while a
            // complete host profile is held.
            return (_p2pOptions != null && _p2pOptions.Count > 0) ||
                (_dhcpOptions != null && _dhcpOptions.Count > 0) ||
                (_displayOptions != null && _displayOptions.Count > 0);
        }
        #endregion

        /// <summary>
        /// Routes by exact, case-sensitive category name. An unknown category logs a warning and
        /// returns default(T), not fallbackValue.
        /// </summary>
        public T GetOption<T>(string category, string key, T fallbackValue)
        {
            if (category == "p2p")
                return this.GetP2PConfig(key, fallbackValue);
            else if (category == "dhcp")
                return this.GetDhcpConfig(key, fallbackValue);
            else if (category == "display")
                return this.GetDisplayConfig(key, fallbackValue);
            else
            {
                Logging.Warn("try to get unknown option '{0}:{1}' from options cache.", category, key);
                return default(T);
            }
        }

        /// <summary>
        /// Returns true when the edit was recorded or cancelled against the stored value. It
        /// returns false when the category is unknown, the dictionary is missing, the key is not
        /// found, or a display value is not an int.
        /// </summary>
        public bool SetOption<T>(string category, string key, T value)
        {
            if (category == "p2p")
                return this.SetP2PConfig(key, value);
            else if (category == "dhcp")
                return this.SetDhcpConfig(key, value);
            else if (category == "display")
                return this.SetDisplayConfig(key, value);
            else
            {
                Logging.Warn("try to get unknown option '{0}:{1}' from options cache.", category, key);
                return false;
            }
        }

        DCHostProfile _hostProfile;
        Dictionary<string /* propertyName */, object /* value */> _p2pOptions;
        /// <summary>
        /// Display edits can be held with or without a host profile, so this dictionary is created
        /// up front; the p2p and dhcp dictionaries are created by the HostProfile setter.
        /// </summary>
        Dictionary<string /* propertyName */, object /* value */> _displayOptions = new Dictionary<string, object>();
        Dictionary<string /* propertyName */, object /* value */> _dhcpOptions;
        internal DCHostProfile HostProfile
        {
            get { return _hostProfile; }
            set 
            { 
                // A complete profile gets fresh, empty p2p and dhcp dictionaries, which drops any
                // pending edits for those categories; a profile lacking either settings object is
                // stored as null.
                if (_hostProfile != value)
                {
                    _hostProfile = value;
                    if (_hostProfile != null && _hostProfile.p2pSettings != null && _hostProfile.dhcpSettings != null)
                    {
                        _p2pOptions = new Dictionary<string, object>();
                        _dhcpOptions = new Dictionary<string, object>();
                    }
                    else
                    {
                        _hostProfile = null;
                    }
                    UpdateOptionsCommand.RaiseCanExecuteChanged();
                }
            }
        }

        T GetP2PConfig<T>(string propertyName, T fallbackValue)
        {
            // A null dictionary means no complete host profile is held, so the fallback is
            // returned.
            if (_p2pOptions ==null)
                return fallbackValue;

            object outputValue;
            // A pending edit wins over the stored property.
            if (_p2pOptions.TryGetValue(propertyName, out outputValue))
                return (T)outputValue;

            var type = typeof(DCP2PConfig);
            var property = type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (property == null)
            {
                Logging.Error("GetP2PConfig: the specified property {0} is not found.", propertyName);
                return fallbackValue;
            }
            // The cast unboxes, so T must match the property type exactly. Reading an int property
            // as long throws InvalidCastException.
            return (T)property.GetValue(HostProfile.p2pSettings);
        }

        bool SetP2PConfig<T>(string propertyName, T value)
        {
            if (_p2pOptions == null)
                return false;

            var type = typeof(DCP2PConfig);
            var property = type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (property == null)
                return false;

            // If the stored value is 6, setting 11 adds a pending entry, and setting 6 again
            // removes it, so CanUpdateOptions can turn false. As in GetP2PConfig, the cast
            // unboxes, so T must match the property type exactly.
            if (((T)property.GetValue(HostProfile.p2pSettings)).Equals(value))
                _p2pOptions.Remove(propertyName);
            else
                _p2pOptions[propertyName] = value;

            return true;
        }

        T GetDhcpConfig<T>(string propertyName, T fallbackValue)
        {
            if (_dhcpOptions == null)
                return fallbackValue;

            object outputValue;
            if (_dhcpOptions.TryGetValue(propertyName, out outputValue))
                return (T)outputValue;

            var type = typeof(DCDhcpConfig);
            var field = type.GetField(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (field == null)
            {
                Logging.Error("GetDhcpConfig: the specified property {0} is not found.", propertyName);
                return fallbackValue;
            }
            // As with p2p, this cast unboxes, so T must match the field's type exactly.
            return (T)field.GetValue(HostProfile.dhcpSettings);
        }

        bool SetDhcpConfig<T>(string propertyName, T value)
        {
            if (_dhcpOptions == null)
                return false;

            var type = typeof(DCDhcpConfig);
            var field = type.GetField(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (field == null)
                return false;

            // dhcp edits follow the same keep-or-cancel rule as p2p, comparing against the field
            // in dhcpSettings.
            if (((T)field.GetValue(HostProfile.dhcpSettings)).Equals(value))
                _dhcpOptions.Remove(propertyName);
            else
                _dhcpOptions[propertyName] = value;

            return true;
        }

        T GetDisplayConfig<T>(string propertyName, T fallbackValue)
        {
            if (_displayOptions == null)
                return fallbackValue;

            object outputValue;
            if (_displayOptions.TryGetValue(propertyName, out outputValue))
                return (T)outputValue;

            // Only an int fallback consults Settings; for any other T, fallbackValue is returned
            // as is. The int goes through ToString and int.Parse, then is boxed and cast back to
            // T, which is int here.
            if (fallbackValue is int)
            {
                int data = Settings.Get(propertyName, int.Parse(fallbackValue.ToString()));
                object retData = data;
                return (T)retData;
            }

            return fallbackValue;
        }

        bool SetDisplayConfig<T>(string propertyName, T value)
        {
            if (_displayOptions == null)
                return false;

            // Only int values are accepted; any other type returns false and nothing is held.
            if (value is int)
            {
                int storeValue = Convert.ToInt32(value);

                // The new value is compared with the stored setting's text. A key never stored
                // matches nothing, so the edit is kept.
                if (Settings.Get<string>(propertyName, null) == value.ToString())
                {
                    _displayOptions.Remove(propertyName);
                }
                else
                {

                    _displayOptions[propertyName] = storeValue;
                }
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Each helper returns null or false when the needed virtual interface on IDCContext is null,
    /// instead of calling through it.
    /// </summary>
    public static class DCContextExtensions
    {
        public static DCHostProfile GetHostProfile(this IDCContext context)
        {
            var wlanVInterface = context.WlanVInterface;
            if (wlanVInterface != null)
            {
                return wlanVInterface.GetOrCreateHostProfile();
            }
            return null;
        }

        public static bool SaveHostProfile(this IDCContext context, DCHostProfile profile)
        {
            var wlanVInterface = context.WlanVInterface;
            // A false result covers both a missing interface and a failed save, so callers cannot
            // tell the two apart.
            return wlanVInterface != null && wlanVInterface.SaveHostProfile(profile);
        }

        public static bool UpdateP2PConfig(this IDCContext context, DCP2PConfig config)
        {
            var p2pVInterface = context.P2PVInterface;
            return (p2pVInterface != null) && p2pVInterface.P2PConfigUpdate(config);
        }
    }
}
