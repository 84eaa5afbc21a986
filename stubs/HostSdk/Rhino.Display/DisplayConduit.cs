// Stand-in for the host SDK's display conduit: an enabled conduit is kept, but this host draws no viewports, so its draw
// overrides are never called.
namespace Rhino.Display
{
  public abstract class DisplayConduit
  {
    public bool Enabled { get; set; }

    protected virtual void CalculateBoundingBox(CalculateBoundingBoxEventArgs e) { }

    protected virtual void PreDrawObject(DrawObjectEventArgs e) { }

    protected virtual void PreDrawObjects(DrawEventArgs e) { }

    protected virtual void PostDrawObjects(DrawEventArgs e) { }

    protected virtual void DrawOverlay(DrawEventArgs e) { }
  }
}
