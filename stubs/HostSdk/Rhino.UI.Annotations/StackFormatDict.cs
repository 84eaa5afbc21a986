// Stand-in for the host SDK's names of the fraction stacking formats, as the annotation style page lists them.
using System.Collections.Generic;
using static Rhino.DocObjects.DimensionStyle;

namespace Rhino.UI.Annotations
{
  public static class StackFormatDict
  {
    public static Dictionary<StackDisplayFormat, string> DisplayFormats { get; } = new Dictionary<StackDisplayFormat, string>
    {
      { StackDisplayFormat.None, "Not stacked" },
      { StackDisplayFormat.StackHorizontal, "Horizontal" },
      { StackDisplayFormat.StackDiagonal, "Diagonal" },
    };
  }
}
