/*
 * Exposes the general page of the options window as bindable properties backed by the shared
 * options cache, keyed by section and name: the p2p group-owner intent, listen and operation
 * channels, and the dhcp settings. Each getter reads the cache with a default. Each setter
 * re-reads the current value and writes and raises PropertyChanged only when the new value
 * differs, so binding the same value back causes no further notification. The channel arrays are
 * fixed lists for the view to choose from.
 */
using System;
using System.Net;
using Pritebex.Toolkit;
using Pritebex.DCWlan;

namespace DirectConnect.Options.Pages
{
    [OptionRegistration("General", typeof(GeneralOptionView), OrderIndex = 0)]
    public class GeneralOptionViewModel : ObservableObject
    {
        /// <summary>
        /// Required; the constructor rejects null, so every property can use it directly.
        /// </summary>
        private readonly IOptionsCache _optionsCache;
        /// <summary>
        /// Choices for the listen channel; 0 is also the cache default for listen_channel.
        /// </summary>
        private readonly int[] _socialChannels = new[] { 0, 1, 6, 11 };
        /// <summary>
        /// Choices for the operation channel; 0 is also the default for op_channel.
        /// </summary>
        private readonly int[] _supportChannels = new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 
                                                              149, 150, 151, 152 };

        public GeneralOptionViewModel(IOptionsCache optionsCache)
        {
            if (optionsCache == null)
            {
                throw new ArgumentNullException("optionsCache");
            }
            _optionsCache = optionsCache;
        }

        /// <summary>
        /// The profile the options window edits, for the view's read-only device name and WPS PIN.
        /// </summary>
        public DCHostProfile HostProfile
        {
            get
            {
                // Only an OptionsWindowModel carries a profile; any other cache gives null, which
                // the view has to handle.
                var window = _optionsCache as OptionsWindowModel;
                return window != null ? window.HostProfile : null;
            }
        }

        public int GoIntent
        {
            // Reads 0 when no go_intent has been stored.
            get { return _optionsCache.GetOption<int>("p2p", "go_intent", 0); }
            set
            {
                var oldValue = _optionsCache.GetOption<int>("p2p", "go_intent", 0);
                if (oldValue != value)
                {
                    _optionsCache.SetOption("p2p", "go_intent", value);
                    RaisePropertyChanged("GoIntent");
                }
            }
        }

        public int[] SocialChannels
        {
            get { return _socialChannels; }
        }

        /// <summary>
        /// for listen channel
        /// </summary>
        public int ListenChannel
        {
            get { return _optionsCache.GetOption<int>("p2p", "listen_channel", 0); }
            set
            {
                var oldValue = _optionsCache.GetOption<int>("p2p", "listen_channel", 0);
                if (oldValue != value)
                {
                    _optionsCache.SetOption("p2p", "listen_channel", value);
                    RaisePropertyChanged("ListenChannel");
                }
            }
        }

        public int[] SupportChannels
        {
            get { return _supportChannels; }
        }

        /// <summary>
        /// for operation channel
        /// </summary>
        public int OperationChannel
        {
            get { return _optionsCache.GetOption<int>("p2p", "op_channel", 0); }
            set
            {
                var oldValue = _optionsCache.GetOption<int>("p2p", "op_channel", 0);
                if (oldValue != value)
                {
                    _optionsCache.SetOption("p2p", "op_channel", value);
                    RaisePropertyChanged("OperationChannel");
                }
            }
        }

        public bool DhcpEnable
        {
            // DHCP counts as enabled until a value is stored.
            get { return _optionsCache.GetOption<bool>("dhcp", "enabled", true); }
            set
            {
                var oldValue = _optionsCache.GetOption<bool>("dhcp", "enabled", true);
                if (oldValue != value)
                {
                    _optionsCache.SetOption("dhcp", "enabled", value);
                    RaisePropertyChanged("DhcpEnable");
                }
            }
        }

        public bool DhcpAutomaticSubnet
        {
            // Automatic addressing also defaults to on when unset.
            get { return _optionsCache.GetOption<bool>("dhcp", "autoIPAddress", true); }
            set
            {
                var oldValue = _optionsCache.GetOption<bool>("dhcp", "autoIPAddress", true);
                if (oldValue != value)
                {
                    _optionsCache.SetOption("dhcp", "autoIPAddress", value);
                    RaisePropertyChanged("DhcpAutomaticSubnet");
                }
            }
        }

        public IPAddress DhcpGateway
        {
            // IPAddress.None is returned when no gateway is stored.
            get { return _optionsCache.GetOption<IPAddress>("dhcp", "gateway", IPAddress.None); }
            set
            {
                var oldValue = _optionsCache.GetOption<IPAddress>("dhcp", "gateway", IPAddress.None);
                // Equals compares the address values rather than the references, so assigning an
                // equal but distinct IPAddress object raises no PropertyChanged.
                if (!oldValue.Equals(value))
                {
                    _optionsCache.SetOption("dhcp", "gateway", value);
                    RaisePropertyChanged("DhcpGateway");
                }
            }
        }

        /// <summary>
        /// The host's own address in its group (the DHCP server address), shown read-only.
        /// </summary>
        public IPAddress DhcpSubnet
        {
            // Has no setter, so the view can only display this value.
            get { return _optionsCache.GetOption<IPAddress>("dhcp", "subnet", IPAddress.None); }
        }

        public IPAddress DhcpMask
        {
            get { return _optionsCache.GetOption<IPAddress>("dhcp", "mask", IPAddress.None); }
            set
            {
                var oldValue = _optionsCache.GetOption<IPAddress>("dhcp", "mask", IPAddress.None);
                // Same value comparison as the gateway setter.
                if (!oldValue.Equals(value))
                {
                    _optionsCache.SetOption("dhcp", "mask", value);
                    RaisePropertyChanged("DhcpMask");
                }
            }
        }
    }
}
