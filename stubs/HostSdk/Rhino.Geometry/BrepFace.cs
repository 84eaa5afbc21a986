// Stand-in for the host SDK's brep face: a surface of a brep; the stand-in's breps have none (topology is kernel work).
namespace Rhino.Geometry
{
  public class BrepFace : Surface
  {
    internal BrepFace() { }

    /// <summary>The face's index in its brep's faces.</summary>
    public int FaceIndex { get; internal set; }

    public ComponentIndex ComponentIndex() => new ComponentIndex(ComponentIndexType.BrepFace, FaceIndex);

    /// <summary>The index of the face's surface in its brep's surface list.</summary>
    public int SurfaceIndex { get; internal set; }

    /// <summary>The face's own colour (Color.Empty: none, the object's colour).</summary>
    public System.Drawing.Color PerFaceColor { get; set; } = System.Drawing.Color.Empty;

    public override bool Transform(Transform xform) => false;

    /// <summary>The indices of the edges bounding the face; topology is the kernel's, none here.</summary>
    public int[] AdjacentEdges() => new int[0];

    /// <summary>Copying the underlying surface is kernel work: null, as a failed call.</summary>
    public Surface DuplicateSurface() => null;

    /// <summary>Converting a face to NURBS is kernel work: null, as a failed call.</summary>
    public NurbsSurface ToNurbsSurface() => null;

    /// <summary>Planarity of a face is the kernel's evaluation: false, as a failed call.</summary>
    public bool IsPlanar() => false;

    /// <summary>Whether the face's normal runs against its surface's; the stand-in's faces never are.</summary>
    public bool OrientationIsReversed => false;

    /// <summary>The face's trimming loops; topology is the kernel's, none here.</summary>
    public Collections.BrepLoopList Loops { get; } = new Collections.BrepLoopList();

    /// <summary>Refitting a trimmed face along an edge is kernel work: no surfaces, as a failed call.</summary>
    public NurbsSurface[] RefitTrim(BrepEdge edge, System.Collections.Generic.IEnumerable<double> knots, double tolerance, bool bSections, ref double fitQuality) => new NurbsSurface[0];

    /// <summary>The surface the face trims; the kernel's, none here.</summary>
    public Surface UnderlyingSurface() => null;

    /// <summary>Copying a face into a brep of its own is kernel work: null, as a failed call.</summary>
    public Brep DuplicateFace(bool duplicateMeshes) => null;

    /// <summary>Evaluation is kernel work: false, as a failed call.</summary>
    public bool Evaluate(double u, double v, int numberDerivatives, out Point3d point, out Vector3d[] derivatives)
    {
      point = Point3d.Unset;
      derivatives = null;
      return false;
    }
  }
}
