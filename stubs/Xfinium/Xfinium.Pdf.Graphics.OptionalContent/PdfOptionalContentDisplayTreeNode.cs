// Stand-in for Xfinium.Pdf's layer panel entry: a group and the entries nested under it.
using System.Collections.Generic;

namespace Xfinium.Pdf.Graphics.OptionalContent
{
  public class PdfOptionalContentDisplayTreeNode
  {
    public PdfOptionalContentDisplayTreeNode(PdfOptionalContentGroup group) { Group = group; }

    public PdfOptionalContentGroup Group { get; }

    public List<PdfOptionalContentDisplayTreeNode> Nodes { get; } = new List<PdfOptionalContentDisplayTreeNode>();
  }
}
