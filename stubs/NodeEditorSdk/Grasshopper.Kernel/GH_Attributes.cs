// Stand-in for the node editor's attributes base: the owner, its pivot and bounds on the canvas.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.Kernel
{
  public abstract class GH_Attributes<T> : IGH_Attributes where T : IGH_DocumentObject
  {
    protected GH_Attributes(T owner) { Owner = owner; }

    public T Owner { get; }

    public IGH_DocumentObject DocObject => Owner;

    public virtual PointF Pivot { get; set; }

    public virtual RectangleF Bounds { get; set; }

    public bool Selected { get; set; }

    public virtual bool AllowMessageBalloon => true;
    public virtual bool HasInputGrip => true;
    public virtual bool HasOutputGrip => true;
    public virtual PointF InputGrip => new PointF(Bounds.Left, (Bounds.Top + Bounds.Bottom) / 2);
    public virtual PointF OutputGrip => new PointF(Bounds.Right, (Bounds.Top + Bounds.Bottom) / 2);

    public virtual void ExpireLayout() { }

    public IGH_Attributes GetTopLevel => this;
    public void PerformLayout() => Layout();
    protected virtual void Layout()
    {
      if (Bounds.IsEmpty)
        Bounds = new RectangleF(Pivot.X - 25, Pivot.Y - 10, 50, 20);
    }

    public void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel, Graphics graphics) => Render(canvas, graphics, channel);

    protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
    {
      if (channel != GH_CanvasChannel.Objects)
        return;
      var capsule = GH_Capsule.CreateCapsule(Bounds, GH_Palette.Normal);
      capsule.Render(graphics, Selected, false, false);
      capsule.Dispose();
    }

    /// <summary>The stand-in's editor makes no wires: nothing to draw.</summary>
    protected void RenderIncomingWires(GH_Painter painter, IEnumerable<IGH_Param> sources, GH_ParamWireDisplay style) { }

    public virtual void AppendToAttributeTree(List<IGH_Attributes> attributes) => attributes.Add(this);

    public virtual bool IsPickRegion(PointF point) => Bounds.Contains(point);
    public virtual bool IsPickRegion(RectangleF box, GH_PickBox method) => method == GH_PickBox.Window ? box.Contains(Bounds) : box.IntersectsWith(Bounds);

    /// <summary>Whether the box picks the shape: holds all of it (window), or also crosses its outline or lies in it (crossing).</summary>
    protected static bool SolvePathBoxPick(System.Drawing.Drawing2D.GraphicsPath path, RectangleF box, float flatness, GH_PickBox method)
    {
      using (var flat = (System.Drawing.Drawing2D.GraphicsPath)path.Clone())
      {
        flat.Flatten(null, flatness);
        var points = flat.PathPoints;
        if (method == GH_PickBox.Window)
          return points.All(box.Contains);
        return points.Any(box.Contains) || flat.IsVisible(box.X, box.Y) || flat.IsVisible(box.Right, box.Bottom)
          || flat.IsVisible(box.Right, box.Y) || flat.IsVisible(box.X, box.Bottom);
      }
    }

    public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
    public virtual GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
    public virtual GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
    public virtual GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
    public virtual GH_ObjectResponse RespondToKeyDown(GH_Canvas sender, KeyEventArgs e) => GH_ObjectResponse.Ignore;

    public virtual void SetupTooltip(PointF canvasPoint, GH_TooltipDisplayEventArgs e)
    {
      e.Title = Owner.Name;
      e.Text = Owner.Description;
    }

    public virtual bool Write(GH_IWriter writer) => true;
    public virtual bool Read(GH_IReader reader) => true;

  }
}
