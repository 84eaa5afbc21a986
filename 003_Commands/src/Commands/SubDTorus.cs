/*
 * Makes a SubD torus. GetTorus collects the torus and face counts, seeded from Settings, and
 * Mesh.CreateFromTorus meshes the result. That mesh is converted to a SubD that interpolates its
 * vertices. Counts, radii, diameter modes and the inner-radius flag are written back after the
 * SubD is added, and a static Instance points at the most recently constructed command object.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Commands.Commands
{
  public class SubDTorus : Command
  {
    public SubDTorus()
    {
      _instance = this;
    }

    public static SubDTorus Instance => _instance;

    public override string EnglishName => "SubDTorus";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var VerticalFaces   = Settings.GetInteger("VerticalFaces", 6);
      var AroundFaces     = Settings.GetInteger("AroundFaces", 10);
      var DiameterMode    = Settings.GetBool("DiameterMode", false);
      var DiameterMode2   = Settings.GetBool("DiameterMode2", false);
      var DefaultRadius   = Settings.GetDouble("DefaultRadius", 1.0);
      var DefaultRadius2  = Settings.GetDouble("DefaultRadius2", 1.0);
      var FixInnerRadius  = Settings.GetBool("FixInnerRadius", false);

      // Only negative radii are replaced; a stored zero passes through unchanged.
      if (DefaultRadius < 0.0)
        DefaultRadius = 1.0;
      if (DefaultRadius2 < 0.0)
        DefaultRadius2 = 1.0;


      GetTorus gt = new GetTorus
      {
        InDiameterMode = DiameterMode,
        DefaultSize = DefaultRadius,
        InSecondDiameterMode = DiameterMode2,
        SecondSize = DefaultRadius2,
        FixInnerRadius = FixInnerRadius,
        AroundDirectionMinimumCount = 3,
        VerticalDirectionMinimumCount = 3
      };

      // Face counts go in as defaults and come back holding the user's final choice; any
      // non-success result, an error included, is reported as Cancel.
      var rc = gt.GetMesh(
        ref VerticalFaces,
        ref AroundFaces,
        out Torus torusout);
      if (rc != Result.Success)
        return Result.Cancel;

      using (Mesh torusmesh = Mesh.CreateFromTorus(torusout, VerticalFaces, AroundFaces))
      {
        SubDCreationOptions subDCreationOptions = new SubDCreationOptions();
        // Interpolation makes the SubD limit surface pass through the torus mesh vertices, so
        // unlike the ellipsoid and sphere commands no rescaling follows.
        subDCreationOptions.InterpolateMeshVertices = true;
        using (SubD subd = SubD.CreateFromMesh(torusmesh, subDCreationOptions))
        {
          Guid outId = doc.Objects.AddSubD(subd);
          if (Guid.Empty == outId)
            return Result.Failure;
        }
      }
      doc.Views.Redraw();

      // Save defaults...
      Settings.SetInteger("VerticalFaces" , VerticalFaces);
      Settings.SetInteger("AroundFaces"   , AroundFaces);
      Settings.SetDouble("DefaultRadius"  , gt.DefaultSize);
      Settings.SetDouble("DefaultRadius2" , gt.SecondSize);
      Settings.SetBool("DiameterMode"     , gt.InDiameterMode);
      Settings.SetBool("DiameterMode2"    , gt.InSecondDiameterMode);
      Settings.SetBool("FixInnerRadius"   , gt.FixInnerRadius);

      return Result.Success;
    }

    private static SubDTorus _instance;
  }



}
