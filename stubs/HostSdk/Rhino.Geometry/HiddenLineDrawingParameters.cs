// Stand-in for the host SDK's hidden line drawing settings: the view, clipping planes and the geometry to draw
// (curves, meshes and breps; other geometry is refused).
using System.Collections.Generic;

namespace Rhino.Geometry
{
  public class HiddenLineDrawingParameters
  {
    public double AbsoluteTolerance { get; set; }

    public bool IncludeTangentEdges { get; set; }

    public bool IncludeTangentSeams { get; set; }

    public bool Flatten { get; set; }

    DocObjects.ViewportInfo Viewport { get; set; }

    List<Plane> ClippingPlanes { get; } = new List<Plane>();

    public void SetViewport(DocObjects.ViewportInfo viewport) => Viewport = viewport;

    public void AddClippingPlane(Plane plane) => ClippingPlanes.Add(plane);

    /// <summary>Takes a curve, mesh or brep with its tag (handed back on the drawing's curves); false for other geometry.</summary>
    public bool AddGeometry(GeometryBase geometry, object tag) => geometry is Curve || geometry is Mesh || geometry is Brep;
  }
}
