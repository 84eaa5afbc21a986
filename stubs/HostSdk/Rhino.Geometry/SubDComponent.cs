// Stand-in for the host SDK's part of a SubD (a face, edge or vertex).
namespace Rhino.Geometry
{
  public abstract class SubDComponent
  {
    public bool IsDeleted => false;
  }
}
