// Stand-in for the host SDK's names of the tolerance formats, as the annotation style page lists them.
using System.Collections.Generic;
using static Rhino.DocObjects.DimensionStyle;

namespace Rhino.UI.Annotations
{
  public static class ToleranceFormatDict
  {
    public static Dictionary<ToleranceDisplayFormat, string> Formats { get; } = new Dictionary<ToleranceDisplayFormat, string>
    {
      { ToleranceDisplayFormat.None, "None" },
      { ToleranceDisplayFormat.Symmetrical, "Symmetrical" },
      { ToleranceDisplayFormat.Deviation, "Deviation" },
      { ToleranceDisplayFormat.Limits, "Limits" },
    };
  }
}
