// Stand-in for the host SDK's options for turning a SubD into a brep (the conversion itself is the kernel's).
namespace Rhino.Geometry
{
  public class SubDToBrepOptions
  {
    /// <summary>Faces kept apart (not packed into larger surfaces).</summary>
    public static SubDToBrepOptions DefaultUnpacked { get; } = new SubDToBrepOptions();
  }
}
