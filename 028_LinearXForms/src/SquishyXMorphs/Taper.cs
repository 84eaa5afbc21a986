/*
 * Tapers one geometry item toward or away from a finite axis line, going from radius R0 at the
 * axis start to R1 at its end. Flat and Infinite go straight to TaperSpaceMorph, and the Rigid
 * flag decides in the shared SolveInstanceHelper whether the geometry is deformed or only moved as
 * a whole. Each input is read in declaration order, and any missing one ends the solve with no
 * output.
 */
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
  /// Deform geometry toward or away from a finite axis.
  /// </summary>
  public class Taper : MorphComponent
  {
    public Taper()
      : base("Taper", "Taper", "Deforms objects toward or away from an axis")
    { }

    protected override void RegisterInputParams(GH_InputParamManager PM)
    {
      PM.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
      // Axis and both radii have no default, so they must be connected or set before the component
      // produces anything.
      PM.AddLineParameter("Axis", "X", "Taper axis", GH_ParamAccess.item);
      PM.AddNumberParameter("Start", "R0", "Radius at start of taper axis", GH_ParamAccess.item);
      PM.AddNumberParameter("End", "R1", "Radius at end of taper axis", GH_ParamAccess.item);
      PM.AddBooleanParameter("Flat", "F", "If true, then a one-directional, one-dimensional taper is created.", GH_ParamAccess.item, false);
      PM.AddBooleanParameter("Infinite", "I", "If true, the deformation happens throughout the geometry, even if the axis is shorter. If false, the deformation takes place only the length of the axis.", GH_ParamAccess.item, false);
      PM.AddBooleanParameter("Rigid", "R", "Geometry will not be deformed as it is transformed", GH_ParamAccess.item, false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager PM)
    {
      PM.AddGeometryParameter("Geometry", "G", "Morphed geometry", GH_ParamAccess.item);
    }

    /// <summary>
    /// Rigid sits at index 6 here, after Flat and Infinite; older files without it get a false
    /// Rigid chunk inserted before the base read.
    /// </summary>
    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // In order to pass the tabled data, I have to make the field before Read is called
      EnsureRigidInputData(reader, 6);
      return base.Read(reader);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // declare variables for all the input parameters
      IGH_GeometricGoo geometry = null;
      // These unset values are overwritten by GetData; if a read fails the method returns before
      // they can reach the morph.
      var axis = Line.Unset;
      double r0 = RhinoMath.UnsetValue;
      double r1 = RhinoMath.UnsetValue;
      bool flat = false;
      bool infinite = false;
      bool rigidValue = false;

      // retrieve values
      if (!DA.GetData(0, ref geometry)) { return; }
      if (!DA.GetData(1, ref axis)) { return; }
      if (!DA.GetData(2, ref r0)) { return; }
      if (!DA.GetData(3, ref r1)) { return; }
      if (!DA.GetData(4, ref flat)) { return; }
      if (!DA.GetData(5, ref infinite)) { return; }
      if (!DA.GetData(6, ref rigidValue)) { return; }

      // define the morph
      var morph = new TaperSpaceMorph(axis.From, axis.To, r0, r1, flat, infinite);
      // Both flags are set before the morph is handed to the helper, which works on a duplicate so
      // the input geometry is left unchanged.
      morph.PreserveStructure = false;
      morph.QuickPreview = false;

      // call the helper method to delegate the transformation
      geometry = SolveInstanceHelper(morph, geometry, rigidValue);

      // output the morphed geometry
      DA.SetData(0, geometry);
    }

    protected override Bitmap Icon
    {
      get { return XformComponents.Properties.Resources.TaperMorph_24x24; }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{AD0EE51E-C86F-4668-8DE5-B55B850F6001}"); }
    }
  }
}
