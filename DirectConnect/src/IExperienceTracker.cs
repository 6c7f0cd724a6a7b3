using System.Net.NetworkInformation;

namespace DirectConnect
{
    /// <summary>
    /// Represent experience tracker for recorded connected devices
    /// </summary>
    public interface IExperienceTracker
    {
        #region history device
        System.Collections.ObjectModel.ReadOnlyObservableCollection<HistoryDevice> HistoryDevices { get; }

        /// <summary>
        /// Returns whether the list changed, so duplicates or absent items may give false.
        /// </summary>
        bool AddHistoryDevice(HistoryDevice device);

        bool RemoveHistoryDevice(HistoryDevice device);

        #endregion
    }
}
