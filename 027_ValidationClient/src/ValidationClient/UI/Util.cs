/*
 * Holds logging helpers and registry helpers. DebugLine writes to the Rhino command line and to
 * Trace only while the static Debug flag is on. Log writes to Trace only when the stored Debug
 * setting is switched on. The registry helpers do nothing on macOS and swallow every registry
 * error. ToEto converts a System.Drawing font to an Eto font.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Rhino;
using Rhino.Runtime;
using Microsoft.Win32;
using Eto;

namespace ValidationClient.UI
{
  static class Util
  {
    public static bool Debug { get; set; }

    /// <summary>
    /// Trace listeners can throw; logging must never break the caller, so any exception is dropped.
    /// </summary>
    static void SafeTrace(string msg)
    {
      try
      {
        Trace.WriteLine(msg);
      }
      catch { }
    }

    public static void DebugLine(string s, params object[] args)
    {
      if (!Debug) return;
      const string prefix = ">>> ";
      const string pad = "               "; //15 spaces to replace prefix with
      // Each continuation line is indented by 15 spaces so multi-line messages line up after the
      // prefix.
      s = s.Replace("\r\n", "\r\n" + pad);
      if (args != null)
      {
        RhinoApp.WriteLine(prefix + s, args);
        SafeTrace(string.Format(prefix + s, args));
      }
      else
      {
        RhinoApp.WriteLine(prefix + s, args);
        SafeTrace(prefix + s);
      }
    }

    public static void Log(string format, params object[] args)
    {
      var debug = Settings.GetSetting("Debug");
      if (string.IsNullOrEmpty(debug)) return;
      debug = debug.ToLowerInvariant();
      // The setting is on when its first character, lowercased, is '1', 'y' or 't', so "True",
      // "yes" and "1" all enable logging.
      if (debug[0] != '1'
        && debug[0] != 'y'
        && debug[0] != 't') return;
      string s = format;
      if (args != null)
        s = string.Format(format, args);
      SafeTrace(s);
    }

    public static string GetRegistryString(string valueName)
    {
      if (HostUtils.RunningOnOSX)
        return null;
      try
      {
        // The current user's value wins; an empty or missing one falls back to the local machine.
        var regPath = "Software\\TelteRa\\Registration";
        var key = Registry.CurrentUser.OpenSubKey(regPath);
        if (key != null)
        {
          var val = key.GetValue(valueName) as string;
          if (!string.IsNullOrEmpty(val))
            return val;
        }
        key = Registry.LocalMachine.OpenSubKey(regPath);
        if (key != null)
        {
          var val = key.GetValue(valueName) as string;
          if (!string.IsNullOrEmpty(val))
            return val;
        }
      }
      catch { }
      return null;
    }

    public static void SetRegistryString(string valueName, string data)
    {
      if (HostUtils.RunningOnOSX)
        return;
      // Null or empty data is ignored, so a stored value can't be cleared through this method.
      if (string.IsNullOrEmpty(data))
        return;
      var regPath = "Software\\TelteRa\\Registration";
      try
      {
        var key = Registry.LocalMachine.CreateSubKey(regPath);
        if (key != null)
        {
          key.SetValue(valueName, data);
          key.Close();
        }
      }
      catch { }
      // Writing the user hive in its own try means a failed machine-hive write still leaves the
      // user value set.
      try
      {
        var key = Registry.CurrentUser.CreateSubKey(regPath);
        if (key != null)
        {
          key.SetValue(valueName, data);
          key.Close();
        }
      }
      catch { }
    }

    internal static Eto.Drawing.Font ToEto(this System.Drawing.Font font)
    {
      // Bold and italic become style flags; underline and strikeout become decoration flags, and
      // the size is carried over in points.
      Eto.Drawing.FontStyle fs = 0;
      if (font.Bold)
        fs|=Eto.Drawing.FontStyle.Bold;
      if (font.Italic)
        fs |= Eto.Drawing.FontStyle.Italic;

      Eto.Drawing.FontDecoration fd = 0;
      if (font.Underline)
        fd |= Eto.Drawing.FontDecoration.Underline;
      if (font.Strikeout)
        fd |= Eto.Drawing.FontDecoration.Strikethrough;

      return new Eto.Drawing.Font(font.FontFamily.Name,font.SizeInPoints,fs,fd);
    }

  }
}
