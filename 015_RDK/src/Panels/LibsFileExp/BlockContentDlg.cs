/*
 * Configures the shared libraries panel for block content. It reuses LibrariesDlg for one document
 * and supplies its own settings slot, settings and options-page keys, block file extensions and
 * help topic. It fixes the content kind to models, with the kind filter and library texture
 * download turned off.
 */
using System;
using System.Runtime.InteropServices;
using Rhino.UI;
using RDK.DataSources;

namespace RDK.Panels.LibsFileExp
{
  
  [System.Runtime.InteropServices.Guid("072f97a4-6861-4113-a2d5-838d97999336")]
  public class BlockContentDlg : LibrariesDlg
  {
    /// <summary>
    /// Only forwards the document serial number to LibrariesDlg; all block-specific behavior comes
    /// from the overrides below.
    /// </summary>
    public BlockContentDlg(uint doc_serial) : base(doc_serial)
    {
    }

    #region static accessors
    /// <summary>
    /// Read through Type.GUID from the Guid attribute on the class, so changing that attribute
    /// changes the panel's identity.
    /// </summary>
    public static System.Guid PanelId {
      get { return typeof(BlockContentDlg).GUID; }
    }

    public static string PanelTitle {
      get { return Localization.LocalizeString("Block Content", 2258); }
    }
    #endregion
    internal override LibraryPanelSettings Settings {
      get { return LibraryPanelSettings.BlockContent; }
    }

    protected override string SettingsChildKey {
      get { return "BlockContent"; }
    }

    protected override string[] SupportedFileExtensions {
      get { return LibrariesDlg.BlockFileExtensions; }
    }

    protected override bool SupportsContentKindFilter {
      get { return false; }
    }

    protected override bool SupportsDownloadLibraryTextures {
      get { return false; }
    }

    internal override LibrariesData.KindFilterFlags FixedKindFilter {
      get { return LibrariesData.KindFilterFlags.Model; }
    }

    protected override string OptionsPageName {
      get { return "BlockContent"; }
    }
    protected override string HamburgerToolTip {
      get { return Rhino.UI.Localization.LocalizeString("Block Content menu", 2259); }
    }
    public override string HelpUrl { get { return "commands/blockcontent.htm"; } }

  }
}
