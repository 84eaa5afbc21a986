/*
 * Divides a curve into Count segments with DivideByCount, ends included, and outputs the points,
 * tangents and parameters, optionally merging in the curve's C1 kinks. When Grasshopper solves in
 * parallel, the pre-solve pass reads the inputs and starts Compute on a task, and the second pass
 * collects its result. When no result is available, SolveInstance reads the inputs again and calls
 * Compute directly. Compute returns DivisionItem records, which are unpacked in list order into
 * three parallel outputs.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Collections;
using VectorComponents.My;

namespace VectorComponents.DivisionComponents
{
    /// <summary>
    /// Division of a curve into equal length segments.
    /// </summary>
    public class Component_DivideCurve : GH_TaskCapableComponent<System.Collections.Generic.List<Component_DivideCurve.DivisionItem>>, IGH_InitCodeAware
    {
        /// <summary>
        /// Initializes a new instance of the Component_DivideCurve class.
        /// </summary>
        public Component_DivideCurve() : base("Divide Curve", "Divide", "Divide a curve into equal length segments", "Curve", "Division")
        {
        }


        public void SetInitCode(string code)
        {
            AssignInitCodeToInputParameter(1, code);
        }


        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to divide", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Count", "N", "Number of segments", GH_ParamAccess.item, 10);
            pManager.AddBooleanParameter("Kinks", "K", "Split segments at kinks", GH_ParamAccess.item, false);
        }


        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Division points", GH_ParamAccess.list);
            pManager.AddVectorParameter("Tangents", "T", "Tangent vectors at division points", GH_ParamAccess.list);
            pManager.AddNumberParameter("Parameters", "t", "Parameter values at division points", GH_ParamAccess.list);
        }


        /// <summary>
        /// Use this class to store division items along with their point, tangent and parameter value.
        /// </summary>
        public class DivisionItem : IComparable<DivisionItem>
        {
            /// <summary>
            /// Point, tangent and parameter are kept together so that sorting by parameter keeps
            /// the three outputs aligned.
            /// </summary>
            public Point3d Point;
            public Vector3d Tangent;
            public double Parameter;

            public DivisionItem()
            {
            }


            public int CompareTo(DivisionItem other)
            {
                return Parameter.CompareTo(other.Parameter);
            }
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="crv">Curve to divide</param>
        /// <param name="count">Number of segments</param>
        /// <param name="split">Explicitly divide curve at kinks</param>
        private System.Collections.Generic.List<DivisionItem> Compute(Curve crv, int count, bool split)
        {
            // The capacity leaves room beyond the count for kink items. Math.Max keeps a negative
            // count from giving a negative capacity, which the List constructor rejects with an
            // exception.
            var divisionItems = new System.Collections.Generic.List<DivisionItem>(Math.Max(count, 0) + 10);

            // A null curve yields an empty list rather than null, so SolveInstance still writes
            // three empty outputs.
            if (crv is null)
            {
                return divisionItems;
            }

            // A negative count warns and a zero count is silent. In both cases the block below is
            // skipped and no division points are added, but kinks are still collected if Kinks is
            // set.
            if (count < 0)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The division count must be at least 0.");

            if (count > 0)
            {

                double[] t;

                Point3d[] points = null;
                // includeEnds is true, so the curve's start and end are among the results; points
                // is filled in step with t, one point per parameter.
                t = crv.DivideByCount(count, true, out points);

                if (t is null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve division failed to return any points.");
                }
                else
                {
                    for (int i = 0, loopTo = t.Length - 1; i <= loopTo; i++)
                    {
                        double div = t[i];
                        var item = new DivisionItem() { Parameter = div, Point = points[i], Tangent = crv.TangentAt(div) };
                        divisionItems.Add(item);
                    }
                }

            }

            if (split == true)
            {
                double t;
                // t0 is the start of the remaining search interval; after each kink it moves up to
                // that kink so the next call finds the following one.
                double t0 = crv.Domain[0];
                double t1 = crv.Domain[1];
                t = t0;

                // Each call looks between t0 and t1 for the next place where the curve is not C1
                // continuous; the loop ends once none is found.
                while (crv.GetNextDiscontinuity(Continuity.C1_continuous, t0, t1, out t))
                {
                    // ensure that we do not duplicate points at start/end
                    if (Math.Abs(t - t1) < 10000d * double.Epsilon)
                        break;
                    var item = new DivisionItem() { Parameter = t, Point = crv.PointAt(t), Tangent = crv.TangentAt(t) };
                    divisionItems.Add(item);
                    t0 = t;
                }

                // Sorting by Parameter puts the appended kink items in their place among the
                // division items; the sort and the duplicate removal run only when Kinks is set.
                divisionItems.Sort();

                // remove duplicates
                for (int i = divisionItems.Count - 1; i >= 1; i -= 1)
                {
                    // Walking backwards lets RemoveAt drop the later of two items less than 1e-12
                    // apart without skipping an index; a kink at 0.5 that matches a division
                    // parameter at 0.5 leaves one item.
                    if (Math.Abs(divisionItems[i].Parameter - divisionItems[i - 1].Parameter) < 1e-12)
                        divisionItems.RemoveAt(i);
                }
            }


            return divisionItems;
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Pre-solve pass: the inputs are read and Compute starts on a thread-pool task with
            // the component's cancel token.
            if (InPreSolve)
            {
                Curve crv = null;
                int count = -1;
                bool split = false;
                Task<System.Collections.Generic.List<DivisionItem>> task = null;
                if (DA.GetData(0, ref crv) && DA.GetData(1, ref count) && DA.GetData(2, ref split))
                {
                    task = Task.Run(() => Compute(crv, count, split), CancelToken);
                }

                // An entry is added on every pre-solve iteration, null when an input was missing,
                // so the task list stays in step with the iterations.
                TaskList.Add(task);
                return;
            }

            System.Collections.Generic.List<DivisionItem> divisionItems = null;

            // False means no task result exists for this iteration, for example when not solving
            // in parallel, so Compute runs here on this thread.
            if (!GetSolveResults(DA, out divisionItems))
            {

                Curve crv = null;
                int count = -1;
                bool split = false;
                if (!DA.GetData(0, ref crv) || !DA.GetData(1, ref count) || !DA.GetData(2, ref split))
                {
                    return;
                }

                divisionItems = Compute(crv, count, split);
            }

            if (divisionItems is object)
            {
                int itemCount = divisionItems.Count;
                var ptlist = new List<GH_Point>(itemCount);
                var vectorlist = new List<GH_Vector>(itemCount);
                var parameterList = new List<GH_Number>(itemCount);

                // Index i in Points, Tangents and Parameters always describes the same division
                // item.
                foreach (var item in divisionItems)
                {
                    ptlist.Add(new GH_Point(item.Point));
                    vectorlist.Add(new GH_Vector(item.Tangent));
                    parameterList.Add(new GH_Number(item.Parameter));
                }

                DA.SetDataList(0, ptlist);
                DA.SetDataList(1, vectorlist);
                DA.SetDataList(2, parameterList);
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.DivideCurve_24x24;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{2162E72E-72FC-4bf8-9459-D4D82FA8AA14}");
            }
        }
    }
}
