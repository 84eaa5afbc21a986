using Commands.Commands;
using Rhino;
using Rhino.UI.ViewModels;

namespace Commands.ViewModels
{
  /// <summary>
  /// The block options of an insert command: what the block properties dialog edits, plus the file the block comes
  /// from. Made empty, or from the native insert arguments and copied back into them.
  /// </summary>
  class InsertInstanceCommandOptions : InsertInstanceOptions
  {
    public InsertInstanceCommandOptions() { }

    internal InsertInstanceCommandOptions(InsertCommandArguments args)
    {
      Document = RhinoDoc.FromRuntimeSerialNumber(args.DocumentId) ?? RhinoDoc.ActiveDoc;
      BlockId = args.BlockId;
      BlockName = args.BlockName;
      BlockDescription = args.BlockDescription;
      Url = args.Url;
      UrlDescription = args.UrlDescription;
      UpdateType = args.UpdateType;
      LayerStyle = args.LayerStyle;
      SkipNestedLinkedDefinitions = args.SkipNestedLinkedDefinitions;
      SourceArchive = args.SourceArchive;
      DroppingFileOnRhino = args.DroppingFileOnRhino;
    }

    /// <summary>The file the block is read from; empty for a block of the document.</summary>
    public string SourceArchive { get; set; }

    public bool DroppingFileOnRhino { get; set; }

    internal void CopyTo(InsertCommandArguments args)
    {
      args.BlockName = BlockName;
      args.BlockDescription = BlockDescription;
      args.Url = Url;
      args.UrlDescription = UrlDescription;
      args.UpdateType = UpdateType;
      args.LayerStyle = LayerStyle;
      args.SkipNestedLinkedDefinitions = SkipNestedLinkedDefinitions;
      args.SourceArchive = SourceArchive;
    }
  }
}
