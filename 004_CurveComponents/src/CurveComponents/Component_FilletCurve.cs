using System;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
    /// <summary>
    /// Rounds a curve at one corner: the G1 discontinuity, or the seam of a closed curve, whose
    /// parameter lies nearest the input t.
    /// </summary>
    public class Component_FilletCurve : GH_Component
    {
        public Component_FilletCurve()
          : base("Fillet", "Fillet", "Fillet a curve at a parameter.", "Curve", "Util")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Use the pManager object to register your input parameters.
            // You can often supply default values when creating parameters.
            // All parameters must have the correct access type. If you want 
            // to import lists or trees of values, modify the ParamAccess flag.
            pManager.AddCurveParameter("Curve", "C", "Curve to fillet", GH_ParamAccess.item);
            pManager.AddNumberParameter("Parameter", "t", "Curve parameter for fillet", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius", "R", "Radius of fillet", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Use the pManager object to register your output parameters.
            // Output parameters do not have default values, but they too must have the correct access type.
            pManager.AddCurveParameter("Curve", "C", "Filleted curve", GH_ParamAccess.item);
            pManager.AddNumberParameter("Parameter", "t", "Parameter where the fillet eventually occured", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // First, we need to retrieve all data from the input parameters.
            // We'll start by declaring variables and assigning them starting values.
            Curve crv = null;
            double t = double.NaN;
            double r = double.NaN;

            // Then we need to access the input parameters individually. 
            // When data cannot be extracted from a parameter, we should abort this method.
            if (!DA.GetData<Curve>(0, ref crv))
              return;
            if (!DA.GetData<double>(1, ref t))
              return;
            if (!DA.GetData<double>(2, ref r))
              return;

            // A zero radius means no fillet, so the input curve is passed through unchanged
            // without a warning.
            if (r == 0.0)
            {
              DA.SetData(0, crv);
              return;
            }

            if (r < 0.0)
            {
              DA.SetData(0, crv);
              AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Radius must be larger than or equal to zero");
              return;
            }

            double tval = t;
            // Out-of-domain parameters are rejected rather than clamped; the input curve is still
            // output so downstream data stays aligned.
            if (tval < crv.Domain.Min)
            {
              DA.SetData(0, crv);
              AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Parameter is too low");
              return;
            }

            if (tval > crv.Domain.Max)
            {
              DA.SetData(0, crv);
              AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Parameter is too high");
              return;
            }

            // tmin stays at t when no corner is found, so a smooth curve is filleted at the given
            // parameter itself.
            double tmin = tval;
            double tdist = double.MaxValue; 
            double t0 = crv.Domain.Min;
            double t1 = crv.Domain.Max;
            if (crv.IsClosed)
            {
                //if a closed curve has a sharp corner at its seam, the start of the curve is a fillet candidate
                Vector3d vec = crv.TangentAtStart;
                // Only a seam whose end tangents are not parallel counts; the distance to it is
                // measured from whichever end of the domain is closer to t.
                if (vec.IsParallelTo(crv.TangentAtEnd) != 1)
                {
                    tmin = t0;
                    tdist = Math.Min(Math.Abs(t - t0), Math.Abs(t - t1));
                }
            }
            double t2Fillet;
            while(true)
            {
                Curve crv1 = crv;
                Continuity discontinuity = Continuity.G1_continuous;
                double t2 = t0;
                Interval domain = crv.Domain;
                // The search stops just short of the domain end so the end point of a closed curve
                // is not reported as a discontinuity.
                double max = domain.Max - 1E-09;
                // GetNextDiscontinuity returns false when no further kink exists; the t1 <= t0
                // check also ends the loop if the search stops advancing.
                if (!crv1.GetNextDiscontinuity(discontinuity, t2, max, out t1) || t1 <= t0) {
                    break;
                }
                // An exact hit on a corner wins at once, with no need to scan the remaining
                // corners.
                if (t == t1)
                {
                    tmin = t1;
                    break;
                }
                // Worked example: kinks at 2 and 5 with t = 4 give distances 2 and 1, so tmin
                // becomes 5.
                double distance = Math.Abs(t - t1);
                if (distance < tdist)
                {
                    tdist = distance;
                    tmin = t1;
                }
                t0 = t1;
            }
            // The chosen parameter is output before the fillet is attempted, so it is reported
            // even when the fillet fails.
            DA.SetData(1, tmin);

            // A corner at either domain end can only be the seam of a closed curve, so the curve
            // is filleted against itself across its start and end.
            if (tmin == crv.Domain.Min || tmin == crv.Domain.Max)
            {
                Interval domain = crv.Domain;
                double t0Base = domain.Min;
                domain = crv.Domain;
                double t1Base = domain.Max;
                Plane filletPlane;
                if (!Curve.GetFilletPoints(crv, crv, r, t0Base, t1Base, out t1, out t2Fillet, out filletPlane))
                {
                    DA.SetData(0, crv);
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Fillet failed");
                    return;
                }

                // GetFilletPoints may return the two points in either order; Trim needs the lower
                // parameter first.
                if (t2Fillet < t1)
                {
                    double swap = t1;
                    t1 = t2Fillet;
                    t2Fillet = swap;
                }
                // The kept piece runs between the fillet points, and the arc starts at its end
                // tangent and closes back to its start.
                Curve curve1 = crv.Trim(t1, t2Fillet);
                Arc arc = new Arc(curve1.PointAtEnd, curve1.TangentAtEnd, curve1.PointAtStart);
                Curve[] curveArray1 = Curve.JoinCurves(new Curve[]
                {
                  curve1,
                  new ArcCurve(arc)
                }, GH_Component.DocumentTolerance());
                if (curveArray1 == null)
                {
                    DA.SetData(0, crv);
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Fillet join failed");
                    return;
                }

                // More than one piece means the arc did not meet both ends within document
                // tolerance, so the fillet is treated as failed.
                if (curveArray1.Length > 1)
                {
                    DA.SetData(0, crv);
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Fillet join failed");
                    return;
                }

                DA.SetData(0, curveArray1[0]);
            }
            else
            {
                // The curve is split at the corner so the fillet is computed between the two
                // pieces that meet there.
                Curve curve1 = crv.Trim(crv.Domain.Min, tmin);
                Curve curve2 = crv.Trim(tmin, crv.Domain.Max);
                Interval domain = curve1.Domain;
                double t0Base = domain.Max;
                domain = curve2.Domain;
                double t1Base = domain.Min;
                Plane filletPlane;
                if (!Curve.GetFilletPoints(curve1, curve2, r, t0Base, t1Base, out t1, out t2Fillet, out filletPlane))
                {
                    DA.SetData(0, crv);
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Fillet failed");
                    return;
                }

                // Trimming to the fillet points cuts away the sharp corner; the arc then bridges
                // the gap, tangent to the first piece.
                curve1 = curve1.Trim(curve1.Domain.Min, t1);
                curve2 = curve2.Trim(t2Fillet, curve2.Domain.Max);
                Arc arc = new Arc(curve1.PointAtEnd, curve1.TangentAtEnd, curve2.PointAtStart);
                Curve[] curveArray1 = Curve.JoinCurves(new Curve[]
                {
                  curve1,
                  new ArcCurve(arc),
                  curve2
                }, GH_Component.DocumentTolerance());
                if (curveArray1 == null)
                {
                    DA.SetData(0, crv);
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Fillet join failed");
                    return;
                }

                if (curveArray1.Length > 1)
                {
                    DA.SetData(0, crv);
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Fillet join failed");
                    return;
                }
                DA.SetData(0, curveArray1[0]);
            }
        }

        public override Grasshopper.Kernel.GH_Exposure Exposure
        {
          get
          {
            return Grasshopper.Kernel.GH_Exposure.secondary | GH_Exposure.obscure;
          }
        }
        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.FilletCurve_24x24;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it.
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
          get { return new Guid("{C92CDFC8-3DF8-4c4e-ABC1-EDE092A0AA8A}"); }
        }
    }
}
