/*
 * View model for editing one persistent setting, holding its value as a single string and exposing
 * it as plain text, a color, a string list or a key/value dictionary. Each of these views reads
 * from or writes back through m_value. The Value setter, on a real change, raises StringList and
 * rebuilds StringDictionary when the new text parses as a string dictionary. Closing first runs
 * the base check, then, for dictionaries, validates the edited keys and writes the pairs back into
 * m_value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Commands.ViewModels;
using Rhino;
using Rhino.UI;

namespace Commands.ViewModels
{
  internal class SettingValueViewModel : ViewModel
  {
    #region fields

    /// <summary>
    /// Cache for StringListObject, filled from Value on its first read or replaced by its setter.
    /// </summary>
    List<string> m_string_list;
    /// <summary>
    /// Null means the value is not being edited as a dictionary; IsStringDictionary tests exactly
    /// that, and the StringDictionary setter turns null into an empty array, so after any set it
    /// reports true.
    /// </summary>
    KeyValuePairSetting[] m_value_dictionary;
    string m_value;

    #endregion


    /// <summary>
    /// Only dictionary values get extra validation; every other kind closes once the base check
    /// allows it.
    /// </summary>
    public override bool OkToClose(object parent)
    {
      if (!base.OkToClose(parent))
        return false;
      if (!IsStringDictionary)
        return true;
      return this.OkToCloseDictionary();
    }

    public EditOptionsViewModel.SettingValue Setting
    {
      get;
      set;
    }

    #region setting bindings

    public string Key
    {
      get
      {
        if (null != Setting)
          return Setting.Key;
        return string.Empty;
      }
    }

    public string DefaultValue => Setting?.DefaultValue ?? string.Empty;

    public string Value
    {
      get
      {
        return m_value;
      }
      set
      {
        // Null becomes an empty string, and the follow-up work runs only when SetProperty reports
        // a change; text that is not a dictionary leaves any earlier StringDictionary as it was.
        if (SetProperty(value ?? string.Empty, ref m_value))
        {
          RaisePropertyChanged(() => StringList);

          if (PersistentSettingsConverter.IsStringDictionary(m_value))
            StringDictionary = TryGetStringDictionary(m_value);
        }
      }
    }



    public Eto.Drawing.Color ColorValue
    {
      get
      {
        if (!Setting.IsColorType)
          return Eto.Drawing.Colors.Transparent;

        Eto.Drawing.Color? value;

        // TryGetColor returns true with a null color for empty text, so HasValue must be checked
        // as well; both failure paths give Transparent.
        if (!TryGetColor(Value, out value) || !value.HasValue)
          return Eto.Drawing.Colors.Transparent;
    
        return value.Value;
      }
      set
      {
        // Stored as alpha, red, green, blue bytes in invariant culture, e.g. opaque red becomes
        // "255,255,0,0", the order TryGetColor reads back.
        Value = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}",
          value.Ab, value.Rb, value.Gb, value.Bb);

        RaisePropertyChanged(() => ColorValue);
      }
    }

    #endregion

#region string list binding

    public string StringList
    {
      get
      {
        var list = this.TryGetStringListXml(Value);
        var sb   = new StringBuilder();

        foreach (var item in list)
          sb.AppendLine(item);

        return sb.ToString();
      }
      set
      {
        // Splitting on each newline character with RemoveEmptyEntries drops blank lines, so
        // "a\r\n\r\nb" gives two items.
        var splits = value == null
          ? new string[0]
          : value.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

        Value = PersistentSettingsConverter.ToString(splits);

      }
    }

    private void ErrorMessageBox(string message)
    {
      var caption = IsStringDictionary
        ? Localization.LocalizeString("Edit String Dictionary Error", 61)
        : Localization.LocalizeString("Edit Value Error", 62);

      EditOptionsViewModel.ErrorMessageBox(message, caption);
    }

#endregion

#region string dict binding

    public KeyValuePairSetting[] StringDictionary
    {
      get
      {
        return m_value_dictionary ?? new KeyValuePairSetting[0];
      }
      set
      {
        m_value_dictionary = value ?? new KeyValuePairSetting[0];
        RaisePropertyChanged(() => StringDictionary);
      }
    }

    public bool IsStringDictionary => m_value_dictionary != null;

#endregion

#region string list binding


    public bool IsStringList => PersistentSettingsConverter.IsStringList(Value);

    public List<string> StringListObject
    {
      get
      {
        if (m_string_list != null)
          return m_string_list;

        if (PersistentSettingsConverter.TryParseStringList(Value, out var stringList))
          m_string_list = stringList.ToList();

        return m_string_list;
      }
      set
      {
        m_string_list = value;
        Value         = PersistentSettingsConverter.ToString(m_string_list.ToArray());
        RaisePropertyChanged(() => StringListObject);
      }
    }

#endregion


    private bool OkToCloseDictionary()
    {
      // A blank key is rejected only when it differs from the entry's OriginalKey.
      if (m_value_dictionary.Any(value => string.IsNullOrWhiteSpace(value.Key) && !value.Key.Equals(value.OriginalKey)))
      {
        this.ErrorMessageBox(Localization.LocalizeString("Key can't be empty", 63));
        return false;
      }

      var n = m_value_dictionary.Length;

      // Only entries whose key changed are compared against all the others, so two unchanged
      // entries sharing a key pass this check.
      for (var i = 0; i < n; i++)
      {
        var value = m_value_dictionary[i];
        if (value.Key.Equals(value.OriginalKey, StringComparison.Ordinal))
          continue;

        for (var j = 0; j < n; j++)
        {
          if (i == j || !value.Key.Equals(m_value_dictionary[j].Key, StringComparison.Ordinal))
            continue;

          var message = string.Format(Localization.LocalizeString("Key \"{0}\" defined multiple times", 64), value.Key);
          ErrorMessageBox(message);
          return false;
        }
      }

      // Copies the edited pairs in their current order for serialization.
      var dict = new KeyValuePair<string, string>[m_value_dictionary?.Length ?? 0];

      for (var i = 0; m_value_dictionary != null && i < m_value_dictionary.Length; i++)
        dict[i] = new KeyValuePair<string, string>(m_value_dictionary[i].Key, m_value_dictionary[i].Value);

      // Assigns the field rather than Value, so no change notifications fire and the dictionary is
      // not parsed again.
      this.m_value = PersistentSettingsConverter.ToString(dict);

      return true;
    }


    IEnumerable<string> TryGetStringListXml(string s)
    {
      // The parse result is ignored; a null list falls back to an empty one.
      PersistentSettingsConverter.TryParseStringList(s, out var stringList);

      return stringList ?? new string[0];
    }

    public KeyValuePairSetting[] TryGetStringDictionary(string s)
    {
      PersistentSettingsConverter.TryParseStringDictionary(s, out var stringDict);

      if (stringDict == null)
        return new KeyValuePairSetting[0];

      var keyValuePairSettings = new KeyValuePairSetting[stringDict.Length];

      for (var i = 0; i < stringDict.Length; i++)
        keyValuePairSettings[i] = new KeyValuePairSetting(stringDict[i].Key, stringDict[i].Value);

      return keyValuePairSettings;
    }

    public void OnDefaultButtonClicked()
    {
      var setting = Setting;
      if (null != setting)
      {
        var type = setting.Type;
        // Color settings are reset through ColorValue, so the default is stored in the same alpha,
        // red, green, blue form the editor writes.
        if (type != null && type.IsAssignableFrom(typeof(System.Drawing.Color)))
        {
          if (null != DefaultValue)
            ColorValue = DefaultColorValue;
        }
        else
          Value = DefaultValue;
      }
    }

    public Eto.Drawing.Color DefaultColorValue
    {
      get
      {
        Eto.Drawing.Color? value;

        // A missing or unparsable default gives Black, unlike ColorValue, which gives Transparent.
        if (!TryGetColor(DefaultValue, out value) || !value.HasValue)
          return Eto.Drawing.Colors.Black;

        return value.Value;
      }
    }

    public static bool TryGetColor(string stringValue, out Eto.Drawing.Color? value)
    {
      value = null;

      // Empty text counts as success with no color.
      if (string.IsNullOrEmpty(stringValue))
        return true;
      
      var splits = stringValue.Split(',');

      if (splits.Length != 4)
        return false;

      // NumberStyles.Any also accepts signs, surrounding spaces and separators. The text order is
      // alpha, red, green, blue, while FromArgb here takes red, green, blue and then alpha.
      if (int.TryParse(splits[0], NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out var a) &&
          int.TryParse(splits[1], NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out var r) &&
          int.TryParse(splits[2], NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out var g) &&
          int.TryParse(splits[3], NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out var b))
      {
        try
        {
          value = Eto.Drawing.Color.FromArgb(r, g, b, a);
        }
        catch (ArgumentException)
        {
          // An ArgumentException from FromArgb makes the whole parse fail.
          return false;
        }

        return true;
      }
      return false;
    }

  }
}
