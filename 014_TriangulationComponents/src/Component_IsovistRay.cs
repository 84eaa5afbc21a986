/*
 * Casts one sampling ray of a given length and finds where it first meets an obstacle. Both
 * classes rebuild the input line so that it starts at the same point, keeps its direction and has
 * the sample radius as its length. They then shorten it at every obstacle hit, so the final end
 * point is the nearest hit. The obsolete class intersects curves directly and reports a hit flag.
 * Component_IsovistRay accepts any geometry through LineObstacleIntersect, reports the obstacle
 * index, and holds the LineObstacleResult enum that the isovist and projection components switch
 * on.
 */
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace TriangulationComponents
{
    /// <summary>
    /// Hidden, curve-only variant kept under its own GUID so saved definitions still find it.
    /// </summary>
    [System.Obsolete]
    public class Component_IsovistRay_OBSOLETE : GH_Component
    {
        public Component_IsovistRay_OBSOLETE()
            : base("IsoVist Ray", "IVRay", "Compute a single isovist sample at a location", "Intersect", "Mathematical")
        {
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.IsovistSample_24x24;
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
                return new System.Guid("{769F5B35-1780-4823-B593-118ECC3560E0}");
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddLineParameter("Sample", "S", "Sampling ray", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius", "R", "Sample radius", GH_ParamAccess.item, 100);
            pManager.AddCurveParameter("Obstacles", "O", "Obstacle outlines", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Intersection point of the sample ray with the obstacles", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", "Distance from ray start to intersection point", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Hit", "H", "Hit flag indicating whether the ray hit any of the obstacles", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Line sampleRay = Line.Unset;
            double sampleRadius = 0;
            List<Curve> obstacles = new List<Curve>();

            // If the line, radius or obstacle list cannot be read, the component produces no
            // output.
            if (DA.GetData(0, ref sampleRay) && DA.GetData(1, ref sampleRadius) && DA.GetDataList(2, obstacles))
            {
                // From here on we assume all user inputs are valid and we do our work.
                if (!sampleRay.IsValid)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sampling ray is invalid");
                    return;
                }
                if (sampleRadius <= 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sample radius must be larger than zero");
                    return;
                }

                // Remove any null references
                for (int i = obstacles.Count - 1; i >= 0; i--)
                {
                    // Removal runs from the end of the list so that shifting indices never skip an
                    // element.
                    if (obstacles[i] == null)
                    {
                        obstacles.RemoveAt(i);
                    }
                }

                double tolerance = DocumentTolerance();
                // The ray keeps its start point and direction and is resized to the radius; a line
                // from (0,0,0) to (2,0,0) with radius 10 becomes (0,0,0) to (10,0,0).
                sampleRay = new Line(sampleRay.From, sampleRay.From + (sampleRadius * sampleRay.UnitTangent));

                // With no hit, the reported point is the full-length ray end and the flag stays
                // false.
                Point3d hitPoint = sampleRay.To;
                bool hit = false;

                foreach (Curve obstacle in obstacles)
                {
                    // The curve is rebuilt from the current sampleRay for each obstacle, so later
                    // obstacles are tested only against the shortened, still-clear part of the
                    // ray.
                    Curve rayCurve = new LineCurve(sampleRay);
                    // The intersection tolerance is the document tolerance and the overlap
                    // tolerance is twice that.
                    Rhino.Geometry.Intersect.CurveIntersections cis = Rhino.Geometry.Intersect.Intersection.CurveCurve(rayCurve, obstacle, tolerance, 2.0 * tolerance);

                    if (cis != null && cis.Count != 0)
                    {
                        hitPoint = rayCurve.PointAt(cis[0].ParameterA);
                        hit = true;
                        // Pulling the ray end back to the hit makes the last recorded hit the
                        // nearest one across all obstacles.
                        sampleRay.To = hitPoint;
                    }
                }

                DA.SetData(0, hitPoint);
                // After shortening, Length is the distance from the ray start to the nearest hit,
                // or the full radius when nothing was hit.
                DA.SetData(1, sampleRay.Length);
                DA.SetData(2, hit);
            }
        }
    }

    public partial class Component_IsovistRay : GH_Component
    {
        /// <summary>
        /// LineObstacleIntersect and LineObstacleResult belong to this class and are also used by
        /// Component_Isovist and Component_ProjectPoint.
        /// </summary>
        public Component_IsovistRay()
            : base("IsoVist Ray", "IVRay", "Compute a single isovist sample at a location", "Intersect", "Mathematical")
        {
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.IsovistSample_24x24;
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
                return new System.Guid("{93D0DCBC-6207-4745-AAF7-FE57A880F959}");
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddLineParameter("Sample", "S", "Sampling ray", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius", "R", "Sample radius", GH_ParamAccess.item, 100);
            // A geometry parameter admits mixed obstacle types, and each one is classified by
            // LineObstacleIntersect.
            pManager.AddGeometryParameter("Obstacles", "O", "Obstacle outlines (curves, planes, meshes and breps are allowed)", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Intersection point of the sample ray with the obstacles", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", "Distance from ray start to intersection point", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Index", "I", "Obstacle index for hit, or -1 if no obstacle was hit", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Line sampleRay = Line.Unset;
            double sampleRadius = 0;
            List<IGH_GeometricGoo> obstacles = new List<IGH_GeometricGoo>();

            if (DA.GetData(0, ref sampleRay) && DA.GetData(1, ref sampleRadius) && DA.GetDataList(2, obstacles))
            {
                // From here on we assume all user inputs are valid and we do our work.
                if (!sampleRay.IsValid)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sampling ray is invalid");
                    return;
                }
                if (sampleRadius <= 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sample radius must be larger than zero");
                    return;
                }

                // The ray is resized to the sample radius along the direction of the input line,
                // so only the line's start and direction matter.
                sampleRay = new Line(sampleRay.From, sampleRay.From + (sampleRadius * sampleRay.UnitTangent));

                // Stays -1 if no obstacle yields an Intersection result.
                int hitIndex = -1;

                for (int i = 0; i <= obstacles.Count - 1; i++)
                {
                    var obstacle = obstacles[i];

                    // The point is seeded with the current ray end and passed by ref; it is only
                    // used when the result is Intersection.
                    var hitPoint = sampleRay.To;
                    // The four outcomes decide whether an obstacle is skipped, cleared and
                    // reported, or allowed to shorten the ray.
                    switch (LineObstacleIntersect(sampleRay, obstacle, ref hitPoint))
                    {
                        case LineObstacleResult.NullObstacle:
                            continue;
                        case LineObstacleResult.NoResult:
                            continue;
                        case LineObstacleResult.UnhandledType:
                            // HACK: This is undefined behavior - it  modifies the input
                            // list while iterating it! It's also a side-effect of calling GetData.
                            // But this is the way the old version of the component worked.
                            obstacles[i] = null;
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Obstacle at index {0} is of an unknown type.", i));
                            continue;
                        case LineObstacleResult.Intersection:
                            // This break exits only the switch, so control falls through to the
                            // shortening below.
                            break;
                    }
                    // Each accepted hit shortens the ray, so hitIndex ends at the last obstacle
                    // still cut by the shrinking segment, which is the nearest one.
                    sampleRay.To = hitPoint;
                    hitIndex = i;
                }

                // The end point, length and index are read from the shortened ray, so with no hit
                // they are the full-radius end, the radius and -1.
                DA.SetData(0, sampleRay.To);
                DA.SetData(1, sampleRay.Length);
                DA.SetData(2, hitIndex);
            }
        }

        /// <summary>
        /// The outcomes of a line-versus-obstacle test that callers switch on; the numbers are
        /// fixed explicitly.
        /// </summary>
        public enum LineObstacleResult
        {
            NullObstacle = 0,
            UnhandledType = 1,
            Intersection = 2,
            NoResult = 3
        }
    }
}
