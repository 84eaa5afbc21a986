using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Collections;
using System.Drawing;
using VectorComponents.My;

namespace VectorComponents.DivisionComponents
{
    /// <summary>
    /// Division of a curve into segments with equal deviation.
    /// </summary>
    public class Component_DivideCurveDeviation : GH_Component, IGH_InitCodeAware
    {
        /// <summary>
        /// Initializes a new instance of the Component_DivideCurveDeviation class.
        /// </summary>
        public Component_DivideCurveDeviation() : base("Divide By Deviation", "DivideDev", "Divide a curve into segments with equal deviation", "Curve", "Division")
        {
        }


        public void SetInitCode(string code)
        {
            // Routes an init code into input 1, the segment count.
            AssignInitCodeToInputParameter(1, code);
        }


        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to divide", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Count", "N", "Number of segments", GH_ParamAccess.item, 10);
        }


        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Division points", GH_ParamAccess.list);
            pManager.AddVectorParameter("Tangents", "T", "Tangent vectors at division points", GH_ParamAccess.list);
            pManager.AddNumberParameter("Parameters", "t", "Parameter values at division points", GH_ParamAccess.list);
            pManager.AddNumberParameter("Deviation", "d", "Maximum deviation from segment to curve", GH_ParamAccess.list);
        }


        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            int count = -1;

            if (!(DA.GetData(0, ref crv) && DA.GetData(1, ref count)))
                return;

            // At least two segments are required; the code below also reads the last segment,
            // which needs a non-empty list.
            if (count < 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Count must be larger than one");
                return;
            }

            // Do the division

            double[] t = crv.DivideByCount(count, true);

            var segments = new List<Segment>(t.Length);
            // One segment is built between each pair of consecutive parameters, so N+1 parameters
            // give N segments.
            for (int i = 0, loopTo = t.Length - 2; i <= loopTo; i++)
                segments.Add(new Segment(crv, t[i], t[i + 1]));

            var points = new List<Point3d>();
            var vectors = new List<Vector3d>();
            var parameters = new List<double>();
            var distances = new List<double>();
            foreach (var segment in segments)
            {
                points.Add(segment.Point0);
                vectors.Add(crv.TangentAt(segment.Parameter0));
                parameters.Add(segment.Parameter0);
                distances.Add(segment.Distance);
            }

            // Each segment contributes only its start point, so the end of the last segment is
            // appended to close the list; deviations stay one shorter than points.
            points.Add(segments[segments.Count - 1].Point1);
            vectors.Add(crv.TangentAt(segments[segments.Count - 1].Parameter1));
            parameters.Add(segments[segments.Count - 1].Parameter1);
            DA.SetDataList(0, points);
            DA.SetDataList(1, vectors);
            DA.SetDataList(2, parameters);
            DA.SetDataList(3, distances);
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{6E9C0577-AE4A-4B21-8880-0EC3DAF3EB4D}");
            }
        }
        /// <summary>
        /// Holds one chord between two curve parameters and the largest distance between the curve
        /// and that chord.
        /// </summary>
        private class Segment
        {
            public readonly double Parameter0;
            public readonly double Parameter1;
            public readonly Point3d Point0;
            public readonly Point3d Point1;
            public readonly double Distance;

            public Segment(Curve @base, double parameter0, double parameter1)
            {
                Parameter0 = parameter0;
                Parameter1 = parameter1;
                Point0 = @base.PointAt(parameter0);
                Point1 = @base.PointAt(parameter1);
                var line = new LineCurve(Point0, Point1);
                double tolerance = 0.0001;
                // Only the part of the curve between the two parameters is compared to the chord.
                var span = @base.Trim(parameter0, parameter1) ?? @base;
                Curve.GetDistancesBetweenCurves(span, line, tolerance, out Distance, out _, out _, out _, out _, out _);
            }
        }
    }
}
