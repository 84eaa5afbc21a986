// Stand-in for Xfinium.Pdf's layer panel tree: its top-level entries.
using System.Collections.Generic;

namespace Xfinium.Pdf.Graphics.OptionalContent
{
  public class PdfOptionalContentDisplayTree
  {
    public List<PdfOptionalContentDisplayTreeNode> Nodes { get; } = new List<PdfOptionalContentDisplayTreeNode>();
  }
}
