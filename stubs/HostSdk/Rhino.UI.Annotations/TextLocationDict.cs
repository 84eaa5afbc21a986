// Stand-in for the host SDK's names of the places of a dimension's text, as the annotation style page lists them.
using System.Collections.Generic;
using static Rhino.DocObjects.DimensionStyle;

namespace Rhino.UI.Annotations
{
  public static class TextLocationDict
  {
    public static Dictionary<TextLocation, string> Location { get; } = new Dictionary<TextLocation, string>
    {
      { TextLocation.AboveDimLine, "Above line" },
      { TextLocation.InDimLine, "In line" },
      { TextLocation.BelowDimLine, "Below line" },
    };
  }
}
