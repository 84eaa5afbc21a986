// Stand-in for the host SDK's facts about a plug-in: what the host knows of one it created (its assembly's name,
// file, version, company and description attributes; its commands and file types).
using System;
using System.Linq;
using System.Reflection;

namespace Rhino.PlugIns
{
  public class PlugInInfo
  {
    readonly PlugIn m_plugin;

    internal PlugInInfo(PlugIn plugIn) { m_plugin = plugIn; }

    public string Name => m_plugin.Name;

    public Guid Id => m_plugin.Id;

    public bool IsLoaded => PlugIn.Loaded.Contains(m_plugin);

    public string FileName => m_plugin.Assembly.Location;

    public string Version => m_plugin.Assembly.GetName().Version?.ToString() ?? "";

    public string Description => m_plugin.Assembly.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description ?? "";

    public string Organization => m_plugin.Assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? "";

    public string Address => "";

    public string Country => "";

    public string Phone => "";

    public string Fax => "";

    public string Email => "";

    public string WebSite => "";

    /// <summary>Where the plug-in's updates are announced; none for this host's plug-ins.</summary>
    public string UpdateUrl => "";

    /// <summary>Where the host keeps the plug-in's registration; this host keeps it in memory.</summary>
    public string RegistryPath => "";

    public PlugInLoadTime PlugInLoadTime => m_plugin.LoadTime;

    public PlugInType PlugInType => m_plugin is FileImportPlugIn ? PlugInType.FileImport : m_plugin is FileExportPlugIn ? PlugInType.FileExport : PlugInType.Utility;

    public string[] CommandNames => m_plugin.GetCommands().Select(c => c.EnglishName).ToArray();

    /// <summary>The file types a file plug-in registers ("Description (*.ext)").</summary>
    public string[] FileTypeDescriptions =>
      ((m_plugin as FileImportPlugIn)?.FileTypes(new FileIO.FileReadOptions()) ?? (m_plugin as FileExportPlugIn)?.FileTypes(new FileIO.FileWriteOptions()))?.Types
        .Select(t => $"{t.Description} ({string.Join(", ", t.Extensions.Select(e => "*." + e.TrimStart('.', '*')))})").ToArray() ?? new string[0];

    /// <summary>The plug-in's icon; this host has none for its plug-ins.</summary>
    public System.Drawing.Bitmap Icon(System.Drawing.Size size) => null;

    public bool IsLoadProtected(out bool loadProtected)
    {
      loadProtected = PlugIn.IsLoadProtected(Id);
      return true;
    }
  }
}
