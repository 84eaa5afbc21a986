/*
 * Holds one editable key/value pair for binding, and keeps the values it was created with as
 * OriginalKey and OriginalValue so edits can be compared against them.
 */
using Rhino;
using Rhino.UI;

namespace Commands.ViewModels
{
  class KeyValuePairSetting : ViewModel
  {
    public KeyValuePairSetting(string key, string value)
    {
      OriginalKey = key;
      Key = key;
      OriginalValue = value;
      Value = value;
    }

    public string OriginalKey { get; private set; }
    public string OriginalValue { get; private set; }

    string m_key;
    public string Key
    {
      get => m_key;
      set => SetProperty(value, ref m_key, nameof(Key));
    }

    string m_value;
    /// <summary>
    /// A null value is read back as an empty string.
    /// </summary>
    public string Value
    {
      get => m_value ?? string.Empty;
      set => SetProperty(value, ref m_value, nameof(Value));
    }

    public string ValueToolTipText => Localization.LocalizeString("Double click to modify value", 60);
  }
}
