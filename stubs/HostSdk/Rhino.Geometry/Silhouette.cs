// Stand-in for the host SDK's silhouettes: outlines of surfaces, breps and meshes seen from a view, and draft-angle
// curves, are kernel work; they answer empty, as the host does when it finds none.
using System.Collections.Generic;
using System.Threading;

namespace Rhino.Geometry
{
  public class Silhouette
  {
    Silhouette() { }

    public Curve Curve { get; private set; }

    public static Silhouette[] Compute(GeometryBase geometry, SilhouetteType silhouetteType, DocObjects.ViewportInfo viewport, double tolerance,
      double angleToleranceRadians, IEnumerable<Plane> clippingPlanes, CancellationToken cancelToken) => new Silhouette[0];

    public static Silhouette[] ComputeDraftCurve(GeometryBase geometry, double draftAngle, Vector3d pullDirection, double tolerance,
      double angleToleranceRadians, CancellationToken cancelToken) => new Silhouette[0];
  }
}
