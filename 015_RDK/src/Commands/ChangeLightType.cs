/*
 * Converts the selected lights, or one picked light, into a point, spot, directional, linear or
 * rectangular light by asking for the geometry each type needs. RunCommand collects light ids and
 * asks for the new type once. For each light it fetches the Light data through
 * LightManagerSupportClient, runs PromptGeometryForStyle, and writes the result back with
 * ModifyLight inside one undo record. Every prompt helper follows the same pattern: it may enable
 * a conduit that culls the source object, runs a GetPoint whose DynamicDraw draws a gold preview
 * built from a duplicate of the light, and disables the conduit in finally. ApplyDefaultGeometry
 * fills in the same fields without prompting.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render;
using Rhino.UI;

namespace RDK.Commands
{
  public class ChangeLightType : Command
  {
    /// <summary>
    /// Holds the most recently constructed instance; the constructor below assigns it.
    /// </summary>
    internal static ChangeLightType Instance
    {
      get; private set;
    }

    public ChangeLightType()
    {
      Instance = this;
    }

    public override string EnglishName => LOC.COMMANDNAME("ChangeLightType");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      List<Guid> ids = new List<Guid>();
      // Selected objects are requested with lights included, and the ids of their LightGeometry
      // are stored rather than object ids, because the loop below resolves each one through
      // support.GetLightFromId.
      foreach (var ro in doc.Objects.GetSelectedObjects(true, false))
      {
        if (ro is LightObject lo && (lo.LightGeometry != null))
          ids.Add(lo.LightGeometry.Id);
      }

      // The user is asked to pick a single light only when the selection held no light with
      // geometry; cancelling that pick ends the command before any type is asked.
      if (ids.Count == 0)
      {
        var rc = RhinoGet.GetOneObject(Localization.LocalizeString("Select light to change", 2227), false, ObjectType.Light, out ObjRef obj_ref);
        if (rc != Result.Success || obj_ref == null)
          return Result.Cancel;
        if (obj_ref.Object() is LightObject lo && (lo.LightGeometry != null))
          ids.Add(lo.LightGeometry.Id);
      }

      LightStyle newStyle;
      // The new type is asked once and applied to every collected light.
      using (var go = new GetOption())
      {
        go.SetCommandPrompt(Localization.LocalizeString("New light type", 2228));
        int iPoint = go.AddOption(Localization.LocalizeCommandOptionName("Point", 2235));
        int iSpot = go.AddOption(Localization.LocalizeCommandOptionName("Spot", 2236));
        int iDirectional = go.AddOption(Localization.LocalizeCommandOptionName("Directional", 2237));
        int iLinear = go.AddOption(Localization.LocalizeCommandOptionName("Linear", 2238));
        int iRectangular = go.AddOption(Localization.LocalizeCommandOptionName("Rectangular", 2239));

        // Any result other than an option click, including Enter or Escape, cancels before any
        // light is touched.
        if (go.Get() != GetResult.Option)
          return Result.Cancel;

        // The picked index is compared with the values returned by AddOption, so the branches do
        // not depend on the order the options were added.
        int idx = go.OptionIndex();
        if (idx == iPoint)
          newStyle = LightStyle.WorldPoint;
        else if (idx == iSpot)
          newStyle = LightStyle.WorldSpot;
        else if (idx == iDirectional)
          newStyle = LightStyle.WorldDirectional;
        else if (idx == iLinear)
          newStyle = LightStyle.WorldLinear;
        else if (idx == iRectangular)
          newStyle = LightStyle.WorldRectangular;
        else
          return Result.Cancel;
      }

      bool any_applied = false;
      // All edits are made while one undo record is open, so converting several lights can be
      // undone as one step.
      using (var support = new LightManagerSupportClient(doc.RuntimeSerialNumber))
      {
        using (new RhinoDocUndoRecord(doc, Localization.LocalizeString("Change light type", 2229)))
        {
          foreach (var id in ids)
          {
            var light = support.GetLightFromId(id);
            // Ids that no longer resolve and sun lights are skipped, and they do not count toward
            // success.
            if (light == null || light.IsSunLight)
              continue;

            var light_object = support.ObjectFromLight(light);
            // When the light's document object is found, its id is passed on so that object is
            // hidden while prompting and only the gold preview shows; Guid.Empty hides nothing.
            var hidden_id = light_object?.Id ?? Guid.Empty;
            // A cancelled prompt skips only this light and the loop moves on to the next id;
            // ModifyLight runs only for lights whose new geometry was accepted.
            if (PromptGeometryForStyle(light, newStyle, hidden_id))
            {
              support.ModifyLight(light);
              any_applied = true;
            }
          }
        }
      }

      if (any_applied)
        doc.Views.Redraw();

      // Cancel is also returned when nothing was cancelled but no light changed, for example when
      // every collected id was a sun.
      return any_applied ? Result.Success : Result.Cancel;
    }

    /// <summary>
    /// Prompt the user for the geometry needed by the target light style.
    /// Returns false if the user cancelled at any prompt. When true is
    /// returned, the light's Location is preserved and its geometry fields
    /// are updated to describe the new type.
    ///
    /// Pass <paramref name="hideObjectId"/> to suppress that object from the
    /// viewport while prompting.
    /// </summary>
    public static bool PromptGeometryForStyle(Light light, LightStyle style, Guid hideObjectId)
    {
      // Location is read here and never written, so every new type keeps the light's position as
      // its start, apex or first corner.
      Point3d loc = light.Location;

      switch (style)
      {
        // A point light needs no extra geometry; Direction, Length and Width keep whatever values
        // they had.
        case LightStyle.WorldPoint:
          light.LightStyle = LightStyle.WorldPoint;
          return true;

        case LightStyle.WorldDirectional:
        {
          if (!GetDirectionWithPreview(Localization.LocalizeString("Light direction target", 2230), light, style, hideObjectId, out Point3d target_d))
            return false;

          var dir = target_d - loc;
          // A target on the light's own location gives a zero vector and is treated the same as a
          // cancel; the spot and linear cases apply the same test.
          if (!dir.IsValid || dir.IsZero)
            return false;

          light.LightStyle = LightStyle.WorldDirectional;
          light.Direction = dir;
          return true;
        }

        case LightStyle.WorldSpot:
        {
          if (!GetDirectionWithPreview(Localization.LocalizeString("Spotlight target", 2231), light, style, hideObjectId, out Point3d target_s))
            return false;

          var dir = target_s - loc;
          if (!dir.IsValid || dir.IsZero)
            return false;

          // The angle prompt starts from the current cone when the light is already a spot,
          // otherwise from 45 degrees; a current angle of 0, or 90 or more, also falls back to 45.
          double default_angle_deg = light.IsSpotLight ? RhinoMath.ToDegrees(light.SpotAngleRadians) : 45.0;
          if (default_angle_deg <= 0.0 || default_angle_deg >= 90.0)
            default_angle_deg = 45.0;

          // Live drag preview that sets the spot radius from the cursor and
          // derives the cone angle.
          if (!GetSpotAngleWithPreview(light, loc, target_s, hideObjectId, RhinoMath.ToRadians(default_angle_deg), out double angle_radians))
            return false;

          // Style, direction and angle are written only after both prompts succeed, so cancelling
          // the angle prompt leaves the light unchanged.
          light.LightStyle = LightStyle.WorldSpot;
          light.Direction = dir;
          light.SpotAngleRadians = angle_radians;
          // Fall back to a half-radius beam when HotSpot is unset or invalid.
          if (light.HotSpot <= 0.0 || light.HotSpot > 1.0)
            light.HotSpot = 0.5;
          return true;
        }

        case LightStyle.WorldLinear:
        {
          if (!GetDirectionWithPreview(Localization.LocalizeString("Light end point", 2232), light, style, hideObjectId, out Point3d target_l))
            return false;

          var dir = target_l - loc;
          if (!dir.IsValid || dir.IsZero)
            return false;

          light.LightStyle = LightStyle.WorldLinear;
          light.Direction = dir;
          // Length spans from the location to the picked end point, and Width is one twentieth of
          // that length along PerpendicularDirection; an end point 10 units away gives a width of
          // 0.5.
          light.Length = dir;
          light.Width = light.PerpendicularDirection * (dir.Length / 20.0);
          return true;
        }

        case LightStyle.WorldRectangular:
        {
          // Opposite-corner rectangle prompt with Direction aligned to the
          // active construction plane.
          if (!GetRectangleWithPreview(light, loc, hideObjectId, out Vector3d length, out Vector3d width, out Vector3d normal))
            return false;

          light.LightStyle = LightStyle.WorldRectangular;
          light.Length = length;
          light.Width = width;
          // For a rectangular light, Direction holds the construction plane normal rather than a
          // vector toward a picked target.
          light.Direction = normal;
          return true;
        }

        // Any other style leaves the light untouched and reports false.
        default:
          return false;
      }
    }

    /// <summary>
    /// Set Direction / Width / Length / SpotAngle on <paramref name="light"/>
    /// to sensible defaults for the newly chosen <paramref name="style"/>,
    /// without prompting the user.
    /// </summary>
    public static void ApplyDefaultGeometry(Light light, LightStyle style)
    {
      // Use the current direction if it's valid, else point downward.
      Vector3d dir = light.Direction;
      // For example, an unset or zero direction becomes (0, 0, -10).
      if (!dir.IsValid || dir.IsZero)
        dir = -Vector3d.ZAxis * 10.0;

      switch (style)
      {
        case LightStyle.WorldPoint:
          light.LightStyle = LightStyle.WorldPoint;
          break;

        case LightStyle.WorldDirectional:
          light.LightStyle = LightStyle.WorldDirectional;
          light.Direction = dir;
          break;

        case LightStyle.WorldSpot:
          light.LightStyle = LightStyle.WorldSpot;
          light.Direction = dir;
          // The spot angle is kept only when it is strictly between 0 and 90 degrees, and HotSpot
          // only when it lies in (0, 1]; otherwise they become 45 degrees and 0.5.
          if (light.SpotAngleRadians <= 0.0 || light.SpotAngleRadians >= RhinoMath.ToRadians(90.0))
            light.SpotAngleRadians = RhinoMath.ToRadians(45.0);
          if (light.HotSpot <= 0.0 || light.HotSpot > 1.0)
            light.HotSpot = 0.5;
          break;

        case LightStyle.WorldLinear:
        {
          light.LightStyle = LightStyle.WorldLinear;
          light.Direction = dir;
          var len = light.Length;
          // A missing length becomes 10 units along world X, so the width set below is 10 / 20 =
          // 0.5 units.
          if (!len.IsValid || len.IsZero)
            len = Vector3d.XAxis * 10.0;
          light.Length = len;
          light.Width = light.PerpendicularDirection * (len.Length / 20.0);
          break;
        }

        case LightStyle.WorldRectangular:
        {
          // Build a rectangle in the plane perpendicular to `dir`, keeping the
          // current Length / Width sizes when they are set.
          var plane = new Plane(light.Location, dir);
          var len = light.Length;
          var w   = light.Width;
          // Plane(origin, normal) picks its own X and Y axes perpendicular to dir; Length runs
          // along X and Width along negative Y, and any unset edge gets a size of 1 unit.
          double size_length = (len.IsValid && !len.IsZero) ? len.Length : 1.0;
          double size_width  = (w.IsValid   && !w.IsZero)   ? w.Length   : 1.0;
          light.LightStyle = LightStyle.WorldRectangular;
          light.Direction  = dir;
          light.Length     = plane.XAxis * size_length;
          light.Width      = -plane.YAxis * size_width;
          break;
        }
      }
    }

    /// <summary>
    /// Display conduit that culls one object by id while Enabled. Each prompt helper enables one
    /// before its GetPoint and disables it in finally, so the object reappears on every exit path,
    /// including cancel or an exception.
    /// </summary>
    private class PreviewHideConduit : DisplayConduit
    {
      private readonly Guid m_hidden_id;

      public PreviewHideConduit(Guid hiddenId)
      {
        m_hidden_id = hiddenId;
      }

      protected override void ObjectCulling(CullObjectEventArgs e)
      {
        // An event with no RhinoObject compares as null, never matches a Guid, and is never
        // culled.
        if (e.RhinoObject?.Id == m_hidden_id)
          e.CullObject = true;
      }
    }

    /// <summary>
    /// Asks for one point, drawing a rubber band line from the light's location and a preview of
    /// the target style built by MakePreviewLight at the cursor. Returns false on any unsuccessful
    /// result and then leaves point Unset.
    /// </summary>
    private static bool GetDirectionWithPreview(string prompt, Light light, LightStyle style, Guid hideObjectId, out Point3d point)
    {
      point = Point3d.Unset;
      Point3d loc = light.Location;

      PreviewHideConduit hide = null;
      // Guid.Empty means there is nothing to hide, so no conduit is created and the finally block
      // does nothing.
      if (hideObjectId != Guid.Empty)
      {
        hide = new PreviewHideConduit(hideObjectId) { Enabled = true };
      }

      try
      {
        using (var gp = new GetPoint())
        {
          gp.SetCommandPrompt(prompt);
          gp.DrawLineFromPoint(loc, true);

          gp.DynamicDraw += (sender, e) =>
          {
            var preview = MakePreviewLight(light, style, e.CurrentPoint);
            // MakePreviewLight returns null while the cursor sits on the light's location, so
            // nothing is drawn there.
            if (preview != null)
              e.Display.DrawLight(preview, System.Drawing.Color.Gold);
          };

          gp.Get();
          // Only a Success command result counts as a pick; every other outcome returns false.
          if (gp.CommandResult() != Result.Success)
            return false;

          point = gp.Point();
          return true;
        }
      }
      finally
      {
        if (hide != null)
          hide.Enabled = false;
      }
    }

    /// <summary>
    /// GetPoint that sets the spot radius from the picked point, or accepts a
    /// typed number as the cone angle in degrees. While prompting, DynamicDraw
    /// shows a gold spot light preview that follows the cursor, while the
    /// source light can be hidden.
    /// </summary>
    private static bool GetSpotAngleWithPreview(
      Light   light,
      Point3d location,
      Point3d target,
      Guid    hideObjectId,
      double  defaultAngleRadians,
      out double angleRadians)
    {
      // The out value is assigned first so every path leaves it set; a false return carries the
      // default angle.
      angleRadians = defaultAngleRadians;
      Vector3d axis = target - location;
      double height = axis.Length;
      // A target on the apex gives no cone axis, so the prompt is never shown.
      if (height <= RhinoMath.ZeroTolerance)
        return false;

      axis.Unitize();
      // direction keeps the full, non-unit vector for the preview's Direction, while axis is
      // unitized for the radius calculation.
      Vector3d direction = target - location;

      PreviewHideConduit hide = null;
      if (hideObjectId != Guid.Empty)
        hide = new PreviewHideConduit(hideObjectId) { Enabled = true };

      try
      {
        using (var gp = new GetPoint())
        {
          gp.SetCommandPrompt(Localization.LocalizeString("Spotlight radius. Type a number for the cone angle in degrees", 2233));
          // The rubber band line runs from the target, so the cursor's offset from the axis reads
          // as the cone radius at the target end.
          gp.DrawLineFromPoint(target, true);
          gp.AcceptNumber(true, false);

          gp.DynamicDraw += (sender, e) =>
          {
            double angle = AngleFromRadiusPoint(e.CurrentPoint, location, axis, height);
            var preview = MakeSpotPreview(light, direction, angle);
            if (preview != null)
              e.Display.DrawLight(preview, System.Drawing.Color.Gold);
          };

          GetResult rc = gp.Get();
          if (rc == GetResult.Number)
          {
            // Typed degrees are clamped to the same 1 to 89 range as AngleFromRadiusPoint; for
            // example, 120 becomes 89 and 0.5 becomes 1.
            double deg = gp.Number();
            if (deg < 1.0)
              deg = 1.0;
            if (deg > 89.0)
              deg = 89.0;
            angleRadians = RhinoMath.ToRadians(deg);
            return true;
          }

          if (rc == GetResult.Point)
          {
            angleRadians = AngleFromRadiusPoint(gp.Point(), location, axis, height);
            return true;
          }

          // Any other result, such as cancel, returns false with the default angle in
          // angleRadians.
          return false;
        }
      }
      finally
      {
        if (hide != null)
          hide.Enabled = false;
      }
    }

    /// <summary>
    /// Measures the point's perpendicular distance from the axis line through apex as the cone
    /// radius, discarding the component along the axis, and returns atan2(radius, height) clamped
    /// to 1 to 89 degrees. For example, height 10 with a point 10 units off the axis gives 45
    /// degrees; a point on the axis gives 0, which is raised to 1.
    /// </summary>
    private static double AngleFromRadiusPoint(Point3d p, Point3d apex, Vector3d unitAxis, double height)
    {
      Vector3d v = p - apex;
      double along = v * unitAxis;
      Vector3d radial = v - along * unitAxis;
      double radius = radial.Length;
      double deg = RhinoMath.ToDegrees(System.Math.Atan2(radius, height));
      if (deg < 1.0)
        deg = 1.0;
      if (deg > 89.0)
        deg = 89.0;
      return RhinoMath.ToRadians(deg);
    }

    /// <summary>
    /// Builds the drag preview on a duplicate so the light being edited is never changed; returns
    /// null if the duplicate is not a Light. HotSpot uses the same (0, 1] fallback as the spot case
    /// in PromptGeometryForStyle.
    /// </summary>
    private static Light MakeSpotPreview(Light baseLight, Vector3d direction, double angleRadians)
    {
      if (!(baseLight.Duplicate() is Light preview))
        return null;

      preview.LightStyle = LightStyle.WorldSpot;
      preview.Direction = direction;
      preview.SpotAngleRadians = angleRadians;
      if (preview.HotSpot <= 0.0 || preview.HotSpot > 1.0)
        preview.HotSpot = 0.5;

      return preview;
    }

    /// <summary>
    /// Two-click rectangle prompt on the active construction plane.
    /// The drag shows a full rectangle, and the preview light's Direction is
    /// fixed to the construction-plane normal.
    /// </summary>
    private static bool GetRectangleWithPreview(Light light, Point3d corner, Guid hideObjectId, out Vector3d lengthVec, out Vector3d widthVec, out Vector3d normal)
    {
      lengthVec = Vector3d.Zero;
      widthVec  = Vector3d.Zero;

      // World XY is used when there is no active view; otherwise the active viewport's
      // construction plane is used, with its origin moved to the light's location, which becomes
      // the first corner.
      var plane = Plane.WorldXY;
      var view  = RhinoDoc.ActiveDoc?.Views?.ActiveView;
      if (view != null)
        plane = view.ActiveViewport.ConstructionPlane();
      plane.Origin = corner;
      // normal is assigned before the prompt so it is set on every return, including a cancel.
      normal = plane.ZAxis;

      PreviewHideConduit hide = null;
      if (hideObjectId != Guid.Empty)
        hide = new PreviewHideConduit(hideObjectId) { Enabled = true };

      try
      {
        using (var gp = new GetPoint())
        {
          gp.SetCommandPrompt(Localization.LocalizeString("Opposite corner of the rectangular light", 2234));
          gp.DrawLineFromPoint(corner, true);

          gp.DynamicDraw += (sender, e) =>
          {
            // While dragging, a rectangle with a zero edge is simply not drawn.
            if (BuildRectangle(plane, corner, e.CurrentPoint, out var len, out var wid))
            {
              var preview = MakeRectanglePreview(light, corner, len, wid, plane.ZAxis);
              if (preview != null)
                e.Display.DrawLight(preview, System.Drawing.Color.Gold);
            }
          };

          gp.Get();
          if (gp.CommandResult() != Result.Success)
            return false;

          // The final pick is checked again: a point in line with the corner along either plane
          // axis gives a zero edge and returns false.
          if (!BuildRectangle(plane, corner, gp.Point(), out lengthVec, out widthVec))
            return false;

          normal = plane.ZAxis;
          return true;
        }
      }
      finally
      {
        if (hide != null)
          hide.Enabled = false;
      }
    }

    /// <summary>
    /// Compute the two edge vectors of the rectangle defined by
    /// (corner, opposite) projected onto the plane's X/Y axes. Returns false
    /// when either dimension is effectively zero.
    /// </summary>
    private static bool BuildRectangle(Plane plane, Point3d corner, Point3d opposite, out Vector3d lengthVec, out Vector3d widthVec)
    {
      // For example, with world XY, corner (0,0,0) and opposite (4,-2,3) give length (4,0,0) and
      // width (0,-2,0). The offset along the normal is dropped, and signs are kept so the edges
      // point toward the opposite corner.
      var delta = opposite - corner;
      double lenDot = delta * plane.XAxis;
      double widDot = delta * plane.YAxis;
      lengthVec = plane.XAxis * lenDot;
      widthVec  = plane.YAxis * widDot;
      return System.Math.Abs(lenDot) > RhinoMath.ZeroTolerance
          && System.Math.Abs(widDot) > RhinoMath.ZeroTolerance;
    }

    /// <summary>
    /// Preview light for the rectangular-light prompt. Direction is set
    /// explicitly to the construction-plane normal.
    /// </summary>
    private static Light MakeRectanglePreview(Light baseLight, Point3d corner, Vector3d lengthVec, Vector3d widthVec, Vector3d normal)
    {
      // Works on a duplicate so the dragged geometry never reaches the light being edited.
      if (!(baseLight.Duplicate() is Light preview))
        return null;

      preview.LightStyle = LightStyle.WorldRectangular;
      preview.Location   = corner;
      preview.Length     = lengthVec;
      preview.Width      = widthVec;
      preview.Direction  = normal;
      return preview;
    }

    /// <summary>
    /// Build a preview clone of <paramref name="baseLight"/> configured for
    /// <paramref name="style"/> with geometry derived from the user's current
    /// prompt target (origin = light.Location, target = <paramref name="target"/>).
    /// Returns null when the target point is degenerate (same as apex).
    /// </summary>
    private static Light MakePreviewLight(Light baseLight, LightStyle style, Point3d target)
    {
      var dir = target - baseLight.Location;
      if (!dir.IsValid || dir.IsZero)
        return null;

      if (!(baseLight.Duplicate() is Light preview))
        return null;

      // Point style has no preview that depends on the target, so it falls to default and returns
      // null.
      switch (style)
      {
        case LightStyle.WorldDirectional:
          preview.LightStyle = LightStyle.WorldDirectional;
          preview.Direction = dir;
          break;

        case LightStyle.WorldSpot:
          preview.LightStyle = LightStyle.WorldSpot;
          preview.Direction = dir;
          // Keep the base SpotAngle so the preview matches the current
          // light's cone. Fall back to something reasonable if it's unset on
          // the base.
          if (preview.SpotAngleRadians <= 0.0 || preview.SpotAngleRadians >= RhinoMath.ToRadians(90.0))
            preview.SpotAngleRadians = RhinoMath.ToRadians(45.0);
          break;

        case LightStyle.WorldLinear:
          preview.LightStyle = LightStyle.WorldLinear;
          preview.Direction = dir;
          preview.Length = dir;
          // Uses the same length and one-twentieth width rule as the linear case in
          // PromptGeometryForStyle.
          preview.Width = preview.PerpendicularDirection * (dir.Length / 20.0);
          break;

        case LightStyle.WorldRectangular:
        {
          // Preview only; full rectangle+normal UX uses GetRectangleWithPreview.
          var plane = new Plane(baseLight.Location, dir);
          preview.LightStyle = LightStyle.WorldRectangular;
          preview.Direction = dir;
          // Uses edges 1 unit long along the plane's own axes, matching the size
          // ApplyDefaultGeometry uses for unset edges.
          preview.Length = plane.XAxis * 1.0;
          preview.Width = -plane.YAxis * 1.0;
          break;
        }

        default:
          return null;
      }
      return preview;
    }
  }
}
