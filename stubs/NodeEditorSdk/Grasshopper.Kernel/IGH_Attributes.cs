// Stand-in for the node editor's canvas attributes of an object: where it sits and how large it is (nothing is drawn here).
using System.Drawing;

namespace Grasshopper.Kernel
{
  public interface IGH_Attributes
  {
    IGH_DocumentObject DocObject { get; }
    PointF Pivot { get; set; }
    RectangleF Bounds { get; set; }
  }
}
