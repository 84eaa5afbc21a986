/*
 * Finds which item in a list of geometry lies nearest to a curve, and returns the pair of closest
 * points and that item's index in the input list. Inputs are first split into point objects and
 * other geometry, each keeping its original index. The other geometry is searched in one batch
 * call, then each point is tested against the best distance found so far. Null entries,
 * unconvertible types and meshes stop the solution with an error.
 */
using CurveComponents.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AnalysisComponents
{
    public class Component_CurveNearestObject : GH_Component
    {
        public Component_CurveNearestObject()
          : base
          (
            "Curve Nearest Object",
            "CrvNear",
            "Find the object nearest to a curve.",
            "Curve",
            "Analysis"
          ) {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) {
            pManager.AddCurveParameter("Curve", "C", "Curve to search from", GH_ParamAccess.item);
            pManager.AddGeometryParameter("Geometry", "G", "Shapes to search", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) {
            pManager.AddPointParameter("Point A", "A", "Point on curve closest to nearest shape", GH_ParamAccess.item);
            pManager.AddPointParameter("Point B", "B", "Point on nearest shape closest to curve", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Index", "I", "Index of nearest shape", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            Curve crv = null;
            List<IGH_GeometricGoo> geo = new List<IGH_GeometricGoo>();

            if (!DA.GetData(0, ref crv)) return;
            if (!DA.GetDataList(1, geo)) return;
            // raw and indices stay parallel, so indices[k] is the input position of raw[k]; points
            // and pointIndices pair up the same way. For input [point, brep, curve] this gives
            // pointIndices [0] and indices [1, 2].
            List<GeometryBase> raw = new List<GeometryBase>(geo.Count);
            List<int> indices = new List<int>(geo.Count);

            List<Point3d> points = new List<Point3d>(geo.Count);
            List<int> pointIndices = new List<int>(geo.Count);

            for (int i = 0; i < geo.Count; i++) {
                var item = geo[i];
                if (item == null) {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "This component does not support lists with null entries");
                    return;
                }
                var tmp = Grasshopper.Kernel.GH_Convert.ToGeometryBase(item);
                if (tmp == null) {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"This type of geometry is not supported ({item.TypeName})");
                    return;
                }
                if (tmp is Mesh) {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Meshes aren't supported yet, sorry.");
                    return;
                }
                // Point objects go to a separate list because they are tested one at a time with a
                // curve-to-point search further down.
                if(tmp is Rhino.Geometry.Point pt) {
                    points.Add(pt.Location);
                    pointIndices.Add(i);
                } else {
                    indices.Add(i);
                    raw.Add(tmp);
                }
            }

            // Reached only when the input list held no items, since every non-null entry either
            // lands in one of the two lists or has already ended the solution.
            if (points.Count + raw.Count == 0) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No valid objects remained after filtering.");
                return;
            }
            var nearestMeshIdx = -1;

            var ptOnCrv = Point3d.Origin;
            // When raw is empty the batch search is skipped, and the distance between these
            // starting values is about 1.7e24, so any point tested later wins.
            var ptOnMesh = new Point3d(1e24, 1e24, 1e24);

            if (raw.Count > 0) {
                if (crv.ClosestPoints(raw, out ptOnCrv, out ptOnMesh, out nearestMeshIdx)) {
                    // The returned index refers to raw, so it is mapped back to the position in
                    // the input list; for example, raw index 1 with indices [1, 2] becomes 2.
                    nearestMeshIdx = indices[nearestMeshIdx];
                } else {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Curve nearest shape operation failed.");
                }
            }
            var distMesh = ptOnCrv.DistanceTo(ptOnMesh);

            for(int i = 0; i < points.Count; i++) {
                // distMesh is passed as the maximum search distance, so only points closer than
                // the current best are resolved; ties keep the earlier winner because the
                // comparison is strict.
                if(crv.ClosestPoint(points[i], out var t, distMesh)) {
                    var ptOnCrv2 = crv.PointAt(t);
                    var dist = ptOnCrv2.DistanceTo(points[i]);

                    if (dist < distMesh) {
                        distMesh = dist;

                        ptOnCrv = ptOnCrv2;
                        ptOnMesh = points[i];
                        nearestMeshIdx = pointIndices[i];
                    }
                }
            }
            

            // Still -1 when neither search produced a candidate.
            if (nearestMeshIdx == -1) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,"Nearest point search didn't find any approximate pairs.");
                return;
            }

            DA.SetData(0, ptOnCrv);
            DA.SetData(1, ptOnMesh);
            DA.SetData(2, nearestMeshIdx);
            
        }

        public override GH_Exposure Exposure {
            get { return GH_Exposure.secondary | GH_Exposure.obscure; }
        }

        public override Guid ComponentGuid {
            get { return new Guid("{748F214A-BC64-4556-9DA5-4FA59A30C5C7}"); }
        }

        protected override System.Drawing.Bitmap Icon {
            get { return Resources.CurveCO_24x24; }
        }
    }
}
