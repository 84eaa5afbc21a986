// Stand-in for the host SDK's print widths: the ISO pen widths (millimetres) the print dialog offers as default line widths.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Rhino.Display
{
  public class PlotWidth
  {
    static readonly double[] g_iso_widths = { 0.13, 0.18, 0.25, 0.35, 0.5, 0.7, 1.0, 1.4, 2.0 };

    public static string HairlineString => "Hairline";

    public static string NoPrintString => "No Print";

    PlotWidth(double width, bool withUnits)
    {
      Width = width;
      Text = width.ToString("0.00", CultureInfo.InvariantCulture) + (withUnits ? " mm" : string.Empty);
    }

    /// <summary>The width in millimetres.</summary>
    public double Width { get; }

    public string Text { get; }

    /// <summary>The widths the host offers for that kind of list, with "mm" after each when withUnits.</summary>
    public static bool GetPlotWidths(Input.RhinoGetPlotWidthArgs args, bool withUnits, out List<PlotWidth> widths)
    {
      widths = g_iso_widths.Select(w => new PlotWidth(w, withUnits)).ToList();
      return widths.Count > 0;
    }
  }
}
