// Stand-in for the node editor's resizable attributes: bounds the user can drag, never below the minimum size.
using System.Drawing;
using System.Windows.Forms;

namespace Grasshopper.Kernel.Attributes
{
  public abstract class GH_ResizableAttributes<T> : GH_Attributes<T> where T : IGH_DocumentObject
  {
    protected GH_ResizableAttributes(T owner) : base(owner) { }

    protected abstract Size MinimumSize { get; }

    protected abstract Padding SizingBorders { get; }
  }
}
