/*
 * Projects one point along a direction onto a list of geometry and returns the nearest hit and its
 * list index. SolveInstance first unions the bounding boxes of all non-null items to size a
 * projection segment long enough to reach past them. Each item is then tested with
 * Component_IsovistRay.LineObstacleIntersect against that fixed segment. The closest intersection
 * by distance from the point is kept, and each unsupported geometry type is warned about once.
 */
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace TriangulationComponents
{
    public class Component_ProjectPoint : GH_Component
    {
        public Component_ProjectPoint()
            : base("Project Point", "Project", "Project a point onto a collection of shapes", "Vector", "Point")
        {
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.ProjectPoint_24x24;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary | GH_Exposure.obscure;
            }
        }

        public override System.Guid ComponentGuid
        {
            get
            {
                return new System.Guid("{5184B8CB-B71E-4def-A590-CD2C9BC58906}");
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Point to project", GH_ParamAccess.item);
            // The direction defaults to world -Z, which projects straight down.
            pManager.AddVectorParameter("Direction", "D", "Projection direction", GH_ParamAccess.item, -Vector3d.ZAxis);
            pManager.AddGeometryParameter("Geometry", "G", "Geometry to project onto", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Projected point", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Index", "I", "Index of object that was projected onto", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d projectionPoint = Point3d.Unset;
            Vector3d projectionDir = Vector3d.Unset;
            List<IGH_GeometricGoo> geometry = new List<IGH_GeometricGoo>();

            if (DA.GetData(0, ref projectionPoint) && DA.GetData(1, ref projectionDir) && DA.GetDataList(2, geometry))
            {
                // From here on we assume all user inputs are valid and we do our work.
                if (!projectionPoint.IsValid || !projectionDir.IsValid)
                {
                    // An invalid point or direction ends the solve without a message or output.
                    return;
                }
                if (projectionDir.IsZero)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Projection direction vector must not be zero-length");
                    return;
                }

                int geoCount = 0;
                BoundingBox boundingBox = BoundingBox.Empty;

                // Null items are skipped both here and in the intersection loop, so they never
                // affect the box or the hits.
                foreach (IGH_GeometricGoo Goo in geometry)
                {
                    if (Goo != null)
                    {
                        geoCount += 1;
                        boundingBox.Union(Goo.Boundingbox);
                    }
                }

                if (geoCount == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply at least some geometry");
                }

                projectionDir.Unitize();

                // The segment is sized to 1.1 times the distance to the box's furthest point; a
                // point at (0,0,10) and a box from (0,0,0) to (1,1,1) give a furthest corner at
                // about 10.1 and a length of about 11.1.
                Point3d boxPoint = boundingBox.FurthestPoint(projectionPoint);
                projectionDir *= 1.1 * projectionPoint.DistanceTo(boxPoint);

                // This overload builds the line from a start point and a span vector, so the end
                // is projectionPoint + projectionDir.
                Line projection = new Line(projectionPoint, projectionDir);

                int hitIndex = -1;
                // Starting at MaxValue means the first intersection is always accepted.
                double hitDistance = double.MaxValue;
                Point3d hitPoint = projectionPoint;
                Point3d candidatePoint = default(Point3d);

                List<string> errors = new List<string>();

                for (int i = 0; i <= geometry.Count - 1; i++)
                {
                    if (geometry[i] == null)
                    {
                        continue;
                    }

                    switch (Component_IsovistRay.LineObstacleIntersect(projection, geometry[i], ref candidatePoint))
                    {
                        case Component_IsovistRay.LineObstacleResult.NullObstacle:
                            continue;
                        case Component_IsovistRay.LineObstacleResult.NoResult:
                            continue;
                        case Component_IsovistRay.LineObstacleResult.Intersection:
                            double distance = projectionPoint.DistanceTo(candidatePoint);
                            // A strict less-than keeps the earlier index when two hits are equally
                            // far, and skips NaN distances.
                            if (!(distance < hitDistance))
                            {
                                continue;
                            }
                            hitIndex = i;
                            hitPoint = candidatePoint;
                            hitDistance = distance;
                            continue;
                        case Component_IsovistRay.LineObstacleResult.UnhandledType:
                            // Unsupported types break out of the switch and fall through to the
                            // warning code below.
                            break;
                    }

                    // Messages are compared by text, so several items of the same unsupported type
                    // produce a single warning.
                    string err = string.Format("Geometry of type {0} is not supported", geometry[i].TypeName);
                    if (!errors.Contains(err))
                    {
                        errors.Add(err);
                    }
                }

                foreach (string err in errors)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, err);
                }

                if (hitIndex == -1)
                {
                    // With no hit, the point output gets null and the index output gets -1.
                    DA.SetData(0, null);
                    DA.SetData(1, hitIndex);
                    return;
                }
                DA.SetData(0, hitPoint);
                DA.SetData(1, hitIndex);
            }
        }
    }
}
