/*
 * Computes three means of one number list: arithmetic, geometric and harmonic. The arithmetic mean
 * is set whenever the list is non-empty. The geometric and harmonic means are each skipped with a
 * warning when an input rules them out, and the harmonic check also returns from the method.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using MathComponents.My.Resources;

namespace MathComponents.OperatorComponents
{
    public class Component_Average_OBSOLETE : GH_Component
    {
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Input", "I", "Input values for mean calculation", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Arithmetic mean", "AM", "Arithmetic mean (average) of all input values", GH_ParamAccess.item);
            pManager.AddNumberParameter("Geometric mean", "GM", "Geometric mean of all input values", GH_ParamAccess.item);
            pManager.AddNumberParameter("Harmonic mean", "HM", "Harmonic mean of all input values", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var inputs = new List<GH_Number>();

            if (DA.GetDataList(0, inputs) && inputs.Count != 0)
            {
                // This output is set first, so a failure in the geometric or harmonic step still
                // leaves it in place.
                double AM = 0d;

                foreach (GH_Number num in inputs)
                {
                    AM += num.Value;
                }

                DA.SetData(0, AM / inputs.Count);

                // Natural logarithms are summed so the geometric mean becomes exp of their average
                // rather than a root of a product. Inputs 1, 2 and 4 give logs summing to ln 8,
                // and exp(ln 8 / 3) is 2.
                double GM = 0d;
                bool canSolveGM = true;
                foreach (GH_Number num in inputs)
                {
                    // The first zero or negative value stops this loop and leaves output 1 unset,
                    // but the harmonic step still runs afterwards.
                    if (num.Value <= 0d)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Geometric mean cannot be solved for sets containing zeroes or negatives.");
                        canSolveGM = false;
                        break;
                    }
                    else
                    {
                        GM += System.Math.Log(num.Value);
                    }
                }

                if (canSolveGM)
                {
                    DA.SetData(1, System.Math.Exp(GM / inputs.Count));
                }

                double HM = 0d;
                foreach (GH_Number num in inputs)
                {
                    // Any value below this tiny positive threshold, including zero and every
                    // negative, ends the method with a warning and leaves output 2 unset.
                    if (num.Value < 4.94e-321)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Harmonic mean cannot be solved for sets containing zeroes or negatives.");
                        return;
                    }
                    else
                    {
                        HM += 1d / num.Value;
                    }
                }

                // The result is the count divided by the sum of reciprocals: inputs 1, 2 and 4
                // give 3 / 1.75, about 1.714.
                DA.SetData(2, inputs.Count / HM);
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden keeps the component off the toolbar, while its id still lets existing
                // instances resolve.
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{0BB7682F-333C-4bb7-B6FE-91ED2C886100}");
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.Average_24x24;
            }
        }

        public Component_Average_OBSOLETE()
            : base("Mean", "Mean", "Solves statistical means and averages for a set of numbers", "Scalar", "Util")
        {
        }
    }
}
