/*
 * Two Grasshopper type hints turn incoming data into MIROZO OpenNURBS circle and arc objects. Each
 * tries a Grasshopper conversion to a RhinoCommon Circle or Arc, then rebuilds its plane field by
 * field from the centre and the X and Y axes before adding the radius. On a failed conversion the
 * target is null and the cast returns false.
 */
using System;
using System.Windows.Forms;

using Rhino;
using Rhino.Geometry;

using MIROZO.Rhino;
using MIROZO.OpenNURBS;
using Grasshopper.Kernel;
using Rhino.Geometry.Morphs;

namespace ScriptComponents.Legacy
{
    public class LS_OnCircleHint : Grasshopper.Kernel.Parameters.IGH_TypeHint
    {
        public LS_OnCircleHint() { }

        public string TypeName { get { return "OnCircle"; } }

        /// <summary>
        /// The GUID is a fixed literal, so this hint keeps the same identity each time it is
        /// created.
        /// </summary>
        public Guid HintID { get { return new Guid("{7E623E5C-E348-4105-974F-F094E915F31B}"); } }

        public bool Cast(object data, out object target)
        {
            // GH_Conversion.Both accepts secondary conversions as well as primary ones, so data
            // that is not literally a circle may still convert here.
            if (GH_Convert.ToCircle(data, out Circle circle, GH_Conversion.Both))
            {
                // The plane is copied one coordinate at a time from the circle's own plane, so the
                // result keeps the circle's orientation rather than a world-aligned one.
                target = new OnCircle(new OnPlane(new On3dPoint(circle.Center.X,
                                                                circle.Center.Y,
                                                                circle.Center.Z),
                                                  new On3dVector(circle.Plane.XAxis.X,
                                                                 circle.Plane.XAxis.Y,
                                                                 circle.Plane.XAxis.Z),
                                                  new On3dVector(circle.Plane.YAxis.X,
                                                                 circle.Plane.YAxis.Y,
                                                                 circle.Plane.YAxis.Z)),
                                      circle.Radius);
                return true;
            }
            else
            {
                // An out parameter must be assigned on every path, so it is set to null even when
                // the cast fails.
                target = null;
                return false;
            }
        }
    }

    public class LS_OnArcHint : Grasshopper.Kernel.Parameters.IGH_TypeHint
    {
        public LS_OnArcHint() { }

        public string TypeName { get { return "OnArc"; } }

        public Guid HintID { get { return new Guid("{170A1AF0-CE3D-4841-B539-3DA06712F64D}"); } }

        public bool Cast(object data, out object target)
        {
            if (GH_Convert.ToArc(data, out Arc arc, GH_Conversion.Both))
            {
                // The constructor receives only the radius and the total sweep angle. The next
                // statement then copies the start and end of the arc's angle domain, so an arc
                // from 1 to 2 radians keeps that start instead of only its 1 radian sweep.
                target = new OnArc(new OnPlane(new On3dPoint(arc.Center.X,
                                                             arc.Center.Y,
                                                             arc.Center.Z),
                                               new On3dVector(arc.Plane.XAxis.X,
                                                              arc.Plane.XAxis.Y,
                                                             arc.Plane.XAxis.Z),
                                               new On3dVector(arc.Plane.YAxis.X,
                                                              arc.Plane.YAxis.Y,
                                                              arc.Plane.YAxis.Z)),
                                   arc.Radius, arc.Angle);
                ((OnArc)target).SetAngleIntervalRadians(new OnInterval(arc.AngleDomain.T0, arc.AngleDomain.T1));
                return true;
            }
            else
            {
                target = null;
                return false;
            }
        }
    }
}
