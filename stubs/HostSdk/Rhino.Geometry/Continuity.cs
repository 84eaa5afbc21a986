// Stand-in for the host SDK's curve continuity kinds.
namespace Rhino.Geometry
{
  public enum Continuity
  {
    None = 0,
    C0_continuous = 1,
    C1_continuous = 2,
    C2_continuous = 3,
    G1_continuous = 4,
    G2_continuous = 5,
    C0_locus_continuous = 6,
    C1_locus_continuous = 7,
    C2_locus_continuous = 8,
    G1_locus_continuous = 9,
    G2_locus_continuous = 10,
    Cinfinity_continuous = 11,
  }
}
