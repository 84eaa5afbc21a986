/*
 * Rotates a copy of the input geometry by an angle in radians about the axis running from a start
 * point to an end point. All four inputs must be supplied and the angle has no default. Start and
 * end points at the same spot raise a warning, because they give no axis direction. The axis
 * vector is the plain end-minus-start difference, pivoting at the start point, and only the
 * rotated geometry is output. The component reports no icon and is hidden from the toolbar, but it
 * can still be created through its Guid.
 */
using System;
using System.Data;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Serialization;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.Geometry;

namespace LinearXForms
{
    public class Component_RotateAxis_OBSOLETE : GH_Component
    {
        public Component_RotateAxis_OBSOLETE()
            : base("Rotate Axis [OBSOLETE]", "RotAx",
            "This component is obsolete. It has been replaced by another Rotate Axis component",
            "Transform", "Euclidean")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Geometry to move", GH_ParamAccess.item);
            // No default and no degree option; the value goes straight into the rotation as
            // radians.
            pManager.AddNumberParameter("Angle", "A", "Rotation angle in radians", GH_ParamAccess.item);
            pManager.AddPointParameter("Start", "S", "Start of axis", GH_ParamAccess.item, Point3d.Origin);
            // With the origin as the start default, the default axis points along world Z.
            pManager.AddPointParameter("End", "E", "End of axis", GH_ParamAccess.item, new Point3d(0, 0, 1));
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Translated geometry", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // get and prepare input
            IGH_GeometricGoo geometry = default(IGH_GeometricGoo);
            Point3d startPnt = Point3d.Unset;
            Point3d endPnt = Point3d.Unset;
            double rotation = double.NaN;
            if (!DA.GetData(0, ref geometry)) { return; }
            if (!DA.GetData(1, ref rotation)) { return; }
            if (!DA.GetData(2, ref startPnt)) { return; }
            if (!DA.GetData(3, ref endPnt)) { return; }
            // Only an exact zero distance is caught here; points a tiny distance apart pass this
            // check.
            if (startPnt.DistanceTo(endPnt) == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot rotate around zero-length axis");
                return;
            }

            // create transform
            Transform transform = Transform.Rotation(rotation, endPnt - startPnt, startPnt);

            // apply transform
            IGH_GeometricGoo geometry2 = geometry.DuplicateGeometry();
            // Rotates about endPnt - startPnt through startPnt. For example, the default points
            // with angle π/2 turn (1,0,0) into (0,1,0).
            geometry2 = geometry2.Transform(transform);
            DA.SetData(0, geometry2);
        }

        #region properties
        public override Guid ComponentGuid
        {
            get { return new Guid("{BEF50D22-E6B3-45fd-B7BE-1C501502186B}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            // A null bitmap, so the component is drawn without an icon.
            get { return null; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }
        #endregion
    }
}
