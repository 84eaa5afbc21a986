/*
 * Makes a SubD truncated cone. GetTruncatedCone, seeded from Settings and the remembered axis
 * constraint, returns a finished render mesh, which is converted to a SubD and added. The
 * constraint is kept in an instance field. Counts, radii, height, diameter mode and cap choices
 * are written back to Settings only after a successful add, and a static Instance points at the
 * most recently constructed command object.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Commands.Commands
{
  public class SubDTruncatedCone : Command
  {
    public SubDTruncatedCone()
    {
      _instance = this;
    }

    public static SubDTruncatedCone Instance => _instance;

    public override string EnglishName => "SubDTruncatedCone";

    private CylinderConstraint m_dir = CylinderConstraint.Vertical;

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var VerticalFaces  = Settings.GetInteger("VerticalFaces", 8);
      var AroundFaces    = Settings.GetInteger("AroundFaces", 8);
      var DiameterMode   = Settings.GetBool("DiameterMode", false);
      var DefaultRadius  = Settings.GetDouble("DefaultRadius", 1.0);
      var DefaultRadius2 = Settings.GetDouble("DefaultRadius2", 1.0);
      var Height         = Settings.GetDouble("Height", 1.0);
      var Cap            = Settings.GetBool("Cap", true);
      var CapStyle       = Settings.GetInteger("CapStyle",3);

      if (DefaultRadius <               0.0)
        DefaultRadius = 1.0;
      if (DefaultRadius2 < 0.0)
        DefaultRadius2 = 1.0;


      var gc = new GetTruncatedCone
      {
        CylinderConstraint = m_dir,
        InDiameterMode = DiameterMode,
        DefaultSize = DefaultRadius,
        SecondRadius = DefaultRadius2,
        Height = Height,
        Cap = Cap
      };

      // Counts and CapStyle go in as defaults and return the user's final choice. Unlike the cone
      // command, the mesh comes back ready-made, so CapStyle is only stored here, not used.
      var rc = gc.GetMesh(
        ref VerticalFaces,
        ref AroundFaces,
        ref CapStyle,
        out Mesh renderMesh);
      if (rc != Result.Success)
        return Result.Cancel;
      
      Mesh rmeshout = renderMesh;
      SubDCreationOptions subDCreationOptions = new SubDCreationOptions();
      // Vertex interpolation is used only for an uncapped cone; with caps, the mesh vertices
      // become control points instead.
      subDCreationOptions.InterpolateMeshVertices = !gc.Cap;
      using (SubD idsub = SubD.CreateFromMesh(rmeshout, subDCreationOptions))
      {
        if (Guid.Empty == doc.Objects.AddSubD(idsub))
          return Result.Failure;
      }

      doc.Views.Redraw();

      // Save defaults...
      m_dir = gc.CylinderConstraint;

      Settings.SetInteger("VerticalFaces"  , VerticalFaces);
      Settings.SetInteger("AroundFaces"    , AroundFaces);
      Settings.SetDouble("DefaultRadius"   , gc.DefaultSize);
      Settings.SetDouble("DefaultRadius2"  , gc.SecondRadius);
      Settings.SetDouble("Height"          , gc.Height);
      Settings.SetBool("DiameterMode"      , gc.InDiameterMode);
      Settings.SetBool("Cap"               , gc.Cap);
      Settings.SetInteger("CapStyle"       , CapStyle);

      return Result.Success;
    }

    private static SubDTruncatedCone _instance;
  }
}
