/*
 * Morphs one geometry item from a base surface onto a target surface, each aligned at a U,V
 * parameter given as a point whose X and Y are read as U and V. SolveInstance gathers the inputs,
 * builds a SporphSpaceMorph and passes it with the Rigid flag to the shared SolveInstanceHelper.
 * That helper either deforms a duplicate or moves it as one piece by the morph of a plane at its
 * bounding box center.
 */
using System;
using System.Drawing;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry.Morphs;

namespace SquishyXMorphs
{
  /// <summary>
  /// Morph object from a surface to a surface
  /// </summary>
  public class Sporph : MorphComponent
  {
    public Sporph()
      : base("Sporph", "Sporph", "Deforms an object from a source surface to a target surface")
    {
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager PM)
    {
      PM.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
      PM.AddSurfaceParameter("Base", "S0", "Base surface", GH_ParamAccess.item);
      PM.AddPointParameter("Parameter", "P0", "U,V parameter on base surface used for orienting.", GH_ParamAccess.item);
      PM.AddSurfaceParameter("Target", "S1", "Target surface", GH_ParamAccess.item);
      PM.AddPointParameter("Parameter", "P1", "U,V parameter on target surface used for orienting.", GH_ParamAccess.item);
      PM.AddBooleanParameter("Rigid", "R", "Geometry will not be deformed as it is transformed", GH_ParamAccess.item, false);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager PM)
    {
      PM.AddGeometryParameter("Geometry", "G", "Morphed geometry", GH_ParamAccess.item);
    }

    /// <summary>
    /// Files saved before the Rigid input existed lack its chunk at index 5; EnsureRigidInputData
    /// adds one holding false before the base reader runs, so such files still load with Rigid off.
    /// </summary>
    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // In order to use parameter data, I have to create it before Read is called
      MorphComponent.EnsureRigidInputData(reader, 5);
      return base.Read(reader);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // declare variables for all the input parameters
      IGH_GeometricGoo geometry = null;
      Surface baseSurface = null;
      Surface targetSurface = null;
      Point3d fromUV = Point3d.Unset;
      Point3d toUV = Point3d.Unset;
      bool rigidValue = false;

      // retrieve values
      if (!DA.GetData(0, ref geometry)) { return; }
      // Any input that fails to arrive ends the solve, leaving the output empty.
      if (!DA.GetData(1, ref baseSurface)) { return; }
      if (!DA.GetData(2, ref fromUV)) { return; }
      if (!DA.GetData(3, ref targetSurface)) { return; }
      if (!DA.GetData(4, ref toUV)) { return; }
      if (!DA.GetData(5, ref rigidValue)) { return; }

      // Unset or otherwise invalid U,V points stop the solve before a morph is built; only X and Y
      // are passed on below, Z is dropped.
      if (!fromUV.IsValid) { return; }
      if (!toUV.IsValid) { return; }

      // define the morph from the inputs
      var morph = new SporphSpaceMorph(baseSurface, targetSurface, new Point2d(fromUV), new Point2d(toUV));
      morph.PreserveStructure = false;
      morph.QuickPreview = false;

      // call the helper method to delegate the transformation
      geometry = SolveInstanceHelper(morph, geometry, rigidValue);

      // output the morphed geometry
      DA.SetData(0, geometry);
    }

    protected override Bitmap Icon
    {
      get { return XformComponents.Properties.Resources.Sporph_24x24; }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{9CACAD37-B09F-4B54-B2B1-1CCDC2E3FFEA}"); }
    }
  }
}
