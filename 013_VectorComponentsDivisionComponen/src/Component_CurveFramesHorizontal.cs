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
    /// Component that generates a number of equally spaced horizontal curve frames.
    /// </summary>
    public class Component_CurveFramesHorizontal : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Component_CurveFramesHorizontal class.
        /// </summary>
        public Component_CurveFramesHorizontal() : base("Horizontal Frames", "HFrames", "Generate a number of equally spaced, horizontally aligned curve frames.", "Curve", "Division")
        {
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
            pManager.AddPlaneParameter("Frames", "F", "Curvature frames", GH_ParamAccess.list);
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

            // Counts of zero or less, or missing inputs, leave the outputs unset.
            if (DA.GetData(0, ref crv) && DA.GetData(1, ref count) && count > 0)
            {
                {
                    // Do the division

                    var t = crv.DivideByCount(count, true);
                    var fl = new List<GH_Plane>();
                    var pl = new List<GH_Number>();
                    if (t is object)
                    {
                        foreach (var ti in t)
                        {
                            var tan = crv.TangentAt(ti);
                            // Dropping Z projects the tangent onto the world XY plane so every
                            // frame lies horizontal.
                            tan.Z = 0;
                            // A vertical tangent projects to zero and fails to unitize; that point
                            // is skipped, so frames and parameters may be fewer than the division
                            // points.
                            if (tan.Unitize())
                            {
                                // Z cross tangent turns the horizontal tangent 90 degrees in XY,
                                // giving a horizontal Y axis and a frame normal along world Z.
                                var curvature = Vector3d.CrossProduct(Vector3d.ZAxis, tan);
                                var frame = new Plane(crv.PointAt(ti), tan, curvature);
                                fl.Add(new GH_Plane(frame));
                                pl.Add(new GH_Number(ti));
                            }
                        }
                    }

                    DA.SetDataList(0, fl);
                    DA.SetDataList(1, pl);
                }
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.CurveFramesHorizontal_24x24;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{8D058945-CE47-4e7c-82AF-3269295D7890}");
            }
        }
    }
}
