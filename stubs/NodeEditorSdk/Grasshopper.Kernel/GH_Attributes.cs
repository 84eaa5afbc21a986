// Stand-in for the node editor's attributes base: the owner, its pivot and bounds on the canvas.
using System.Drawing;

namespace Grasshopper.Kernel
{
  public abstract class GH_Attributes<T> : IGH_Attributes where T : IGH_DocumentObject
  {
    protected GH_Attributes(T owner) { Owner = owner; }

    public T Owner { get; }

    public IGH_DocumentObject DocObject => Owner;

    public virtual PointF Pivot { get; set; }

    public virtual RectangleF Bounds { get; set; }
  }
}
