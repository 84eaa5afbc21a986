/*
 * Creates a SubD sphere in two prompts: first a center point, then a radius given as a typed
 * number or as a picked point whose distance from the center sets the size. SubDSphereOptions
 * holds the style and its counts, adds them as options to each prompt and builds a unit-sphere
 * mesh on demand. GetSubDSpherePoint previews that mesh oriented and scaled under the cursor. The
 * chosen mesh is transformed into place, converted to a SubD, rescaled to the mesh's bounding-box
 * diagonal and added.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using static Commands.Commands.SubDSphereOptions;

namespace Commands.Commands
{
  public class SubDSphere : Command
  {
    /// <summary>
    /// Last radius used, offered as the default number at the radius prompt; it lives only as long
    /// as this command object.
    /// </summary>
    private double m_radius = 1.0;

    public SubDSphere()
    {
    }


    public override string EnglishName => "SubDSphere";


    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var options = new SubDSphereOptions();
      options.GetSetting(this);

      Point3d centerPoint3d;
      using (var get_point = new GetPoint())
      {
        get_point.SetCommandPrompt(Localization.LocalizeString("Center of SubD sphere", 1983));
        get_point.AcceptNumber(true, false);

        GetResult rc;
        // Options are cleared and re-added on every pass because changing Style switches which
        // count options appear. An option click updates the state and re-prompts; any other result
        // leaves the loop.
        for (;;)
        {
          get_point.ClearCommandOptions();
          options.AddGetOptions(get_point);
          get_point.AcceptPoint(false);
          rc = get_point.Get();
          if (rc == GetResult.Option)
          {
            options.UpdateGetOptions(get_point);
            continue;
          }

          break;
        }

        if (rc != GetResult.Point)
          return Result.Cancel;

        centerPoint3d = get_point.Point();
      }

      using (var get_point = new GetSubDSpherePoint(centerPoint3d))
      {
        get_point.SetCommandPrompt(Localization.LocalizeString("Radius of SubD sphere", 1984));
        get_point.SetDefaultNumber(m_radius);
        get_point.AcceptNumber(true, false);
       

        GetResult rc;
        for (;;)
        {
          get_point.ClearCommandOptions();
          options.AddGetOptions(get_point);
          // The preview mesh is rebuilt on each pass so it follows the current style and counts.
          get_point.Mesh = options.Mesh;

          rc = get_point.Get();
          if (rc == GetResult.Option)
          {
            options.UpdateGetOptions(get_point);
            continue;
          }

          break;
        }

        if (rc == GetResult.Number)
        {
          // A typed negative radius is used as its magnitude, e.g. -2 gives a sphere of radius 2.
          double radius = Math.Abs(get_point.Number());
          Transform xform = new Transform(1);

          if (get_point.CalculateTransform(get_point.View().ActiveViewport, radius, ref xform))
          {
            var mesh = get_point.Mesh;
            if (mesh != null)
            {
              mesh.Transform(xform);
              m_radius = radius;

              AddMeshToDocAsSubDScaled (doc, centerPoint3d, mesh) ;
            }
          }
        }
        else if (rc == GetResult.Point)
        {
          Point3d loc_pt = get_point.Point();
          Transform xform = new Transform(1);

          if (get_point.CalculateTransform(get_point.View().ActiveViewport, loc_pt, ref xform))
          {
            var mesh = get_point.Mesh;
            if (mesh != null)
            {
              mesh.Transform(xform);
              m_radius = centerPoint3d.DistanceTo(loc_pt);

              AddMeshToDocAsSubDScaled (doc, centerPoint3d, mesh) ;
            }
          }
        }
        else
        {
          return Result.Cancel;
        }
      }

      options.SetSetting(this);

      doc.Views.Redraw();
      return Result.Success;
    }

    /// <summary>
    /// Converts the mesh to a SubD and scales it about the sphere center so its bounding-box
    /// diagonal equals the mesh's.
    /// </summary>
    private static void AddMeshToDocAsSubDScaled(RhinoDoc doc, Point3d centerPoint3d, Mesh mesh)
    {
      using (SubD subd = SubD.CreateFromMesh(mesh))
      {
        // Scale the SubD so it fits the render mesh.
        BoundingBox bb  = subd.GetBoundingBox(true);
        BoundingBox bb2 = mesh.GetBoundingBox(true);
        var xform = ScaleFromBoundingBoxDiagonals (centerPoint3d, bb2, bb);
        subd.Transform (xform);
        doc.Objects.AddSubD (subd);
      }
    }

    /// <summary>
    /// Returns a uniform scale about scalePoint3D equal to bb's diagonal divided by bb2's; the
    /// caller passes the mesh box first and the SubD box second. Example: diagonals of 3.46 and 3.0
    /// give a factor of about 1.153.
    /// </summary>
    private static Transform ScaleFromBoundingBoxDiagonals(Point3d scalePoint3D, BoundingBox bb, BoundingBox bb2)
    {
      var corner_one   = bb.Corner(true, true, true);
      var corner_one_2 = bb.Corner(false, false, false);
      var distance     = corner_one.DistanceTo(corner_one_2);

      var corner_two   = bb2.Corner(true, true, true);
      var corner_two_2 = bb2.Corner(false, false, false);
      var distance_2   = corner_two.DistanceTo(corner_two_2);

      var scaleFactor  = distance / distance_2;
      return Transform.Scale(scalePoint3D, scaleFactor);
    }

  }

  /// <summary>
  /// Holds the sphere style and its counts, and moves them to and from the command's Settings. It
  /// adds the matching options to a GetPoint, reads back whichever option changed and builds the
  /// mesh for the current style.
  /// </summary>
  class SubDSphereOptions
  {
    private enum SubDSphereStyle
    {
      Uv,
      Triangles,
      Quads
    }

    private SubDSphereStyle m_style;
    private int m_vertical_faces;
    private int m_around_faces;
    private int m_tri_subdivisions;
    private int m_quad_subdivisions;

    public SubDSphereOptions()
    {
      SetDefaults();
    }

    /// <summary>
    /// Sets counts only; m_style keeps its default value of Uv until GetSetting reads the stored
    /// style.
    /// </summary>
    public void SetDefaults()
    {
      m_vertical_faces = 10;
      m_around_faces = 10;
      m_tri_subdivisions = 1;
      m_quad_subdivisions = 1;
    }

    public void GetSetting(Rhino.Commands.Command command)
    {
      // Reads with bounds: vertical faces at least 2, around faces at least 3, triangle
      // subdivisions 1 to 7 and quad subdivisions 1 to 8. A missing style falls back to Quads.
      m_style = command.Settings.GetEnumValue(Localization.LocalizeString("Style", 1985), SubDSphereStyle.Quads);
      m_vertical_faces = command.Settings.GetInteger(Localization.LocalizeString("VerticalFaces", 1986), 10, 2, true);
      m_around_faces = command.Settings.GetInteger(Localization.LocalizeString("AroundFaces", 1987), 10, 3, true);
      m_tri_subdivisions = command.Settings.GetInteger(Localization.LocalizeString("TriSubdivisions", 1988), 1, 1, 7);
      m_quad_subdivisions = command.Settings.GetInteger(Localization.LocalizeString("QuadSubdivisions", 1989), 1, 1, 8);
    }

    public void SetSetting(Rhino.Commands.Command command)
    {
      command.Settings.SetEnumValue("Style", m_style);
      command.Settings.SetInteger("VerticalFaces", m_vertical_faces);
      command.Settings.SetInteger("AroundFaces", m_around_faces);
      command.Settings.SetInteger("TriSubdivisions", m_tri_subdivisions);
      command.Settings.SetInteger("QuadSubdivisions", m_quad_subdivisions);
    }

    /// <summary>
    /// Option objects are created once and then reused, so values typed by the user persist across
    /// repeated prompts. The indices record where each option landed in the current prompt, with -1
    /// meaning not shown.
    /// </summary>
    private OptionInteger m_opt_vertical_faces;
    private OptionInteger m_opt_around_faces;
    private OptionInteger m_opt_tri_subdivisions;
    private OptionInteger m_opt_quad_subdivisions;
    private int m_idx_style = -1;
    private int m_idx_vertical_faces = -1;
    private int m_idx_around_faces = -1;
    private int m_idx_tri_subdivisions = -1;
    private int m_idx_quad_subdivisions = -1;

    public void AddGetOptions(GetPoint get)
    {
      if (m_opt_vertical_faces == null)
        m_opt_vertical_faces = new OptionInteger(m_vertical_faces, true, 2);
      if (m_opt_around_faces == null)
        m_opt_around_faces = new OptionInteger(m_around_faces, true, 3);
      if (m_opt_tri_subdivisions == null)
        m_opt_tri_subdivisions = new OptionInteger(m_tri_subdivisions, 0 , 7);
      if (m_opt_quad_subdivisions == null)
        m_opt_quad_subdivisions = new OptionInteger(m_quad_subdivisions, 0, 8);


      // Indices are reset each time because only the current style's count options are added; a
      // stale index could otherwise match an option from an earlier pass.
      m_idx_vertical_faces = -1;
      m_idx_around_faces = -1;
      m_idx_tri_subdivisions = -1;
      m_idx_quad_subdivisions = -1;
      List<LocalizeStringPair> items = new List<LocalizeStringPair>();
      items.Add(Localization.LocalizeCommandOptionValue("Uv", 1990));
      items.Add(Localization.LocalizeCommandOptionValue("Triangles", 2160));
      items.Add(Localization.LocalizeCommandOptionValue("Quads", 2176));
      // The list order Uv, Triangles, Quads must match the enum order, since the selected index is
      // cast straight to SubDSphereStyle.
      m_idx_style = get.AddOptionList(Localization.LocalizeCommandOptionName("Style", 1496), items, (int)m_style);
      switch (m_style)
      {
      case SubDSphereStyle.Uv:
        m_idx_vertical_faces = get.AddOptionInteger(Localization.LocalizeString("VerticalFaces", 1991), ref m_opt_vertical_faces);
        m_idx_around_faces = get.AddOptionInteger(Localization.LocalizeString("AroundFaces", 1992), ref m_opt_around_faces);
        break;
      case SubDSphereStyle.Triangles:
        m_idx_tri_subdivisions = get.AddOptionInteger(Localization.LocalizeString("Subdivisions", 1993), ref m_opt_tri_subdivisions);
        break;
      case SubDSphereStyle.Quads:
        m_idx_quad_subdivisions = get.AddOptionInteger(Localization.LocalizeString("Subdivisions", 1994), ref m_opt_quad_subdivisions);
        break;
      }
    }

    public void UpdateGetOptions(GetPoint get)
    {
      if (GetResult.Option == get.Result())
      {
        if (m_idx_style == get.Option().Index)
        {
          m_style = (SubDSphereStyle)get.Option().CurrentListOptionIndex;
        }
        else if (m_idx_vertical_faces == get.Option().Index)
        {
          m_vertical_faces = m_opt_vertical_faces.CurrentValue;
        }
        else if (m_idx_around_faces == get.Option().Index)
        {
          m_around_faces = m_opt_around_faces.CurrentValue;
        }
        else if (m_idx_tri_subdivisions == get.Option().Index)
        {
          m_tri_subdivisions = m_opt_tri_subdivisions.CurrentValue;
        }
        else if (m_idx_quad_subdivisions == get.Option().Index)
        {
          m_quad_subdivisions = m_opt_quad_subdivisions.CurrentValue;
        }
      }
    }
   

    /// <summary>
    /// Builds a new radius-1 sphere mesh at the world origin on every read, and callers place and
    /// size it with a transform. An unexpected style throws ArgumentOutOfRangeException.
    /// </summary>
    public Mesh Mesh
    {
      get
      {
        var plane = Plane.WorldXY;
        Sphere sphere = new Sphere(plane, 1);

        switch (m_style)
        {
        case SubDSphereStyle.Uv:
          return Mesh.CreateFromSphere(sphere, m_vertical_faces, m_around_faces);        
        case SubDSphereStyle.Triangles:
          return Mesh.CreateIcoSphere(sphere, m_tri_subdivisions);
        case SubDSphereStyle.Quads:
          return Mesh.CreateQuadSphere(sphere, m_quad_subdivisions);
        default:
          throw new ArgumentOutOfRangeException();
        }
      }
    }

    /// <summary>
    /// GetPoint for the radius. On each mouse move it computes the transform from the unit sphere
    /// to a sphere centered at the origin point and reaching the cursor, then draws the Mesh wires
    /// with it in the current layer color.
    /// </summary>
    internal class GetSubDSpherePoint : GetPoint
    {
      private Transform m_xform;
      private readonly Point3d m_origin;
      private bool m_draw;

      public GetSubDSpherePoint(Point3d origin)
      {
        m_origin = origin;
        m_draw = false;
        SetBasePoint(m_origin, true);
        DrawLineFromPoint(m_origin, true);
        MouseMove += OnMouseMove;
        DynamicDraw += OnDynamicDraw;
      }

      private void OnMouseMove(object sender, GetPointMouseEventArgs e)
      {
        m_draw = CalculateTransform(e.Viewport, e.Point, ref m_xform);
      }

      private void OnDynamicDraw(object sender, GetPointDrawEventArgs e)
      {
        if (!m_draw || Mesh is null)
          return;

        // The display's model transform is swapped for the sphere transform while the wires are
        // drawn, then restored so later drawing is unaffected.
        var xform = e.Display.ModelTransform;
        e.Display.ModelTransform = m_xform;
        var color = e.RhinoDoc.Layers.CurrentLayer.Color;
        e.Display.DrawMeshWires(Mesh, color);
        e.Display.ModelTransform = xform;
      }

      /// <summary>
      /// Orients the sphere so its local X axis points from the center toward pt, starting from the
      /// construction plane frame, then scales by the center-to-pt distance. It returns false with
      /// xform left as identity for an invalid point, a distance under ZeroTolerance or an invalid
      /// frame.
      /// </summary>
      public bool CalculateTransform(RhinoViewport vp, Point3d pt, ref Transform xform)
      {
        if (vp is null)
          return false;

        xform = Transform.Identity;

        bool rc = false;

        if (pt.IsValid)
        {
          Plane plane = new Plane(vp.ConstructionPlane()) {Origin = m_origin};
          Vector3d view_vec = pt - plane.Origin;
          double radius = view_vec.Length;

          if (radius >= RhinoMath.ZeroTolerance)
          {
            // When the direction is parallel to the construction-plane normal the cross product
            // would vanish, so the plane's Y axis serves as the second axis instead.
            Vector3d x_axis = view_vec.IsParallelTo(plane.Normal) != 0
                              ? plane.YAxis
                              : Vector3d.CrossProduct(plane.Normal, view_vec);
            plane = new Plane(plane.Origin, view_vec, x_axis);
            if (plane.IsValid)
            {
              Transform z = Transform.PlaneToPlane(Plane.WorldXY, plane);
              Transform s = Transform.Scale(plane, radius, radius, radius);
              // s * z applies z first: the unit sphere moves onto the oriented plane and is then
              // scaled about its origin. For example, radius 5 gives a sphere of radius 5 around
              // the center.
              xform = s * z;
              rc = xform.IsValid;
             
            }
          }
        }

      return rc;
      }


      /// <summary>
      /// Typed-number variant: the sphere takes the construction plane axes at the center, with no
      /// turn toward a cursor, and is scaled by radius.
      /// </summary>
      public bool CalculateTransform(RhinoViewport vp, double radius, ref Transform xform)
      {
        if (vp is null)
          return false;

        xform = Transform.Identity;

        bool rc = false;

        if (radius >= RhinoMath.ZeroTolerance)
        {
          Plane plane = new Plane(vp.ConstructionPlane()) {Origin = m_origin};

          Transform z = Transform.PlaneToPlane(Plane.WorldXY, plane);
          Transform s = Transform.Scale(plane, radius, radius, radius);
          xform = s * z;
          rc = xform.IsValid;
        }

        return rc;
      }

      public Mesh Mesh { get; set; }
    }
  }
}
