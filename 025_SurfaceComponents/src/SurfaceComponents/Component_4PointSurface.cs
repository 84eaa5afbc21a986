/*
 * Grasshopper component that makes one surface from three or four corner points. Corners A, B and
 * C are required and D is optional. With a valid D, a ruled surface is lofted between the line A→B
 * and the line D→C. Otherwise a triangular Brep is built from A, B and C at the document
 * tolerance. If any required corner is missing or invalid, nothing is written to the output.
 */
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;
using System.Drawing;


namespace SurfaceComponents.SurfaceComponents
{
    public class Component_4PointSurface : GH_Component
    {
        protected override Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.SrfCorners_24x24;
            }
        }

        public Component_4PointSurface() : base("4Point Surface", "Srf4Pt", "Create a surface connecting three or four corner points.", "Surface", "Freeform")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Corner A", "A", "First corner", GH_ParamAccess.item);
            pManager.AddPointParameter("Corner B", "B", "Second corner", GH_ParamAccess.item);
            pManager.AddPointParameter("Corner C", "C", "Third corner", GH_ParamAccess.item);
            pManager.AddPointParameter("Corner D", "D", "Optional fourth corner", GH_ParamAccess.item);
            // Index 3 is corner D. Making it optional lets the solver still run when only three
            // corners are connected.
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Resulting surface", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess iData)
        {
            var cornerA = Point3d.Unset;
            var cornerB = Point3d.Unset;
            var cornerC = Point3d.Unset;
            var cornerD = Point3d.Unset;
            // The && chain stops at the first corner it cannot read, so the output stays empty
            // unless A, B and C all arrive.
            if (iData.GetData(0, ref cornerA) && iData.GetData(1, ref cornerB) && iData.GetData(2, ref cornerC))
            {
                // The return value is not checked. An unconnected D keeps Point3d.Unset, which
                // fails IsValid below and so selects the triangle branch.
                iData.GetData(3, ref cornerD);
                if (cornerA.IsValid && cornerB.IsValid && cornerC.IsValid)
                {
                    if (cornerD.IsValid)
                    {
                        var crv1 = new LineCurve(cornerA, cornerB);
                        // The second rail runs D→C so that it points the same way as A→B. For a
                        // square A(0,0), B(1,0), C(1,1), D(0,1), both rails run along +X and the
                        // ruled surface is flat rather than twisted.
                        var crv2 = new LineCurve(cornerD, cornerC);
                        var srf = NurbsSurface.CreateRuledSurface(crv1, crv2);

                        iData.SetData(0, srf);
                    }
                    else
                    {
                        var srf = Brep.CreateFromCornerPoints(cornerA, cornerB, cornerC, DocumentTolerance());
                        iData.SetData(0, srf);
                    }
                }
            }
        }

        public override Grasshopper.Kernel.GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {   
                return new Guid("{C77A8B3B-C569-4d81-9B59-1C27299A1C45}");
            }
        }
    }
}
