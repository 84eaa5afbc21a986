/*
 * Runs either the annotation Text command or the Text Object command, depending on the flag a
 * derived class passes to the constructor. It fills an RTextViewModel and lets the user edit it in
 * a modal dialog, or through command-line options when scripted. RunCommand drives the whole flow:
 * it prepares the current style and a reusable text entity, then calls RunInteractive or
 * RunScript. After that it either places one text annotation through PositionText, or turns the
 * text into curves, surfaces, polysurfaces or extrusions in AddTextObjectResultsToDoc, which uses
 * the nested PositionObjects point getter to drag them into place. Instance fields carry rotation,
 * a height override and the text entities from one run of the same command instance to the next,
 * while text-object options live in the command's persistent settings. Every non-success return
 * after the editing step puts the document's current annotation style index back to what it was at
 * the start.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.UI;

namespace Commands.Commands
{
  /// <summary>
  /// Shared base for both commands. A subclass passes true to make text-object geometry and false
  /// to add a single annotation text entity.
  /// </summary>
  public abstract class RTextBaseCommand : Rhino.Commands.Command
  {

    /// <summary>
    /// The flag is fixed for the life of the instance and selects the branch taken at each
    /// mode-dependent step in RunCommand, RunScript and RunInteractive.
    /// </summary>
    protected RTextBaseCommand(bool textObject)
    {
      MakeTextObject = textObject;
    }

    protected bool MakeTextObject { get; }

    /// <summary>
    /// Rotation in degrees kept between runs. It is converted to radians when entities are created
    /// and is written back from the model once the style check passes, even if placement is then
    /// cancelled.
    /// </summary>
    private double m_text_rotation;
    /// <summary>
    /// Source entity for text objects, built only on the first text-object run from the saved font
    /// and string settings and reused afterwards, so later runs start from the string last typed.
    /// </summary>
    private Rhino.Geometry.TextEntity m_text_object_text;
    /// <summary>
    /// Annotation entity reused across runs. Its plane is reset to WorldXY on each run because a
    /// successful run leaves it on the picked placement plane.
    /// </summary>
    private Rhino.Geometry.TextEntity m_text_entity;
    /// <summary>
    /// Height forced onto the model on the next run. A value of 0 means the last placed text did
    /// not override the style height, so the style's own height is used.
    /// </summary>
    private double m_last_text_height;

    /// <summary>
    /// Order matters here: prepare style and entity, edit through script or dialog, resolve the
    /// edited style, then either place the annotation or build and persist text-object geometry.
    /// Each early exit restores the style index before returning.
    /// </summary>
    protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      // Only the annotation Text command sends the start event; the text-object variant skips it.
      if (!MakeTextObject)
        Analytics.Send("command: Text", "start");
      // Text is placed relative to the active view's construction plane. With no active view,
      // WorldXY is used as the plane handed to PositionText.
      var current_view = doc.Views.ActiveView;
      var current_plane = Rhino.Geometry.Plane.WorldXY;
      if (null != current_view)
        current_plane = current_view.ActiveViewport.ConstructionPlane();

      // Captured now so that, if the current style index has changed by a non-success exit, it can
      // be set back.
      int dimstyle_index = doc.DimStyles.CurrentIndex;
      var current_dimstyle = doc.DimStyles.Current;

      // A style whose font quartet is not installed is switched to the default Rhino font before
      // any entity is built from it.
      if( !Rhino.UI.Annotations.Functions.QuartetNameIsInstalled(current_dimstyle.Font.QuartetName))
      {
        current_dimstyle.Font = Rhino.UI.Annotations.Functions.DefaultRhinoFont;
      }

      double text_rotation_radians = Rhino.RhinoMath.ToRadians(m_text_rotation);
      // First text-object run only: the saved font family (defaulting to the style's family) is
      // assigned to the style before the entity is created from it, and the saved string defaults
      // to "Rhino".
      if (MakeTextObject && (m_text_object_text == null))
      {
        current_dimstyle.Font = new Rhino.DocObjects.Font(base.Settings.GetString("TextObjectFont", current_dimstyle.Font.FamilyName));
        string text_object_string = base.Settings.GetString("TextObjectString", "Rhino");
        m_text_object_text = Rhino.Geometry.TextEntity.Create(text_object_string, Rhino.Geometry.Plane.WorldXY, current_dimstyle, false, 0, text_rotation_radians);
      }

      // Both entities are built on WorldXY; the real placement plane is applied only after a
      // location is picked.
      if (m_text_entity == null)
        m_text_entity = Rhino.Geometry.TextEntity.Create("", Rhino.Geometry.Plane.WorldXY, current_dimstyle, false, 0, text_rotation_radians);
      else
        m_text_entity.Plane = Rhino.Geometry.Plane.WorldXY;

      // The model edits whichever entity matches the mode, so changes made by the dialog or script
      // end up on this object.
      var text = MakeTextObject ? m_text_object_text : m_text_entity;

      // check for multi-line input.  We don't allow this
      var replace_multi_line = new { WasReplaced = false, OriginalText = "", ReplacedWith = "" };
      // Scripted text-object input must be a single line. On Windows, "AB\r\nCD" becomes "ABCD"
      // and a bare "AB\nCD" becomes "AB CD". The original is kept in the anonymous object so it
      // can be restored later.
      if (MakeTextObject && (mode == Rhino.Commands.RunMode.Script))
      {
        if( m_text_object_text.PlainText.Contains(Environment.NewLine) || m_text_object_text.PlainText.Contains("\n") )
        {
          replace_multi_line = new { WasReplaced = true, OriginalText = m_text_object_text.PlainText, ReplacedWith = m_text_object_text.PlainText.Replace(Environment.NewLine, "").Replace('\n', ' ') };
          m_text_object_text.PlainText = replace_multi_line.ReplacedWith;
        }
      }

      // The model starts from the remembered rotation. The remembered height is only applied when
      // the previous run overrode the style height.
      var model = new Rhino.UI.ViewModels.RTextViewModel(0, doc, text, current_dimstyle)
      {
        TextRotationDegrees = m_text_rotation
      };
      if (m_last_text_height > 0)
        model.TextHeight = m_last_text_height;

      // Text-object options come from persistent settings, with the style's font, height and
      // alignment as fallbacks. The saved TextObjectHeight replaces any height set just above.
      if (MakeTextObject)
      {
        model.SelectedFontQuartetName = base.Settings.GetString("TextObjectFont", current_dimstyle.Font.FamilyPlusFaceName);
        model.TextObjectScriptedBold = base.Settings.GetBool("TextObjectScriptedBold", current_dimstyle.Font.Bold);
        model.TextObjectScriptedItalic = base.Settings.GetBool("TextObjectScriptedItalic", current_dimstyle.Font.Italic);
        model.TextHeight = base.Settings.GetDouble("TextObjectHeight", current_dimstyle.TextHeight);
        model.TextObjectType = base.Settings.GetInteger("TextObjectType", 0);
        model.TextObjectThickness = base.Settings.GetDouble("TextObjectThickness", 10.0);
        model.TextObjectGrouping = base.Settings.GetBool("TextObjectGrouping", false);
        model.TextObjectAllowSingleStroke = base.Settings.GetBool("TextObjectAllowSingleStroke", false);
        model.TextObjectMakeSmallCaps = base.Settings.GetBool("TextObjectMakeSmallCaps", false);
        // Small caps scale is stored as a percentage (default 80) and divided by 100 when geometry
        // is built.
        model.TextObjectSmallCapsScale = base.Settings.GetDouble("TextObjectSmallCapsScale", 80);
        model.TextObjectAddSpacing = base.Settings.GetBool("TextObjectAddSpacing", false);
        model.TextObjectSpacing = base.Settings.GetDouble("TextObjectSpacing", 0);
        model.TextObjectUseTextCenterToPosition = base.Settings.GetBool("UseTextCenterToPosition", false);
        model.HorizontalAlignment = base.Settings.GetEnumValue("TextObjectHorizontalAlignment", current_dimstyle.TextHorizontalAlignment);
        model.VerticalAlignment = base.Settings.GetEnumValue("TextObjectVerticalAlignment", current_dimstyle.TextVerticalAlignment);
      }

      // Script mode collects everything on the command line; otherwise a modal dialog edits the
      // same model in place.
      var rc = (mode == Rhino.Commands.RunMode.Script) ? RunScript(model, doc) : RunInteractive(model);

      // Cancel or failure from editing ends the command here, after putting back the style index
      // if it changed.
      if (rc != Rhino.Commands.Result.Success)
      {
        if (dimstyle_index != doc.DimStyles.CurrentIndex)
          doc.DimStyles.SetCurrent(dimstyle_index, true);
        return rc;
      }

      // if we have replaced a multi lined tehxt and the text string was not changed, then
      // revert back
      if (MakeTextObject && (mode == Rhino.Commands.RunMode.Script) && replace_multi_line.WasReplaced)
      {
        // If the scripted string is still the flattened one, ignoring surrounding whitespace, the
        // original multi-line text is put back. A default accepted unchanged therefore keeps its
        // line breaks.
        if (text.PlainText.Trim() == replace_multi_line.ReplacedWith.Trim())
          text.PlainText = replace_multi_line.OriginalText;
      }

      if (!MakeTextObject)
      {
        // disable wrap if width hasn't been changed.
        var text_width = text.TextModelWidth;
        // Wrapping is switched on only when the dialog's wrap width is narrower than the text's
        // natural width. A wrap width of 10 against a text width of 25 wraps at 10, while a width
        // of 25 or more leaves the text unwrapped.
        if (model.WrapWidth < text_width)
        {
          text.TextIsWrapped = true;
          text.FormatWidth = model.WrapWidth;
          text.WrapText();
        }
      }

      // Resolve the style the edited text actually uses. A null result ends the command with
      // Nothing after restoring the style index.
      current_dimstyle = text.GetDimensionStyle(model.ParentDimensionStyle);
      if (current_dimstyle == null)
      {
        if (dimstyle_index != doc.DimStyles.CurrentIndex)
          doc.DimStyles.SetCurrent(dimstyle_index, true);
        return Rhino.Commands.Result.Nothing;
      }
      // Remembered before placement, so a cancelled pick still keeps the new rotation for the next
      // run.
      m_text_rotation = model.TextRotationDegrees;

      if (!MakeTextObject)
      {
        // Annotation text: the user picks a location. On success the entity takes the picked plane
        // and is added to the document.
        rc = PositionText(doc, ref current_plane, text, current_dimstyle);
        if (rc == Rhino.Commands.Result.Success)
        {
          text.Plane = current_plane;
          doc.Objects.AddText(text);
        }
        if (rc == Rhino.Commands.Result.Success)
        {
          // Remember the entity and whether the height was overridden, so the next run starts from
          // the same values; a non-overridden height resets the memory to 0.
          m_text_entity = text;
          if (model.IsTextHeightOverridden)
            m_last_text_height = model.TextHeight;
          else
            m_last_text_height = 0;
        }
        if (rc != Rhino.Commands.Result.Success)
        {
          if (dimstyle_index != doc.DimStyles.CurrentIndex)
            doc.DimStyles.SetCurrent(dimstyle_index, true);
        }
        doc.Views.Redraw();

        return rc;
      }

      if( MakeTextObject )
      {
        if (mode == Rhino.Commands.RunMode.Script)
        {
          // Only the scripted path applies the chosen face, bold and italic to the entity at this
          // point.
          text.SetFacename(true, model.SelectedFontQuartetName);
          text.SetBold(model.TextObjectScriptedBold);
          text.SetItalic((model.TextObjectScriptedItalic));
        }

        // Every text-object option is persisted, including the final string, so the next run's
        // first-run setup and model defaults start from these values.
        base.Settings.SetString("TextObjectFont", model.SelectedFontQuartetName);
        base.Settings.SetString("TextObjectString", text.PlainText);
        base.Settings.SetBool("TextObjectScriptedBold", model.TextObjectScriptedBold);
        base.Settings.SetBool("TextObjectScriptedItalic", model.TextObjectScriptedItalic);
        base.Settings.SetDouble("TextObjectHeight", model.TextHeight);

        base.Settings.SetInteger("TextObjectType", model.TextObjectType);
        base.Settings.SetDouble("TextObjectThickness", model.TextObjectThickness);
        base.Settings.SetBool("TextObjectGrouping", model.TextObjectGrouping);
        base.Settings.SetBool("TextObjectAllowSingleStroke", model.TextObjectAllowSingleStroke);
        base.Settings.SetBool("TextObjectMakeSmallCaps", model.TextObjectMakeSmallCaps);
        base.Settings.SetDouble("TextObjectSmallCapsScale", model.TextObjectSmallCapsScale);
        base.Settings.SetBool("TextObjectAddSpacing", model.TextObjectAddSpacing);
        base.Settings.SetDouble("TextObjectSpacing", model.TextObjectSpacing);
        base.Settings.SetBool("UseTextCenterToPosition", model.TextObjectUseTextCenterToPosition);

        // Alignments are saved by their named value, and a null alignment is saved as Left. A
        // value outside the three handled cases leaves the stored setting unchanged.
        if (model.HorizontalAlignment.HasValue)
        {
          switch (model.HorizontalAlignment)
          {
            case Rhino.DocObjects.TextHorizontalAlignment.Left:
              base.Settings.SetEnumValue("TextObjectHorizontalAlignment", Rhino.DocObjects.TextHorizontalAlignment.Left);
              break;
            case Rhino.DocObjects.TextHorizontalAlignment.Center:
              base.Settings.SetEnumValue("TextObjectHorizontalAlignment", Rhino.DocObjects.TextHorizontalAlignment.Center);
              break;
            case Rhino.DocObjects.TextHorizontalAlignment.Right:
              base.Settings.SetEnumValue("TextObjectHorizontalAlignment", Rhino.DocObjects.TextHorizontalAlignment.Right);
              break;
          }
        }
        else
          base.Settings.SetEnumValue("TextObjectHorizontalAlignment", Rhino.DocObjects.TextHorizontalAlignment.Left);

        // Only Top, Middle and Bottom are written; any other vertical value keeps the earlier
        // setting. A null alignment is saved as Bottom.
        if (model.VerticalAlignment.HasValue)
        {
          switch (model.VerticalAlignment)
          {
            case Rhino.DocObjects.TextVerticalAlignment.Top:
              base.Settings.SetEnumValue("TextObjectVerticalAlignment", Rhino.DocObjects.TextVerticalAlignment.Top);
              break;
            case Rhino.DocObjects.TextVerticalAlignment.Middle:
              base.Settings.SetEnumValue("TextObjectVerticalAlignment", Rhino.DocObjects.TextVerticalAlignment.Middle);
              break;
            case Rhino.DocObjects.TextVerticalAlignment.Bottom:
              base.Settings.SetEnumValue("TextObjectVerticalAlignment", Rhino.DocObjects.TextVerticalAlignment.Bottom);
              break;
          }
        }
        else
          base.Settings.SetEnumValue("TextObjectVerticalAlignment", Rhino.DocObjects.TextVerticalAlignment.Bottom);
      }

      // Solids become extrusions when the application is set to use extrusions, so type 2 maps to
      // 3. Types 0 (curves) and 1 (surfaces) pass through unchanged.
      int type = model.TextObjectType;
      if (1 < type && Rhino.ApplicationSettings.GeneralSettings.UseExtrusions)
        type = 3;

      // Small caps scale is a percentage, so 80 becomes 0.8; with small caps off the scale is 1.0.
      // Spacing is 0 unless AddSpacing is on, and the thickness is passed as the height argument.
      rc = AddTextObjectResultsToDoc(doc, type,
        model.TextObjectAllowSingleStroke,
        model.TextObjectGrouping,
        model.TextObjectUseTextCenterToPosition,
        model.TextObjectMakeSmallCaps ? model.TextObjectSmallCapsScale / 100.0 : 1.0,
        model.TextObjectThickness,
        model.TextObjectAddSpacing ? model.TextObjectSpacing : 0.0,
        text, text.GetDimensionStyle(model.ParentDimensionStyle));
      doc.Views.Redraw();

      if (rc != Rhino.Commands.Result.Success)
      {
        if (dimstyle_index != doc.DimStyles.CurrentIndex)
          doc.DimStyles.SetCurrent(dimstyle_index, true);
      }

      return rc;
    }

    /// <summary>
    /// Builds geometry of the requested type from the text, lets the user drag it into place, and
    /// adds each piece to the current layer. Returns the point getter's result, or Failure for a
    /// null text or a type outside 0 to 3.
    /// </summary>
    private Rhino.Commands.Result AddTextObjectResultsToDoc(
      Rhino.RhinoDoc doc,
      int textObjectType, // 0=curves, 1=surface, 2=sopids
      bool bAllowOpen,
      bool bGroupObjects,
      bool bUseCenterToPostion,
      double smallCapsScale,
      double height,
      double spacing,
      Rhino.Geometry.TextEntity text,
      Rhino.DocObjects.DimensionStyle dimstyle
      )
    {
      if (text == null)
        return Rhino.Commands.Result.Failure;

      var attributes = new Rhino.DocObjects.ObjectAttributes
      {
        LayerIndex = doc.Layers.CurrentLayerIndex
      };

      // Grouping creates one group named after the text string, and every object added below
      // becomes a member through the shared attributes.
      if (bGroupObjects)
      {
        int group_index = doc.Groups.Add(text.PlainText);
        attributes.AddToGroup(group_index);
      }

      dimstyle.DrawForward = false;

      var rc = Rhino.Commands.Result.Failure;
      // Curves: the single-stroke flag reaches CreateCurves as its allow-open argument.
      if (textObjectType == 0)
      {
        var curves = text.CreateCurves(dimstyle, bAllowOpen, smallCapsScale, spacing);
        int count = curves.Length;
        // Only the curve array is handed to the getter. If the point pick does not succeed,
        // nothing is added and its result is returned.
        using (var position_objects = new PositionObjects(text.Plane.Origin, curves, null, null, bUseCenterToPostion))
        {
          rc = position_objects.GetTransform(out var xform);
          if (rc == Rhino.Commands.Result.Success)
          {
            // Each curve is transformed in place before being added, so the document receives the
            // placed geometry.
            for (int i = 0; i < count; i++)
            {
              curves[i].Transform(xform);
              doc.Objects.AddCurve(curves[i], attributes);
            }
          }
        }

        return rc;
      }

      if (1 == textObjectType)
      {
        // Surfaces are generated without the height argument; only the polysurface and extrusion
        // branches use it.
        var breps = text.CreateSurfaces(dimstyle, smallCapsScale, spacing);
        int count = breps.Length;
        using (var position_objects = new PositionObjects(text.Plane.Origin, null, breps, null, bUseCenterToPostion))
        {
          rc = position_objects.GetTransform(out var xform);
          if (rc == Rhino.Commands.Result.Success)
          {
            for (int i = 0; i < count; i++)
            {
              breps[i].Transform(xform);
              doc.Objects.AddBrep(breps[i], attributes);
            }
          }
        }
        return rc;
      }

      if (2 == textObjectType)
      {
        // Polysurfaces use height, which carries the thickness value, along with the same scale
        // and spacing as the other branches.
        var breps = text.CreatePolySurfaces(dimstyle, height, smallCapsScale, spacing);
        int count = breps.Length;
        using (var position_objects = new PositionObjects(text.Plane.Origin, null, breps, null, bUseCenterToPostion))
        {
          rc = position_objects.GetTransform(out var xform);
          if (rc == Rhino.Commands.Result.Success)
          {
            for (int i = 0; i < count; i++)
            {
              breps[i].Transform(xform);
              doc.Objects.AddBrep(breps[i], attributes);
            }
          }
        }
        return rc;
      }

      if (3 == textObjectType)
      {
        // Reached through the type 2 to 3 remapping in RunCommand; it is not offered directly in
        // the scripted CreateGeometry list.
        var extrusions = text.CreateExtrusions(dimstyle, height, smallCapsScale, spacing);
        int count = extrusions.Length;
        using (var position_objects = new PositionObjects(text.Plane.Origin, null, null, extrusions, bUseCenterToPostion))
        {
          rc = position_objects.GetTransform(out var xform);
          if (rc == Rhino.Commands.Result.Success)
          {
            for (int i = 0; i < count; i++)
            {
              extrusions[i].Transform(xform);
              doc.Objects.AddExtrusion(extrusions[i], attributes);
            }
          }
        }
        return rc;
      }

      // Any other type adds nothing.
      return Rhino.Commands.Result.Failure;
    }


    /// <summary>
    /// Point getter that previews the generated geometry following the cursor and yields the
    /// transform that moves it to the picked point on the active construction plane. In this file
    /// each use passes exactly one non-null array.
    /// </summary>
    private class PositionObjects : Rhino.Input.Custom.GetPoint
    {
      private Rhino.Geometry.Transform m_xform;
      private readonly Rhino.Geometry.Curve[] m_curves;
      private readonly Rhino.Geometry.Brep[] m_breps;
      private readonly Rhino.Geometry.Extrusion[] m_extrusions;
      private readonly bool m_b_use_text_center_for_placement;

      /// <summary>
      /// Combined box of all pieces; its center is the anchor when centering is on.
      /// </summary>
      private Rhino.Geometry.BoundingBox m_bbox;
      /// <summary>
      /// Anchor used when centering is off; callers pass the text plane's origin.
      /// </summary>
      private Rhino.Geometry.Point3d m_startPt;

      public PositionObjects(Rhino.Geometry.Point3d startPt, Rhino.Geometry.Curve[] curves, Rhino.Geometry.Brep[] breps, Rhino.Geometry.Extrusion[] extrusions, bool bUseTextCenterForPlacement)
      {
        m_startPt = startPt;
        // Starts empty and is grown by each piece's bounding box, so the center reflects all
        // pieces together.
        m_bbox = new Rhino.Geometry.BoundingBox();

        m_curves = curves;
        m_breps = breps;
        m_extrusions = extrusions;

        m_b_use_text_center_for_placement = bUseTextCenterForPlacement;

        if (m_curves != null)
        {
          var count = m_curves.Length;
          for (int i = 0; i < count; i++)
            m_bbox.Union(m_curves[i].GetBoundingBox(false));
        }
        if (breps != null)
        {
          var count = breps.Length;
          for (int i = 0; i < count; i++)
            m_bbox.Union(breps[i].GetBoundingBox(false));
        }
        if (m_extrusions != null)
        {
          var count = m_extrusions.Length;
          for (int i = 0; i < count; i++)
            m_bbox.Union(m_extrusions[i].GetBoundingBox(false));
        }
      }

      /// <summary>
      /// Builds m_xform from a viewport and a cursor point; both mouse moves and the final pick go
      /// through here.
      /// </summary>
      public void CalculateTransform(Rhino.Display.RhinoViewport viewport, Rhino.Geometry.Point3d point)
      {
        var plane = viewport.ConstructionPlane();
        // The anchor's X and Y are mapped onto the construction plane. With centering on, the box
        // center's X and Y are used instead, so the cursor holds the middle of the text.
        var origin_pt = plane.PointAt(m_startPt.X, m_startPt.Y);
        if (m_b_use_text_center_for_placement)
          origin_pt = plane.PointAt(m_bbox.Center.X, m_bbox.Center.Y);
        // The translation carries the mapped anchor to the cursor. An anchor mapped to (0,0,0)
        // with the cursor at (5,3,0) gives a move of (5,3,0).
        var v = point - origin_pt;
        m_xform = Rhino.Geometry.Transform.Translation(v);

        // Multiplying on the right makes cb act first. It treats the geometry's WorldXY
        // coordinates as coordinates on the construction plane, matching how the anchor was
        // mapped, and the translation then follows.
        var cb = Rhino.Geometry.Transform.ChangeBasis(plane, Rhino.Geometry.Plane.WorldXY);
        m_xform *= cb;
      }

      /// <summary>
      /// Keeps m_xform in step with the cursor so the dynamic preview follows it.
      /// </summary>
      protected override void OnMouseMove(Rhino.Input.Custom.GetPointMouseEventArgs e)
      {
        base.OnMouseMove(e);
        CalculateTransform(e.Viewport, e.Point);
      }

      protected override void OnDynamicDraw(Rhino.Input.Custom.GetPointDrawEventArgs e)
      {
        base.OnDynamicDraw(e);
        // Pushing the model transform lets the untransformed arrays be drawn at the cursor without
        // changing them.
        e.Display.PushModelTransform(m_xform);

        // Surface edges are forced on so brep wires show in the preview. The user's setting is
        // restored before the transform is popped.
        bool save_ssedges = e.Display.DisplayPipelineAttributes.ShowSurfaceEdges;
        e.Display.DisplayPipelineAttributes.ShowSurfaceEdges = true;

        if (m_curves != null)
        {
          var count = m_curves.Length;
          for (int i = 0; i < count; i++)
            e.Display.DrawCurve(m_curves[i], Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor);
        }

        if (m_breps != null)
        {
          var count = m_breps.Length;
          for (int i = 0; i < count; i++)
            e.Display.DrawBrepWires(m_breps[i], Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor);
        }

        if (m_extrusions != null)
        {
          var count = m_extrusions.Length;
          for (int i = 0; i < count; i++)
            e.Display.DrawExtrusionWires(m_extrusions[i], Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor);
        }

        e.Display.DisplayPipelineAttributes.ShowSurfaceEdges = save_ssedges;
        e.Display.PopModelTransform();
      }

      /// <summary>
      /// Runs the point pick and hands back the final transform. The arrays themselves are not
      /// modified here; callers apply xform to each piece.
      /// </summary>
      public Rhino.Commands.Result GetTransform(out Rhino.Geometry.Transform xform)
      {
        // Identity is the out value on every non-success path.
        xform = Rhino.Geometry.Transform.Identity;

        // Any result other than a picked point returns CommandResult without computing a
        // transform.
        if (Get() != Rhino.Input.GetResult.Point)
          return CommandResult();

        // Recomputed from the final point, because it may be typed or snapped without any mouse
        // move having run CalculateTransform.
        CalculateTransform(View().ActiveViewport, Point());

        var rc = CommandResult();
        if (rc == Rhino.Commands.Result.Success)
          xform = m_xform;

        return rc;
      }
    }

    /// <summary>
    /// Runs the text placement getter on the given plane. On success the plane becomes the getter's
    /// plane with its origin moved to the picked point; otherwise the caller's plane is left
    /// unchanged.
    /// </summary>
    private static Rhino.Commands.Result PositionText(Rhino.RhinoDoc doc, ref Rhino.Geometry.Plane plane, Rhino.Geometry.TextEntity textEntity, Rhino.DocObjects.DimensionStyle dimensionStyle)
    {
      using (var gp = new UI.PositionTextGetpoint(doc, plane, textEntity, dimensionStyle))
      {
        gp.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Text location", 2115));

        var rc = gp.GetTextPosition(out var tmp_plane);

        if (rc == Rhino.Commands.Result.Success)
        {
          plane = tmp_plane;
          plane.Origin = gp.Point();
        }

        return rc;
      }
    }



    /// <summary>
    /// Shows the editing panel in a modal command dialog and returns the dialog's result.
    /// </summary>
    private Rhino.Commands.Result RunInteractive(Rhino.UI.ViewModels.RTextViewModel model)
    {
      Rhino.UI.Controls.RTextPanel panel;
      // Text objects get the RTextObjectPanel variant; both panels are bound to the same model.
      if (!MakeTextObject)
        panel = new Rhino.UI.Controls.RTextPanel(allowCommandAutomation: true, allowClose: false, showTextObjectUI: MakeTextObject) { DataContext = model };
      else
        panel = new Rhino.UI.Controls.RTextObjectPanel(allowCommandAutomation: true, allowClose: false, showTextObjectUI: MakeTextObject) { DataContext = model };
      int panel_width;
      int lineheight;
      // Fixed sizes per platform and per panel, also used as the minimum size, so the dialog can
      // grow but not shrink below them.
      if (MakeTextObject)
      {
        panel_width = Rhino.Runtime.HostUtils.RunningOnOSX ? 393 : 303;
        lineheight = Rhino.Runtime.HostUtils.RunningOnOSX ? 578 : 548;
      }
      else
      {
        panel_width = Rhino.Runtime.HostUtils.RunningOnOSX ? 397 : 327;
        lineheight = Rhino.Runtime.HostUtils.RunningOnOSX ? 519 : 449;
      }

      var size = new Eto.Drawing.Size(panel_width, lineheight);
      var win = new Rhino.UI.Forms.CommandDialog
      {
        Size = size,
        Resizable = true,
        MinimumSize = size,
        Content = panel,
        FocusDefaultButtonOnLoad = false
      };
      if (!MakeTextObject)
        win.Title = Rhino.UI.Localization.LocalizeString("Text", 707);
      else
        win.Title = Rhino.UI.Localization.LocalizeString("Text Object", 1303); ;
      // Closing with an empty or whitespace string turns the result into Cancel, so RunCommand
      // stops before anything is created.
      win.Closed += (sender, args) =>
      {
        if (string.IsNullOrWhiteSpace(model.TextString))
          win.Result = Rhino.Commands.Result.Cancel;
      };

      return win.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
    }

    /// <summary>
    /// Sets the model's font to the installed quartet matching a name, taken from the option's
    /// value or, if that is empty, from a prompt. A cancelled prompt, an empty name, the current
    /// font or an unknown name leave the model unchanged.
    /// </summary>
    private void GetFontName(Rhino.UI.ViewModels.RTextViewModel model, string input = null)
    {
      string fontName = input;
      if (string.IsNullOrEmpty(fontName))
      {
        var gs = new Rhino.Input.Custom.GetString();
        gs.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Enter new font name", 1507));
        gs.AcceptUndo(false);
        var result = gs.Get();
        if (Rhino.Input.GetResult.String != result)
          return;
        fontName = gs.StringResult();
      }

      // Quotes, spaces and tabs are stripped from both ends only, so '"My Font "' becomes 'My
      // Font' with its inner space kept.
      char[] delimiters = { '"', ' ', '\t' };
      fontName = fontName.TrimStart(delimiters);
      fontName = fontName.TrimEnd(delimiters);
      if (string.IsNullOrEmpty(fontName))
        return;

      // Comparison is invariant and case-insensitive; a name equal to the current font returns
      // without a message.
      if( string.Equals(fontName, model.SelectedFontQuartetName, StringComparison.InvariantCultureIgnoreCase))
        return;

      // get the font quartet that we need to assign
      string quartetName = null;
      // The first matching quartet wins, and the model receives the quartet's own spelling rather
      // than the typed one.
      foreach(var quartet in model.FontQuartets)
      {
        if (string.Equals(fontName, quartet.QuartetName, StringComparison.InvariantCultureIgnoreCase) ||
          string.Equals(fontName, quartet.QuartetName, StringComparison.InvariantCultureIgnoreCase))
        {
          quartetName = quartet.QuartetName;
          break;
        }
      }

      // An unmatched name is reported on the command line and nothing changes.
      if (quartetName == null)
      {
        Rhino.RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("{0} is not a valid font name.", 1508), fontName);
        return;
      }

      model.SelectedFontQuartetName = quartetName;
    }

    /// <summary>
    /// List order must follow the numeric order of TextHorizontalAlignment, since RunScript casts
    /// between list index and enum in both directions.
    /// </summary>
    private List<Rhino.UI.LocalizeStringPair> GetHorizontalNameList()
    {
      var list = new List<Rhino.UI.LocalizeStringPair>
      {
          Rhino.UI.Localization.LocalizeCommandOptionValue("Left", 1545),
          Rhino.UI.Localization.LocalizeCommandOptionValue("Center", 1546),
          Rhino.UI.Localization.LocalizeCommandOptionValue("Right", 1548),
      };
      return list;
    }

    /// <summary>
    /// Indexes 0 to 2 map to Top, Middle and Bottom through RunScript's explicit switch, not
    /// through enum values.
    /// </summary>
    private List<Rhino.UI.LocalizeStringPair> GetVerticalNameList()
    {
      var list = new List<Rhino.UI.LocalizeStringPair>
      {
          Rhino.UI.Localization.LocalizeCommandOptionValue("Top", 1549),
          Rhino.UI.Localization.LocalizeCommandOptionValue("Middle", 1550),
          Rhino.UI.Localization.LocalizeCommandOptionValue("Bottom", 1551),
      };
      return list;
    }

    /// <summary>
    /// Indexes map straight onto SelectedMaskTypeIndex 0 to 2.
    /// </summary>
    private List<Rhino.UI.LocalizeStringPair> GetMaskType()
    {
      var list = new List<Rhino.UI.LocalizeStringPair>
      {
          Rhino.UI.Localization.LocalizeCommandOptionValue("None", 1980),
          Rhino.UI.Localization.LocalizeCommandOptionValue("Background", 1981),
          Rhino.UI.Localization.LocalizeCommandOptionValue("Color", 1982),
      };
      return list;
    }


    /// <summary>
    /// Loops on a command-line string prompt, applying each chosen option to the model and
    /// prompting again. It ends when a non-blank string is entered (Success) or the prompt is
    /// cancelled (Cancel).
    /// </summary>
    private Rhino.Commands.Result RunScript(Rhino.UI.ViewModels.RTextViewModel model, Rhino.RhinoDoc doc)
    {
      Rhino.Commands.Result rc = Rhino.Commands.Result.Nothing;
      Rhino.Input.GetResult result = Rhino.Input.GetResult.NoResult;
      // Used as the Style list default and updated when a style is picked.
      int dimstyle_index = doc.DimStyles.CurrentIndex;

      // Backup as option values can be overwritten
      int mask_type = model.SelectedMaskTypeIndex;
      double mask_offset = model.MaskOffset;
      // The mask margin and color options are created once outside the loop, so their values
      // persist across prompts. The other options are rebuilt from the model on each pass. The
      // margin accepts 0 up to double.MaxValue.
      var option_mask_offset = new Rhino.Input.Custom.OptionDouble(mask_offset, 0, double.MaxValue);
      var mask_color = model.EtoMaskColor;
      // The Eto mask color is converted through its ARGB value for the command-line color option.
      var drawing_color = System.Drawing.Color.FromArgb(mask_color.ToArgb());
      var option_mask_color = new Rhino.Input.Custom.OptionColor(drawing_color);

      // Both exit conditions are set inside the loop: Cancel comes from the user or is set after a
      // valid string.
      while (result != Rhino.Input.GetResult.Cancel && result != Rhino.Input.GetResult.Nothing)
      {
        // A fresh prompt on each pass lets the option set follow the model; for example, Thickness
        // appears only while CreateGeometry is Solids.
        var gs = new Rhino.Input.Custom.GetString();
        gs.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Text String", 79));
        gs.AcceptUndo(false);
        gs.AcceptNothing(false);

        // Spaces and hyphens become underscores for the option list, so "My Style-2" shows as
        // My_Style_2. A pick is mapped back by position to the original name.
        var style_names = new List<string>(model.AnnotationStyleNames.Count());
        foreach (var style_name in model.AnnotationStyleNames)
        {
          var tmp = style_name.Replace(' ', '_');
          tmp = tmp.Replace('-', '_');
          style_names.Add(tmp);
        }

        // A value of -1 marks options not added in this mode, so they never match a picked option
        // index.
        int option_style = -1;


        int option_mask_list = -1;
        int option_mask_options = -1;
        int option_mask_color_id = -1;


        // Style and mask options belong to annotation text only.
        if (!MakeTextObject)
          option_style = gs.AddOptionList(Rhino.UI.Localization.LocalizeCommandOptionName("Style", 97),
            style_names, dimstyle_index);

        var height_option = new Rhino.Input.Custom.OptionDouble(model.TextHeight);
        int option_height = gs.AddOptionDouble(Rhino.UI.Localization.LocalizeCommandOptionName("Height", 99), ref height_option);

        var rotation_option = new Rhino.Input.Custom.OptionDouble(model.TextRotationDegrees);
        int option_rotation = gs.AddOptionDouble(Rhino.UI.Localization.LocalizeCommandOptionName("Rotation", 100), ref rotation_option);

        if (!MakeTextObject)
        {
          // Add mask options here
          option_mask_list = gs.AddOptionList(
            Rhino.UI.Localization.LocalizeCommandOptionName("Mask", 1977),
            GetMaskType(),
            model.SelectedMaskTypeIndex);

          option_mask_options = gs.AddOptionDouble(
            Rhino.UI.Localization.LocalizeCommandOptionName("MaskMargin", 1978),
            ref option_mask_offset);

          option_mask_color_id = gs.AddOptionColor(
            Rhino.UI.Localization.LocalizeCommandOptionName("MaskColor", 1979),
            ref option_mask_color);
        }


        var no = Rhino.UI.Localization.LocalizeCommandOptionValue("No", 1537);
        string no_str = Rhino.UI.Localization.LocalizeString("No", 1509);
        var yes = Rhino.UI.Localization.LocalizeCommandOptionValue("Yes", 1538);
        string yes_str = Rhino.UI.Localization.LocalizeString("Yes", 1510);

        int option_font = -1;
        int option_fontname = -1;

        int option_horiz = -1;
        int option_vert = -1;

        int option_italic = -1;
        int option_bold = -1;
        int option_create_geom = -1;
        int option_thickness = -1;
        int option_grouping = -1;
        int option_allow_single_stroke = -1;
        int option_make_small = -1;
        int option_small_cap_scale = -1;
        int option_spacing = -1;
        int option_spacing_add = -1;
        int option_use_center_to_place = -1;

        var thickness_option = new Rhino.Input.Custom.OptionDouble(model.TextObjectThickness);
        var grouping_option = new Rhino.Input.Custom.OptionToggle(model.TextObjectGrouping, no, yes);
        var italic_option = new Rhino.Input.Custom.OptionToggle(model.TextObjectScriptedItalic, no, yes);
        var bold_option = new Rhino.Input.Custom.OptionToggle(model.TextObjectScriptedBold, no, yes);
        var allow_single_stroke_option = new Rhino.Input.Custom.OptionToggle(model.TextObjectAllowSingleStroke, no, yes);
        var make_small_option = new Rhino.Input.Custom.OptionToggle(model.TextObjectMakeSmallCaps, no, yes);
        var small_cap_scale_option = new Rhino.Input.Custom.OptionDouble(model.TextObjectSmallCapsScale);
        var add_spacing_option = new Rhino.Input.Custom.OptionToggle(model.TextObjectAddSpacing, no, yes);
        var spacing_option = new Rhino.Input.Custom.OptionDouble(model.TextObjectSpacing);
        var use_center_option = new Rhino.Input.Custom.OptionToggle(model.TextObjectUseTextCenterToPosition, no, yes);

        // Font, style, alignment and geometry options belong to text objects only.
        if (MakeTextObject)
        {
          option_font = gs.AddOption(Rhino.UI.Localization.LocalizeCommandOptionName("Font", 1511), new Rhino.UI.LocalizeStringPair(model.SelectedFontQuartetName, model.SelectedFontQuartetName));
          option_fontname = gs.AddOption(Rhino.UI.Localization.LocalizeCommandOptionName("FontName", 834), new Rhino.UI.LocalizeStringPair(model.SelectedFontQuartetName, model.SelectedFontQuartetName), true);
          option_italic = gs.AddOptionToggle(Rhino.UI.Localization.LocalizeCommandOptionName("Italic", 1526), ref italic_option);
          option_bold = gs.AddOptionToggle(Rhino.UI.Localization.LocalizeCommandOptionName("Bold", 1527), ref bold_option);
          // The default uses the enum's numeric value as the list index, relying on
          // GetHorizontalNameList's order.
          option_horiz = gs.AddOptionList(Rhino.UI.Localization.LocalizeCommandOptionName("HorizontalAlignment", 1501), GetHorizontalNameList(), (int)model.HorizontalAlignment.Value);

          // The vertical default is mapped by name; any value other than Middle or Top shows as
          // Bottom.
          var default_vert_value = 2; // "Bottom"
          if (model.VerticalAlignment == Rhino.DocObjects.TextVerticalAlignment.Middle)
            default_vert_value = 1; // "Middle"
          else if (model.VerticalAlignment == Rhino.DocObjects.TextVerticalAlignment.Top)
            default_vert_value = 0; // "Top"

          option_vert = gs.AddOptionList(Rhino.UI.Localization.LocalizeCommandOptionName("VerticalAlignment", 1542), GetVerticalNameList(), default_vert_value);
          var create_geom_list = new List<Rhino.UI.LocalizeStringPair>
          {
            Rhino.UI.Localization.LocalizeCommandOptionValue("Curves", 1539),
            Rhino.UI.Localization.LocalizeCommandOptionValue("Surfaces", 1540),
            Rhino.UI.Localization.LocalizeCommandOptionValue("Solids", 1541),
          };
          // List index equals TextObjectType: 0 curves, 1 surfaces, 2 solids.
          option_create_geom = gs.AddOptionList(Rhino.UI.Localization.LocalizeCommandOptionName("CreateGeometry", 1528), create_geom_list, model.TextObjectType);
          // Thickness is offered only for Solids, and small caps scale and spacing only while
          // their toggles are on. Turning one on therefore shows its value from the next pass.
          if (2 == model.TextObjectType)
          {
            option_thickness = gs.AddOptionDouble(Rhino.UI.Localization.LocalizeCommandOptionName("Thickness", 1529), ref thickness_option);
          }
          option_grouping = gs.AddOptionToggle(Rhino.UI.Localization.LocalizeCommandOptionName("GroupOutput", 1530), ref grouping_option);
          option_allow_single_stroke = gs.AddOptionToggle(Rhino.UI.Localization.LocalizeCommandOptionName("AllowSingleStrokeFonts", 1531), ref allow_single_stroke_option);
          option_make_small = gs.AddOptionToggle(Rhino.UI.Localization.LocalizeCommandOptionName("LowerCaseAsSmallCaps", 1532), ref make_small_option);
          if (model.TextObjectMakeSmallCaps)
            option_small_cap_scale = gs.AddOptionDouble(Rhino.UI.Localization.LocalizeCommandOptionName("SmallCapsScale", 1533), ref small_cap_scale_option);
          option_spacing_add = gs.AddOptionToggle(Rhino.UI.Localization.LocalizeCommandOptionName("AddSpacing", 1534), ref add_spacing_option);
          if (model.TextObjectAddSpacing)
            option_spacing = gs.AddOptionDouble(Rhino.UI.Localization.LocalizeCommandOptionName("Spacing", 1535), ref spacing_option);
          option_use_center_to_place = gs.AddOptionToggle(Rhino.UI.Localization.LocalizeCommandOptionName("UseTextCenterToPosition", 1536), ref use_center_option);
          // Pressing Enter offers the previous text-object string as the default.
          gs.SetDefaultString(m_text_object_text.PlainText);
        }

        // GetLiteralString takes the whole line, spaces included, as one string.
        result = gs.GetLiteralString();


        if (result == Rhino.Input.GetResult.Option)
        {
          var option = gs.Option();
          // Each branch copies the option's value into the model and echoes it; the loop then
          // prompts again with the updated options.
          if (option_style == option.Index)
          {
            // The picked index points into AnnotationStyleNames in the same order the underscored
            // names were listed, so the original name becomes the parent style.
            dimstyle_index = option.CurrentListOptionIndex;
            var style_list = new List<string>(model.AnnotationStyleNames);
            var name = style_list[dimstyle_index];
            Rhino.RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("StyleName: {0}",93), name);
            model.ParentDimensionStyleName = name;
          }
          else if (option_height == option.Index)
          {
            double height = height_option.CurrentValue;
            Rhino.RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("Height: {0}",94), height);
            model.TextHeight = height;
          }
          else if (option_rotation == option.Index)
          {
            double degrees = rotation_option.CurrentValue;
            Rhino.RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("Rotation: {0}",95), degrees);
            model.TextRotationDegrees = degrees;
          }
          else if (option_create_geom == option.Index)
          {
            // Only the index is stored here; the echo picks a localized name for 0, 1 or 2.
            model.TextObjectType = option.CurrentListOptionIndex;
            string type_name = Rhino.UI.Localization.LocalizeString("Curves", 1512);
            if (1 == model.TextObjectType)
              type_name = Rhino.UI.Localization.LocalizeString("Surfaces", 1513);
            else if (2 == model.TextObjectType)
              type_name = Rhino.UI.Localization.LocalizeString("Solids", 1514);
            Rhino.RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("CreateGeometry: {0}", 1515), type_name);
          }
          else if (option_thickness == option.Index)
          {
            model.TextObjectThickness = thickness_option.CurrentValue;
            Rhino.RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("Thickness: {0}", 1516), model.TextObjectThickness);
          }
          else if (option_grouping == option.Index)
          {
            model.TextObjectGrouping = grouping_option.CurrentValue;
            Rhino.RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("GroupOutput: {0}", 1517), model.TextObjectGrouping ? yes_str : no_str);
          }
          else if (option_allow_single_stroke == option.Index)
          {
            model.TextObjectAllowSingleStroke = allow_single_stroke_option.CurrentValue;
            Rhino.RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("AllowSingleStrokeFonts: {0}", 1518), model.TextObjectAllowSingleStroke ? yes_str : no_str);
          }
          else if (option_make_small == option.Index)
          {
            model.TextObjectMakeSmallCaps = make_small_option.CurrentValue;
            Rhino.RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("LowerCaseAsSmallCaps: {0}", 1519), model.TextObjectMakeSmallCaps ? yes_str : no_str);
          }
          else if (option_small_cap_scale == option.Index)
          {
            model.TextObjectSmallCapsScale = small_cap_scale_option.CurrentValue;
            Rhino.RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("SmallCapsScale: {0}", 1520), model.TextObjectSmallCapsScale);
          }
          else if (option_spacing_add == option.Index)
          {
            model.TextObjectAddSpacing = add_spacing_option.CurrentValue;
            Rhino.RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("AddSpacing: {0}", 1521), model.TextObjectAddSpacing ? yes_str : no_str);
          }
          else if (option_spacing == option.Index)
          {
            model.TextObjectSpacing = spacing_option.CurrentValue;
            Rhino.RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("Spacing: {0}", 1522), model.TextObjectSpacing);
          }
          else if (option_use_center_to_place == option.Index)
          {
            model.TextObjectUseTextCenterToPosition = use_center_option.CurrentValue;
            Rhino.RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("UseTextCenterToPosition: {0}", 1523), model.TextObjectUseTextCenterToPosition ? yes_str : no_str);
          }
          else if ((option_font == option.Index) || option_fontname == option.Index)
          {
            // Both Font and FontName pass the typed value to GetFontName, which prompts when the
            // value is empty.
            GetFontName(model, option.StringOptionValue);
          }
          else if (option_italic == option.Index)
          {
            model.TextObjectScriptedItalic = italic_option.CurrentValue;
            Rhino.RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("Italic: {0}", 1524), model.TextObjectScriptedItalic ? yes_str : no_str);
          }
          else if (option_bold == option.Index)
          {
            model.TextObjectScriptedBold = bold_option.CurrentValue;
            Rhino.RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("Bold: {0}", 1525), model.TextObjectScriptedBold ? yes_str : no_str);
          }
          else if (option_horiz == option.Index)
          {
            // Relies on the list order matching the enum's values: index 1 becomes the enum value
            // 1.
            model.HorizontalAlignment = (Rhino.DocObjects.TextHorizontalAlignment)(byte)option.CurrentListOptionIndex;
            Rhino.RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("HorizontalAlignment: {0}",608), GetHorizontalNameList()[option.CurrentListOptionIndex].ToString());
          }
          else if (option_vert == option.Index)
          {
            // Index-to-value mapping is written out, matching the default computed above.
            switch (option.CurrentListOptionIndex)
            {
              case 0: //top
                model.VerticalAlignment = Rhino.DocObjects.TextVerticalAlignment.Top;
                Rhino.RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("VerticalAlignment: {0}",1035), GetVerticalNameList()[option.CurrentListOptionIndex].ToString());
                break;
              case 1: //middle
                model.VerticalAlignment = Rhino.DocObjects.TextVerticalAlignment.Middle;
                Rhino.RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("VerticalAlignment: {0}",1036), GetVerticalNameList()[option.CurrentListOptionIndex].ToString());
                break;
              case 2: //bottom
                model.VerticalAlignment = Rhino.DocObjects.TextVerticalAlignment.Bottom;
                Rhino.RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("VerticalAlignment: {0}",1037), GetVerticalNameList()[option.CurrentListOptionIndex].ToString());
                break;
            }
          }
          else if (option_mask_list == option.Index)
          {
            // Only indexes 0 to 2 are copied; any other index is ignored.
            switch (option.CurrentListOptionIndex)
            {
              case 0:
                model.SelectedMaskTypeIndex = 0;
                break;
              case 1:
                model.SelectedMaskTypeIndex = 1;
                break;
              case 2:
                model.SelectedMaskTypeIndex = 2;
                break;
              default:
                break;
            }
          }
          else if (option_mask_options == option.Index)
          {
            // Writes the persistent outer option's value, which stays as set on later passes.
            model.MaskOffset = option_mask_offset.CurrentValue;
          }
          else if (option_mask_color_id == option.Index)
          {
            model.EtoMaskColor = option_mask_color.CurrentValue.ToEto();
          }

        } // end IF (result == Rhino.Input.GetResult.Option)
        else if (result == Rhino.Input.GetResult.String)
        {
          // Blank strings are echoed but not accepted, so the prompt repeats.
          var str = gs.StringResult();
          Rhino.RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("Text string: {0}",96), str);
          if (!string.IsNullOrWhiteSpace(str))
          {
            // A typed backslash-n sequence becomes a real line break, so Line1\nLine2 gives two
            // lines.
            str = str.Replace("\\n", "\n");
            model.PlainText = str;
            model.TextString = str;
            // Setting result to Cancel ends the loop while rc records Success.
            result = Rhino.Input.GetResult.Cancel;
            rc = Rhino.Commands.Result.Success;
          }
        }
        else if (result == Rhino.Input.GetResult.Cancel)
          rc = Rhino.Commands.Result.Cancel;
      }

      // rc stays Nothing unless a string was accepted or the prompt was cancelled.
      return rc;
    }
  }
}

#pragma warning restore 1591
