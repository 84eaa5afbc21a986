// Stand-in for the host SDK's mesh n-gon: a polygon made of mesh faces (this host's meshes keep none).
namespace Rhino.Geometry
{
  public class MeshNgon
  {
    readonly uint[] m_faces = new uint[0];

    public int FaceCount => m_faces.Length;

    public uint[] FaceIndexList() => m_faces;
  }
}
