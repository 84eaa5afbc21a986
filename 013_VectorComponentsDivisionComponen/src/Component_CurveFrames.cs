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
    /// Component that generates a number of equally spaced curve frames.
    /// </summary>
    public class Component_CurveFrames : GH_Component, IGH_InitCodeAware
    {
        /// <summary>
        /// Initializes a new instance of the Component_CurveFrames class.
        /// </summary>
        public Component_CurveFrames() : base("Curve Frames", "Frames", "Generate a number of equally spaced curve frames.", "Curve", "Division")
        {
        }


        public void SetInitCode(string code)
        {
            // Routes an init code into input 1, the frame count.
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
            pManager.AddPlaneParameter("Frames", "F", "Curve frames", GH_ParamAccess.list);
            pManager.AddNumberParameter("Parameters", "t", "Parameter values at division points", GH_ParamAccess.list);
        }


        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            int count = -1;

            if (DA.GetData(0, ref crv) && DA.GetData(1, ref count))
            {
                // A count of zero or less produces no output at all.
                if (count > 0)
                {
                    // Do the division

                    var t = crv.DivideByCount(count, true);
                    if (t is object)
                    {
                        var fl = new List<Plane>();
                        var pl = new List<double>();

                        foreach (var ti in t)
                        {
                            // FrameAt fails where curvature is zero, such as on straight parts; a
                            // frame is then built from the tangent instead so every division point
                            // still gets one.
                            if (crv.FrameAt(ti, out var frame))
                            {
                                fl.Add(frame);
                                pl.Add(ti);
                            }
                            else
                            {
                                var tan = crv.TangentAt(ti);
                                var ax = new Vector3d(0, 0, 1);
                                // A tangent parallel or antiparallel to world Z uses world X
                                // instead, so the cross product below is not zero.
                                if (tan.IsParallelTo(ax) != 0)
                                    ax = new Vector3d(1, 0, 0);
                                // The cross product gives a vector perpendicular to the tangent,
                                // used as the plane's second axis.
                                ax = Vector3d.CrossProduct(tan, ax);
                                ax.Unitize();
                                var plane = new Plane(crv.PointAt(ti), tan, ax);
                                fl.Add(plane);
                                pl.Add(ti);
                            }
                        }

                        DA.SetDataList(0, fl);
                        DA.SetDataList(1, pl);
                    }
                }
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary | GH_Exposure.obscure;
            }
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.CurveFrames_24x24;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{0E94542A-2E46-4793-9F98-2200B06B28F4}");
            }
        }
    }
}
