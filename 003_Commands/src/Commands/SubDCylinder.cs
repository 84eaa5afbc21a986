/*
 * Builds a SubD cylinder directly from a Cylinder picked with GetCylinder, without meshing it
 * first. Stored settings seed the prompt. The returned face counts and cap style decide the SubD's
 * end caps and end-edge tags. The final choices are written back to Settings only after the SubD
 * has been added, while the axis constraint lives in an instance field for the life of this
 * command object.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Commands.Commands
{
  public class SubDCylinder : Command
  {
    private CylinderConstraint m_dir = CylinderConstraint.Vertical;

    public SubDCylinder()
    {
    }

    public override string EnglishName => "SubDCylinder";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var DefaultRadius = Settings.GetDouble("DefaultRadius", 1.0);
      var Height = Settings.GetDouble("Height", 1.0);
      var DiameterMode = Settings.GetBool("DiameterMode", false);
      var Cap = Settings.GetBool("Cap", true);
      var BothSides = Settings.GetBool("BothSides", false);

      var VerticalFaces = Settings.GetInteger("VerticalFaces", 4);
      var AroundFaces = Settings.GetInteger("AroundFaces", 8);
      var CapStyle = Settings.GetInteger("CapStyle", 3);


      // Only negative radii are replaced; a stored zero passes through to GetCylinder unchanged.
      if (DefaultRadius < 0.0)
        DefaultRadius = 1.0;

      GetCylinder gc = new GetCylinder
      {
        CylinderConstraint = m_dir,
        // Value defaults
        DefaultSize = DefaultRadius,
        InDiameterMode = DiameterMode,
        Cap = Cap,
        BothSidesOption = BothSides,
        Height = Height
      };

      var rc = gc.GetMesh(
        ref VerticalFaces,
        ref AroundFaces,
        ref CapStyle,
        out Cylinder cylinderout);
      if (rc != Result.Success)
        return Result.Cancel;

      // Uncapped cylinders get no end caps. Capped ones get quad caps when CapStyle is 4 and
      // triangle caps for any other value, e.g. the default 3.
      SubDEndCapStyle subDEndCapStyle = SubDEndCapStyle.None;
      if (gc.Cap)
      {
        subDEndCapStyle = (4 == CapStyle) 
                          ? SubDEndCapStyle.Quads 
                          : SubDEndCapStyle.Triangles;
      }
      // The around count is passed before the vertical count here, the reverse of GetMesh's order.
      // End edges are tagged Crease when there is no cap and Smooth when capped. Surface places
      // the cylinder on the SubD limit surface rather than on its control net.
      using (SubD subd = SubD.CreateFromCylinder(cylinderout, 
                                                 (uint)AroundFaces,
                                                 (uint)VerticalFaces, 
                                                 subDEndCapStyle, 
                                                 ((subDEndCapStyle == SubDEndCapStyle.None) 
                                                  ? SubDEdgeTag.Crease 
                                                  : SubDEdgeTag.Smooth),
                                                 SubDComponentLocation.Surface))
      {
        Guid id = doc.Objects.AddSubD(subd);
        if (Guid.Empty == id)
          return Result.Failure;       
      }
      doc.Views.Redraw();

      // Save defaults...
      m_dir = gc.CylinderConstraint;

      Settings.SetDouble("DefaultRadius", gc.DefaultSize);
      Settings.SetDouble("Height", gc.Height);
      Settings.SetBool("DiameterMode", gc.InDiameterMode);
      Settings.SetBool("Cap", gc.Cap);
      Settings.SetBool("BothSides", gc.BothSidesOption);

      Settings.SetInteger("VerticalFaces", VerticalFaces);
      Settings.SetInteger("AroundFaces", AroundFaces);
      Settings.SetInteger("CapStyle", CapStyle);


      return Result.Success;
    }
  }
}
