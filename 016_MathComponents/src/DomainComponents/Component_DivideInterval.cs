using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace MathComponents.DomainComponents
{
    /// <summary>
    /// Divides a domain into a number of equal-length segments.
    /// </summary>
    public class Component_DivideInterval : GH_Component
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Component_DivideInterval"/> class.
        /// </summary>
        public Component_DivideInterval()
          : base("Divide Domain", "Div", "Divide a domain into equal segments.", "Maths", "Domain")
        {
        }
        #endregion
        /// <summary>
        /// Registers the input param for the <see cref="Component_DivideInterval"/> component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // With the default unit domain and 10 segments, the ends fall on multiples of 0.1.
            pManager.AddIntervalParameter("Domain", "I", "Base domain", GH_ParamAccess.item, new Interval(0.0, 1.0));
            pManager.AddIntegerParameter("Count", "C", "Number of segments", GH_ParamAccess.item, 10);
        }
        /// <summary>
        /// Registers the output parameters for the <see cref="Component_DivideInterval"/> component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntervalParameter("Segments", "S", "Division segments", GH_ParamAccess.list);
        }
        /// <summary>
        /// Defines the solution to be computed whenever the solver recomputes a new solution for
        /// <see cref="Component_DivideInterval"/> component.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Interval I = default(Interval);
            int N = 0;

            if (!(DA.GetData(0, ref I) && DA.GetData(1, ref N))) { return; }
            // A count below 1 leaves the output empty instead of raising a runtime message.
            if (!I.IsValid || N < 1) { return; }

            int num_segs = N;
            List<GH_Interval> segments = new List<GH_Interval>();
            // Fractions run from (i-1)/N to i/N. For a domain of 0 to 8 and N of 4, this yields
            // 0-2, 2-4, 4-6 and 6-8.
            for (int i = 1; i <= num_segs; i++)
            {
                // Each end is computed from its own fraction instead of adding a step, so rounding
                // does not build up. The end of one segment is the same double as the start of the
                // next.
                double a = (double)(i - 1) / (double)num_segs;
                double b = (double)i / (double)num_segs;

                // ParameterAt follows the domain direction, so a reversed domain yields reversed
                // segments in descending order.
                double v0 = I.ParameterAt(a);
                double v1 = I.ParameterAt(b);

                segments.Add(new GH_Interval(new Interval(v0, v1)));
            }
            DA.SetDataList(0, segments);
        }
        /// <summary>
        /// Gets the exposure of the <see cref="Component_DivideInterval"/> component.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.secondary | GH_Exposure.obscure; } }
        /// <summary>
        /// Gets the <see cref="Bitmap"/> icon for the <see cref="Component_DivideInterval"/> component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon { get { return MathComponents.My.Resources.Resources.DivideInterval_24x24; } }
        /// <summary>
        /// Gets the unique ID for the <see cref="Component_DivideInterval"/> component.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{75EF4190-91A2-42d9-A245-32A7162B0384}"); } }
    }

    /// <summary>
    /// Represents a <see cref="GH_Component"/> class that divides a two-dimensional
    /// domain into equally sized segments.
    /// </summary>
    public class Component_Divide2DInterval : GH_Component
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Component_Divide2DInterval"/> class.
        /// </summary>
        public Component_Divide2DInterval()
          : base("Divide Domain²", "Divide", "Divides a two-dimensional domain into equal segments.", "Maths", "Domain")
        {
        }
        #endregion
        /// <summary>
        /// Registers the input param for the <see cref="Component_Divide2DInterval"/> component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddInterval2DParameter("Domain", "I", "Base domain", GH_ParamAccess.item);
            pManager.AddIntegerParameter("U Count", "U", "Number of segments in {u} direction", GH_ParamAccess.item, 10);
            pManager.AddIntegerParameter("V Count", "V", "Number of segments in {v} direction", GH_ParamAccess.item, 10);
        }
        /// <summary>
        /// Registers the output parameters for the <see cref="Component_Divide2DInterval"/> component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddInterval2DParameter("Segments", "S", "Individual segments", GH_ParamAccess.list);
        }
        /// <summary>
        /// Defines the solution to be computed whenever the solver recomputes a new solution for
        /// <see cref="Component_Divide2DInterval"/> component.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            UVInterval I = default(UVInterval);
            int N_U = -1;
            int N_V = -1;

            if (!(DA.GetData(0, ref I) && DA.GetData(1, ref N_U) && DA.GetData(2, ref N_V))) { return; }
            // A count below 1 in either direction leaves the output empty.
            if (!I.IsValid || N_U < 1 || N_V < 1) { return; }

            List<UVInterval> segments = new List<UVInterval>();

            // U is the outer loop and V the inner, so the list holds N_U times N_V cells with V
            // varying fastest. With 2 by 3, the item at index 3 is the second U strip paired with
            // the first V strip.
            for (int i = 1; i <= N_U; i++)
            {
                double ua = (double)(i - 1) / (double)N_U;
                double ub = (double)i / (double)N_U;
                // The U ends depend only on i, so they are computed once per strip rather than
                // once per cell.
                double u0 = I.U.ParameterAt(ua);
                double u1 = I.U.ParameterAt(ub);

                for (int j = 1; j <= N_V; j++)
                {
                    double va = (double)(j - 1) / (double)N_V;
                    double vb = (double)j / (double)N_V;
                    double v0 = I.V.ParameterAt(va);
                    double v1 = I.V.ParameterAt(vb);

                    segments.Add(new UVInterval(new Interval(u0, u1), new Interval(v0, v1)));
                }
            }

            DA.SetDataList(0, segments);
        }
        /// <summary>
        /// Gets the exposure of the <see cref="Component_Divide2DInterval"/> component.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary | GH_Exposure.obscure; } }
        /// <summary>
        /// Gets the <see cref="Bitmap"/> icon for the <see cref="Component_Divide2DInterval"/> component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon { get { return MathComponents.My.Resources.Resources.Divide2DInterval_24x24; } }
        /// <summary>
        /// Gets the unique ID for the <see cref="Component_Divide2DInterval"/> component.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{75AC008B-1BC2-4edd-B967-667D628B9D24}"); } }
    }
}
