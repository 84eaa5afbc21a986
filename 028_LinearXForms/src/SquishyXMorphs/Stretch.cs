using System;
using System.Drawing;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry.Morphs;

namespace SquishyXMorphs
{
  /// <summary>
  /// Stretch geometry along a finite axis.
  /// </summary>
  public class Stretch : MorphComponent
  {
    /// <summary>
    /// Stretches geometry along a finite axis so that its length becomes the given length.
    /// </summary>
    public Stretch()
      : base("Stretch", "Stretch", "Deforms objects by stretching them along a finite axis.")
    { }

    protected override void RegisterInputParams(GH_InputParamManager PM)
    {
      PM.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
      // The default axis runs from the origin to (10,10,0), about 14.14 long; the default length
      // of 20 therefore lengthens it.
      PM.AddLineParameter("Axis", "X", "Stretch axis", GH_ParamAccess.item, new Line(0, 0, 0, 10, 10, 0));
      PM.AddNumberParameter("Length", "L", "Length of new stretch axis.", GH_ParamAccess.item, 20);
      PM.AddBooleanParameter("Rigid", "R", "Geometry will not be deformed as it is transformed", GH_ParamAccess.item, false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager PM)
    {
      PM.AddGeometryParameter("Geometry", "G", "Morphed geometry", GH_ParamAccess.item);
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // In order to pass the tabled data, I have to make the field before Read is called
      EnsureRigidInputData(reader, 3);
      return base.Read(reader);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // declare variables for all the input parameters
      IGH_GeometricGoo geometry = null;
      var axis = Line.Unset;
      double newLength = RhinoMath.UnsetValue;
      bool rigidValue = false;

      // retrieve values
      if (!DA.GetData(0, ref geometry)) { return; }
      if (!DA.GetData(1, ref axis)) { return; }
      if (!DA.GetData(2, ref newLength)) { return; }
      if (!DA.GetData(3, ref rigidValue)) { return; }

      // define tha morph
      var morph = new StretchSpaceMorph(axis.From, axis.To, newLength);
      morph.PreserveStructure = false;
      morph.QuickPreview = false;

      // call the helper method to delegate the transformation
      geometry = SolveInstanceHelper(morph, geometry, rigidValue);

      // output the geometry
      DA.SetData(0, geometry);
    }

    protected override Bitmap Icon
    {
      get { return XformComponents.Properties.Resources.StretchMorph_24x24; }
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.secondary; }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{2A27F87C-61C5-47C2-A0B7-7863F31A3594}"); }
    }
  }
}
