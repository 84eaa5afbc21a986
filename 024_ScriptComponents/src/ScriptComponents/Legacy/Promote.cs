/*
 * Converts legacy MIROZO.OpenNURBS geometry interfaces into RhinoCommon values and objects.
 * Generic tests an arbitrary object against a fixed sequence of interface checks and hands it to
 * the first matching typed To method, returning null for null or unmatched input. The typed
 * methods build on each other: planes are made from ToPoint3d and ToVector3d, and circles, boxes,
 * cones, tori and others reuse ToPlane, ToInterval or ToCircle. Curves, surfaces, breps and meshes
 * are passed to Rhino.Runtime.Interop. No state is held, and every member is static except the
 * empty constructor.
 */
using System;

namespace ScriptComponents.Legacy
{
    public class Promote
    {
        /// <summary>
        /// Empty constructor; every conversion is static, so no instance is needed.
        /// </summary>
        public Promote()
        {
        }

        /// <summary>
        /// Runs the interface checks top to bottom and stops at the first match, so the order
        /// decides the result for objects implementing several interfaces. Null and unmatched
        /// objects both yield null, and struct results come back boxed.
        /// </summary>
        public static object Generic(object obj)
        {
            object result;
            if (obj == null)
            {
                result = null;
            }
            else if (obj is MIROZO.OpenNURBS.IOnInterval)
            {
                result = ToInterval((MIROZO.OpenNURBS.IOnInterval)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOnColor)
            {
                result = ToColor((MIROZO.OpenNURBS.IOnColor)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOn3dPoint)
            {
                result = ToPoint3d((MIROZO.OpenNURBS.IOn3dPoint)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOn3fPoint)
            {
                result = ToPoint3d((MIROZO.OpenNURBS.IOn3fPoint)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOn3dVector)
            {
                result = ToVector3d((MIROZO.OpenNURBS.IOn3dVector)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOn3fVector)
            {
                result = ToVector3d((MIROZO.OpenNURBS.IOn3fVector)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOnPlane)
            {
                result = ToPlane((MIROZO.OpenNURBS.IOnPlane)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOnBoundingBox)
            {
                result = ToBoundingBox((MIROZO.OpenNURBS.IOnBoundingBox)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOnBox)
            {
                result = ToBox((MIROZO.OpenNURBS.IOnBox)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOnLine)
            {
                result = ToLine((MIROZO.OpenNURBS.IOnLine)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOnArc)
            {
                // IOnArc is tested before IOnCircle because an arc is also accepted as an
                // IOnCircle, as ToArc shows; testing circles first would turn arcs into full
                // circles.
                result = ToArc((MIROZO.OpenNURBS.IOnArc)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOnCircle)
            {
                result = ToCircle((MIROZO.OpenNURBS.IOnCircle)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOnEllipse)
            {
                result = ToEllipse((MIROZO.OpenNURBS.IOnEllipse)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOnPolyline)
            {
                result = ToPolyline((MIROZO.OpenNURBS.IOnPolyline)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOnCone)
            {
                result = ToCone((MIROZO.OpenNURBS.IOnCone)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOnCylinder)
            {
                result = ToCylinder((MIROZO.OpenNURBS.IOnCylinder)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOnSphere)
            {
                result = ToSphere((MIROZO.OpenNURBS.IOnSphere)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOnTorus)
            {
                result = ToTorus((MIROZO.OpenNURBS.IOnTorus)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOnPoint)
            {
                result = ToPoint((MIROZO.OpenNURBS.IOnPoint)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOnCurve)
            {
                result = ToCurve((MIROZO.OpenNURBS.IOnCurve)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOnSurface)
            {
                result = ToSurface((MIROZO.OpenNURBS.IOnSurface)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOnBrep)
            {
                result = ToBrep((MIROZO.OpenNURBS.IOnBrep)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOnMesh)
            {
                result = ToMesh((MIROZO.OpenNURBS.IOnMesh)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IArrayOn3dPoint)
            {
                result = ToPoint3dList((MIROZO.OpenNURBS.IArrayOn3dPoint)obj);
            }
            else if (obj is MIROZO.OpenNURBS.IOn3dPointArray)
            {
                result = ToPoint3dList((MIROZO.OpenNURBS.IOn3dPointArray)obj);
            }
            else
            {
                // Any other type, RhinoCommon values included, gives null rather than the input
                // unchanged.
                result = null;
            }
            return result;
        }

        public static Rhino.Geometry.Interval ToInterval(MIROZO.OpenNURBS.IOnInterval @int)
        {
            // Index 0 becomes T0 and index 1 becomes T1, with no sorting.
            return new Rhino.Geometry.Interval(@int.get_m_t(0), @int.get_m_t(1));
        }

        public static System.Drawing.Color ToColor(MIROZO.OpenNURBS.IOnColor col)
        {
            // Channels are passed as alpha, red, green and blue; Color.FromArgb throws
            // ArgumentException if any value lies outside 0 to 255.
            return System.Drawing.Color.FromArgb(col.Alpha(), col.Red(), col.Green(), col.Blue());
        }

        public static Rhino.Geometry.Point3d ToPoint3d(MIROZO.OpenNURBS.IOn3dPoint pt)
        {
            return new Rhino.Geometry.Point3d(pt.x, pt.y, pt.z);
        }

        public static Rhino.Geometry.Point3d ToPoint3d(MIROZO.OpenNURBS.IOn3fPoint pt)
        {
            // Float coordinates widen to double exactly, so 0.1f becomes 0.100000001490116..., not
            // 0.1.
            return new Rhino.Geometry.Point3d((double)pt.x, (double)pt.y, (double)pt.z);
        }

        public static Rhino.Geometry.Vector3d ToVector3d(MIROZO.OpenNURBS.IOn3dVector vec)
        {
            return new Rhino.Geometry.Vector3d(vec.x, vec.y, vec.z);
        }

        public static Rhino.Geometry.Vector3d ToVector3d(MIROZO.OpenNURBS.IOn3fVector vec)
        {
            return new Rhino.Geometry.Vector3d((double)vec.x, (double)vec.y, (double)vec.z);
        }

        public static Rhino.Geometry.Plane ToPlane(MIROZO.OpenNURBS.IOnPlane pl)
        {
            // All four fields are set as given, so the Z axis comes from the legacy plane instead
            // of being recomputed from X and Y, and a non-orthogonal source stays non-orthogonal.
            return new Rhino.Geometry.Plane
            {
                Origin = Promote.ToPoint3d(pl.origin),
                XAxis = Promote.ToVector3d(pl.xaxis),
                YAxis = Promote.ToVector3d(pl.yaxis),
                ZAxis = Promote.ToVector3d(pl.zaxis)
            };
        }

        public static Rhino.Geometry.BoundingBox ToBoundingBox(MIROZO.OpenNURBS.IOnBoundingBox box)
        {
            // The minimum and maximum corners are copied without reordering.
            return new Rhino.Geometry.BoundingBox(Promote.ToPoint3d(box.m_min), Promote.ToPoint3d(box.m_max));
        }

        public static Rhino.Geometry.Box ToBox(MIROZO.OpenNURBS.IOnBox box)
        {
            // The box is its frame plane plus one extent interval for each axis, each measured
            // along that plane's axes.
            return new Rhino.Geometry.Box(Promote.ToPlane(box.plane), Promote.ToInterval(box.dx), Promote.ToInterval(box.dy), Promote.ToInterval(box.dz));
        }

        public static Rhino.Geometry.Line ToLine(MIROZO.OpenNURBS.IOnLine ln)
        {
            return new Rhino.Geometry.Line(Promote.ToPoint3d(ln.from), Promote.ToPoint3d(ln.to));
        }

        public static Rhino.Geometry.Circle ToCircle(MIROZO.OpenNURBS.IOnCircle circle)
        {
            return new Rhino.Geometry.Circle(Promote.ToPlane(circle.plane), circle.radius);
        }

        public static Rhino.Geometry.Arc ToArc(MIROZO.OpenNURBS.IOnArc arc)
        {
            // The arc is first converted as a circle, which supplies the plane and radius, then
            // limited to its angle domain in radians; for example, 0 to π gives a half circle.
            return new Rhino.Geometry.Arc(Promote.ToCircle(arc), Promote.ToInterval(arc.DomainRadians()));
        }

        public static Rhino.Geometry.Ellipse ToEllipse(MIROZO.OpenNURBS.IOnEllipse el)
        {
            // get_radius(0) and get_radius(1) become the radii along the plane's X and Y axes.
            return new Rhino.Geometry.Ellipse(Promote.ToPlane(el.plane), el.get_radius(0), el.get_radius(1));
        }

        public static Rhino.Geometry.Polyline ToPolyline(MIROZO.OpenNURBS.IOnPolyline pl)
        {
            Rhino.Geometry.Polyline result = new Rhino.Geometry.Polyline();
            // Polyline derives from Point3dList, so points are added through that base type.
            Rhino.Collections.Point3dList point3dList = result;
            // Count() is narrowed with a checked cast. For example, 3 vertices give lastIndex 2
            // and the loop reads indices 0, 1 and 2, while an empty polyline skips the loop.
            int lastIndex = checked((int)(pl.Count() - 1L));
            for (int i = 0; i <= lastIndex; i++)
            {
                // Each vertex is read coordinate by coordinate rather than as a point object.
                point3dList.Add(pl.get_X(i), pl.get_Y(i), pl.get_Z(i));
            }
            return result;
        }

        public static Rhino.Geometry.Cone ToCone(MIROZO.OpenNURBS.IOnCone cn)
        {
            return new Rhino.Geometry.Cone(Promote.ToPlane(cn.plane), cn.height, cn.radius);
        }

        public static Rhino.Geometry.Cylinder ToCylinder(MIROZO.OpenNURBS.IOnCylinder cl)
        {
            // The initializer replaces the constructor's height, setting Height1 and Height2 to
            // the legacy heights at indices 0 and 1. For example, heights -2 and 5 give a cylinder
            // from -2 to 5 along the circle's normal.
            return new Rhino.Geometry.Cylinder(Promote.ToCircle(cl.circle), cl.get_height(1))
            {
                Height1 = cl.get_height(0),
                Height2 = cl.get_height(1)
            };
        }

        public static Rhino.Geometry.Sphere ToSphere(MIROZO.OpenNURBS.IOnSphere sp)
        {
            // The sphere is filled through its properties: the legacy plane becomes the equatorial
            // plane, whose origin is the centre.
            return new Rhino.Geometry.Sphere
            {
                EquitorialPlane = Promote.ToPlane(sp.plane),
                Radius = sp.radius
            };
        }

        public static Rhino.Geometry.Torus ToTorus(MIROZO.OpenNURBS.IOnTorus tr)
        {
            return new Rhino.Geometry.Torus(Promote.ToPlane(tr.plane), tr.major_radius, tr.minor_radius);
        }

        public static Rhino.Geometry.Point ToPoint(MIROZO.OpenNURBS.IOnPoint pt)
        {
            // Wraps the coordinate in a Point geometry object, unlike ToPoint3d, which returns the
            // bare value.
            return new Rhino.Geometry.Point(Promote.ToPoint3d(pt.point));
        }

        public static Rhino.Geometry.Curve ToCurve(MIROZO.OpenNURBS.IOnCurve crv)
        {
            // Curves, surfaces, breps and meshes are not rebuilt field by field here; the
            // RhinoCommon Interop layer does the conversion, and these four methods differ only in
            // which Interop call they make.
            return Rhino.Runtime.Interop.FromOnCurve(crv);
        }

        public static Rhino.Geometry.Surface ToSurface(MIROZO.OpenNURBS.IOnSurface srf)
        {
            return Rhino.Runtime.Interop.FromOnSurface(srf);
        }

        public static Rhino.Geometry.Brep ToBrep(MIROZO.OpenNURBS.IOnBrep brp)
        {
            return Rhino.Runtime.Interop.FromOnBrep(brp);
        }

        public static Rhino.Geometry.Mesh ToMesh(MIROZO.OpenNURBS.IOnMesh msh)
        {
            return Rhino.Runtime.Interop.FromOnMesh(msh);
        }

        public static Rhino.Collections.Point3dList ToPoint3dList(MIROZO.OpenNURBS.IArrayOn3dPoint pts)
        {
            Rhino.Collections.Point3dList result = new Rhino.Collections.Point3dList();
            // Point3dList derives from RhinoList<Point3d>, so elements are added through that base
            // type.
            Rhino.Collections.RhinoList<Rhino.Geometry.Point3d> rhinoList = result;
            // An empty array gives lastIndex = -1 and an empty list. Counts above int.MaxValue throw
            // OverflowException.
            int lastIndex = checked((int)(pts.Count() - 1L));
            for (int i = 0; i <= lastIndex; i++)
            {
                rhinoList.Add(Promote.ToPoint3d(pts.get_Item(i)));
            }
            return result;
        }

        /// <summary>
        /// Same loop as the IArrayOn3dPoint overload, for the other legacy point-array interface;
        /// Generic checks IArrayOn3dPoint first.
        /// </summary>
        public static Rhino.Collections.Point3dList ToPoint3dList(MIROZO.OpenNURBS.IOn3dPointArray pts)
        {
            Rhino.Collections.Point3dList result = new Rhino.Collections.Point3dList();
            Rhino.Collections.RhinoList<Rhino.Geometry.Point3d> rhinoList = result;
            int lastIndex = checked((int)(pts.Count() - 1L));
            for (int i = 0; i <= lastIndex; i++)
            {
                rhinoList.Add(Promote.ToPoint3d(pts.get_Item(i)));
            }
            return result;
        }
    }
}
