using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Commands.Commands;
using Commands.UI;
using Eto.Drawing;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.UI.ViewModels;

namespace Commands.ViewModels
{
  /// <summary>
  /// The Insert dialog's model. It is the insert command's own argument set (the block, where, how large and how
  /// turned, inserted as what), filled from the saved defaults, edited by the dialog and handed to the host as a copy.
  /// </summary>
  class InsertCommandViewModel : InsertCommandArguments
  {
    /// <summary>A block the dialog offers: one of the document's, or the file picked or dropped.</summary>
    internal class BlockListItem
    {
      public InstanceDefinition InstanceDefinition { get; set; }

      public string SourceArchive { get; set; }

      public override string ToString() => InstanceDefinition?.Name ?? Path.GetFileNameWithoutExtension(SourceArchive ?? "");
    }

    readonly List<BlockListItem> m_block_list;

    public InsertCommandViewModel(RhinoDoc doc, InsertInstanceCommandOptions options, IntsertCommandDefaults defaults, bool droppingFileOnRhino)
    {
      Document = doc;
      CommandOptions = options;
      options.Document = doc;
      DocumentId = doc.RuntimeSerialNumber;
      DroppingFileOnRhino = droppingFileOnRhino;
      InsertAs = defaults.InsertAs;
      UpdateType = defaults.UpdateType;
      LayerStyle = defaults.LayerStyle;
      SkipNestedLinkedDefinitions = defaults.SkipNestedLinkedDefinitions;
      // The insertion point is asked for, the scale too (one factor, 1 unless typed); the rotation is 0.
      PromptInsertionPoint = true;
      PromptScale = true;
      UniformlyScale = true;
      PromptRotation = false;
      InsertionPoint = Point3d.Origin;
      Scale = new Point3d(1, 1, 1);
      RotationAngle = 0;
      m_block_list = doc.InstanceDefinitions.Where(d => !d.IsDeleted).OrderBy(d => d.Name, StringComparer.OrdinalIgnoreCase)
        .Select(d => new BlockListItem { InstanceDefinition = d }).ToList();
      if (droppingFileOnRhino || !string.IsNullOrEmpty(options.SourceArchive))
        AddFile(options.SourceArchive);
      else
        BlockListSelectedIndex = Math.Max(0, m_block_list.FindIndex(i => i.InstanceDefinition.Id == IntsertCommandDefaults.BlockId
          || string.Equals(i.InstanceDefinition.Name, IntsertCommandDefaults.BlockName, StringComparison.OrdinalIgnoreCase)));
    }

    public RhinoDoc Document { get; }

    public InsertInstanceCommandOptions CommandOptions { get; }

    /// <summary>The values of the block's attribute fields, in field order.</summary>
    public List<string> AttributeValues { get; } = new List<string>();

    public IList<BlockListItem> BlockList => m_block_list;

    public int BlockListSelectedIndex
    {
      get => m_block_list.IndexOf(SelectedBlock);
      set
      {
        SelectedBlock = value >= 0 && value < m_block_list.Count ? m_block_list[value] : null;
        var idef = SelectedBlock?.InstanceDefinition;
        InsertSourceArchive = SelectedBlock != null && idef == null;
        BlockId = idef?.Id ?? Guid.Empty;
        BlockName = SelectedBlock?.ToString() ?? string.Empty;
        SourceArchive = idef == null ? SelectedBlock?.SourceArchive : idef.SourceArchive;
        if (idef != null)
        {
          BlockDescription = idef.Description;
          UpdateType = idef.UpdateType;
        }
      }
    }

    public BlockListItem SelectedBlock { get; private set; }

    void AddFile(string fileName)
    {
      if (string.IsNullOrWhiteSpace(fileName))
        return;
      m_block_list.Add(new BlockListItem { SourceArchive = fileName });
      BlockListSelectedIndex = m_block_list.Count - 1;
    }

    /// <summary>Picks a file to insert; it joins the list and is selected.</summary>
    public void BrowseForFileButtonClick(object sender)
    {
      var dialog = new Rhino.UI.OpenFileDialog { Title = Localization.LocalizeString("Select File to Insert", 1582) };
      if (dialog.ShowOpenDialog())
        AddFile(dialog.FileName);
    }

    /// <summary>A dropped file's block options, from the block properties dialog; null when the dialog is cancelled.</summary>
    public InsertInstanceOptions DoFileDropped(string fileName)
    {
      CommandOptions.BlockName = Path.GetFileNameWithoutExtension(fileName ?? "");
      CommandOptions.SourceArchive = fileName;
      var vm = new BlockPropertiesViewModel(Document, fileName, CommandOptions, true);
      return BlockPropertiesPanel.CreateDialog(vm, true).ShowModal(RhinoEtoApp.MainWindow) == Rhino.Commands.Result.Success ? vm.CommandArgs : null;
    }

    /// <summary>A copy of the arguments, with the attribute values, for the host to insert with.</summary>
    public InsertCommandArguments ToInsertCommandArguments()
    {
      var args = new InsertCommandArguments(this);
      foreach (var value in AttributeValues)
        args.AddAttributeValue(value);
      return args;
    }

    public bool EnableFileNameButton => !DroppingFileOnRhino;

    /// <summary>Where a linked block's objects come from.</summary>
    public string LinkDescription => SelectedBlock?.InstanceDefinition?.UpdateType == InstanceDefinitionUpdateType.Linked
      ? string.Format(Localization.LocalizeString("Linked to {0}", 1585), SelectedBlock.InstanceDefinition.SourceArchive) : string.Empty;

    /// <summary>A block of the document keeps its own description; a file's is typed here.</summary>
    public bool BlockDescriptionIsReadOnly => SelectedBlock?.InstanceDefinition != null;

    public DisplayMode PreviewDisplayMode { get; set; } = DisplayMode.Wireframe;

    public DefinedViewportProjection PreviewProjection { get; set; } = DefinedViewportProjection.Perspective;

    /// <summary>The block's picture is drawn by the host's display; none here.</summary>
    public Image PreviewBitmap => null;

    public double InsertionPointX
    {
      get => InsertionPoint.X;
      set => InsertionPoint = new Point3d(value, InsertionPoint.Y, InsertionPoint.Z);
    }

    public double InsertionPointY
    {
      get => InsertionPoint.Y;
      set => InsertionPoint = new Point3d(InsertionPoint.X, value, InsertionPoint.Z);
    }

    public double InsertionPointZ
    {
      get => InsertionPoint.Z;
      set => InsertionPoint = new Point3d(InsertionPoint.X, InsertionPoint.Y, value);
    }

    /// <summary>The x factor; scaled uniformly, y and z follow it.</summary>
    public double ScaleX
    {
      get => Scale.X;
      set => Scale = UniformlyScale ? new Point3d(value, value, value) : new Point3d(value, Scale.Y, Scale.Z);
    }

    public double ScaleY
    {
      get => Scale.Y;
      set => Scale = new Point3d(Scale.X, value, Scale.Z);
    }

    public double ScaleZ
    {
      get => Scale.Z;
      set => Scale = new Point3d(Scale.X, Scale.Y, value);
    }

    /// <summary>The rotation angle in degrees (the arguments keep radians).</summary>
    public double Rotation
    {
      get => RhinoMath.ToDegrees(RotationAngle);
      set => RotationAngle = RhinoMath.ToRadians(value);
    }

    public bool EnableScaleXControls => !PromptScale;

    public bool EnableScaleYZControls => !PromptScale && !UniformlyScale;

    public bool EnableRotationControls => !PromptRotation;
  }
}
