/*
 * Exposes display options from an options cache as bindable properties. Each getter reads the
 * cache under the "display" section, and each setter compares against the stored value, writes
 * only on change and then raises PropertyChanged. Enum options are stored as Int32, and the two
 * array properties list every enum value for selection.
 */
using System;
using Pritebex.DCWiFiDisplay;
using Pritebex.Toolkit;
using System.Windows;

namespace DirectConnect.Options.Pages
{
    public class DisplayOptionViewModel : ObservableObject
    {
        private readonly IOptionsCache _optionsCache;

        public DisplayOptionViewModel(IOptionsCache optionsCache)
        {
            // The cache is the only store and nothing is held locally, so a null cache fails at
            // construction rather than at first binding.
            if (optionsCache == null)
            {
                throw new ArgumentNullException("optionsCache");
            }

            _optionsCache = optionsCache;
        }

        public DDVideoEncoderType VideoEncoderType
        {
            // The stored Int32 is cast straight to the enum, with 0 as the default argument; a
            // stored number outside the enum still casts without error.
            get { return (DDVideoEncoderType)_optionsCache.GetOption<Int32>("display", "DirectDisplayVideoEncoderType", 0); }
            set
            {
                var oldValue = _optionsCache.GetOption<Int32>("display", "DirectDisplayVideoEncoderType", 0);
                // Skipping equal values avoids a redundant write and a needless change
                // notification.
                if (oldValue != (int)value)
                {
                    _optionsCache.SetOption<Int32>("display", "DirectDisplayVideoEncoderType",
                        (Int32)value);
                    RaisePropertyChanged("VideoEncoderType");
                }
            }
        }

        public DDAudioEncoderType AudioEncoderType
        {
            get { return (DDAudioEncoderType)_optionsCache.GetOption<Int32>("display", "DirectDisplayAudioEncoderType", 0); }
            set
            {
                var oldValue = _optionsCache.GetOption<Int32>("display", "DirectDisplayAudioEncoderType", 0);
                if (oldValue != (int)value)
                {
                    _optionsCache.SetOption<Int32>("display", "DirectDisplayAudioEncoderType",
                        (Int32)value);
                    RaisePropertyChanged("AudioEncoderType");
                }
            }
        }

        public Int32 RtspPort
        {
            // 7236 is passed as the default argument both here and in the setter; the two must
            // stay the same or the change check compares against a different fallback.
            get { return _optionsCache.GetOption<Int32>("display", "DDRTSPPortNumber", 7236); }
            set {
                var oldValue = _optionsCache.GetOption<Int32>("display", "DDRTSPPortNumber", 7236);
                if (oldValue != value)
                {
                    _optionsCache.SetOption<Int32>("display", "DDRTSPPortNumber", value);
                    RaisePropertyChanged("RtspPort");
                }
            }
        }

        public DDVideoEncoderType[] DDVideoEncoderTypes
        {
            // Enum.GetValues builds a new array on each read, sorted by value.
            get { return (DDVideoEncoderType[])Enum.GetValues(typeof(DDVideoEncoderType)); }
        }

        public DDAudioEncoderType[] DDAudioEncoderTypes
        {
            get { return (DDAudioEncoderType[])Enum.GetValues(typeof(DDAudioEncoderType)); }
        }
    }

}
