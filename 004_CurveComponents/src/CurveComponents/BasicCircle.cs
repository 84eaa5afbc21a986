using System;
using System.Linq;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace CurveComponents
{
    /// <summary>
    /// Grasshopper node that outputs a circle from a base plane and a radius.
    /// </summary>
    public class Component_Circle : GH_Component, IGH_InitCodeAware
    {
        /// <summary>
        /// Initializes a new instance of the Component_Circle class.
        /// </summary>
        public Component_Circle()
          : base("Circle", "Cir", "Create a circle defined by base plane and radius.", "Curve", "Primitive")
        {
        }

        /// <summary>
        /// Init code typed on the canvas is assigned to input 1, the radius, so typing a number
        /// sets the radius.
        /// </summary>
        public void SetInitCode(string code)
        {
            this.AssignInitCodeToInputParameter(1, code);
        }
        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The plane defaults to world XY and the radius defaults to 1, so the node solves even
            // with nothing connected.
            pManager.AddPlaneParameter("Plane", "P", "Base plane of circle", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("Radius", "R", "Radius of circle", GH_ParamAccess.item, 1);

          }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
          pManager.AddCircleParameter("Circle", "C", "Resulting circle", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Start from Unset so that a failed or invalid read exits before any circle is built.
            Plane plane = Plane.Unset;
            if( !DA.GetData(0, ref plane) ) { return; }
            // An invalid plane ends the solve silently, with no output and no runtime message.
            if( !plane.IsValid ) { return; }

            // NaN is a sentinel: the IsValidDouble check below rejects it, as well as infinities
            // and Rhino's unset value.
            var radius = double.NaN;
            if( !DA.GetData(1, ref radius) ) { return; }
            if( !RhinoMath.IsValidDouble(radius) ) { return; }

            // The sign of the radius is dropped, so R = -2 gives the same circle as R = 2. A zero
            // radius is passed through unchanged.
            DA.SetData(0, new Circle(plane, Math.Abs(radius)));
        }

        /// <summary>
        /// Gets the exposure of this component in the toolbar.
        /// </summary>
        public override GH_Exposure Exposure
        {
            // The node sits in the secondary toolbar group.
            get { return GH_Exposure.secondary; }
        }
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Saved definitions refer to the node by this GUID, so changing it breaks files that
            // already use the node.
            get { return new Guid("{807B86E3-BE8D-4970-92B5-F8CDCB45B06B}"); }
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Circle_24x24;
    }

    /// <summary>
    /// Grasshopper node that outputs a circle from a centre point, a normal vector and a radius.
    /// </summary>
    public class Component_CircleCNR : GH_Component, IGH_InitCodeAware
    {
        /// <summary>
        /// Initializes a new instance of the Component_CircleCNR class.
        /// </summary>
        public Component_CircleCNR()
          : base("Circle CNR", "Circle", "Create a circle defined by center, normal and radius.", "Curve", "Primitive")
        {
        }

        public void SetInitCode(string code)
        {
            // Init code goes to input 2, the radius. Centre and normal cannot be set this way.
            AssignInitCodeToInputParameter(2, code);
        }
        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Center", "C", "Center point", GH_ParamAccess.item);
            // The normal defaults to world Z, so an unconnected normal gives a circle parallel to
            // world XY.
            pManager.AddVectorParameter("Normal", "N", "Normal vector of circle plane", GH_ParamAccess.item, Vector3d.ZAxis);
            pManager.AddNumberParameter("Radius", "R", "Radius of circle", GH_ParamAccess.item, 1);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCircleParameter("Circle", "C", "Resulting circle", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d center = Point3d.Unset;
            Vector3d normal = Vector3d.Unset;
            var radius = double.NaN;
            // All three inputs are read before any validity test. A missing input exits without a
            // message.
            if( !DA.GetData(0, ref center) ) { return; }
            if( !DA.GetData(1, ref normal) ) { return; }
            if( !DA.GetData(2, ref radius) ) { return; }

            if( !center.IsValid ) { return; }
            if( !normal.IsValid ) { return; }
            if( !RhinoMath.IsValidDouble(radius) ) { return; }

            // The plane's X and Y axes are derived from the normal, so only the normal direction
            // is fixed, not the start point on the circle.
            var plane = new Plane(center, normal);
            // The sign of the radius is dropped here too, so -3 gives a radius of 3.
            var circle = new Circle(plane, Math.Abs(radius));
            DA.SetData(0, circle);
        }

        /// <summary>
        /// Gets the exposure of this component in the toolbar.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary | GH_Exposure.obscure; }
        }
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{D114323A-E6EE-4164-946B-E4CA0CE15EFA}"); }
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.CircleCNR_24x24;
    }
}
