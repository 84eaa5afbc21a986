// Stand-in for Xfinium.Pdf's optional content properties: written as the catalogue's /OCProperties, with every
// group the pages used and the display tree as the layer panel's /Order.
using System.Collections.Generic;
using PdfSharp.Pdf;

namespace Xfinium.Pdf.Graphics.OptionalContent
{
  public class PdfOptionalContentProperties
  {
    /// <summary>The groups the pages' content used, in the order they were first used.</summary>
    internal readonly List<PdfOptionalContentGroup> Used = new List<PdfOptionalContentGroup>();

    public PdfOptionalContentDisplayTree DisplayTree { get; } = new PdfOptionalContentDisplayTree();

    internal void WriteTo(PdfFixedDocument pdf)
    {
      var document = pdf.Document;
      var groups = new List<PdfOptionalContentGroup>(Used);
      var order = Order(document, DisplayTree.Nodes, groups);
      var ocgs = new PdfArray(document);
      foreach (var group in groups)
        ocgs.Elements.Add(group.ToDictionary(document).Reference);
      var defaults = new PdfDictionary(document);
      defaults.Elements["/Order"] = order;
      var properties = new PdfDictionary(document);
      properties.Elements["/OCGs"] = ocgs;
      properties.Elements["/D"] = defaults;
      document.Internals.Catalog.Elements["/OCProperties"] = properties;
    }

    /// <summary>Each entry's group, followed by an array of its children when it has any.</summary>
    static PdfArray Order(PdfDocument document, List<PdfOptionalContentDisplayTreeNode> nodes, List<PdfOptionalContentGroup> groups)
    {
      var order = new PdfArray(document);
      foreach (var node in nodes)
      {
        if (!groups.Contains(node.Group))
          groups.Add(node.Group);
        order.Elements.Add(node.Group.ToDictionary(document).Reference);
        if (node.Nodes.Count > 0)
          order.Elements.Add(Order(document, node.Nodes, groups));
      }
      return order;
    }
  }
}
