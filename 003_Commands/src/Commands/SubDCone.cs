/*
 * Builds a SubD cone from interactive input. The last-used values are read from the command's
 * persistent Settings, corrected where out of range, and handed to GetCone. The returned cone is
 * meshed, and that mesh is converted to a SubD and added to the document. After a successful add,
 * the values the user ended with are written back to Settings so the next run starts from them;
 * the axis constraint is kept only in a field of this command object.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Commands.Commands
{
  public class SubDCone : Command
  {
    /// <summary>
    /// Cone axis constraint carried between runs of this command object; it is never written to
    /// Settings.
    /// </summary>
    private ConeConstraint m_dir = ConeConstraint.Vertical;

    public SubDCone()
    {
    }

    public override string EnglishName => "SubDCone";


    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var DefaultRadius = Settings.GetDouble("DefaultRadius", 0.0);
      var DiameterMode = Settings.GetBool("DiameterMode", false);
      var BaseAngle = Settings.GetDouble("BaseAngle", 60.0);
      var ApexAngle = Settings.GetDouble("ApexAngle", 60.0);
      var Height = Settings.GetDouble("Height", 10.0);
      var Cap = Settings.GetBool("Cap", true);

      var VerticalFaces = Settings.GetInteger("VerticalFaces", 4);
      var AroundFaces   = Settings.GetInteger("AroundFaces", 8);
      var CapStyle      = Settings.GetInteger("CapStyle", 3);


      if (DefaultRadius < 0.0)
        DefaultRadius = 0.0;

      // Angles outside -90..90 degrees fall back to 60, e.g. a stored 120 becomes 60 before
      // GetCone sees it.
      if (BaseAngle < -90.0 || BaseAngle > 90.0)
        BaseAngle = 60.0;

      if (ApexAngle < -90.0 || ApexAngle > 90.0)
        ApexAngle = 60.0;

      GetCone gc = new GetCone
      {
        ConeConstraint = m_dir,
        // Value defaults
        DefaultSize       = DefaultRadius,
        InDiameterMode    = DiameterMode,
        BaseAngleDegrees  = BaseAngle,
        ApexAngleDegrees  = ApexAngle,
        Cap               = Cap,
        Height            = Height
      };

      if (mode == RunMode.Scripted)
        gc.AllowInputAngle = true;

      // VerticalFaces, AroundFaces and CapStyle go in as defaults and come back holding whatever
      // the user chose; any non-success result, an error included, is reported as Cancel.
      var rc = gc.GetMesh(
        ref VerticalFaces,
        ref AroundFaces,
        ref CapStyle,
        out Cone coneout);
      if (rc != Result.Success)
        return Result.Cancel;

      // A CapStyle of 4 asks CreateFromCone for quad caps; any other value, such as the stored
      // default 3, passes false.
      using (Mesh mesh = Mesh.CreateFromCone(coneout, VerticalFaces, AroundFaces, gc.Cap, 4 == CapStyle))
      {
        using (SubD subd = SubD.CreateFromMesh(mesh))
        {
          Guid id = doc.Objects.AddSubD(subd);
          if (Guid.Empty == id)
            return Result.Failure;          
        }
      }
      doc.Views.Redraw();

      // Save defaults...
      m_dir = gc.ConeConstraint;

      Settings.SetDouble ("DefaultRadius", gc.DefaultSize);
      Settings.SetBool   ("DiameterMode", gc.InDiameterMode);
      Settings.SetDouble ("BaseAngle", gc.BaseAngleDegrees);
      Settings.SetDouble ("ApexAngle", gc.ApexAngleDegrees);
      Settings.SetDouble ("Height", gc.Height);
      Settings.SetBool   ("Cap", gc.Cap);

      Settings.SetInteger("VerticalFaces", VerticalFaces);
      Settings.SetInteger("AroundFaces", AroundFaces);
      Settings.SetInteger("CapStyle", CapStyle); 

      return rc;

    }
  }
}
