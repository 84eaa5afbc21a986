// Stand-in for the host SDK's squish: flattening a surface or mesh into a 2-D pattern is kernel work, answered as the
// host does when it fails (null); so no geometry here is a squished pattern.
using System.Collections.Generic;

namespace Rhino.Geometry
{
  public class Squisher
  {
    public Brep SquishSurface(SquishParameters squishParams, Surface surface, List<GeometryBase> marks3d, List<GeometryBase> marks2dOut) => null;

    public Mesh SquishMesh(SquishParameters squishParams, Mesh mesh, List<GeometryBase> marks3d, List<GeometryBase> marks2dOut) => null;

    public Mesh Get2dMesh() => null;

    public Mesh Get3dMesh() => null;

    public Line[] GetMesh2dEdges() => null;

    public Line[] GetMesh3dEdges() => null;

    public static bool Is2dPatternSquished(GeometryBase geometry) => false;

    public static IEnumerable<GeometryBase> SquishBack2dMarks(GeometryBase squishedGeometry, IEnumerable<GeometryBase> marks) => null;
  }
}
