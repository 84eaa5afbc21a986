// Stand-in for the node editor SDK's help page colours.
namespace Grasshopper.GUI.HTML
{
  public enum GH_HtmlFormatterPalette { Black, Gray }
}
