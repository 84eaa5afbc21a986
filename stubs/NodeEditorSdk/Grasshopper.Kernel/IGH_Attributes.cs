// Stand-in for the node editor's canvas attributes of an object: where it sits and how large it is (nothing is drawn here).
using System.Collections.Generic;
using System.Drawing;

namespace Grasshopper.Kernel
{
  public interface IGH_Attributes
  {
    IGH_DocumentObject DocObject { get; }
    PointF Pivot { get; set; }
    RectangleF Bounds { get; set; }
    bool Selected { get; set; }
    /// <summary>The attributes of the object on the canvas these belong to (the stand-in's attributes are all top level).</summary>
    IGH_Attributes GetTopLevel { get; }
    PointF InputGrip { get; }
    PointF OutputGrip { get; }
    void AppendToAttributeTree(List<IGH_Attributes> attributes);
    void ExpireLayout();
    void PerformLayout();
    void RenderToCanvas(Grasshopper.GUI.Canvas.GH_Canvas canvas, Grasshopper.GUI.Canvas.GH_CanvasChannel channel, Graphics graphics);
  }
}
