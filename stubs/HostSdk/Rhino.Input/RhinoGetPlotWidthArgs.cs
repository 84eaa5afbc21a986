// Stand-in for the host SDK's kinds of print-width lists.
namespace Rhino.Input
{
  public enum RhinoGetPlotWidthArgs
  {
    DefaultLineWidths,
  }
}
