/*
 * Places points along a curve so that each lies at a straight-line distance D from the one before,
 * starting at the curve's start, and outputs their points, tangents and parameters. Each step
 * intersects the curve with a sphere of radius D centred on the last point and searches only the
 * part of the curve after that point. The walk stops when the remaining arc length is shorter than
 * D, when no hit is found, or when a step cannot advance. On a straight line of length 10 with D
 * 2.5, points land at lengths 0, 2.5, 5, 7.5 and 10. With D 3 they land at 0, 3, 6 and 9, and the
 * end is not added.
 */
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
    /// Division of a curve with a preset distance between points.
    /// </summary>
    public class Component_DivideCurveDistance : GH_Component, IGH_InitCodeAware
    {
        /// <summary>
        /// Initializes a new instance of the Component_DivideCurveDistance class.
        /// </summary>
        public Component_DivideCurveDistance() : base("Divide Distance", "DivDist", "Divide a curve with a preset distance between points", "Curve", "Division")
        {
        }


        public void SetInitCode(string code)
        {
            AssignInitCodeToInputParameter(1, code);
        }


        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to divide", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", "Distance between points", GH_ParamAccess.item);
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
        /// <param name="access">The access object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess access)
        {
            Curve crv = null;
            double distance = double.NaN;

            // Stops without output when an input is missing or RhinoMath.IsValidDouble rejects the
            // distance.
            if (!(access.GetData(0, ref crv) && access.GetData(1, ref distance) && RhinoMath.IsValidDouble(distance)))
                return;

            double tolerance = GH_Component.DocumentTolerance();
            // Distances below the document tolerance are rejected, and this also catches zero and
            // negative values.
            if (distance < tolerance)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Division distance too small");
                return;
            }

            {
                // searchDomain is a copy of the domain; raising its T0 after each hit shrinks the
                // search interval to the part of the curve not yet walked.
                var searchDomain = crv.Domain;
                var ptlist = new List<GH_Point>();
                var vectorlist = new List<GH_Vector>();
                var parameterList = new List<GH_Number>();

                // The curve's start is always the first output point; every later point comes from
                // a sphere step.
                var startPoint = new GH_Point(crv.PointAt(searchDomain.T0));
                var startTangent = new GH_Vector(crv.TangentAt(searchDomain.T0));
                var startParameter = new GH_Number(searchDomain.T0);
                ptlist.Add(startPoint);
                vectorlist.Add(startTangent);
                parameterList.Add(startParameter);

                // From here on, tolerance is the smaller of 1% of the document tolerance and 1e-7;
                // with a document tolerance of 0.01 it is min(0.0001, 1e-7) = 1e-7. It sets the
                // intersection accuracy and the 2 × tolerance slack in the end test and the loop
                // test.
                tolerance = System.Math.Min(tolerance * 0.01d, 0.0000001d);

                // The loop repeats while the arc length left in searchDomain is at least D minus 2
                // × tolerance. A chord is never longer than its arc, so a shorter remainder can
                // hold no further point.
                do
                {
                    // Get split point
                    var sphere = new Sphere(crv.PointAt(searchDomain.T0), distance);
                    var srf = sphere.ToNurbsSurface();
                    // Only searchDomain is searched, so hits on the part already walked are
                    // ignored; ParameterA is the curve parameter of each hit.
                    var events = Rhino.Geometry.Intersect.Intersection.CurveSurface(crv, searchDomain, srf, tolerance, tolerance);
                    // No hit means the rest of the curve never reaches the sphere. The end point
                    // is then added only if it lies at least D minus 2 × tolerance from the last
                    // point, and the walk stops.
                    if (events is null || events.Count == 0)
                    {
                        double t1 = searchDomain.Max;
                        var pt = crv.PointAtEnd;
                        var vec = crv.TangentAtEnd;
                        if (ptlist.Last().Value.DistanceTo(pt) >= distance - 2d * tolerance)
                        {
                            var endPoint = new GH_Point(pt);
                            var endTangent = new GH_Vector(vec);
                            var endParameter = new GH_Number(t1);
                            ptlist.Add(endPoint);
                            vectorlist.Add(endTangent);
                            parameterList.Add(endParameter);
                        }
                        break;
                    }

                    double t0 = events[0].ParameterA;

                    // A first hit not beyond T0 would not advance the walk, so the second hit is
                    // tried. If that one also fails to advance, a warning is raised, and the
                    // points found so far are still output.
                    if (t0 <= searchDomain.T0 + 1e-64)
                    {
                        if (events.Count > 1)
                        {
                            t0 = events[1].ParameterA;
                            if (t0 > searchDomain.T0 + 1e-64)
                            {
                                searchDomain.T0 = t0;
                            }
                            else
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "One of the distance divisions failed on the second attempt. Entire sequence aborted.");
                                break;
                            }
                        }
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "One of the distance divisions failed on the first attempt. Entire sequence aborted.");
                            break;
                        }
                    }
                    else
                        searchDomain.T0 = t0;

                    // searchDomain.T0 now equals t0, so the next sphere is centred on this new
                    // point.
                    var divisionPoint = new GH_Point(crv.PointAt(t0));
                    var divisionTangent = new GH_Vector(crv.TangentAt(t0));
                    var divisionParameter = new GH_Number(t0);
                    ptlist.Add(divisionPoint);
                    vectorlist.Add(divisionTangent);
                    parameterList.Add(divisionParameter);
                }
                while (!(crv.GetLength(searchDomain) < distance - 2d * tolerance));

                access.SetDataList(0, ptlist);
                access.SetDataList(1, vectorlist);
                access.SetDataList(2, parameterList);
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary | GH_Exposure.obscure;
            }
        }
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{1E531C08-9C80-46d6-8850-1B50D1DAE69F}");
            }
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.DivideDistance_24x24;
            }
        }
    }
}
