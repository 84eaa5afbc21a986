// Stand-in for the node editor SDK's text rendering constants.
using System.Drawing;
using System.Drawing.Text;

namespace Grasshopper.GUI.Canvas
{
  public static class GH_TextRenderingConstants
  {
    public static StringFormat CenterCenter => new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
    public static StringFormat NearCenter => new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center };
    public static TextRenderingHint GH_CrispText => TextRenderingHint.ClearTypeGridFit;
    public static TextRenderingHint GH_SmoothText => TextRenderingHint.AntiAlias;
  }
}
