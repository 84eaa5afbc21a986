/*
 * Builds a mesh sphere interactively: the user picks a center, then sets the radius by typing a
 * number or picking a second point, while a wireframe preview follows the mouse. MeshSphereOptions
 * supplies the command-line options and the mesh; its settings are loaded at the start and saved
 * after a placement. GetMeshSpherePoint holds the center and turns a radius or a picked point into
 * a transform. That transform places the mesh at the center, orients it to the active construction
 * plane and scales it about the center. The same transform drives both the preview and the final
 * placement, which transforms the mesh and adds it to the document.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Commands.Commands.TestCommands
{
    [CommandStyle(Style.Hidden)]
    public class TestMeshSphere : Command
    {
        /// <summary>
        /// Last placed radius. It is offered as the default number at the radius prompt and is kept
        /// on the command instance, so later runs start from it.
        /// </summary>
        double m_radius = 1.0;

        public override string EnglishName
        {
            get { return "TestMeshSphere"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var options = new MeshSphereOptions();
            // get user settings
            options.GetSetting(this);

            // get sphere center
            var gp = new GetPoint();
            gp.SetCommandPrompt("Center of mesh sphere");
            gp.AcceptNumber(true, false);
            // Loops only to rebuild the option list after an option is clicked; a picked center
            // moves on to the radius prompt and never comes back here.
            for (;;)
            {
                // Options are cleared and re-added on each pass so their displayed values reflect
                // any change made by UpdateGetOptions.
                gp.ClearCommandOptions();
                options.AddGetOptions(gp);

                var rc = gp.Get();
                if (rc == GetResult.Option)
                {
                    options.UpdateGetOptions(gp);
                    continue;
                }

                if (rc != GetResult.Point)
                    return Result.Cancel;

                var center = gp.Point();

                // get sphere radius
                var gp2 = new GetMeshSpherePoint(center);
                gp2.SetCommandPrompt("Radius of mesh sphere");
                gp2.SetDefaultNumber(m_radius);
                gp2.AcceptNumber(true, false);
                for (;;)
                {
                    gp2.ClearCommandOptions();
                    options.AddGetOptions(gp2);
                    // The preview draws whatever mesh the options currently hold, so it is
                    // reassigned after every option change.
                    gp2.Mesh = options.Mesh;
                    rc = gp2.Get();

                    if (rc == GetResult.Option)
                    {
                        options.UpdateGetOptions(gp2);
                        continue;
                    }

                    if (rc == GetResult.Number)
                    {
                        // Negative typed values are folded to positive; the radius overload
                        // rejects anything below RhinoMath.ZeroTolerance, and then nothing is
                        // added.
                        var radius = System.Math.Abs(gp2.Number());
                        var xform = Transform.Identity;
                        var valid = gp2.CalculateTransform(gp2.View().ActiveViewport, radius, ref xform);
                        if (valid)
                        {
                            var mesh = gp2.Mesh;
                            if (mesh != null)
                            {
                                mesh.Transform(xform);
                                doc.Objects.AddMesh(gp2.Mesh);
                                m_radius = radius;
                            }
                        }
                    }
                    else if (rc == GetResult.Point)
                    {
                        var pt = gp2.Point();
                        var xform = Transform.Identity;
                        // Example: center (0,0,0) and pick (3,4,0) give a distance of 5, so the
                        // mesh is scaled by 5 about the center with its X axis pointing at the
                        // pick, and the stored radius becomes 5.
                        var valid = gp2.CalculateTransform(gp2.View().ActiveViewport, pt, ref xform);
                        if (valid)
                        {
                            var mesh = gp2.Mesh;
                            if (mesh != null)
                            {
                                mesh.Transform(xform);
                                doc.Objects.AddMesh(gp2.Mesh);
                                m_radius = center.DistanceTo(pt);
                            }
                        }
                    }
                    else
                    {
                        return Result.Cancel;
                    }

                    // Reached after either placement branch, including when the transform was
                    // invalid and no mesh was added.
                    options.SetSetting(this);
                    doc.Views.Redraw();
                    return Result.Success;
                }
            }
        }
    }

    /// <summary>
    /// Radius prompt that remembers the center, draws a rubber-band line from it, and recomputes
    /// the preview transform for Mesh on each mouse move.
    /// </summary>
    class GetMeshSpherePoint : GetPoint
    {
        Transform m_xform;
        readonly Point3d m_origin;
        bool m_draw;

        public GetMeshSpherePoint(Point3d origin)
        {
            m_origin = origin;
            m_draw = false;
            SetBasePoint(m_origin, true);
            DrawLineFromPoint(m_origin, true);
            MouseMove += OnMouseMove;
            DynamicDraw += OnDynamicDraw;
        }

        void OnMouseMove(object sender, GetPointMouseEventArgs e)
        {
            // m_draw records whether the transform is usable, so DynamicDraw skips frames where
            // the cursor sits on the center or no valid frame can be built.
            m_draw = CalculateTransform(e.Viewport, e.Point, ref m_xform);
        }

        void OnDynamicDraw(object sender, GetPointDrawEventArgs e)
        {
            if (m_draw && Mesh != null)
            {
                // The display's model transform is swapped in only for drawing the mesh wires and
                // then restored, so later drawing in the same pass is unaffected.
                var xform = e.Display.ModelTransform;
                e.Display.ModelTransform = m_xform;
                var color = e.RhinoDoc.Layers.CurrentLayer.Color;
                e.Display.DrawMeshWires(Mesh, color);
                e.Display.ModelTransform = xform;
            }
        }


        /// <summary>
        /// Builds a frame at the center whose X axis points at pt and scales it uniformly by the
        /// distance to pt. If pt is invalid or lies within ZeroTolerance of the center, it returns
        /// false with xform reset to identity; a null viewport returns false before xform is
        /// touched.
        /// </summary>
        public bool CalculateTransform(RhinoViewport vp, Point3d pt, ref Transform xform)
        {
            if (vp == null)
                return false;
            xform = Transform.Identity;
            bool rc = false;
            if (pt.IsValid)
            {
                var plane = new Plane(vp.ConstructionPlane()) {Origin = m_origin};
                var v = pt - plane.Origin;
                double d = v.Length;
                if (d >= RhinoMath.ZeroTolerance)
                {
                    // IsParallelTo returns 0 when v is not parallel to the construction-plane
                    // normal; normal × v is then perpendicular to v and serves as the second axis.
                    // When v runs along the normal, that cross product would vanish, so the
                    // plane's Y axis is used instead.
                    var tangent = v.IsParallelTo(plane.Normal) == 0 
                        ? Vector3d.CrossProduct(plane.Normal, v) 
                        : plane.YAxis;
                    plane = new Plane(plane.Origin, v, tangent);
                    if (plane.IsValid)
                    {
                        var o = Transform.PlaneToPlane(Plane.WorldXY, plane);
                        var s = Transform.Scale(plane, d, d, d);
                        // The product applies its right factor first: o moves world XY onto the
                        // new frame, then s scales about the center.
                        xform = s * o;
                        rc = xform.IsValid;
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// Keeps the construction plane's orientation, only moving it to the center and scaling by
        /// radius; with radius 2, a point one unit from the world origin lands two units from the
        /// center.
        /// </summary>
        public bool CalculateTransform(RhinoViewport vp, double radius, ref Transform xform)
        {
            if (vp == null)
                return false;
            xform = Transform.Identity;
            bool rc = false;
            if (radius >= RhinoMath.ZeroTolerance)
            {
                var plane = new Plane(vp.ConstructionPlane()) {Origin = m_origin};
                var o = Transform.PlaneToPlane(Plane.WorldXY, plane);
                var s = Transform.Scale(plane, radius, radius, radius);
                xform = s * o;
                rc = xform.IsValid;
            }
            return rc;
        }

        public Mesh Mesh { get; set; }
    }
}
