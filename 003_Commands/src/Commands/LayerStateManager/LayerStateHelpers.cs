using System;
using System.Linq;

using Eto.Forms;

using Rhino;
using Rhino.DocObjects.Tables;
using Rhino.Display;
using Rhino.PlugIns;
using Rhino.Render;
using Rhino.UI;

namespace Commands.Commands.LayerStateManager
{
  /// <summary>
  /// Layer state helpers.
  /// </summary>
  static class LayerStateHelpers
  {
    static PlugIn PlugIn
    {
      get { return CommandsPlugIn.Instance; }
    }
    static string Section
    {
      get { return string.Format("{0}", PlugIn.Id); }
    }
    static string Key
    {
      get { return "LayerStates"; }
    }

    /// <summary>
    /// Retrieves boolean value of property from document or PlugIn settings file.
    /// </summary>
    public static bool GetBoolProperty(RhinoDoc doc, string property)
    {
      return GetSetting(doc, property, true);
    }
    /// <summary>
    /// Retrieves RestoreLayerProperties value of bitwise ORed combinations of bool properties from document or PlugIn settings file.
    /// </summary>
    public static RestoreLayerProperties GetLayerProperties(RhinoDoc doc, string property)
    {
      // The default uint.MaxValue sets every bit, so every restore flag is on when nothing is
      // stored.
      return (RestoreLayerProperties)GetSetting(doc, property, uint.MaxValue);
    }

    /// <summary>
    /// Sets the boolean value in the document or PlugIn settings.<para/>
    /// 
    /// When a new value is saved the PlugIn settings are updated to reflect the new value.
    /// </summary>
    /// <returns>True if the setting in the PlugIn file was changed.</returns>
    public static bool SetBoolProperty(RhinoDoc doc, string property, bool value)
    {
      bool rc = false;

      // The old value is read before saving, so a change is detected against the document value if
      // present, otherwise the plug-in setting.
      var old_value = GetSetting(doc, property, true);
      SaveSetting(doc, property, value);

      // The plug-in settings are written only when the value changes, so they hold the most recent
      // choice as the default for new documents.
      if (old_value != value)
      {
        // A null property name is stored under the empty key, matching how GetSetting reads it.
        PlugIn.Settings.AddChild(Key).SetBool(property ?? "", value);
        rc = true;
      }

      return rc;
    }
    /// <summary>
    /// Sets the RestoreLayerProperties in the document or PlugIn settings file.<para/>
    /// 
    /// When a new value is saved the PlugIn settings are updated to reflect the new value.
    /// </summary>
    /// <returns>True if the setting in the PlugIn file was changed.</returns>
    public static bool SetLayerProperties(RhinoDoc doc, string property, RestoreLayerProperties value)
    {
      bool rc = false;

      uint in_value = (uint)value;
      // The new value is passed as the default so that a missing stored value counts as unchanged.
      var old_value = GetSetting(doc, property, in_value);
      SaveSetting(doc, property, in_value);

      if (old_value != in_value)
      {
        PlugIn.Settings.AddChild(Key).SetUnsignedInteger(property ?? "", in_value);
        rc = true;
      }

      return rc;
    }

    /// <summary>
    /// Gets the bool setting from the document if it is found or the PlugIn settings if document strings does not exist.
    /// </summary>
    /// <param name="doc"> Current doc or null. </param>
    /// <param name="key"> Setting key to retrieve. </param>
    /// <returns>The retrieved value or the defaultValue if not found.</returns>
    static bool GetSetting(RhinoDoc doc, string key, bool defaultValue)
    {
      // The document value takes precedence; a missing or blank document string, or a null doc,
      // falls back to the plug-in settings.
      var data = doc?.Strings.GetValue(LayerStateHelpers.Section, key);
      if (string.IsNullOrWhiteSpace(data))
      {
        return PlugIn.Settings.AddChild(Key).GetBool(key ?? "", defaultValue);
      }
      else
      {
        // A document string that cannot be parsed returns the default and does not consult the
        // plug-in settings.
        if (!bool.TryParse(data, out bool value))
          return defaultValue;

        return value;
      }
    }
    /// <summary>
    /// Gets the uint setting from the document if it is found or the PlugIn settings if document strings does not exist.
    /// </summary>
    /// <param name="doc"> Current doc or null. </param>
    /// <param name="key"> Setting key to retrieve. </param>
    /// <returns>The retrieved value or the defaultValue if not found.</returns>
    static uint GetSetting(RhinoDoc doc, string key, uint defaultValue)
    {
      var data = doc?.Strings.GetValue(LayerStateHelpers.Section, key);
      if (string.IsNullOrWhiteSpace(data))
      {
        return PlugIn.Settings.AddChild(Key).GetUnsignedInteger(key ?? "", defaultValue);
      }
      else
      {
        if (!uint.TryParse(data, out uint value))
          return defaultValue;

        return value;
      }
    }

    /// <summary>
    /// Adds value to document strings as a string.
    /// </summary>
    /// <typeparam name="T"> Type to be turned into a string and saved in doc. </typeparam>
    /// <param name="doc"> Current doc or null. </param>
    /// <param name="key"> Setting key to save </param>
    /// <param name="value"> Settings value. </param>
    static void SaveSetting<T>(RhinoDoc doc, string key, T value)
    {
      // The value is stored as text: bools as "True" or "False", flags as a decimal uint, which
      // GetSetting parses back.
      doc?.Strings.SetString(LayerStateHelpers.Section, key, string.Format("{0}", value));
    }

    /// <summary>
    /// Gets unused Layer State name "Layer State XX" where XX is the lowest number that can be un-duplicated.
    /// </summary>
    public static string GetUnusedLayerStateName(RhinoDoc doc)
    {
      // Get localized default name of a new layer state.
      string default_name = Rhino.UI.Localization.LocalizeString("Layer State", 1614);

      // With a null doc the unnumbered localized name "Layer State" is returned.
      if (doc != null)
      {
        // Numbering starts at 01 and is formatted as two digits, for example "Layer State 01";
        // past 99 it grows to three digits.
        int number = 1;
        int count = doc.NamedLayerStates.Count;
        while (true)
        {
          // Format generic name.
          default_name = string.Format(Rhino.UI.Localization.LocalizeString("Layer State {0}", 1615), number.ToString("D2"));
          // Find name in list.
          var name_index = doc.NamedLayerStates.FindName(default_name);
          // Break when not found.
          if (name_index < 0 || name_index >= count) 
            break;

          number++;
        }
      }

      return default_name;
    }

    /// <summary>
    /// Gets the active RhinoView viewport id if it is a MainView/PageView.
    /// </summary>
    public static Guid ActiveViewportId(RhinoDoc doc)
    {
      Guid rc = Guid.Empty;

      var active_view = doc?.Views.ActiveView;
      if (active_view != null)
      {
        // Only page views give a viewport id; any other active view, or none, yields Guid.Empty.
        if (active_view is RhinoPageView page_view)
        {
          rc = page_view.ActiveViewportID;
        }
      }

      return rc;
    }
  }
}
