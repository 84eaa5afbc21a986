using System;
using System.IO;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.UI;

namespace Commands.ViewModels
{
  /// <summary>
  /// The block definition properties dialog's model: it edits a copy of the block options (CommandArgs), which
  /// the caller copies on only when the dialog ends with OK.
  /// </summary>
  class BlockPropertiesViewModel : ViewModel
  {
    readonly RhinoDoc m_doc;
    readonly bool m_for_insert;

    /// <param name="sourceArchive">The file the block is read from, when the options name none.</param>
    /// <param name="forInsertCommand">True while a file is being inserted: its name and linked blocks can be chosen.</param>
    public BlockPropertiesViewModel(RhinoDoc doc, string sourceArchive, InsertInstanceCommandOptions options, bool forInsertCommand)
    {
      m_doc = doc;
      m_for_insert = forInsertCommand;
      CommandArgs = new InsertInstanceCommandOptions
      {
        Document = doc,
        BlockId = options.BlockId,
        BlockName = options.BlockName,
        BlockDescription = options.BlockDescription,
        Url = options.Url,
        UrlDescription = options.UrlDescription,
        UpdateType = options.UpdateType,
        LayerStyle = options.LayerStyle,
        SkipNestedLinkedDefinitions = options.SkipNestedLinkedDefinitions,
        SourceArchive = string.IsNullOrEmpty(options.SourceArchive) ? sourceArchive : options.SourceArchive,
        DroppingFileOnRhino = options.DroppingFileOnRhino,
      };
    }

    public InsertInstanceCommandOptions CommandArgs { get; }

    public string BlockName
    {
      get => CommandArgs.BlockName;
      set { CommandArgs.BlockName = value; RaisePropertyChanged(nameof(BlockName)); }
    }

    public string BlockDescription
    {
      get => CommandArgs.BlockDescription;
      set { CommandArgs.BlockDescription = value; RaisePropertyChanged(nameof(BlockDescription)); }
    }

    public string Url
    {
      get => CommandArgs.Url;
      set { CommandArgs.Url = value; RaisePropertyChanged(nameof(Url)); RaisePropertyChanged(nameof(EnableUrlTestButton)); }
    }

    public string UrlDescription
    {
      get => CommandArgs.UrlDescription;
      set { CommandArgs.UrlDescription = value; RaisePropertyChanged(nameof(UrlDescription)); }
    }

    public string SourceArchive
    {
      get => CommandArgs.SourceArchive;
      set { CommandArgs.SourceArchive = value; RaisePropertyChanged(nameof(SourceArchive)); RaisePropertyChanged(nameof(SourceArchiveVisible)); }
    }

    public InstanceDefinitionUpdateType UpdateType
    {
      get => CommandArgs.UpdateType;
      set { CommandArgs.UpdateType = value; RaisePropertyChanged(nameof(UpdateType)); RaisePropertyChanged(nameof(EnableLayerStyle)); }
    }

    public InstanceDefinitionLayerStyle LayerStyle
    {
      get => CommandArgs.LayerStyle;
      set { CommandArgs.LayerStyle = value; RaisePropertyChanged(nameof(LayerStyle)); }
    }

    /// <summary>Whether blocks the file itself links are read (the opposite of skipping them).</summary>
    public bool ReadLinkedBlocks
    {
      get => !CommandArgs.SkipNestedLinkedDefinitions;
      set { CommandArgs.SkipNestedLinkedDefinitions = !value; RaisePropertyChanged(nameof(ReadLinkedBlocks)); }
    }

    public bool SourceArchiveVisible => !string.IsNullOrEmpty(SourceArchive);

    /// <summary>A file being inserted keeps its name; a document's block may be pointed at another file.</summary>
    public bool EnableFileNameControls => !m_for_insert;

    public bool EnableReadLinkedBlocks => m_for_insert;

    /// <summary>The layer style matters for linked blocks only.</summary>
    public bool EnableLayerStyle => UpdateType == InstanceDefinitionUpdateType.Linked;

    public bool EnableUrlTestButton => !string.IsNullOrWhiteSpace(Url);

    /// <summary>The block's picture is drawn by the host's display; none here.</summary>
    public Image PreviewBitmap => null;

    /// <summary>Picks the file the block comes from.</summary>
    public void FileButtonCommand(Control parent)
    {
      var dialog = new Rhino.UI.OpenFileDialog { Title = Localization.LocalizeString("Select File to Insert", 1582), FileName = SourceArchive };
      if (!dialog.ShowOpenDialog())
        return;
      SourceArchive = dialog.FileName;
      if (string.IsNullOrWhiteSpace(BlockName))
        BlockName = Path.GetFileNameWithoutExtension(dialog.FileName);
    }

    /// <summary>Opens the hyperlink (an address without a scheme is taken as http).</summary>
    public void TestUrlButtonCommand(Control parent)
    {
      var url = Url;
      if (string.IsNullOrWhiteSpace(url))
        return;
      if (url.IndexOf("//", StringComparison.Ordinal) < 0)
        url = "http://" + url;
      Application.Instance.Open(url);
    }

    internal RhinoDoc Document => m_doc;
  }
}
