// Stand-in for the host SDK's brep edge: breps are kernel work, so no edge is ever made here.
namespace Rhino.Geometry
{
  public class BrepEdge : Curve
  {
    internal BrepEdge() { }

    public override Point3d PointAtStart => Point3d.Unset;

    public override Point3d PointAtEnd => Point3d.Unset;

    public override bool Transform(Transform xform) => false;

    /// <summary>The brep the edge belongs to.</summary>
    public Brep Brep { get; internal set; }

    /// <summary>The edge's index in its brep's edge list.</summary>
    public int EdgeIndex { get; internal set; }

    /// <summary>The indices of the faces meeting at the edge; topology is the kernel's, none here.</summary>
    public int[] AdjacentFaces() => new int[0];

    /// <summary>The indices of the edge's trims and its first vertex; topology is the kernel's, none here.</summary>
    public int[] TrimIndices() => new int[0];

    public BrepVertex StartVertex => null;

    /// <summary>How the faces meet at a point of the edge is kernel work: unknown, as a failed call.</summary>
    public Concavity ConcavityAt(double t, double tolerance) => Concavity.None;
  }
}
