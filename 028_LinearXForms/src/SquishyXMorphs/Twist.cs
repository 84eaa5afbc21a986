using System;
using System.Drawing;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.Geometry.Morphs;

namespace SquishyXMorphs
{
  /// <summary>
  /// Twist geometry around a finite axis.
  /// </summary>
  public class Twist : MorphComponent
  {
    /// <summary>
    /// Set before each solve from the angle parameter's degree setting, so the value reaching
    /// SolveInstance can be turned into radians.
    /// </summary>
    private bool _useDegrees;
    /// <summary>
    /// Twists geometry around a finite axis by the given total angle.
    /// </summary>
    public Twist()
      : base("Twist", "Twist", "Deforms objects by twisting them around an axis.")
    { }

    protected override void RegisterInputParams(GH_InputParamManager PM)
    {
      PM.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
      PM.AddLineParameter("Axis", "X", "Twist axis", GH_ParamAccess.item);
      // The default is a quarter turn, PI/2 radians.
      PM.AddAngleParameter("Angle", "A", "Twist angle in radians", GH_ParamAccess.item, Math.PI / 2);
      PM.AddBooleanParameter("Infinite", "I", "If true, the deformation is constant throughout the object, even if the axis is shorter than the object.", GH_ParamAccess.item, false);
      PM.AddBooleanParameter("Rigid", "R", "Geometry will not be deformed as it is transformed", GH_ParamAccess.item, false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager PM)
    {
      PM.AddGeometryParameter("Geometry", "G", "Morphed geometry", GH_ParamAccess.item);
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // In order to pass the tabled data, I have to make the field before Read is called
      EnsureRigidInputData(reader, 4);
      return base.Read(reader);
    }

    protected override void BeforeSolveInstance()
    {
      // Index 2 must stay the Angle input for the degree setting to be read.
      var angParam = Params.Input[2] as Param_Number; // index of angle input
      if (angParam != null)
      {
        _useDegrees = angParam.UseDegrees;
      }
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // declare variables for all the input parameters
      IGH_GeometricGoo geometry = null;
      var axis = Line.Unset;
      double angle = 0.0;
      bool infinite = false;
      bool rigidValue = false;

      // retrieve values
      if (!DA.GetData(0, ref geometry)) { return; }
      if (!DA.GetData(1, ref axis)) { return; }
      if (!DA.GetData(2, ref angle)) { return; }
      if (!DA.GetData(3, ref infinite)) { return; }
      if (!DA.GetData(4, ref rigidValue)) { return; }

      // convert angle in degrees to radians
      if (_useDegrees)
        angle = RhinoMath.ToRadians(angle);

      // define the morph
      var morph = new TwistSpaceMorph();
      morph.TwistAxis = axis;
      morph.TwistAngleRadians = angle;
      morph.InfiniteTwist = infinite;
      morph.PreserveStructure = false;
      morph.QuickPreview = false;

      // call the helper method to delegate the transformation
      geometry = SolveInstanceHelper(morph, geometry, rigidValue);

      // output the morphed geometry
      DA.SetData(0, geometry);
    }

    protected override Bitmap Icon
    {
      get { return XformComponents.Properties.Resources.TwistMorph_24x24; }
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.secondary; }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{9509CB30-D24F-4F55-A5AC-BF0B12A06CFA}"); }
    }
  }
}
