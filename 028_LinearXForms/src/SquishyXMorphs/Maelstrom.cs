using System;
using System.Drawing;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Grasshopper.Kernel.Types;
using Rhino.Geometry.Morphs;

namespace SquishyXMorphs
{
  /// <summary>
  /// Morph geometry from it's input plane to an equally oriented spiral plane defined by two radii and an arc.
  /// </summary>
  public class Maelstrom : MorphComponent
  {
    /// <summary>
    /// Taken from the angle parameter before solving because the morph expects radians.
    /// </summary>
    private bool _useDegrees;
    /// <summary>
    /// Swirls geometry in a spiral about a base plane between two radii by a coil angle.
    /// </summary>
    public Maelstrom()
      : base("Maelstrom", "Maelstrom", "Spirally deforms objects as if they were caught in a whirlpool")
    { }

    protected override void RegisterInputParams(GH_InputParamManager PM)
    {
      PM.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
      PM.AddPlaneParameter("Plane", "P", "Spiral base plane.", GH_ParamAccess.item, Plane.WorldXY);
      // Defaults give an inner radius of 0.1, an outer radius of 10 and a quarter-turn coil.
      PM.AddNumberParameter("First", "R0", "First radius", GH_ParamAccess.item, 0.1);
      PM.AddNumberParameter("Second", "R1", "Second radius", GH_ParamAccess.item, 10.0);
      PM.AddAngleParameter("Angle", "A", "Coil angle in radians", GH_ParamAccess.item, Math.PI / 2);
      PM.AddBooleanParameter("Rigid", "R", "Geometry will not be deformed as it is transformed", GH_ParamAccess.item, false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager PM)
    {
      PM.AddGeometryParameter("Geometry", "G", "Morphed geometry", GH_ParamAccess.item);
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // In order to pass the tabled data, I have to make the field before Read is called
      EnsureRigidInputData(reader, 5);
      return base.Read(reader);
    }

    protected override void BeforeSolveInstance()
    {
      // Index 4 must stay the Angle input, or degree input is treated as radians.
      var angParam = Params.Input[4] as Param_Number; // index of angle input
      if (angParam != null)
      {
        _useDegrees = angParam.UseDegrees;
      }
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // declare variables for all the input parameters
      IGH_GeometricGoo geometry = null;
      var basePlane = Plane.WorldXY;
      // These starting values are always overwritten, because every input has a default and
      // missing data returns early.
      var r0 = 1.0;
      var r1 = 1.0;
      var angle = 0.0;
      var rigidValue = false;

      // retrieve values
      if (!DA.GetData(0, ref geometry)) { return; }
      if (!DA.GetData(1, ref basePlane)) { return; }
      if (!DA.GetData(2, ref r0)) { return; }
      if (!DA.GetData(3, ref r1)) { return; }
      if (!DA.GetData(4, ref angle)) { return; }
      if (!DA.GetData(5, ref rigidValue)) { return; }

      // convert angle in degrees to radians
      if (_useDegrees)
        angle = RhinoMath.ToRadians(angle);

      // define the morph
      var morph = new MaelstromSpaceMorph(basePlane, r0, r1, angle);
      morph.PreserveStructure = false;
      morph.QuickPreview = false;

      // call the helper method to delegate the transformation
      geometry = SolveInstanceHelper(morph, geometry, rigidValue);

      // output the morphed geometry
      DA.SetData(0, geometry);
    }

    protected override Bitmap Icon
    {
      get { return XformComponents.Properties.Resources.Mealstrom_24x24; }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{134A849B-0FF4-4F36-BDD5-95E3996BAE8B}"); }
    }
  }
}
