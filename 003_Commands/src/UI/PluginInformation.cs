/*
 * Holds the displayed state of one plug-in for a list view and derives most of its text, lists and
 * icons from a PlugInInfo held in Info. Info must be set before any derived property is read. The
 * Enabled setter writes load protection for Id through PlugIn and then reloads Info. Update copies
 * another instance's fields and re-reads the load state from PlugIn for that instance's Id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.PlugIns;
using Rhino.UI;
using Rhino.UI.Forms;
using ContentAlignment = System.Drawing.ContentAlignment;

namespace Commands.UI
{
  public class PluginInformation : ViewModel
  {
    bool m_enabled;
    PlugInLoadTime LoadTime { get; set; }
    bool m_is_package_manager_plugin;

    public bool IsPackageManagerPlugin
    {
      get => m_is_package_manager_plugin;
      set
      {
        // PackageManagerText is only re-announced when SetProperty reports that the flag changed.
        if (!SetProperty(value, ref m_is_package_manager_plugin)) return;
        RaisePropertyChanged(nameof(PackageManagerText));
      }
    }

    /// <summary>
    /// Two spaces are returned in place of an empty string when the plug-in was not installed that
    /// way.
    /// </summary>
    public string PackageManagerText => IsPackageManagerPlugin ? Localization.LocalizeString("Installed by Package Manager", 2200) : "  ";

    public List<string> Commands { get; set; }
    public string Name { get; set; } = string.Empty;
    public List<string> CommandList
    {
      get
      {
        // A new sorted copy is built on each read, and it is separate from the Commands list set
        // by Update.
        var commands_list = Info.CommandNames.ToList();
        commands_list.Sort();
        return commands_list;
      }
    }

    public bool Enabled
    {
      get => m_enabled;
      set
      {
        m_enabled = value;
        // This uses Id, so Id must already be set, and Info is fetched again afterwards so later
        // getters see the updated plug-in state.
        PlugIn.SetLoadProtection(Id, value);
        Info = PlugIn.GetPlugInInfo(Id);
        Info.IsLoadProtected(out var is_load_protected);
        YesNoString(!is_load_protected);
      }
    }

    public List<string> FileTypeDescriptionsList
    {
      get
      {
        var extensions_list = Info.FileTypeDescriptions.ToList();
        extensions_list.Sort();
        return extensions_list;
      }
    }

    public Eto.Drawing.Image IconImage2X
    {
      get
      {
        // The plug-in's own 32×32 icon comes first, then the type icon, then an empty icon.
        var bmp = Info.Icon(new Size(32, 32));
        var icon = bmp != null ? new Eto.Drawing.Icon(1f, bmp.ToEto()) : PluginTypeIcon2X(Type);
        return icon ?? new Eto.Drawing.Icon();
      }
    }
    public Eto.Drawing.Image IconTypeImage { get; set; }
    public Eto.Drawing.Image IconImage { get; set; }
    public Guid Id { get; set; }
    public PlugInInfo Info { get; set; }
    public bool Loaded { get; set; }
    public string LoadedString { get; set; }
    public string Organization
    {
      get
      {
        // Ampersands are doubled so a label shows them literally and does not treat them as
        // mnemonic markers.
        var organization = Info.Organization?.Replace("&", "&&");
        return organization ?? String.Empty;
      }
    }
    public PlugInType Type { get; set; }
    public string Version
    {
      get
      {
        return Localization.LocalizeString("Version: ", 1349) + Info.Version;
      }
    }

    Eto.Drawing.Icon PluginTypeIcon2X(PlugInType pluginType)
    {
      var dll = GetType().Assembly;
      Eto.Drawing.Icon img2X;
      // Display engine, display pipeline, utility and any other type all use the utility image.
      switch (pluginType)
      {
        case PlugInType.Digitizer:
          img2X = Eto.Drawing.Icon.FromResource("Commands.Resources.plugin-digitize@2x.png", dll);
          break;
        case PlugInType.DisplayEngine:
          img2X = Eto.Drawing.Icon.FromResource("Commands.Resources.plugin-utility@2x.png", dll);
          break;
        case PlugInType.DisplayPipeline:
          img2X = Eto.Drawing.Icon.FromResource("Commands.Resources.plugin-utility@2x.png", dll);
          break;
        case PlugInType.FileExport:
          img2X = Eto.Drawing.Icon.FromResource("Commands.Resources.plugin-export@2x.png", dll);
          break;
        case PlugInType.FileImport:
          img2X = Eto.Drawing.Icon.FromResource("Commands.Resources.plugin-import@2x.png", dll);
          break;
        case PlugInType.Render:
          img2X = Eto.Drawing.Icon.FromResource("Commands.Resources.plugin-render@2x.png", dll);
          break;
        case PlugInType.Utility:
          img2X = Eto.Drawing.Icon.FromResource("Commands.Resources.plugin-utility@2x.png", dll);
          break;
        default:
          img2X = Eto.Drawing.Icon.FromResource("Commands.Resources.plugin-utility@2x.png", dll);
          break;
      }
      return img2X;
    }

    static string YesNoString(bool value)
    {
      // False gives an empty string, not "No".
      return value ? "Yes" : string.Empty;
    }

    public void Update(PluginInformation update)
    {
      // The load state is read for the incoming Id taken from update.
      PlugIn.PlugInExists(update.Id, out var loaded, out var isLoadProtected);
      PlugIn.GetLoadProtection(update.Id, out var loadProtected);

      Name = update.Name;
      Type = update.Type;
      Info = update.Info;
      Loaded = loaded;
      LoadedString = YesNoString(loaded);
      YesNoString(!loadProtected);
      IconImage = update.IconImage;
      LoadTime = update.LoadTime;
      Id = update.Id;
      Commands = update.Commands;
      // This assignment comes last because the Enabled setter uses Id, set just above, and it
      // replaces the Info copied from update with a freshly fetched one.
      Enabled = !isLoadProtected;
    }
  }
}
