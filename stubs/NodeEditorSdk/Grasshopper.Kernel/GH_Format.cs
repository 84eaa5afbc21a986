// Stand-in for the node editor SDK's display formatting.
using System;
using System.Globalization;

namespace Grasshopper.Kernel
{
  public static class GH_Format
  {
    /// <summary>The symbol of the document's length unit; the stand-in's documents keep no unit, so none.</summary>
    public static string RhinoUnitSymbol() => string.Empty;

    public static string FormatDate(DateTime date) => date.ToString("d MMMM yyyy", CultureInfo.InvariantCulture);
  }
}
