/*
 * Lays copies of one geometry item on a grid whose steps come from the edges of a rectangle,
 * outputting each copy and its translation. The edge from corner 0 to corner 1 gives the X step,
 * and the side from corner 0 to corner 3 gives the Y step. Negative counts flip the matching step,
 * so the grid grows the other way. Items are produced row by row. Without geometry, the geometry
 * list holds nulls aligned with the transforms.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using Rhino.Geometry;

namespace MassXForms
{
    public class Component_ArrayRectangular : GH_Component
    {
        public Component_ArrayRectangular()
          : base("Rectangular Array", "ArrRec",
              "Create a rectangular array of geometry.",
              "Transform", "Array")
        {
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
            // The default cell is 10 by 5 on the world XY plane, which gives steps of (10,0,0) and
            // (0,5,0).
            pManager.AddRectangleParameter("Cell", "C", "Rectangular array cell", GH_ParamAccess.item, new Rectangle3d(Plane.WorldXY, 10, 5));
            pManager.AddIntegerParameter("X Count", "X", "Number of elements in the array x-direction.", GH_ParamAccess.item, 6);
            pManager.AddIntegerParameter("Y Count", "Y", "Number of elements in the array y-direction.", GH_ParamAccess.item, 3);

            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Arrayed geometry", GH_ParamAccess.list);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geom = null;
            DA.GetData(0, ref geom);

            Rectangle3d arrayRect = Rectangle3d.Unset;
            if (!DA.GetData(1, ref arrayRect)) return;
            if (!arrayRect.IsValid) return;

            int X = 0;
            if (!DA.GetData(2, ref X)) return;

            int Y = 0;
            if (!DA.GetData(3, ref Y)) return;

            // A zero count in either direction would make an empty grid, so the solve ends here
            // without setting either output.
            if (X == 0 || Y == 0)
                return;

            List<GH_Transform> transforms = new List<GH_Transform>();
            List<IGH_GeometricGoo> geometry = new List<IGH_GeometricGoo>();

            // Only the rectangle's edge vectors are used. Where the rectangle sits does not shift
            // the array, since the first element gets a zero translation.
            Vector3d x_dir = arrayRect.Corner(1) - arrayRect.Corner(0);
            Vector3d y_dir = arrayRect.Corner(3) - arrayRect.Corner(0);

            // Example: X = -2 turns x_dir (10,0,0) into (-10,0,0) and X into 2, so the columns sit
            // at 0 and -10.
            if (X < 0)
            {
                x_dir.Reverse();
                X = -X;
            }

            if (Y < 0)
            {
                y_dir.Reverse();
                Y = -Y;
            }

            // The outer loop walks rows along y_dir and the inner loop walks columns along x_dir,
            // so item (row i, column j) lands at index i*X + j. With the default 6 by 3 grid there
            // are 18 items; item 7 is row 1, column 1, moved by (10,5,0).
            for(int i = 0; i < Y; i++)
            {
                for(int j = 0; j < X; j++)
                {
                    ITransform translation = new Translation(i*y_dir + j*x_dir);

                    transforms.Add(new GH_Transform(translation));

                    // With no geometry, a null keeps the geometry list index-aligned with the
                    // transform list.
                    if (geom != null)
                    {
                        var geo = geom.DuplicateGeometry();
                        geo = geo.Transform(translation.ToMatrix());

                        geometry.Add(geo);
                    }
                    else
                        geometry.Add(null);
                }
            }

            DA.SetDataList(0, geometry);
            DA.SetDataList(1, transforms);
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{E521F7C8-92F4-481C-888B-EEA109E3D6E9}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return XformComponents.Properties.Resources.RectangularArray_24x24; }
        }
    }
}
