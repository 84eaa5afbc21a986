using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Collections;
using System.Drawing;
using VectorComponents.My;

namespace VectorComponents.DivisionComponents
{
    /// <summary>
    /// Division of a curve into segments with a preset length.
    /// </summary>
    public class Component_DivideCurveLength : GH_Component, IGH_InitCodeAware
    {
        /// <summary>
        /// Initializes a new instance of the Component_DivideCurveLength class.
        /// </summary>
        public Component_DivideCurveLength() : base("Divide Length", "DivLength", "Divide a curve into segments with a preset length", "Curve", "Division")
        {
        }


        public void SetInitCode(string code)
        {
            // Routes an init code into input 1, the segment length.
            AssignInitCodeToInputParameter(1, code);
        }


        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to divide", GH_ParamAccess.item);
            pManager.AddNumberParameter("Length", "L", "Length of segments", GH_ParamAccess.item);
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
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            double length = double.NaN;

            // NaN or infinite lengths end the solve silently, with no message.
            if (!(DA.GetData(0, ref crv) && DA.GetData(1, ref length) && RhinoMath.IsValidDouble(length)))
                return;

            double crv_length = crv.GetLength();
            double tolerance = 1e-8;

            // return no point if the input length is close to zero
            // compared to the curve's length.
            if (length < tolerance * crv_length)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Division length too small, operation aborted");
                return;
            }

            // Do the division

            double[] t = crv.DivideByLength(length, true);
            // When the length exceeds the curve or division fails, only the start parameter is
            // returned, so the output always has at least one point.
            if (t is null)
                t = new double[] { crv.Domain.T0 };
            var ptlist = new List<GH_Point>();
            var vectorlist = new List<GH_Vector>();
            var parameterList = new List<GH_Number>();

            for (int i = 0, loopTo = t.Length - 1; i <= loopTo; i++)
            {
                ptlist.Add(new GH_Point(crv.PointAt(t[i])));
                vectorlist.Add(new GH_Vector(crv.TangentAt(t[i])));
                parameterList.Add(new GH_Number(t[i]));
            }

            DA.SetDataList(0, ptlist);
            DA.SetDataList(1, vectorlist);
            DA.SetDataList(2, parameterList);
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary | GH_Exposure.obscure;
            }
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.DivideCurveLength_24x24;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{FDC466A9-D3B8-4056-852A-09DBA0F74ACA}");
            }
        }
    }
}
