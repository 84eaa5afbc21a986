/*
 * Reports a curve's parameter domain and can reparameterize the curve. When no interval arrives,
 * or the interval equals the current domain, the incoming curve passes through untouched;
 * otherwise a duplicate receives the new domain. On both paths the Domain output carries the
 * original domain, not the new one.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using CurveComponents.Properties;

namespace AnalysisComponents
{
    public class Component_CurveDomain : GH_Component
    {
        public Component_CurveDomain()
			: base("Curve Domain", "CrvDom", "Measure and set the curve domain", "Curve", "Analysis")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to measure/modify", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Domain", "D", "Optional domain, if omitted the curve will not be modified.", GH_ParamAccess.item);
			// Optional so the component still solves, and only measures, when D is disconnected.
			pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve with new domain.", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Domain", "D", "Domain of original curve.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
			// Get and validate
			GH_Curve val_cur = null;
			GH_Interval val_int = null;
			if(!DA.GetData(0, ref val_cur)) { return; }
			// A curve goo that holds no geometry produces no outputs.
			if(val_cur.Value == null) { return; }
			DA.GetData(1, ref val_int);

			// If no interval provided, or domain already equal, output original
			if(val_int == null || val_cur.Value.Domain == val_int.Value)
			{
				DA.SetData(0, val_cur);
				DA.SetData(1, val_cur.Value.Domain);
				return;
			}

			// Duplicate and assign new domain
			Curve c = val_cur.Value.DuplicateCurve();
			// Setting Domain changes a curve in place, so only the copy is reparameterized and the
			// input object is left as it was.
			c.Domain = val_int.Value;
			DA.SetData(0, new GH_Curve(c));
			// This is still the domain before reparameterizing: input on [0,1] with D = [0,10]
			// outputs the copy on [0,10] and the domain [0,1].
			DA.SetData(1, val_cur.Value.Domain);
        }

        public static readonly Guid _id = new Guid("{CCFD6BA8-ECB1-44DF-A47E-08126A653C51}");
        public override Guid ComponentGuid => _id;

		public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.obscure;
        protected override System.Drawing.Bitmap Icon => Resources.CurveDomain_24x24;
    }
}
