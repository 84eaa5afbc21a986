/*
 * Keeps named string settings as values under one registry key in the current user's hive. Saving
 * creates the key and lets exceptions through; deleting ignores every failure, including a value
 * that is not there; reading returns null when the key or value is missing, or when the value is
 * not a string.
 */
using Microsoft.Win32;

namespace ValidationClient.UI
{
  public static class Settings
  {
    private static readonly string SettingsRegistryKey = "Software\\TelteRa\\Rhinoceros\\7.0\\LicenseValidation";

    public static void SaveSetting(string name, string value)
    {
      using (var regKey = Registry.CurrentUser.CreateSubKey(SettingsRegistryKey))
      {
        regKey?.SetValue(name, value);
      }
    }

    public static void DeleteSetting(string name)
    {
      try
      {
        using (var regKey = Registry.CurrentUser.CreateSubKey(SettingsRegistryKey))
        {
          if (regKey != null)
          {
            try
            {
              regKey.DeleteValue(name);
            }
            catch
            {
              //ignored
            }
          }
        }
      }
      catch
      {
        //ignored
      }
    }

    public static string GetSetting(string name)
    {
      try
      {
        using (var regKey = Registry.CurrentUser.OpenSubKey(SettingsRegistryKey))
        {
          // OpenSubKey returns null for a missing key, so the null-conditional gives null instead
          // of throwing; a value that is not a string throws on the cast and is caught below.
          return (string)regKey?.GetValue(name);
        }
      }
      catch
      {
        return null;
      }
    }
  }
}
