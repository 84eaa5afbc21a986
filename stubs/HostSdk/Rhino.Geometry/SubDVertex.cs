// Stand-in for the host SDK's SubD vertex: a control-net point with its id and tag, linked to the next vertex.
namespace Rhino.Geometry
{
  public class SubDVertex
  {
    public int Id { get; internal set; }

    public Point3d ControlNetPoint { get; internal set; }

    public SubDVertexTag Tag { get; set; }

    public SubDVertex Next { get; internal set; }
  }
}
