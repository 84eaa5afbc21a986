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
  /// Morph object from a plane to a surface evaluation frame.
  /// </summary>
  public class Splop : MorphComponent
  {
    /// <summary>
    /// Cached before solving because the angle parameter can be set to degrees while SolveInstance
    /// always wants radians.
    /// </summary>
    private bool _useDegrees;

    /// <summary>
    /// Wraps geometry from a source plane onto a surface frame at a given UV, with an optional
    /// rotation and rigid move.
    /// </summary>
    public Splop()
      : base("Splop", "Splop", "Wraps geometry onto a surface.")
    { }

    protected override void RegisterInputParams(GH_InputParamManager PM)
    {
      PM.AddGeometryParameter("Geometry", "G", "Geometry to deform", GH_ParamAccess.item);
      PM.AddPlaneParameter("Plane", "P", "Source plane of deformation", GH_ParamAccess.item, Plane.WorldXY);
      PM.AddSurfaceParameter("Surface", "S", "Surface to wrap geometry onto", GH_ParamAccess.item);
      PM.AddPointParameter("Parameter", "uv", "U,V parameter on surface used for orienting", GH_ParamAccess.item);
      PM.AddAngleParameter("Angle", "A", "Rotation angle in radians", GH_ParamAccess.item, 0.0);
      PM.AddBooleanParameter("Rigid", "R", "Geometry will not be deformed as it is transformed", GH_ParamAccess.item, false);
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // In order to pass the tabled data, I have to make the field before Read is called
      MorphComponent.EnsureRigidInputData(reader, 5);
      return base.Read(reader);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager PM)
    {
      PM.AddGeometryParameter("Geometry", "G", "Morphed geometry", GH_ParamAccess.item);
    }

    protected override void BeforeSolveInstance()
    {
      // Index 4 must stay the Angle input; reordering inputs silently breaks the degree setting.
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
      var fromPlane = Plane.WorldXY;
      Surface surface = null;
      Point3d uv = Point3d.Unset;
      double angle = 0.0;
      bool rigidValue = false;

      // retrieve values
      if (!DA.GetData(0, ref geometry)) { return; }
      if (!DA.GetData(1, ref fromPlane)) { return; }
      if (!DA.GetData(2, ref surface)) { return; }
      if (!DA.GetData(3, ref uv)) { return; }
      if (!DA.GetData(4, ref angle)) { return; }
      if (!DA.GetData(5, ref rigidValue)) { return; }

      // convert angle in degrees to radians
      if (_useDegrees)
        angle = RhinoMath.ToRadians(angle);

      // define the morph
      var morph = new SplopSpaceMorph(fromPlane, surface, new Point2d(uv), 1.0, angle);
      // Full morphing with no quick preview is set on every morph component for the final result.
      morph.PreserveStructure = false;
      morph.QuickPreview = false;

      // call the helper method to delegate the transformation
      geometry = SolveInstanceHelper(morph, geometry, rigidValue);

      // output the morphed geometry
      DA.SetData(0, geometry);
    }

    protected override Bitmap Icon
    {
      get { return XformComponents.Properties.Resources.SplopMorph_24x24; }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{FF4E6CCD-47BA-4C8C-8287-2A1F2CB1FA5E}"); }
    }
  }
}
