/*
 * Backs a settings dialog that picks a video type (CEA, VESA or Handheld), a resolution within
 * that type, a 2.4G or 5G channel and hardware encoding. Choices are kept in an XML file under the
 * user's local application data. The constructor loads that file, AddComBoxSource builds the lists
 * and lookup maps from three resolution tables, and InitialComponents selects the stored values.
 * SettingsCommand runs SettingsCmd, which compares each selection with the stored value. It asks
 * the display interface to switch band when needed and writes changed values through SetXmlValue,
 * which saves the file on every call. It raises RequestClose unless the band switch failed. A
 * resolution is stored as its row in its table, and _IndexCollection turns that row back into a
 * position in the shown list.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;
using System.Windows.Forms;

using Pritebex.Toolkit;
using Pritebex.DCWiFiDisplay;

#endregion

namespace DirectConnect
{
    public class SettingsBoxModel : ObservableObject
    {
        /// <summary>
        /// Root and Setting name the two element levels, Source_Config then Setting, under which
        /// each value is a child element named by one of the constants below.
        /// </summary>
        private const string Root = "Source_Config";
        private const string Setting = "Setting";
        private const string H264CBPItemsName = "H264CBP";
        private const string CeaSupport = "CeaSupport";

        private const string VideoEncoderHwAccelEnabled = "VideoEncoderHwAccelEnabled";

        private const string VideoType = "VideoType";
        private const string CeaIndex = "CeaIndex";
        private const string VesaIndex = "VesaIndex";
        private const string HHIndex = "HHIndex";

        /// <summary>
        /// Thirty-two characters. GetResolutionValue parses it as a decimal integer, which gives 1,
        /// and uses its length for zero-padding.
        /// </summary>
        private const string BasicResolution = "00000000000000000000000000000001";

        /// <summary>
        /// The element stores "0" for 5G and "1" for 2.4G. IsGeneralChannel reads anything other
        /// than "0", including a missing element, as 2.4G.
        /// </summary>
        private const string OperationChannel = "Is2gChannel";
        private const int Channel2G = 1;
        private const int Channel5G = 149;

        private const string Channel2GShow = "2.4G";
        private const string Channel5GSHow = "5G";

        /// <summary>
        /// Each row is a resolution name and whether it is offered. Only rows marked true appear in
        /// the dropdown, but saved indexes refer to the row number in this table, counting hidden
        /// rows too.
        /// </summary>
        private object[,] _CeaResolutonInfors = new object[17, 2] {
                {"640x480p60",true},
                {"720x480p60",true},
                {"720x480i60",false},
                {"720x576p50",true},
                {"720x576i50",false},
                {"1280x720p30",true},
                {"1280x720p60",true},
                {"1920x1080p30",true},
                {"1920x1080p60",false},
                {"1920x1080i60",false},
                {"1280x720p25",true},
                {"1280x720p50",true},
                {"1920x1080p25",true},
		        {"1920x1080p50",false},
                {"1920x1080i50",false},
                {"1280x720p24",true},
                {"1920x1080p24",true},
        };

        /// <summary>
        /// Same layout as the CEA table; the two 1920x1200 rows are hidden.
        /// </summary>
        private object[,] _VeaResolutonInfors = new object[30, 2] {
                {"800x600p30",true},
                {"800x600p60",true},
                {"1024x768p30",true},
                {"1024x768p60",false},
                {"1152x864p30",true},
                {"1152x864p60",false},
                {"1280x768p30",true},
                {"1280x768p60",false},
                {"1280x800p30",true},
                {"1280x800p60",false},
                {"1360x768p30",true},
                {"1360x768p60",false},
                {"1366x768p30",true},
                {"1366x768p60",false},
                {"1280x1024p30",true},
                {"1280x1024p60",false},
                {"1400x1050p30",true},
                {"1400x1050p60",false},
                {"1440x900p30",true},
                {"1440x900p60",false},
                {"1600x900p30",true},
                {"1600x900p60",false},
                {"1600x1200p30",true},
                {"1600x1200p60",false},
                {"1680x1024p30",true},
                {"1680x1024p60",false},
                {"1680x1050p30",true},
                {"1680x1050p60",false},
                {"1920x1200p30",false},
                {"1920x1200p60",false}
        };

        /// <summary>
        /// Same layout; every handheld row is offered.
        /// </summary>
        private object[,] _HHResolutonInfors = new object[12, 2] {
                {"800x480p30",true},
                {"800x480p60",true},
                {"854x480p30",true},
                {"854x480p60",true},
                {"864x480p30",true},
                {"864x480p60",true},
                {"640x360p30",true},
                {"640x360p60",true},
                {"960x540p30",true},
                {"960x540p60",true},
                {"848x480p30",true},
                {"848x480p60",true}       
        };


        //key=Type(int),Value=List
        private Dictionary<int, ObservableCollection<string>> _VideoTypeResShowCollection = new Dictionary<int, ObservableCollection<string>>();

        /// <summary>
        /// Keyed by video type number 0, 1 or 2. Each inner map takes a table row number to that
        /// row's position in the shown list. Filled in AddComBoxSource.
        /// </summary>
        private Dictionary<int, Dictionary<int, int>> _IndexCollection = new Dictionary<int, Dictionary<int, int>>();
        #region property propertychanged
        /// <summary>
        /// The position in this array is the video type number used as a key in the maps below and
        /// stored under VideoType.
        /// </summary>
        private string[] _strVideoType = new string[] { "CEA", "VESA", "Handheld" };
        #region DataSource
        private ObservableCollection<string> _VideoTypeView;

        private ObservableCollection<string> _CeaResolutionView;

        private ObservableCollection<string> _VesaResolutionView;

        private ObservableCollection<string> _HHResolutionView;

        /// <summary>
        /// Stays an empty document when no settings file exists; SetXmlValue adds the root on the
        /// first save.
        /// </summary>
        private XDocument _SettingXML = new XDocument();

        private string _path {
            get;
            set;
        }
        private string _AppPath {
            get;
            set;
        }
        private string _SourcePath {
            get;
            set;
        }
        private string _SettingPath {
            get;
            set;
        }

        private string AppFolder {
            get;
            set;
        }
        #endregion

        #region Display
        /// <summary>
        /// Changing the type swaps Resolutions to that type's list and selects its first entry. The
        /// value must be a key in _ResolutionCollection, or the lookup throws.
        /// </summary>
        public string SelectedVideoType {
            get {
                return _selectedVideoType;
            }
            set {
                if (_selectedVideoType != value) {
                    _selectedVideoType = value;
                    int videoTypeIndex = 0;
                    // For a type name, _ResolutionCollection holds the type number as a string,
                    // for example "VESA" gives "1".
                    videoTypeIndex = Convert.ToInt32(_ResolutionCollection[SelectedVideoType]);
                    //弹出新类型下的分辨率列表
                    Resolutions = _VideoTypeResShowCollection[videoTypeIndex];
                    //弹出第一个分辨率
                    SelectedRank = Resolutions[0];
                    RaisePropertyChanged("SelectedVideoType");
                }
            }
        }

        public ObservableCollection<string> VideoTypes {
            get {
                return _VideoTypeView;
            }
            set {
                if (_VideoTypeView != value) {
                    _VideoTypeView = value;
                    RaisePropertyChanged("VideoTypes");
                }
            }
        }
        private string _selectedVideoType;

        public string SelectedRank {
            get {
                return _selectedRank;
            }
            set {
                if (_selectedRank != value) {
                    _selectedRank = value;
                    RaisePropertyChanged("SelectedRank");
                }
            }
        }
        private string _selectedRank;

        public ObservableCollection<string> Resolutions {
            get {
                return _resolutionView;
            }
            set {
                if (_resolutionView != value) {
                    _resolutionView = value;
                    RaisePropertyChanged("Resolutions");
                }
            }
        }
        private ObservableCollection<string> _resolutionView;
        #endregion

        #region Number
        public string SelectedChannel {
            get {
                return _selectedChannel;
            }
            set {
                if (_selectedChannel != value) {
                    _selectedChannel = value;
                    RaisePropertyChanged("SelectedChannel");
                }
            }
        }
        private string _selectedChannel;

        public ObservableCollection<string> Channels {
            get {
                return _channelView;
            }
            set {
                if (_channelView != value) {
                    _channelView = value;
                    RaisePropertyChanged("Channels");
                }
            }
        }


        private ObservableCollection<string> _channelView;
        #endregion
        #endregion

        /// <summary>
        /// The command is created first, then the file is loaded, then lists are built and values
        /// selected, in that order.
        /// </summary>
        public SettingsBoxModel()
        {

            SettingsCommand = new DelegateCommand<object>(SettingsCmd, CanSettings);
            // AppFolder is only assigned here.
            AppFolder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            string userFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            _SettingPath = Path.Combine(userFolder, "Pritebex\\DirectConnect\\DirectDisplaySetting.xml");
            // With no file the document stays empty. Reads then return empty and the first write
            // adds the Source_Config root.
            if (File.Exists(_SettingPath)) {
                _SettingXML = XDocument.Load(_SettingPath);
            }

            // Must run before InitialComponents, which indexes into the lists and maps built here.
            AddComBoxSource();

            InitialComponents();
        }




        /// <summary>
        /// Holds two kinds of key in one map. Type names map to "0".."2", and offered resolution
        /// names map to their table row as a string. For example, "720x576p50" maps to "3". Hidden
        /// resolutions have no entry.
        /// </summary>
        private Dictionary<string, string> _ResolutionCollection = new Dictionary<string, string>();

        /// <summary>
        /// Maps the shown channel text to a channel number: "2.4G" to 1 and "5G" to 149.
        /// </summary>
        private Dictionary<string, int> _ChannelCollection = new Dictionary<string, int>();

        private bool _is5G;
        private bool _isHardwareEncoder = true;

        /// <summary>
        /// Re-read on every get. It is true only when the display interface exists, the
        /// EnableChannelSetting setting (default true) is on and the interface reports 5G support.
        /// </summary>
        public bool IsSupport5GMode
        {
            get
            {
                IDCContext context = ServiceLocator.GetInstance<IDCContext>();
                return context.WFDInterface != null && 
                        Settings.Get<bool>("EnableChannelSetting", true) &&
                        context.WFDInterface.IsSupport5GMode();
            }
        }

        /// <summary>
        /// Reads false whenever 5G is unsupported, even if 5G was stored, so an unsupported machine
        /// is treated as 2.4G.
        /// </summary>
        public bool Is5G
        {
            get
            {
                return _is5G && IsSupport5GMode;
            }

            set
            {
                if (_is5G != value)
                {
                    _is5G = value;
                    RaisePropertyChanged("Is5G");
                }
            }
        }
        public bool IsHardwareEncoder
        {
            get {
                return _isHardwareEncoder;
            }
            set {
                if (_isHardwareEncoder != value) {
                    _isHardwareEncoder = value;
                    RaisePropertyChanged("IsHardwareEncoder");
                }
            }
        }
        /// <summary>
        /// Bound by the dialog. Its CanExecute (CanSettings) always allows it.
        /// </summary>
        private DelegateCommand<object> _SettingsCommand;
        /// <summary>
        /// Command 
        /// </summary>
        public DelegateCommand<object> SettingsCommand
        {
            get { return _SettingsCommand; }
            private set
            {
                if (_SettingsCommand != value)
                {
                    _SettingsCommand = value;
                    RaisePropertyChanged("SettingsCommand");
                }
            }
        }

        //////////////////////set value///////////////////////
        private void SettingsCmd(object parameter)
        {
            try
            {
                {
                    IDCContext context = ServiceLocator.GetInstance<IDCContext>();
                    // Looks up the shown channel text; a value not in _ChannelCollection throws
                    // and ends up in the message box below.
                    int setChannel = _ChannelCollection[SelectedChannel];
                    bool rtValue = true;
                    WFD_DISPLAY_OPERBAND operBand = WFD_DISPLAY_OPERBAND.OPERBAND_2G;
                    // Compares Is5G with the stored band before anything is written, so the result
                    // reflects the dialog's choice against the file.
                    bool isChannelChanged = IsChannelChange();
                    bool isResolutionChanged = false;
                    bool isVideoTypeChanged = false;
                    bool isHardwareEncoderChanged = IsHardwareEncoderChange();

                    if (context.WFDInterface != null)
                    {
                        // The band is changed only when it differs from the stored one and channel
                        // setting is enabled. setChannel is 1 or 149, so the > 0 test holds for
                        // both shown choices.
                        if (isChannelChanged && setChannel > 0 && Settings.Get<bool>("EnableChannelSetting", true))
                        {
                            //Set Wi-Fi Channel For WFD
                            if (Is5G)
                            {
                                //5G
                                operBand = WFD_DISPLAY_OPERBAND.OPERBAND_5G;
                            }
                            // The band is saved only after the interface accepts it. A false
                            // result keeps the old stored band and later blocks the window from
                            // closing.
                            rtValue = context.WFDInterface.SetWFDGOBand(operBand);
                            if (rtValue)
                            {
                                if (Is5G)
                                {
                                    SetXmlValue(Root, Setting, OperationChannel, "0", _SettingXML, _SettingPath);
                                }
                                else
                                {
                                    SetXmlValue(Root, Setting, OperationChannel, "1", _SettingXML, _SettingPath);
                                }
                            }
                        }
                    }
                    // Throws if SelectedRank is not an offered resolution name; the catch then
                    // shows the exception text.
                    if (!string.IsNullOrEmpty(_ResolutionCollection[SelectedRank]))
                    {
                        int resolutionTypeIndex = 0;
                        // The type number is saved only when it differs from the stored value. A
                        // missing stored value reads as empty and so always counts as a change.
                        if (!string.IsNullOrEmpty(_ResolutionCollection[SelectedVideoType]))
                        {
                            resolutionTypeIndex = Convert.ToInt32(_ResolutionCollection[SelectedVideoType]);
                            // isVideoTypeChanged is reused below for the resolution index, so from
                            // here it only decides whether the type was rewritten.
                            isVideoTypeChanged = IsResolutionChange(SelectedVideoType, VideoType);
                            if (isVideoTypeChanged)
                            {
                                isResolutionChanged = true;
                                SetXmlValue(Root, Setting, VideoType, _ResolutionCollection[SelectedVideoType], _SettingXML, _SettingPath);
                            }
                        }
                        // The saved value is the table row, not the list position. For example,
                        // choosing "720x576p50" under CEA stores "3" under CeaIndex.
                        if (!string.IsNullOrEmpty(_ResolutionCollection[SelectedRank]))
                        {
                            // Each type has its own index element, so switching type keeps the
                            // last resolution saved for each of the other types.
                            if (resolutionTypeIndex == Convert.ToInt32(tag_dds_videoDisplay.DDS_cea))
                            {
                                isVideoTypeChanged = IsResolutionChange(SelectedRank, CeaIndex);
                                if (isVideoTypeChanged)
                                {
                                    SetXmlValue(Root, Setting, CeaIndex, _ResolutionCollection[SelectedRank], _SettingXML, _SettingPath);
                                }
                            }
                            else if (resolutionTypeIndex == Convert.ToInt32(tag_dds_videoDisplay.DDS_vesa))
                            {
                                isVideoTypeChanged = IsResolutionChange(SelectedRank, VesaIndex);
                                if (isVideoTypeChanged)
                                {
                                    SetXmlValue(Root, Setting, VesaIndex, _ResolutionCollection[SelectedRank], _SettingXML, _SettingPath);
                                }
                            }
                            else if (resolutionTypeIndex == Convert.ToInt32(tag_dds_videoDisplay.DDS_hh))
                            {
                                isVideoTypeChanged = IsResolutionChange(SelectedRank, HHIndex);
                                if (isVideoTypeChanged)
                                {
                                    SetXmlValue(Root, Setting, HHIndex, _ResolutionCollection[SelectedRank], _SettingXML, _SettingPath);
                                }
                            }
                            // Marks a resolution change found in the branch just run; a type
                            // change was already recorded above.
                            if (isVideoTypeChanged)
                            {
                                isResolutionChanged = true;
                            }
                        }
                    }
                    if (isHardwareEncoderChanged) {
                        // Stored as "True" or "False", which IsHardwareEncoderType reads back with
                        // Convert.ToBoolean.
                        SetXmlValue(Root, Setting, VideoEncoderHwAccelEnabled, IsHardwareEncoder.ToString(), _SettingXML, _SettingPath);
                    }
                    var resourceLoader = ServiceLocator.GetInstance<IResourceLoader>();
                    // The message is fetched even when nothing failed. rtValue can only be false
                    // after a rejected band change.
                    var msgStr = resourceLoader.GetLocalizationResource("DirectConnect")["SettingChannelFail"] as string;
                    // With changes, the window closes only if the band request succeeded. With no
                    // changes, it closes at once.
                    if (isChannelChanged || isResolutionChanged || isHardwareEncoderChanged )
                    {
                        if (rtValue)
                        {
                            CloseWindow();
                        }
                        else
                        {
                            // The dialog stays open after this message, and values other than the
                            // band that were already saved stay saved.
                            System.Windows.Forms.MessageBox.Show(msgStr);
                        }
                    }
                    else
                    {
                        CloseWindow();
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception, including a failed XML save rethrown by SetXmlValue, is shown as
                // text and the window stays open.
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// 初始化界面（通过取得XML值）
        /// </summary>
        private void InitialComponents()
        {
            // Defaults are applied first, so a missing or empty file leaves CEA with its first
            // resolution selected.
            int index = 0;
            SelectedVideoType = _VideoTypeView[0];
            // Assigned through the field, so no Resolutions change notification is raised here.
            // The setter call above already set the same list.
            _resolutionView = _CeaResolutionView;
            SelectedRank = _resolutionView[0];

            string strVideoType = GetVideoType();

            if (!string.IsNullOrEmpty(strVideoType))
            {
                // The stored type number is also used as a list position and a dictionary key, so
                // it must be 0, 1 or 2.
                index = Convert.ToInt32(strVideoType);
                SelectedVideoType = _VideoTypeView[index];
                // Set on the field; the SelectedVideoType setter above has already switched
                // Resolutions and picked the first entry.
                _resolutionView = _VideoTypeResShowCollection[index];
                string resolutionIndex = "0";
                if (index == Convert.ToInt32(tag_dds_videoDisplay.DDS_cea))
                {
                    resolutionIndex = GetIndex(CeaIndex);
                }
                else if (index == Convert.ToInt32(tag_dds_videoDisplay.DDS_vesa))
                {
                    resolutionIndex = GetIndex(VesaIndex);
                }
                else if (index == Convert.ToInt32(tag_dds_videoDisplay.DDS_hh))
                {
                    resolutionIndex = GetIndex(HHIndex);
                }
                // Maps a stored table row to its list position. For CEA, row 3 becomes position 2
                // because hidden row 2 is skipped.
                Dictionary<int, int> tempDic = _IndexCollection[index];
                if (!string.IsNullOrEmpty(resolutionIndex))
                {
                    // An unknown stored row leaves the first resolution selected.
                    int iresolutionIndex = Convert.ToInt32(resolutionIndex);
                    if (tempDic.ContainsKey(iresolutionIndex))
                    {
                        int valueFirst = tempDic[iresolutionIndex];
                        SelectedRank = _resolutionView[valueFirst];
                    }
                }
            }
            bool is2G = IsGeneralChannel();
            // Set on the field without notification; the Is5G getter still returns false when 5G
            // is unsupported.
            _is5G = !is2G;
            if (is2G)
            {
                SelectedChannel = Channel2GShow;
            }
            else
            {
                SelectedChannel = Channel5GSHow;
            }
            // Uses the stored value, or the application setting when none is stored.
            IsHardwareEncoder = IsHardwareEncoderType();
        }

        /// <summary>
        /// 添加界面上下拉框数据源集合
        /// </summary>
        private void AddComBoxSource()
        {
            _VideoTypeView = new ObservableCollection<string>();

            _resolutionView = new ObservableCollection<string>();

            _CeaResolutionView = new ObservableCollection<string>();

            _VesaResolutionView = new ObservableCollection<string>();

            _HHResolutionView = new ObservableCollection<string>();

            Dictionary<int, int> VESAIndexDic = new Dictionary<int, int>();
            Dictionary<int, int> SaveCEADic = new Dictionary<int, int>();
            Dictionary<int, int> HHIndexDic = new Dictionary<int, int>();
            int OutPutSortID = 0;
            // Gives "CEA", "VESA" and "Handheld" the numbers 0, 1 and 2 as strings, in array
            // order.
            for (int i = 0; i < _strVideoType.Count(); i++) {
                _ResolutionCollection[_strVideoType[i]] = Convert.ToString(i);
                _VideoTypeView.Add(_strVideoType[i]);
            }
            // Length of a [rows, 2] array counts both columns, so halving it gives the row count.
            for (int i = 0; i < _CeaResolutonInfors.Length / 2; i++) {
                // Records how many offered rows came before row i. In the CEA table, rows 0 and 1
                // get 0 and 1, hidden row 2 gets 2, and row 3 also gets 2, its place in the list.
                SaveCEADic[i] = OutPutSortID;
                if (Convert.ToBoolean(_CeaResolutonInfors[i, 1])) {
                    OutPutSortID++;
                    _ResolutionCollection[Convert.ToString(_CeaResolutonInfors[i, 0])] = Convert.ToString(i);
                    _CeaResolutionView.Add(Convert.ToString(_CeaResolutonInfors[i, 0]));
                }
            }
            _IndexCollection.Add(0, SaveCEADic);
            OutPutSortID = 0;
            for (int i = 0; i < _VeaResolutonInfors.Length / 2; i++) {
                VESAIndexDic[i] = OutPutSortID;
                if (Convert.ToBoolean(_VeaResolutonInfors[i, 1])) {
                    OutPutSortID++;
                    _ResolutionCollection[Convert.ToString(_VeaResolutonInfors[i, 0])] = Convert.ToString(i);
                    _VesaResolutionView.Add(Convert.ToString(_VeaResolutonInfors[i, 0]));
                }
            }
            _IndexCollection.Add(1, VESAIndexDic);
            OutPutSortID = 0;
            for (int i = 0; i < _HHResolutonInfors.Length / 2; i++) {
                HHIndexDic[i] = OutPutSortID;
                if (Convert.ToBoolean(_HHResolutonInfors[i, 1])) {
                    OutPutSortID++;
                    _ResolutionCollection[Convert.ToString(_HHResolutonInfors[i, 0])] = Convert.ToString(i);
                    _HHResolutionView.Add(Convert.ToString(_HHResolutonInfors[i, 0]));
                }
            }
            _IndexCollection.Add(2, HHIndexDic);
            OutPutSortID = 0;
            // The keys 0 to 2 match the type numbers and the keys used in _IndexCollection.
            _VideoTypeResShowCollection.Add(0, _CeaResolutionView);
            _VideoTypeResShowCollection.Add(1, _VesaResolutionView);
            _VideoTypeResShowCollection.Add(2, _HHResolutionView);

            // The channel map and the shown channel list use the same two strings, so
            // SelectedChannel always finds a number.
            _ChannelCollection[Channel2GShow] = Channel2G;
            _ChannelCollection[Channel5GSHow] = Channel5G;

            _channelView = new ObservableCollection<string>();
            _channelView.Add(Channel2GShow);
            _channelView.Add(Channel5GSHow);
        }

        /// <summary>
        /// ORs 1 with bit resolutionType and writes the result in binary, zero-padded to 32
        /// characters. For example, type 3 gives 1 | 8 = 9, written as "1001" with 28 leading
        /// zeros.
        /// </summary>
        private string GetResolutionValue(int resolutionType)
        {
            int tempInt = (int)Math.Pow(2, resolutionType);
            int rtInt = Convert.ToInt32(BasicResolution) | tempInt;
            string strresult = string.Format("{0}", Convert.ToString(rtInt, 2));
            int rest = BasicResolution.Length - strresult.Length;
            for (int i = 0; i < rest; i++)
            {
                strresult = "0" + strresult;
            }
            return strresult;
        }

        private string GetIndex(string type)
        {
            return GetXmlValue(Root, Setting, type, _SettingXML);
        }

        private string GetVideoType()
        {
            return GetXmlValue(Root, Setting, VideoType, _SettingXML);
        }
        /// <summary>
        /// The stored value wins. Only an absent element, read as empty, falls back to the
        /// VideoEncoderHwAccelEnabled application setting, whose default is true.
        /// </summary>
        private bool IsHardwareEncoderType()
        {
            string strhardwareEncoder = GetXmlValue(Root, Setting, VideoEncoderHwAccelEnabled, _SettingXML);
            if (strhardwareEncoder == string.Empty) {
                return Settings.Get<bool>(VideoEncoderHwAccelEnabled, true);
            }
            return Convert.ToBoolean(strhardwareEncoder);
        }
        /// <summary>
        /// Returns true for 2.4G, which includes a missing file or element.
        /// </summary>
        private bool IsGeneralChannel()
        {
            string rt = GetXmlValue(Root, Setting, OperationChannel, _SettingXML);
            if (rt == "0")//5G
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Creates the root element and the group element when missing, adds or updates the named
        /// value, and saves the whole document to path on every call.
        /// </summary>
        private void SetXmlValue(string root, string itemsName, string itemName, string value, XDocument xml, string path)
        {
            try
            {
                // A document without the root element, such as one never saved, gets it here.
                XElement rootElement = xml.Element(root);              
                if (rootElement == null)
                {
                    xml.Add(rootElement = new XElement(root));
                }
                // A new group is created with the value already inside, so the file is saved and
                // the method returns early.
                if (rootElement.Element(itemsName) == null)
                {
                    rootElement.Add(new XElement(itemsName, new XElement(itemName, value)));
                    xml.Save(path);
                    return;
                }
                IEnumerable<XElement> editResults = from item in xml.Element(root).Element(itemsName).Elements()
                                 where item.Name == itemName
                                 select item;
                if (editResults.FirstOrDefault() == null)
                {
                    xml.Element(root).Element(itemsName).Add(new XElement(itemName, value));
                }
                else
                {
                    // Every element with the name gets the value, while GetXmlValue reads only the
                    // first.
                    foreach (XElement item in editResults)
                    {
                        item.SetValue(value);
                    }
                }
                xml.Save(path);
            }
            catch (Exception exp)
            {
                // Any failure, including a failed save, is rethrown with the original exception as
                // text, and SettingsCmd catches it.
                throw new Exception(exp.ToString());
            }
        }

        /// <summary>
        /// Returns empty when the root, group or element is missing. If the name appears more than
        /// once, the first value wins.
        /// </summary>
        private string GetXmlValue(string root, string itemsName, string itemName, XDocument xml)
        {
            try
            {
                XElement rootElement = xml.Element(root);
                if (rootElement == null || rootElement.Element(itemsName) == null)
                {
                    return string.Empty;
                }
                IEnumerable<XElement> editResults = from item in xml.Element(root).Element(itemsName).Elements()
                                 where item.Name == itemName
                                 select item;
                if (editResults.FirstOrDefault() != null)
                {
                    return editResults.FirstOrDefault().Value;
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception exp)
            {
                throw new Exception(exp.ToString());
            }
        }

        /// <summary>
        /// True when the checkbox differs from the stored value or, when none is stored, from the
        /// application setting.
        /// </summary>
        private bool IsHardwareEncoderChange()
        {
            return IsHardwareEncoder == IsHardwareEncoderType() ? false : true;
        }
        private bool IsChannelChange()
        {
            // Reads true on a mismatch. Choosing 5G while 2.4G is stored gives true == true.
            // Choosing 2.4G while "0" is stored gives false == false.
            return Is5G == IsGeneralChannel();
        }

        public event System.EventHandler RequestClose;

        /// <summary>
        /// The window listening on RequestClose closes itself. With no subscriber, nothing happens.
        /// </summary>
        private void CloseWindow()
        {
            // Copying to a local means a subscriber removed between the null test and the call
            // cannot cause a null invocation.
            var handler = RequestClose;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Compares the table row or type number for the name with the stored string. An empty
        /// stored value never matches, so it counts as a change.
        /// </summary>
        private bool IsResolutionChange(string SelectedRank, string type)
        {
            string strResolutionValue = GetXmlValue(Root, Setting, type, _SettingXML);
            // The parameter shadows the SelectedRank property. An unknown name throws
            // KeyNotFoundException.
            if (_ResolutionCollection[SelectedRank] == strResolutionValue)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares the shown channel text with the stored band; text other than "5G" is treated as
        /// 2.4G.
        /// </summary>
        private bool IsChannelChange(string SelectedChannel)
        {
            bool chanelChange = false;
            bool is2GChannel = IsGeneralChannel();
            if (SelectedChannel == Channel5GSHow)
            {
                //5G
                if (is2GChannel)
                {
                    chanelChange = true;
                }
                else
                {
                    chanelChange = false;
                }
            }
            else
            {
                if (is2GChannel)
                {
                    chanelChange = false;
                }
                else
                {
                    chanelChange = true;
                }
            }
            return chanelChange;
        }

        private bool CanSettings(object parameter)
        {
            return true;
        }

    }
}
