/*
 * Grasshopper component that fits one NURBS surface to a flat list of points read as a grid with U
 * Count points in one direction. The count in the other direction is derived from the list length,
 * and the degree in each direction is capped at 3. The points go to
 * NurbsSurface.CreateThroughPoints when Interpolate is true and to NurbsSurface.CreateFromPoints
 * otherwise. Invalid counts raise an error, and a null or invalid point aborts the fit with a
 * warning.
 */
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Collections;

namespace SurfaceComponents.SurfaceComponents
{

    public class Component_PointGridSurface : GH_Component
    {
        protected override Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.SrfPtGrid_24x24;
            }
        }

        public Component_PointGridSurface() : base("Surface From Points", "SrfGrid", "Create a nurbs surface from a grid of points.", "Surface", "Freeform")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Grid of points", GH_ParamAccess.list);
            // No default value is given, so U Count must be supplied or the solve exits without
            // output.
            pManager.AddIntegerParameter("U Count", "U", "Number of points in {u} direction", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Interpolate", "I", "Interpolate samples", GH_ParamAccess.item, false);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Resulting surface", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var ghpoints = new List<GH_Point>();
            var ucount = default(int);
            if (DA.GetDataList(0, ghpoints))
            {
                var interpolated = false;
                // Both reads must succeed. Interpolate falls back to its registered default of
                // false when nothing is connected.
                if (DA.GetData(1, ref ucount) && DA.GetData(2, ref interpolated))
                {
                    // At least two points per row are needed to give that direction a degree of
                    // one or more.
                    if (ucount < 2)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid UCount value. Count must be larger than 1.");
                    }
                    else
                    {
                        // The V count is the list length divided by U Count, rounded. For example,
                        // 12 points with U 4 give 3, while 13 points give 3.25, which rounds to 3
                        // and then fails the product check below.
                        var vcount = Convert.ToInt32(ghpoints.Count / (double)ucount);
                        if (checked(vcount * ucount) != ghpoints.Count)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The UCount value is not valid for this amount of points.");
                        }
                        else
                        {
                            // Each degree is one less than that direction's point count, capped at
                            // cubic. U Count 2 gives a linear direction, and 4 or more gives
                            // degree 3.
                            var udegree = Math.Min(3, checked(ucount - 1));
                            var vdegree = Math.Min(3, checked(vcount - 1));
                            var ptlist = new Point3dList();
                            int i = 0;
                            int loopTo = checked(ghpoints.Count - 1);
                            for (i = 0; i <= loopTo; i++)
                            {
                                GH_Point p = ghpoints[i];
                                // The first null or invalid point stops the whole fit and leaves
                                // the output unset.
                                if (p is null)
                                {
                                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "A point in the grid is null. Fitting operation aborted");
                                    return;
                                }

                                if (!p.IsValid)
                                {
                                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "A point in the grid failed to load. Fitting operation aborted");
                                    return;
                                }

                                ptlist.Add(p.Value);
                            }

                            NurbsSurface srf;
                            if (interpolated)
                            {
                                // The two false flags keep the surface open in both directions,
                                // and this fit passes through the points.
                                srf = NurbsSurface.CreateThroughPoints(ptlist, ucount, vcount, udegree, vdegree, false, false);
                            }
                            else
                            {
                                // Here the points act as control points, so in general the surface
                                // follows them without passing through them.
                                srf = NurbsSurface.CreateFromPoints(ptlist, ucount, vcount, udegree, vdegree);
                            }

                            // The error is added but SetData still runs, so a failed fit writes a
                            // null item.
                            if (srf is null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Surface could not be fitted");
                            }

                            DA.SetData(0, srf);
                        }
                    }
                }
            }
        }

        public override GH_Exposure Exposure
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
                return new Guid("{4B04A1E1-CDDF-405d-A7DB-335AAA940541}");
            }
        }
    }
}
