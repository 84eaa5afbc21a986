/*
 * Casts a fan of rays in a plane from its origin out to a radius and records where each ray first
 * meets an obstacle. Both classes validate the plane, count and radius, then spread the rays
 * evenly over a full turn. They shorten each ray whenever an obstacle cuts it, so the reported
 * point is the nearest hit along that ray. Component_Isovist_OBSOLETE accepts only curves,
 * intersects them directly and outputs hit flags. Component_Isovist accepts any geometry, hands
 * each test to Component_IsovistRay.LineObstacleIntersect and outputs the index of the obstacle
 * that was hit.
 */
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace TriangulationComponents
{
    /// <summary>
    /// Hidden exposure keeps this curve-only variant off the toolbar, while its GUID still lets
    /// saved definitions resolve it.
    /// </summary>
    [System.Obsolete]
    public class Component_Isovist_OBSOLETE : GH_Component
    {
        public Component_Isovist_OBSOLETE()
            : base("IsoVist", "IVist", "Compute an isovist sampling at a location", "Intersect", "Mathematical")
        {
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.Isovist_24x24;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override System.Guid ComponentGuid
        {
            get
            {
                return new System.Guid("{C08AC8F7-CF90-4cdb-9862-2BA66B8408EF}");
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane", "P", "Sampling plane and origin", GH_ParamAccess.item);
            // Count defaults to 10 rays and Radius to 100 units when the inputs are left
            // unconnected.
            pManager.AddIntegerParameter("Count", "N", "Sample count", GH_ParamAccess.item, 10);
            pManager.AddNumberParameter("Radius", "R", "Sample radius", GH_ParamAccess.item, 100);
            pManager.AddCurveParameter("Obstacles", "O", "Obstacle outlines", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Intersection points of the sample rays with the obstacles", GH_ParamAccess.list);
            pManager.AddNumberParameter("Distance", "D", "List of intersection distances", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Hits", "H", "List of ray|obstacle hit flags", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane isovist_plane = Plane.Unset;
            int sample_count = 0;
            double sample_radius = 0;
            List<Curve> obstacles = new List<Curve>();

            // If any of the four inputs cannot be read, nothing is output for this iteration.
            if (DA.GetData(0, ref isovist_plane) && DA.GetData(1, ref sample_count) && DA.GetData(2, ref sample_radius) && DA.GetDataList(3, obstacles))
            {
                // From here on we assume all user inputs are valid and we do our work.
                if (!isovist_plane.IsValid)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sampling plane is invalid");
                    return;
                }
                // Zero or negative counts are rejected here; a count of zero would otherwise
                // divide by zero in the angle formula.
                if (sample_count <= 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sample count must be one or higher");
                    return;
                }
                if (sample_radius <= 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sample radius must be larger than zero");
                    return;
                }

                // Remove any null references
                for (int i = obstacles.Count - 1; i >= 0; i--)
                {
                    // The loop walks backwards so that RemoveAt shifting later items down never
                    // skips an unvisited entry.
                    if (obstacles[i] == null)
                    {
                        obstacles.RemoveAt(i);
                    }
                }

                double tolerance = DocumentTolerance();
                List<Point3d> hit_points = new List<Point3d>();
                List<double> hit_distances = new List<double>();
                List<bool> hit_flags = new List<bool>();

                for (int i = 0; i <= sample_count - 1; i++)
                {
                    // i / sample_count stays below 1, so the full circle is covered without
                    // repeating 2π; with 4 samples the angles are 0, π/2, π and 3π/2.
                    double Theta = 2.0 * System.Math.PI * ((double)i / (double)sample_count);

                    double xPrime = sample_radius * System.Math.Cos(Theta);
                    double yPrime = sample_radius * System.Math.Sin(Theta);
                    // PointAt maps plane-local x and y to world space, so with radius 100 and θ =
                    // 0 the endpoint lies 100 units along the plane's x axis.
                    Point3d rayEndPoint = isovist_plane.PointAt(xPrime, yPrime);

                    Line rayLine = new Line(isovist_plane.Origin, rayEndPoint);

                    // Without any hit, the sample reports the full-radius endpoint, so its
                    // distance equals the radius.
                    Point3d hitPoint = rayEndPoint;
                    bool hit = false;

                    foreach (Curve obstacle in obstacles)
                    {
                        // A new LineCurve is built from the current, possibly shortened, rayLine
                        // for each obstacle, so a later obstacle can only register inside the part
                        // already known to be clear.
                        Curve rayCurve = new LineCurve(rayLine);
                        // The intersection tolerance is the document tolerance and the overlap
                        // tolerance is twice that.
                        Rhino.Geometry.Intersect.CurveIntersections cis = Rhino.Geometry.Intersect.Intersection.CurveCurve(rayCurve, obstacle, tolerance, 2.0 * tolerance);

                        if (cis != null && cis.Count != 0)
                        {
                            hitPoint = rayCurve.PointAt(cis[0].ParameterA);
                            hit = true;
                            // Moving the ray end to the hit shrinks the segment tested against the
                            // remaining obstacles, so the last hit kept is the nearest one found.
                            rayLine.To = hitPoint;
                        }
                    }

                    hit_points.Add(hitPoint);
                    // The distance is measured from the plane origin, so it equals the radius when
                    // nothing was hit.
                    hit_distances.Add(isovist_plane.Origin.DistanceTo(hitPoint));
                    hit_flags.Add(hit);
                }

                DA.SetDataList(0, hit_points);
                DA.SetDataList(1, hit_distances);
                DA.SetDataList(2, hit_flags);
            }
        }
    }


    /// <summary>
    /// Same ray fan as the curve-only version, but obstacles can be any geometry and the output
    /// reports which obstacle index was hit.
    /// </summary>
    public class Component_Isovist : GH_Component
    {
        public Component_Isovist()
            : base("IsoVist", "IVist", "Compute an isovist sampling at a location", "Intersect", "Mathematical")
        {
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.Isovist_24x24;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // Tertiary | obscure places the component in the third panel section and marks it
                // obscure.
                return GH_Exposure.tertiary | GH_Exposure.obscure;
            }
        }

        public override System.Guid ComponentGuid
        {
            get
            {
                return new System.Guid("{CAB92254-1C79-4e5a-9972-0A4412B35C88}");
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane", "P", "Sampling plane and origin", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Count", "N", "Sample count", GH_ParamAccess.item, 10);
            pManager.AddNumberParameter("Radius", "R", "Sample radius", GH_ParamAccess.item, 100);
            // A geometry parameter lets curves, meshes and other types through; type handling is
            // left to LineObstacleIntersect.
            pManager.AddGeometryParameter("Obstacles", "O", "Obstacle outlines", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Intersection points of the sample rays with the obstacles", GH_ParamAccess.list);
            pManager.AddNumberParameter("Distance", "D", "List of intersection distances", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Index", "I", "List of obstacle indices for each hit, or -1 if no obstacle was hit", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane isovist_plane = Plane.Unset;
            int sample_count = 0;
            double sample_radius = 0;
            List<IGH_GeometricGoo> obstacles = new List<IGH_GeometricGoo>();

            if (DA.GetData(0, ref isovist_plane) && DA.GetData(1, ref sample_count) && DA.GetData(2, ref sample_radius) && DA.GetDataList(3, obstacles))
            {
                // From here on we assume all user inputs are valid and we do our work.
                if (!isovist_plane.IsValid)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sampling plane is invalid");
                    return;
                }
                if (sample_count <= 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sample count must be one or higher");
                    return;
                }
                if (sample_radius <= 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sample radius must be larger than zero");
                    return;
                }

                double tolerance = DocumentTolerance();
                List<Point3d> hit_points = new List<Point3d>();
                List<double> hit_distances = new List<double>();
                List<int> hit_indices = new List<int>();

                for (int i = 0; i <= sample_count - 1; i++)
                {
                    double theta = 2.0 * System.Math.PI * ((double)i / (double)sample_count);

                    double xPrime = sample_radius * System.Math.Cos(theta);
                    double yPrime = sample_radius * System.Math.Sin(theta);
                    Point3d rayEndPoint = isovist_plane.PointAt(xPrime, yPrime);

                    Line rayLine = new Line(isovist_plane.Origin, rayEndPoint);

                    // Stays -1 when no obstacle intersects this ray.
                    int hitIndex = -1;

                    for (int j = 0; j <= obstacles.Count - 1; j++)
                    {
                        var obstacle = obstacles[j];

                        // The point is seeded with the current ray end and passed by ref; it is
                        // only read back after an Intersection result.
                        var hitPoint = rayLine.To;
                        // NullObstacle and NoResult skip to the next obstacle, UnhandledType
                        // clears the entry and reports it, and Intersection leaves the switch to
                        // shorten the ray.
                        switch (Component_IsovistRay.LineObstacleIntersect(rayLine, obstacle, ref hitPoint))
                        {
                            case Component_IsovistRay.LineObstacleResult.NullObstacle:
                                continue;
                            case Component_IsovistRay.LineObstacleResult.NoResult:
                                continue;
                            case Component_IsovistRay.LineObstacleResult.UnhandledType:
                                // HACK: This is undefined behavior - it  modifies the input
                                // list while iterating it! It's also a side-effect of calling GetData.
                                // But this is the way the old version of the component worked.
                                obstacles[j] = null;
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Obstacle at index {0} is of an unknown type.", j));
                                continue;
                            case Component_IsovistRay.LineObstacleResult.Intersection:
                                // This break only leaves the switch, so execution continues to the
                                // shortening step below.
                                break;
                        }
                        // Because the ray shrinks at every hit, hitIndex ends as the last obstacle
                        // that still intersected the shrinking segment, which is the nearest one.
                        rayLine.To = hitPoint;
                        hitIndex = j;
                    }

                    // rayLine.To is either the nearest hit or the full-radius endpoint, so the
                    // three output lists stay aligned, with one entry per ray.
                    hit_points.Add(rayLine.To);
                    hit_distances.Add(isovist_plane.Origin.DistanceTo(rayLine.To));
                    hit_indices.Add(hitIndex);
                }

                DA.SetDataList(0, hit_points);
                DA.SetDataList(1, hit_distances);
                DA.SetDataList(2, hit_indices);
            }
        }
    }
}
