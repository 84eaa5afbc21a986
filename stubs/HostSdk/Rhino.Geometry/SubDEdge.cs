// Stand-in for the host SDK's SubD edge: its id, tag, faces and control-net line.
namespace Rhino.Geometry
{
  public class SubDEdge
  {
    public int Id { get; internal set; }

    public SubDEdgeTag Tag { get; set; }

    public int FaceCount { get; internal set; }

    public Line ControlNetLine { get; internal set; }

    /// <summary>The edge's limit curve is kernel work: null, as the host answers when it fails.</summary>
    public Curve ToNurbsCurve(bool clampEnds) => null;
  }
}
