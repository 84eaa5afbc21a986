/*
 * Contract for bakeable dimension objects that report bounds, remap between planes and draw
 * themselves.
 */
using Grasshopper.Kernel;
using Rhino.Display;
using Rhino.Geometry;

namespace DimensionComponents
{
  public interface IDimension : IGH_BakeAwareData
  {
    BoundingBox BoundingBox { get; }

    void Remap(Plane fromPlane, Plane toPlane);

    void Draw(DisplayPipeline display, RhinoViewport viewport, System.Drawing.Color color);
  }
}
