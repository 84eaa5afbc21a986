// Stand-in for the host SDK's boundary representation; its work is the kernel's, which answers as a failed call.
namespace Rhino.Geometry
{
  public class Brep : GeometryBase
  {
    public Brep() { }

    public bool IsSolid => false;

    /// <summary>Manifoldness, region topology and orientation are kernel work: no brep here has them.</summary>
    public bool IsManifold => false;

    public bool HasRegionTopology => false;

    public void DestroyRegionTopology() { }

    public BrepRegion[] GetRegions() => new BrepRegion[0];

    public BrepSolidOrientation SolidOrientation => BrepSolidOrientation.Unknown;

    /// <summary>The geometry as a brep: a brep is its own; other geometry's brep form is kernel work (null).</summary>
    public static Brep TryConvertBrep(GeometryBase geometry) => geometry as Brep;

    public static Brep MergeBreps(System.Collections.Generic.IEnumerable<Brep> brepsToMerge, double tolerance) => null;

    public Brep CapPlanarHoles(double tolerance) => null;

    public void Flip() { }

    public override bool Transform(Transform xform) => false;
  
    /// <summary>A brep of a box is the kernel's to make: answers as a failed call.</summary>
    public static Brep CreateFromBox(Box box) => null;

    /// <summary>Surfaces through corner points are the kernel's work: answers as a failed call.</summary>
    public static Brep CreateFromCornerPoints(Point3d corner1, Point3d corner2, Point3d corner3, double tolerance) => null;

    public static Brep CreateFromCornerPoints(Point3d corner1, Point3d corner2, Point3d corner3, Point3d corner4, double tolerance) => null;

    /// <summary>Trimmed planar surfaces from boundaries are the kernel's work: answers as a failed call.</summary>
    public static Brep[] CreatePlanarBreps(System.Collections.Generic.IEnumerable<Curve> inputLoops, double tolerance) => null;
  
    /// <summary>A brep of a surface is the kernel's work: answers as a failed call.</summary>
    public static Brep CreateFromSurface(Surface surface) => null;
  
    /// <summary>The box of a brep is the kernel's (the stand-in makes none): empty.</summary>
    public override BoundingBox GetBoundingBox(bool accurate) => BoundingBox.Empty;

    public Brep DuplicateBrep() => (Brep)Duplicate();

    /// <summary>Adds the other brep's faces to this one (the stand-in's breps have no other topology).</summary>
    public void Append(Brep other) => Faces.m_faces.AddRange(other.Faces);

    public bool ClosestPoint(Point3d testPoint, out Point3d closestPoint, out ComponentIndex ci, out double s, out double t, double maximumDistance, out Vector3d normal)
    {
      closestPoint = Point3d.Unset;
      ci = default;
      s = t = RhinoMath.UnsetValue;
      normal = Vector3d.Unset;
      return false;
    }

    /// <summary>Trimming a surface with a face's trims is kernel work: null, as a failed call.</summary>
    public static Brep CopyTrimCurves(BrepFace trimSource, Surface surfaceSource, double tolerance) => null;

    /// <summary>Closest points on a brep are the kernel's work: unset, as a failed call.</summary>
    public Point3d ClosestPoint(Point3d testPoint) => Point3d.Unset;

    /// <summary>Point containment is the kernel's work: answers as a failed test.</summary>
    public bool IsPointInside(Point3d point, double tolerance, bool strictlyIn) => false;

    /// <summary>The stand-in knows no brep topology: a brep has no faces it could hand out.</summary>
    public Collections.BrepFaceList Faces { get; } = new Collections.BrepFaceList();

    public bool IsValid => Faces.Count > 0;

    /// <summary>The stand-in knows no brep topology: a brep has no edges it could hand out.</summary>
    public Collections.BrepEdgeList Edges { get; } = new Collections.BrepEdgeList();

    /// <summary>The brep's trims, vertices and surfaces: topology is kernel work, so none are made here.</summary>
    public Collections.BrepTrimList Trims { get; } = new Collections.BrepTrimList();

    public Collections.BrepVertexList Vertices { get; } = new Collections.BrepVertexList();

    public Collections.BrepSurfaceList Surfaces { get; } = new Collections.BrepSurfaceList();

    /// <summary>The faces, edges and vertices the point lies on; topology is the kernel's: none, as a failed call.</summary>
    public bool FindCoincidentBrepComponents(Point3d point, double tolerance, out int[] faces, out int[] edges, out int[] vertices)
    {
      faces = edges = vertices = new int[0];
      return false;
    }

    public Curve[] DuplicateNakedEdgeCurves(bool nakedOuter, bool nakedInner) => new Curve[0];

    public static Brep[] JoinBreps(System.Collections.Generic.IEnumerable<Brep> brepsToJoin, double tolerance) => null;

    /// <summary>Breps of cylinders and planar booleans are kernel work: null, as the host answers when they fail.</summary>
    public static Brep CreateFromCylinder(Cylinder cylinder, bool capBottom, bool capTop) => null;

    /// <summary>A developable loft between two rails is kernel work: no breps, as a failed call.</summary>
    public static Brep[] CreateDevelopableLoft(NurbsCurve rail0, NurbsCurve rail1, System.Collections.Generic.IEnumerable<Point2d> fixedRulings) => new Brep[0];

    /// <summary>Curvature analysis meshes are the kernel's meshing: none.</summary>
    public static Mesh[] CreateCurvatureAnalysisMesh(Brep brep, ApplicationSettings.CurvatureAnalysisSettingsState state) => new Mesh[0];

    /// <summary>A two-rail sweep is kernel work: no breps, as a failed call.</summary>
    public static Brep[] CreateFromSweep(Curve rail1, Curve rail2, System.Collections.Generic.IEnumerable<Curve> shapes, bool closed, double tolerance) => new Brep[0];

    /// <summary>A loft is kernel work: no breps, as a failed call.</summary>
    public static Brep[] CreateFromLoft(System.Collections.Generic.IEnumerable<Curve> curves, Point3d start, Point3d end, LoftType loftType, bool closed) => new Brep[0];

    public static Brep[] CreatePlanarUnion(System.Collections.Generic.IEnumerable<Brep> breps, Plane plane, double tolerance) => null;

    public static Brep[] CreatePlanarIntersection(Brep brep0, Brep brep1, Plane plane, double tolerance) => null;

    public static Brep[] CreatePlanarDifference(Brep brep0, Brep brep1, Plane plane, double tolerance) => null;
  }
}
