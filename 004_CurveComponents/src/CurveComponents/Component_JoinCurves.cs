/*
 * Joins a list of curves end to end within the document tolerance, optionally keeping each input's
 * direction. It returns the joined curves together with any that could not be joined. Null entries
 * are skipped, and a single curve is passed through without calling the join.
 */
using System;
using System.Collections.Generic;

using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;


namespace CurveComponents
{
    /// <summary>
    /// Join as many Curves as possible
    /// </summary>
    public class Component_JoinCurves :
      GH_Component
    {
        public Component_JoinCurves() : base("Join Curves", "Join",
          "Join as many curves as possible",
          "Curve", "Util")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Curves to join", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Preserve", "P", "Preserve direction of input curves", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Joined curves and individual curves that could not be joined.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool preserve = false;
            // The Preserve flag is read before the curve list; if it cannot be read, nothing is
            // output.
            if (!DA.GetData(1, ref preserve)) { return; }

            List<GH_Curve> crvs = new List<GH_Curve>();
            if (!DA.GetDataList(0, crvs)) { return; }

            List<Curve> rcrvs = new List<Curve>();
            // The curves are read as GH_Curve goo so that null list entries can be filtered out
            // before the plain curves are collected.
            foreach (GH_Curve c in crvs)
            {
                if (c != null) { rcrvs.Add(c.Value); }
            }

            if (rcrvs.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Insufficient curves for join operation");
                return;
            }
            // One curve cannot be joined with anything, so it is output unchanged.
            if (rcrvs.Count == 1)
            {
                DA.SetDataList(0, rcrvs);
                return;
            }

            Curve[] joined = Curve.JoinCurves(rcrvs, DocumentTolerance(), preserve);
            // A null result adds an error, but the output list is still set from that result.
            if (joined == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve joining failed."); }

            DA.SetDataList(0, joined);
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{8073A420-6BEC-49e3-9B18-367F6FD76AC3}");
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.JoinCurves_24x24;
            }
        }
    }
}
