/*
 * Changes an incoming arc's radius and angle domain when those optional inputs are supplied, and
 * outputs the result. Only the base arc is required. The other two reads are unchecked, so their
 * starting values (NaN and Interval.Unset) survive when nothing is connected. SolveInstance tests
 * those values to decide which changes to apply.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace CurveComponents
{
  public class Component_Arc2 : GH_Component, IGH_InitCodeAware
  {
    public Component_Arc2()
      : base("Modified Arc", "ModArc", "Create an arc based on another arc.", "Curve", "Primitive")
    { }

    // Support Python script generation of Curve Records
    public void SetInitCode(string code)
    {
      // Index 1 is the optional radius input.
      base.AssignInitCodeToInputParameter(1, code);
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddArcParameter("Arc", "A", "Base arc", GH_ParamAccess.item);
      pManager.AddNumberParameter("Radius", "R", "Optional new radius", GH_ParamAccess.item);
      pManager.AddIntervalParameter("Angle", "A", "Optional new angle domain", GH_ParamAccess.item);
      // Both edits are optional, so an arc can pass through with one property changed or with
      // none.
      pManager[1].Optional = true;
      pManager[2].Optional = true;
    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddArcParameter("Arc", "A", "Modified arc", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Arc arc = Arc.Unset;
      double r = double.NaN;
      Interval angleRad = Interval.Unset;
      if (!DA.GetData(0, ref arc)) return;
      DA.GetData(1, ref r);
      DA.GetData(2, ref angleRad);

      // Modify radius if it is set
      if (Rhino.RhinoMath.IsValidDouble(r))
      {
        if( r <= 0 )
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Arc radius should be bigger than zero");
        // Setting Radius keeps the arc's plane, so the center stays where it was.
        arc.Radius = r;
      }
      if( angleRad.IsValid )
      {
        // A singleton interval such as (1, 1) spans no angle, which is why an error message is
        // added.
        if (angleRad.IsSingleton)
          AddRuntimeMessage( GH_RuntimeMessageLevel.Error, "Arc angle domain should not be singular");
        arc.AngleDomain = angleRad;
      }

      DA.SetData(0, arc);
    }

    public override GH_Exposure Exposure { get { return GH_Exposure.tertiary | GH_Exposure.obscure; } }

    public override Guid ComponentGuid { get { return new Guid("{9D8DEC9C-3FD1-481c-9C3D-75EA5E15EB1A}"); } }
    protected override System.Drawing.Bitmap Icon
    {
      get { return Properties.Resources.AdjustArc_24x24; }
    }

    /// <summary>
    /// Only defers to the base preview drawing.
    /// </summary>
    public override void DrawViewportWires(IGH_PreviewArgs args)
    {
      base.DrawViewportWires(args);
    }

  }
}
