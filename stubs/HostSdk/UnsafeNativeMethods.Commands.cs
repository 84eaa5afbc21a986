// Stand-in for the host's internal native API (global UnsafeNativeMethods), the entry points part 003 (Commands) calls.
// It answers as the host does when it has nothing (null pointers, 0, false); a holder keeps what the caller put in it.
// Other parts' entry points are in UnsafeNativeMethods.<part>.cs beside this file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino;
using Rhino.Runtime.InteropWrappers;

internal static partial class UnsafeNativeMethods
{
  /// <summary>The host's option sections, in the order of the section indexes an import is given.</summary>
  static readonly string[] g_optionsSections =
  {
    "AdvDisplay", "Aliases", "Appearance", "ChooseOneObject", "CPMenu", "CursorTooltip", "Display", "File", "General", "Grid",
    "ModelingAids", "Mouse", "NeverRepeat", "ObjMenu", "SearchPaths", "Shortcuts", "SmartTrack", "View", "ViewMenu", "ToolPaletteSettings"
  };

  /// <summary>The settings the host keeps for a section: the static properties of its settings class (e.g. GeneralSettings).</summary>
  static IEnumerable<PropertyInfo> OptionsOf(string section) =>
    typeof(RhinoApp).Assembly.GetType($"Rhino.ApplicationSettings.{section}Settings")?.GetProperties(BindingFlags.Public | BindingFlags.Static)
      .Where(p => p.CanRead && (p.PropertyType.IsPrimitive || p.PropertyType.IsEnum || p.PropertyType == typeof(string)))
    ?? Enumerable.Empty<PropertyInfo>();

  /// <summary>Writes the host's options to an ini file: a header, then each section with its settings; 0 (success) or 3 (failure).</summary>
  internal static int OptionsManager_Export(string filePath, bool interactive)
  {
    var lines = new List<string> { "[Options]", $"Platform={Environment.OSVersion.Platform}", $"Version={RhinoApp.Version}",
      $"Date={DateTime.Now.ToString("s", CultureInfo.InvariantCulture)}", "Comments=", $"MachineSerial={Rhino.Runtime.HostUtils.DeviceId}" };
    foreach (var section in g_optionsSections)
    {
      lines.Add($"[{section}]");
      lines.AddRange(OptionsOf(section).Select(p => $"{p.Name}={Convert.ToString(p.GetValue(null), CultureInfo.InvariantCulture)}"));
    }
    try
    {
      File.WriteAllLines(filePath, lines);
      return 0;
    }
    catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
    {
      return 3;
    }
  }

  /// <summary>The sections of an ini file, each with its name=value lines.</summary>
  static Dictionary<string, Dictionary<string, string>> ReadOptionsFile(string fileName)
  {
    var sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
    Dictionary<string, string> current = null;
    foreach (var line in File.ReadAllLines(fileName).Select(l => l.Trim()))
    {
      if (line.StartsWith("[") && line.EndsWith("]"))
        sections[line.Substring(1, line.Length - 2)] = current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      else if (current != null && line.IndexOf('=') > 0)
        current[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
    }
    return sections;
  }

  /// <summary>Reads an options file's header into the holders; false when the file has none.</summary>
  internal static bool OptionsManager_ImportHeader(string fileName, bool interactive, IntPtr pSectionPlatform, IntPtr pExportDocSerial,
    IntPtr pRhinoVersion, IntPtr pExportDate, IntPtr pComments, ref Guid exportMachineSerial)
  {
    if (!ReadOptionsFile(fileName).TryGetValue("Options", out var header) || !header.TryGetValue("Platform", out var platform))
      return false;
    StringWrapper.SetStringOnPointer(pSectionPlatform, platform);
    StringWrapper.SetStringOnPointer(pExportDocSerial, header.TryGetValue("DocSerial", out var serial) ? serial : "");
    StringWrapper.SetStringOnPointer(pRhinoVersion, header.TryGetValue("Version", out var version) ? version : "");
    StringWrapper.SetStringOnPointer(pExportDate, header.TryGetValue("Date", out var date) ? date : "");
    StringWrapper.SetStringOnPointer(pComments, header.TryGetValue("Comments", out var comments) ? comments : "");
    exportMachineSerial = header.TryGetValue("MachineSerial", out var machine) && Guid.TryParse(machine, out var id) ? id : Guid.Empty;
    return true;
  }

  /// <summary>Sets the host's settings of the chosen sections (by index) to the file's values; others stay.</summary>
  internal static void OptionsManager_Import(uint docSerialNumber, string fileName, bool interactive, int[] sections, int count)
  {
    var file = ReadOptionsFile(fileName);
    foreach (var index in sections.Take(count).Where(i => i >= 0 && i < g_optionsSections.Length))
    {
      if (!file.TryGetValue(g_optionsSections[index], out var values))
        continue;
      foreach (var option in OptionsOf(g_optionsSections[index]).Where(p => p.CanWrite && values.ContainsKey(p.Name)))
      {
        var text = values[option.Name];
        option.SetValue(null, option.PropertyType.IsEnum ? Enum.Parse(option.PropertyType, text) : Convert.ChangeType(text, option.PropertyType, CultureInfo.InvariantCulture));
      }
    }
  }

  /// <summary>The host would open the downloaded file; this host is handed no protocol URLs, so nothing calls it.</summary>
  internal static void RHC_RhOpenFileFromProtocolHandler(string verb, string fileName) { }

  /// <summary>The closest point on a surface is the kernel's: false, the parameters left as they were.</summary>
  internal static bool ON_Surface_GetClosestPoint(IntPtr constSurface, Rhino.Geometry.Point3d testPoint, ref double u, ref double v) => false;

  /// <summary>Fitting a curve to a surface is the kernel's: no curve made (0).</summary>
  internal static int RHC_RhFitCurveToSurface(IntPtr constSurface, IntPtr constCurve, Rhino.Geometry.Vector3d projectionDirection, IntPtr constKnots,
    double tolerance, bool bezier, IntPtr curves, ref double maximumDeviation) => 0;
}
