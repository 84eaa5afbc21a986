// Stand-in for the host SDK's options of a block to insert: the block's id and name, one per block of a document, and
// the block definition properties the insert gives it.
using System;
using Rhino.DocObjects;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.UI.ViewModels
{
  public class InsertInstanceOptions
  {
    public Guid BlockId { get; set; }

    public string BlockName { get; set; }

    public RhinoDoc Document { get; set; }

    public string BlockDescription { get; set; }

    public string Url { get; set; }

    public string UrlDescription { get; set; }

    public InstanceDefinitionUpdateType UpdateType { get; set; }

    public InstanceDefinitionLayerStyle LayerStyle { get; set; }

    public bool SkipNestedLinkedDefinitions { get; set; }

    /// <summary>The document's blocks, one each.</summary>
    public static IList<InsertInstanceOptions> FromDocument(RhinoDoc doc) =>
      doc?.InstanceDefinitions.All.Where(d => !d.IsDeleted).Select(d => new InsertInstanceOptions { BlockId = d.Id, BlockName = d.Name }).ToList() ?? new List<InsertInstanceOptions>();

    public override string ToString() => BlockName ?? "";
  }
}
