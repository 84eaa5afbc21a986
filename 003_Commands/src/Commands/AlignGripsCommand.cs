/*
 * Moves selected control points (grips) onto a curve, a line or a plane, chosen from an option
 * list. RunCommand first collects the grips, then loops on the option prompt until Enter picks a
 * mode and dispatches to one of three helpers. Each helper gets its target geometry, projects
 * every grip's original location onto it, moves the grip, then updates the grip owners and
 * redraws. The chosen mode is stored in an instance field only when alignment succeeds, so a later
 * run starts on that mode.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.UI;

namespace Commands.Commands
{
  [Rhino.Commands.CommandStyle(Style.Hidden)]
  public class AlignGripsCommand : Rhino.Commands.Command
  {
    /// <summary>
    /// Index into the Curve/Line/Plane list, kept between runs of the command and written only
    /// after a successful alignment.
    /// </summary>
    private int m_align_index;

    public override string EnglishName => "TestAlignControlPoints";

    /// <summary>
    /// Rhino command entry point.
    /// </summary>
    /// <param name="doc">The document in which the command is being executed.</param>
    /// <param name="mode">
    /// mode will equal Rhino.Commands.RunMode.Interactive when the command is run from the 
    /// command line or menu and will equal Rhino.Commands.RunMode.Scripted when the command
    /// is run from a scripting language.
    /// </param>
    /// <returns>
    /// A Rhino.Commands.Result enum value indicating the success. 
    /// </returns>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      const Rhino.DocObjects.ObjectType geometryFilter = Rhino.DocObjects.ObjectType.Grip;
      var go = new Rhino.Input.Custom.GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select control points to align",443));
      go.GeometryFilter = geometryFilter;
      go.SubObjectSelect = false;
      // At least one grip is required and there is no upper limit (0).
      go.GetMultiple(1, 0);
      if (go.CommandResult() != Rhino.Commands.Result.Success)
        return go.CommandResult();

      LocalizeStringPair[] align_mode_list = new Rhino.UI.LocalizeStringPair[] {
        Rhino.UI.Localization.LocalizeCommandOptionName("Curve",1129),
        Rhino.UI.Localization.LocalizeCommandOptionName("Line",1173),
        Rhino.UI.Localization.LocalizeCommandOptionName("Plane",1174),
      };

      // Clamps the stored index into 0..2, so a stale or out-of-range value still selects a valid
      // list entry.
      int align_mode_current_index = RhinoMath.Clamp(m_align_index, 0, align_mode_list.Length - 1);
      var gs = new Rhino.Input.Custom.GetOption();
      gs.SetCommandPrompt(Localization.LocalizeString("Set alignment mode. Press Enter to accept",1125));
      // Pressing Enter returns GetResult.Nothing, which is the signal to run the alignment with
      // the current mode.
      gs.AcceptNothing(true);
      while (true)
      {
        // Options are cleared and re-added on every pass so the list shows the newly chosen index
        // and is not added a second time.
        gs.ClearCommandOptions();
        gs.AddOptionList(Rhino.UI.Localization.LocalizeCommandOptionName("Align",1175), align_mode_list, align_mode_current_index);

        var gs_rc = gs.Get();
        if (gs_rc == GetResult.Option)
        {
          var option = gs.Option();
          if (option == null)
            return Rhino.Commands.Result.Failure;
          // Picking an option only changes the mode and re-prompts; no geometry moves until Enter
          // is pressed.
          align_mode_current_index = option.CurrentListOptionIndex;
          continue;
        }

        if (gs_rc == GetResult.Nothing)
        {
          // Index 0 is Curve and 1 is Line; any other index, in practice 2, falls through to
          // Plane.
          if (0 == align_mode_current_index)
          {
            var rc = AlignGripsToCurve(doc, go);
            if (rc == Rhino.Commands.Result.Success)
              m_align_index = align_mode_current_index;
            return rc;
          }

          if (1 == align_mode_current_index)
          {
            var rc = AlignGripsToLine(doc, go);
            if (rc == Rhino.Commands.Result.Success)
              m_align_index = align_mode_current_index;
            return rc;
          }

          {
            var rc = AlignGripsToPlane(doc, go);
            if (rc == Rhino.Commands.Result.Success)
              m_align_index = align_mode_current_index;
            return rc;
          }
        }
        // Any result other than an option or Enter, such as Escape, ends the command as cancelled
        // without moving grips.
        return Rhino.Commands.Result.Cancel;
      }
    }

    /// <summary>
    /// Projects each grip onto the infinite line the user draws and moves it there.
    /// </summary>
    private Rhino.Commands.Result AlignGripsToLine(RhinoDoc doc, Rhino.Input.Custom.GetObject go)
    {
      if (doc == null || go == null)
        return Rhino.Commands.Result.Failure;

      var gl = new Rhino.Input.Custom.GetLine();
      // Enables every GetLine variation, so the line can be entered in more ways than two picked
      // points.
      gl.EnableAllVariations(true);
      Rhino.Geometry.Line line;
      Rhino.Commands.Result rc = gl.Get(out line);
      if (rc != Rhino.Commands.Result.Success)
        return rc;

      using (var gripobjects = new TransformObjectList())
      {
        // Gathers the grips selected by the first prompt into a transform list, from which the
        // grips and their owners are read below.
        gripobjects.AddObjects(go, true);
        GripObject[] grips = gripobjects.GripArray();
        foreach (GripObject grip in grips)
        {
          // Passing false does not limit the result to the segment, so grips project onto the line
          // extended past its ends.
          Rhino.Geometry.Point3d p = line.ClosestPoint(grip.OriginalLocation, false);
          if (p.IsValid)
            grip.Move(p);
        }
        // Grip moves only take effect on the owning objects after GripUpdate is called for each
        // owner.
        RhinoObject[] grip_owners = gripobjects.GripOwnerArray();
        foreach (var it in grip_owners)
          doc.Objects.GripUpdate(it, true);
        doc.Views.Redraw();
      }
      return Rhino.Commands.Result.Success;
    }

    /// <summary>
    /// Projects each grip onto a picked curve, which may be a sub-object such as an edge, and moves
    /// it there.
    /// </summary>
    private Rhino.Commands.Result AlignGripsToCurve(RhinoDoc doc, Rhino.Input.Custom.GetObject go)
    {
      if (doc == null || go == null)
        return Rhino.Commands.Result.Failure;

      var gc = new Rhino.Input.Custom.GetObject();
      gc.SetCommandPrompt(Localization.LocalizeString("Select alignment curve",1126));
      gc.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
      gc.SubObjectSelect = true;
      // Pre-selected objects are not taken as the curve, and the grips already selected stay
      // selected during the post-pick.
      gc.EnablePreSelect(false, true);
      gc.DeselectAllBeforePostSelect = false;
      gc.Get();
      if (gc.CommandResult() != Rhino.Commands.Result.Success)
        return gc.CommandResult();

      // The first picked object must yield a curve; otherwise the command fails without moving
      // anything.
      Rhino.Geometry.Curve curve = gc.Object(0).Curve();
      if (curve == null)
        return Rhino.Commands.Result.Failure;

      using (var gripobjects = new TransformObjectList())
      {
        gripobjects.AddObjects(go, true);
        GripObject[] grips = gripobjects.GripArray();
        foreach (GripObject grip in grips)
        {
          double t = 0;
          // When no closest parameter is found, that grip is left where it is and the loop
          // continues.
          if (curve.ClosestPoint(grip.OriginalLocation, out t))
          {
            Rhino.Geometry.Point3d p = curve.PointAt(t);
            if (p.IsValid)
              grip.Move(p);
          }
        }
        RhinoObject[] grip_owners = gripobjects.GripOwnerArray();
        foreach (var it in grip_owners)
          doc.Objects.GripUpdate(it, true);
        doc.Views.Redraw();
      }
      return Rhino.Commands.Result.Success;
    }

    /// <summary>
    /// Projects each grip perpendicularly onto a user-defined plane; for example, a grip at (3,4,5)
    /// moved onto the world XY plane ends at (3,4,0).
    /// </summary>
    private Rhino.Commands.Result AlignGripsToPlane(RhinoDoc doc, Rhino.Input.Custom.GetObject go)
    {
      if (doc == null || go == null)
        return Rhino.Commands.Result.Failure;

      Rhino.Geometry.Plane plane;
      var rc = Rhino.Input.RhinoGet.GetPlane(out plane);
      if (rc != Rhino.Commands.Result.Success)
        return rc;

      using (var gripobjects = new TransformObjectList())
      {
        gripobjects.AddObjects(go, true);
        GripObject[] grips = gripobjects.GripArray();
        foreach (GripObject grip in grips)
        {
          // Uses OriginalLocation, the grip's position before any move, as the point to project.
          Rhino.Geometry.Point3d p = plane.ClosestPoint(grip.OriginalLocation);
          if (p.IsValid)
            grip.Move(p);
        }
        RhinoObject[] grip_owners = gripobjects.GripOwnerArray();
        foreach (var it in grip_owners)
          doc.Objects.GripUpdate(it, true);
        doc.Views.Redraw();
      }
      return Rhino.Commands.Result.Success;
    }
  }

}
