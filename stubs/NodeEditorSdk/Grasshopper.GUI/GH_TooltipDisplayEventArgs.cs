// Stand-in for the node editor SDK's tooltip arguments: the tip's title, text and description.
using System;

namespace Grasshopper.GUI
{
  public class GH_TooltipDisplayEventArgs : EventArgs
  {
    public System.Drawing.Point Point { get; set; }
    public System.Drawing.Image Icon { get; set; }
    public string Title { get; set; }
    public string Text { get; set; }
    public string Description { get; set; }
  }
}
