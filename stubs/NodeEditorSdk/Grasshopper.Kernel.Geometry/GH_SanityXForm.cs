// Stand-in for the node editor's sanity transform: a pair of transforms that bring far-away, tiny or huge geometry
// near the origin at a workable size and back. When bounds need that, and which transforms, is the node editor's own
// rule, not known here: CreateSanityXForms answers false (no transforms made), and the pair stays the identity.
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Geometry
{
  public class GH_SanityXForm
  {
    Transform m_sane = Transform.Identity;
    Transform m_insane = Transform.Identity;

    public bool CreateSanityXForms(BoundingBox bounds) => false;

    public void MakeSane(ref IGH_GeometricGoo goo) => goo = goo?.Transform(m_sane);

    public void MakeInsane(ref IGH_GeometricGoo goo) => goo = goo?.Transform(m_insane);
  }
}
