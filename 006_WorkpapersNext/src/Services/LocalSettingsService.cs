/*
 * Keeps per-user settings as named values under one fixed HKEY_CURRENT_USER subkey. GetSetting
 * reads a value, or falls back to the caller's default when the subkey or the value is absent.
 * SaveSetting creates the subkey if needed and writes the value, logging instead of throwing when
 * the key cannot be opened.
 */
using Microsoft.Win32;
using Serilog;

namespace Workpapers.Next.Services
{
    public static class LocalSettingsService
    {
        private const string BaseRegistryLocation = @"Software\ixsalia\SmartWorkpapers\";

        public static T GetSetting<T>(string settingName, T defaultValue)
        {
            using (var registryKey = Registry.CurrentUser.OpenSubKey(BaseRegistryLocation))
            {
                if (registryKey == null) 
                    return defaultValue;

                var value = registryKey.GetValue(settingName);

                if (value == null) 
                    return defaultValue;

                // The raw registry object is cast straight to T, so T must match the stored kind
                // (a DWORD reads back as int, a string value as string); a mismatch throws
                // InvalidCastException.
                return (T)value;
            }
        }

        public static void SaveSetting<T>(string settingName, T value)
        {
            using (var registryKey = Registry.CurrentUser.CreateSubKey(BaseRegistryLocation))
            {
                if (registryKey == null)
                {
                    Log.Error("Could not create or open registry base location to save setting {SettingName}.", settingName);
                    return;
                }

                registryKey.SetValue(settingName, value);
            }
        }
    }
}
