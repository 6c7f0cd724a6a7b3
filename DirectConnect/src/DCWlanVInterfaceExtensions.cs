/*
 * Manages the host profile of a WLAN virtual interface. GetOrCreateHostProfile returns the first
 * stored host profile, or builds and registers a default WPA2-PSK/AES profile named after the
 * machine. SaveHostProfile rewrites a profile by deleting it and creating it again.
 */
using System;
using Pritebex.DCWlan;
using System.Windows;

namespace DirectConnect
{
    public static class DCWlanVInterfaceExtensions
    {
        public static DCHostProfile GetOrCreateHostProfile(this DCWlanVInterface wlanVInterface)
        {
            DCHostProfile profile = wlanVInterface.GetFirstHostProfile();
            // A default is built only when no host profile exists. All its fields are set before
            // CreateProfile, so the interface receives a complete profile.
            if (profile == null)
            {
                profile = new DCHostProfile();
                profile.autoConnect = false;
                profile.hostapBand = DCAPWirelessBand.Auto;
                profile.hostChannel = 1;
                profile.authentication = DCAuthMethod.WPA2PSK;
                profile.encryption = DCEncryptionMethod.WPA2PSK_AES;
                profile.ssid = System.Environment.MachineName.Trim();
                profile.p2pSettings.go_intent = 11;
                // The profile is created and then saved, and SaveHostProfile deletes and recreates
                // it again. Errors are logged, not thrown, so the caller gets the new object even
                // if it was never stored.
                try
                {
                    wlanVInterface.CreateProfile(profile);
                    wlanVInterface.SaveHostProfile(profile);
                }
                catch (Exception e)
                {
                    Logging.Warn("DCWlanVInterfaceExtensions create profile: {0}.", e);
                }
            }
            return profile;
        }

        public static bool SaveHostProfile(this DCWlanVInterface wlanVInterface, DCHostProfile profile)
        {
            if (wlanVInterface != null && profile != null)
            {
                Logging.Info("Save host profile");

                try
                {
                    // The delete comes first so the create below replaces the profile instead of
                    // adding a second one. A failed delete is logged and saving goes on.
                    wlanVInterface.DeleteProfile(profile.profileName);
                }
                catch(Exception e)
                {
                    Logging.Warn("Failed to delete profile:"+e.Message);
                }

                profile.userType = DCProfileUserType.User;
                try
                {
                    wlanVInterface.CreateProfile(profile);
                }
                catch (Exception e)
                {
                    Logging.Info("Failed to create profile:" + e.Message);
                    // Returns false only when the create fails. A null interface or profile also
                    // returns false, with nothing logged.
                    return false;
                }
                return true;
            }
            return false;
        }
    }
}
