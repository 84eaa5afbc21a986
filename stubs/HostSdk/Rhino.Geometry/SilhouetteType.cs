// Stand-in for the host SDK's kinds of silhouette curve.
namespace Rhino.Geometry
{
  [System.Flags]
  public enum SilhouetteType
  {
    None = 0,
    Projecting = 1,
    Tangent = 2,
    TangentProjects = 4,
    Crease = 8,
    Boundary = 16,
    NonSilhouetteCrease = 32,
    NonSilhouetteTangent = 64,
    NonSilhouetteSeam = 128,
    SectionCut = 256,
    DraftCurve = 512,
    OuterCrease = 1024,
    OuterTangent = 2048,
    Seam = 4096,
    IntersectionCurve = 8192,
  }
}
