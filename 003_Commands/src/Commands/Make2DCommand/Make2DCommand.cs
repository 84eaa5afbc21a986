/*
 * Runs Rhino's Make2D: the user picks objects, then options come from a modal dialog or, when
 * scripted, from command-line prompts. The options live in a Make2DProperties model that is loaded
 * from the command's Settings, changed in place and saved back only after every view has been
 * drawn. RunCommand picks the view to project and a rectangle to register the drawing against,
 * then hands both to a Make2DHelper. For each output view the helper runs ComputeHld and then
 * Draw2D, in that order. The static helpers below find document viewports that match a direction
 * or name, fit a camera to the selection, and read or check layer names.
 */
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using System.Collections.Generic;
using Rhino.Input;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Forms;
using Color = System.Drawing.Color;
using View = Rhino.Display.RhinoView;
using System;
using System.Diagnostics;

namespace Commands.Commands.Make2DCommand
{
  /// <summary>
  /// RunCommand does the command's work and the static methods below serve it. Options persist
  /// between runs through the base class Settings, read near the start of RunCommand and written at
  /// its end.
  /// </summary>
  public class Make2DCommand : Rhino.Commands.Command
  {
    /// <summary>
    /// Passed to Localization.LocalizeString so that strings are looked up for this assembly.
    /// </summary>
    static readonly System.Reflection.Assembly g_assembly = typeof(Make2DCommand).Assembly;

    public override string EnglishName
    {
      // Users type this name to start the command.
      get { return LOC.COMMANDNAME("Make2D"); }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // The whole run happens inside this block, so the GetObject is disposed on every return
      // path, including the early failures.
      using(var go = new GetObject())
      {
        var activeView = doc.Views.ActiveView;
        // Without an active viewport there is no view to project or take a rectangle from, so the
        // command fails before asking for objects.
        if (activeView?.ActiveViewport == null)
          return Result.Failure;

        // Builds the list that outputModel.ViewIndex later indexes. The active view is inserted at
        // index 0 and the other views keep their order. The same array goes to
        // Make2DProperties.FromSettings, so the two must agree on this order.
        var viewlist = new List<RhinoView>();
        // The two true arguments ask for both standard model views and page views.
        foreach (var view in doc.Views.GetViewList(true, true))
        {
          // Views with no active viewport are left out, so no index in the list refers to a view
          // that cannot be projected.
          if (view.ActiveViewport == null)
            continue;

          if(view.Equals(activeView))
            viewlist.Insert(0, view);
          else
            viewlist.Add(view);
        }

        go.SetCommandPrompt(Localization.LocalizeString("Select objects to draw", g_assembly, 758));
        // Only these geometry kinds can be picked. PolysrfFilter lets polysurfaces be picked as a
        // whole.
        go.GeometryFilter = ObjectType.Point | ObjectType.PointSet | ObjectType.Curve | ObjectType.Surface |
                            ObjectType.Mesh | ObjectType.Annotation | ObjectType.InstanceReference |
                            ObjectType.TextDot | ObjectType.SubD | ObjectType.PolysrfFilter;
        // Picking one member of a group selects the whole group.
        go.GroupSelect = true;
        // At least one object, and 0 means there is no upper limit.
        go.GetMultiple(1, 0);
        // Escape or any other non-success result ends the command with that same result.
        if( go.CommandResult() != Result.Success )
            return go.CommandResult();
        var objrefs = go.Objects();
        // A successful get that still returns no objects is reported and treated as failure.
        if (objrefs.Length < 1)
        {
          RhinoApp.WriteLine(Localization.LocalizeString("No valid geometry was selected. Nothing done",1902));
          return Result.Failure;
        }
        // Records the projection kind and near-plane rectangle of the active view. These are
        // replaced below if the user chooses a different view.
        var isParallelProjection = activeView.ActiveViewport.IsParallelProjection;
        var nearRectangle = activeView.ActiveViewport.GetNearRect();
        Polyline currentRectpline = null;
        // GetNearRect returns the corners as lower-left, lower-right, upper-left, upper-right.
        // Adding them as 0, 1, 3, 2, 0 walks the rectangle's edge and closes it, so the edges stay
        // in order for ParallelPolylines. If four corners are not returned, the rectangle stays
        // null.
        if (nearRectangle.Length == 4)
        {
          currentRectpline = new Polyline();
          currentRectpline.Add(nearRectangle[0]);
          currentRectpline.Add(nearRectangle[1]);
          currentRectpline.Add(nearRectangle[3]);
          currentRectpline.Add(nearRectangle[2]);
          currentRectpline.Add(nearRectangle[0]);
        }

        // Load prev settings
        var outputModel = Make2DProperties.FromSettings(Settings,viewlist.ToArray());
        // Hidden and locked clipping planes are counted too, so the dialog offers clipping options
        // whenever any clipping plane exists.
        var enumeratorSettings = new ObjectEnumeratorSettings
        {
          ActiveObjects = true, 
          HiddenObjects = true,
          LockedObjects = true
        };
        var clippingPlaneArray = doc.Objects.GetObjectsByType<ClippingPlaneObject>(enumeratorSettings).ToArray();
        // True exactly when at least one clipping plane was found. It is passed on to the options
        // panel.
        bool isClippingPlanes = clippingPlaneArray.Length == 0 ? false : true;
        // The helper is built with the model and rectangle as they are before the options step.
        // UpdateProperties later gives it the final values, and the same instance is used for most
        // views below.
        var dlg = new Make2DHelper(doc, objrefs, clippingPlaneArray, outputModel, currentRectpline, isParallelProjection);
        // Scripted runs take options from the command line, interactive runs from a dialog. Both
        // edit outputModel in place. Any result other than Success stops the command before
        // anything is drawn or saved.
        var rc = mode == RunMode.Scripted ? RunScript(ref outputModel) : RunInteractive(ref outputModel, true ? isClippingPlanes : false);
        if (Result.Success != rc)
          return rc;

        // The selection is captured now so that these objects can be deselected after drawing.
        var selectedObjs = doc.Objects.GetSelectedObjects(true,true);
        // ViewIndex comes from the options and indexes the list built above. A chosen view without
        // a viewport falls back to the active view.
        var projectedView = viewlist[outputModel.ViewIndex];
        if (projectedView?.ActiveViewport == null)
        {
          projectedView = activeView;
        }

        // When a view other than the active one is chosen, its projection and rectangle replace
        // the active view's. If that view does not return four near-plane corners, the active
        // view's rectangle is kept.
        if (!projectedView.Equals(activeView))
        {
          isParallelProjection = projectedView.ActiveViewport.IsParallelProjection;
          nearRectangle = projectedView.ActiveViewport.GetNearRect();
          if (nearRectangle.Length == 4)
          {
            if (currentRectpline != null)
              currentRectpline.Clear();
            else
              currentRectpline = new Polyline();

            currentRectpline.Add(nearRectangle[0]);
            currentRectpline.Add(nearRectangle[1]);
            currentRectpline.Add(nearRectangle[3]);
            currentRectpline.Add(nearRectangle[2]);
            currentRectpline.Add(nearRectangle[0]);
          }
        }

        // If "Register with previous page" is not checked, replace with current rectangle
        ViewportType viewportType = projectedView.ActiveViewport.ViewportType;
        // When registration is off, the current rectangle is written into the model slot for this
        // camera direction so that a later run can register against it. IsParallelTo returns 1 for
        // the same sense and -1 for the opposite, so `!= 0` accepts either. Top is stored for Z,
        // Front for Y and Side for X. A parallel view along any other direction stores nothing
        // here. Slots 00, 10, 11, 01 take polyline points 0, 1, 2, 3.
        if (!outputModel.RegisterWithPrevious)
        {
          if (isParallelProjection)
          {
            // The checks run in order Z, Y, X, and only the first match is stored.
            if (projectedView.ActiveViewport.CameraZ.IsParallelTo(Vector3d.ZAxis) != 0)
            {
              outputModel.TopRect00 = currentRectpline[0];
              outputModel.TopRect10 = currentRectpline[1];
              outputModel.TopRect11 = currentRectpline[2];
              outputModel.TopRect01 = currentRectpline[3];
            }
            else if (projectedView.ActiveViewport.CameraZ.IsParallelTo(Vector3d.YAxis) != 0)
            {
              outputModel.FrontRect00 = currentRectpline[0];
              outputModel.FrontRect10 = currentRectpline[1];
              outputModel.FrontRect11 = currentRectpline[2];
              outputModel.FrontRect01 = currentRectpline[3];
            }
            else if (projectedView.ActiveViewport.CameraZ.IsParallelTo(Vector3d.XAxis) != 0)
            {
              outputModel.SideRect00 = currentRectpline[0];
              outputModel.SideRect10 = currentRectpline[1];
              outputModel.SideRect11 = currentRectpline[2];
              outputModel.SideRect01 = currentRectpline[3];
            }
          }
          else
          {
            // Any perspective view stores into the first perspective slot. PersIndex is not
            // changed on this path.
            outputModel.PersRect00 = currentRectpline[0];
            outputModel.PersRect10 = currentRectpline[1];
            outputModel.PersRect11 = currentRectpline[2];
            outputModel.PersRect01 = currentRectpline[3];
          }
        }
        else
        {
          // With registration on, a named view with the same name as the projected viewport is
          // tried first. Its near-plane corners are put in the same 0, 1, 3, 2, 0 order as the
          // current rectangle so that their edges can be compared one by one.
          var namedIndex = EqualsNamedView(doc, projectedView);
          bool replacePline = false;
          if (namedIndex >= 0)
          {
            var namedViewRectPoints = doc.NamedViews[namedIndex].Viewport.GetNearPlaneCorners();
            var namedViewRectPolyline = new Polyline();
            namedViewRectPolyline.Add(namedViewRectPoints[0]);
            namedViewRectPolyline.Add(namedViewRectPoints[1]);
            namedViewRectPolyline.Add(namedViewRectPoints[3]);
            namedViewRectPolyline.Add(namedViewRectPoints[2]);
            namedViewRectPolyline.Add(namedViewRectPoints[0]);
            // ParallelPolylines compares only edge directions. A named view rectangle of a
            // different size or position still replaces the current one as long as its edges point
            // the same ways.
            if (ParallelPolylines(namedViewRectPolyline, currentRectpline))
            {
              replacePline = true;
              currentRectpline = namedViewRectPolyline;
            }
          }

          // If no named view matched, the stored rectangle for this camera direction is tried.
          // When its edges are parallel to the current rectangle, it is reused so that the drawing
          // lines up with the earlier one. Otherwise the current rectangle overwrites that slot
          // and becomes the reference for a later run.
          if (!replacePline)
          {
            var compareRectPolyLine = new Polyline();

            // Test if model rectangle or construction plane rectangle can be used as replacement for current rectangle
            if (isParallelProjection)
            {
              // Each axis and diagonal camera direction has its own slot, so an earlier top view
              // is never matched against a front view.
              if (projectedView.ActiveViewport.CameraZ.IsParallelTo(Vector3d.ZAxis) != 0)
              {
                compareRectPolyLine.Add(outputModel.TopRect00);
                compareRectPolyLine.Add(outputModel.TopRect10);
                compareRectPolyLine.Add(outputModel.TopRect11);
                compareRectPolyLine.Add(outputModel.TopRect01);
                compareRectPolyLine.Add(outputModel.TopRect00);
                if (ParallelPolylines(compareRectPolyLine, currentRectpline))
                {
                  currentRectpline = compareRectPolyLine;
                }
                else
                {
                  outputModel.TopRect00 = currentRectpline[0];
                  outputModel.TopRect10 = currentRectpline[1];
                  outputModel.TopRect11 = currentRectpline[2];
                  outputModel.TopRect01 = currentRectpline[3];
                }
              }
              else if (projectedView.ActiveViewport.CameraZ.IsParallelTo(Vector3d.YAxis) != 0)
              {
                compareRectPolyLine.Add(outputModel.FrontRect00);
                compareRectPolyLine.Add(outputModel.FrontRect10);
                compareRectPolyLine.Add(outputModel.FrontRect11);
                compareRectPolyLine.Add(outputModel.FrontRect01);
                compareRectPolyLine.Add(outputModel.FrontRect00);
                if (ParallelPolylines(compareRectPolyLine, currentRectpline))
                {
                  currentRectpline = compareRectPolyLine;
                }
                else
                {
                  outputModel.FrontRect00 = currentRectpline[0];
                  outputModel.FrontRect10 = currentRectpline[1];
                  outputModel.FrontRect11 = currentRectpline[2];
                  outputModel.FrontRect01 = currentRectpline[3];
                }
              }
              else if (projectedView.ActiveViewport.CameraZ.IsParallelTo(Vector3d.XAxis) != 0)
              {
                compareRectPolyLine.Add(outputModel.SideRect00);
                compareRectPolyLine.Add(outputModel.SideRect10);
                compareRectPolyLine.Add(outputModel.SideRect11);
                compareRectPolyLine.Add(outputModel.SideRect01);
                compareRectPolyLine.Add(outputModel.SideRect00);
                if (ParallelPolylines(compareRectPolyLine, currentRectpline))
                {
                  currentRectpline = compareRectPolyLine;
                }
                else
                {
                  outputModel.SideRect00 = currentRectpline[0];
                  outputModel.SideRect10 = currentRectpline[1];
                  outputModel.SideRect11 = currentRectpline[2];
                  outputModel.SideRect01 = currentRectpline[3];
                }
              }
              else if (projectedView.ActiveViewport.CameraZ.IsParallelTo(new Vector3d(-1, -1, -1)) != 0)
              {
                compareRectPolyLine.Add(outputModel.NE00);
                compareRectPolyLine.Add(outputModel.NE10);
                compareRectPolyLine.Add(outputModel.NE11);
                compareRectPolyLine.Add(outputModel.NE01);
                compareRectPolyLine.Add(outputModel.NE00);
                if (ParallelPolylines(compareRectPolyLine, currentRectpline))
                {
                  currentRectpline = compareRectPolyLine;
                }
                else
                {
                  outputModel.NE00 = currentRectpline[0];
                  outputModel.NE10 = currentRectpline[1];
                  outputModel.NE11 = currentRectpline[2];
                  outputModel.NE01 = currentRectpline[3];
                }
              } else if (projectedView.ActiveViewport.CameraZ.IsParallelTo(new Vector3d(1, -1, -1)) != 0)
              {
                compareRectPolyLine.Add(outputModel.NW00);
                compareRectPolyLine.Add(outputModel.NW10);
                compareRectPolyLine.Add(outputModel.NW11);
                compareRectPolyLine.Add(outputModel.NW01);
                compareRectPolyLine.Add(outputModel.NW00);
                if (ParallelPolylines(compareRectPolyLine, currentRectpline))
                {
                  currentRectpline = compareRectPolyLine;
                }
                else
                {
                  outputModel.NW00 = currentRectpline[0];
                  outputModel.NW10 = currentRectpline[1];
                  outputModel.NW11 = currentRectpline[2];
                  outputModel.NW01 = currentRectpline[3];
                }
              } else if (projectedView.ActiveViewport.CameraZ.IsParallelTo(new Vector3d(-1, 1, -1)) != 0)
              {
                compareRectPolyLine.Add(outputModel.SE00);
                compareRectPolyLine.Add(outputModel.SE10);
                compareRectPolyLine.Add(outputModel.SE11);
                compareRectPolyLine.Add(outputModel.SE01);
                compareRectPolyLine.Add(outputModel.SE00);
                if (ParallelPolylines(compareRectPolyLine, currentRectpline))
                {
                  currentRectpline = compareRectPolyLine;
                }
                else
                {
                  outputModel.SE00 = currentRectpline[0];
                  outputModel.SE10 = currentRectpline[1];
                  outputModel.SE11 = currentRectpline[2];
                  outputModel.SE01 = currentRectpline[3];
                }
              }
              else if (projectedView.ActiveViewport.CameraZ.IsParallelTo(new Vector3d(1, 1, -1)) != 0)
              {
                compareRectPolyLine.Add(outputModel.SW00);
                compareRectPolyLine.Add(outputModel.SW10);
                compareRectPolyLine.Add(outputModel.SW11);
                compareRectPolyLine.Add(outputModel.SW01);
                compareRectPolyLine.Add(outputModel.SW00);
                if (ParallelPolylines(compareRectPolyLine, currentRectpline))
                {
                  currentRectpline = compareRectPolyLine;
                }
                else
                {
                  outputModel.SW00 = currentRectpline[0];
                  outputModel.SW10 = currentRectpline[1];
                  outputModel.SW11 = currentRectpline[2];
                  outputModel.SW01 = currentRectpline[3];
                }
              }
              else
              {
                // use the rectangle at an odd parallel projected angle that differs across many views.
                compareRectPolyLine.Add(outputModel.OddRect00);
                // Every parallel direction not handled above shares this one slot, so views at two
                // different odd angles overwrite each other's rectangle.
                compareRectPolyLine.Add(outputModel.OddRect10);
                compareRectPolyLine.Add(outputModel.OddRect11);
                compareRectPolyLine.Add(outputModel.OddRect01);
                compareRectPolyLine.Add(outputModel.OddRect00);
                if (ParallelPolylines(compareRectPolyLine, currentRectpline))
                {
                  currentRectpline = compareRectPolyLine;
                }
                else
                {
                  outputModel.OddRect00 = currentRectpline[0];
                  outputModel.OddRect10 = currentRectpline[1];
                  outputModel.OddRect11 = currentRectpline[2];
                  outputModel.OddRect01 = currentRectpline[3];
                }
              }
            }
            else
            {
              // Perspective views have two slots, PersRect and Pers2Rect, and each is tried in
              // turn. When neither has parallel edges, the slot chosen by PersIndex is overwritten
              // and PersIndex flips. For example, with PersIndex 0, PersRect is written and
              // PersIndex becomes 1, and the next unmatched run writes Pers2Rect and sets it back
              // to 0. This keeps the two most recent distinct perspective rectangles.
              compareRectPolyLine.Clear();
              compareRectPolyLine.Add(outputModel.PersRect00);
              compareRectPolyLine.Add(outputModel.PersRect10);
              compareRectPolyLine.Add(outputModel.PersRect11);
              compareRectPolyLine.Add(outputModel.PersRect01);
              compareRectPolyLine.Add(outputModel.PersRect00);

              if (ParallelPolylines(compareRectPolyLine, currentRectpline))
              {
                currentRectpline = compareRectPolyLine;
              }
              else
              {
                compareRectPolyLine.Clear();
                compareRectPolyLine.Add(outputModel.Pers2Rect00);
                compareRectPolyLine.Add(outputModel.Pers2Rect10);
                compareRectPolyLine.Add(outputModel.Pers2Rect11);
                compareRectPolyLine.Add(outputModel.Pers2Rect01);
                compareRectPolyLine.Add(outputModel.Pers2Rect00);
                if (ParallelPolylines(compareRectPolyLine, currentRectpline))
                {
                  currentRectpline = compareRectPolyLine;
                }
                else
                {
                  if (outputModel.PersIndex == 0)
                  {
                    outputModel.PersRect00 = currentRectpline[0];
                    outputModel.PersRect10 = currentRectpline[1];
                    outputModel.PersRect11 = currentRectpline[2];
                    outputModel.PersRect01 = currentRectpline[3];
                    outputModel.PersIndex = 1;
                  }
                  else
                  {
                    outputModel.Pers2Rect00 = currentRectpline[0];
                    outputModel.Pers2Rect10 = currentRectpline[1];
                    outputModel.Pers2Rect11 = currentRectpline[2];
                    outputModel.Pers2Rect01 = currentRectpline[3];
                    outputModel.PersIndex = 0;
                  }
                }
              }
            }
          }
        }

        // An empty layer name is replaced with the localized default before the helper is updated.
        if(outputModel.LayerName.Length < 1)
          outputModel.LayerName = Localization.LocalizeString("Make2D", g_assembly, 1323);
        // This must run before any ComputeHld so that the helper uses the final options, the
        // projection of the chosen view and the rectangle settled above.
        dlg.UpdateProperties(outputModel,isParallelProjection,currentRectpline);

        // Times the projection and drawing only. The selection and options steps are not counted.
        var sw = Stopwatch.StartNew();

        // One box around all the selected geometry. It sizes the plan and perspective cameras and
        // places the CPlane drawing.
        var bboxRough = RoughBoundingBox(objrefs);
        if (outputModel.LayoutStyle == LayoutStyle.CPlane)
        {
          // CPlane layout: the chosen view's construction plane is projected. The plane's origin
          // is then moved to the point on the plane closest to the selection's center, and the
          // drawing is centered there.
          var plane = projectedView.ActiveViewport.ConstructionPlane();
          var vp = Make2DHelper.GetPlanView(projectedView.ActiveViewport, plane, bboxRough);
          if (dlg.ComputeHld(vp, Localization.LocalizeString("CPlane projection... ", g_assembly, 760), out string err))
          {
            plane.Origin = plane.ClosestPoint(bboxRough.Center);
            dlg.Draw2D(new Point2d(0, 0), plane, JustificationStyle.Centered, 1, false);
          }
          else
          {
            RhinoApp.WriteLine(err);
            // If the computation fails, its message is printed and the command returns Cancel. The
            // settings are not saved on this path.
            return Result.Cancel;
          }
        }
        else if (outputModel.LayoutStyle == LayoutStyle.View)
        {
          // View layout: a copy of the chosen viewport is used. A parallel camera is refitted to
          // the selection, while a perspective camera is used unchanged.
          var vp = new ViewportInfo(projectedView.ActiveViewport);
          if (vp.IsParallelProjection)
          {
            // The selection box corners are rebuilt into a box under the viewport's
            // camera-to-world transform, and its diagonal sizes the frustum. For a diagonal of
            // (10, 6, 4) the camera moves 4 units along CameraZ from the center. The frustum
            // becomes left/right ±5.5 and bottom/top ±3.3, with near 1.8 and far 6.6, which leaves
            // a 10% margin around the selection.
            var toWorld = vp.GetXform(CoordinateSystem.Camera, CoordinateSystem.World);
            var bboxCorners = bboxRough.GetCorners();
            var center = bboxRough.Center;
            var bbox = new BoundingBox(bboxCorners, toWorld);
            // A flat selection gives a box of almost no volume. It is inflated by 1% of its
            // diagonal so that the frustum has depth.
            if (bbox.Volume < doc.ModelAbsoluteTolerance)
              bbox.Inflate(0.01 * bbox.Diagonal.Length);

            var diagonal = bbox.Diagonal;
            vp.SetCameraLocation(center + diagonal.Z * vp.CameraZ);
            vp.SetFrustum(-1.1 * diagonal.X / 2, 1.1 * diagonal.X / 2, -1.1 * diagonal.Y / 2, 1.1 * diagonal.Y / 2,
              0.9 * diagonal.Z / 2, 1.1 * diagonal.Z * 3 / 2);
          }

          if (dlg.ComputeHld(vp, Localization.LocalizeString("View projection ", g_assembly, 761), out string err))
          {
            // This is the only Draw2D call in the file that passes true as the last argument.
            dlg.Draw2D(new Point2d(0, 0), Plane.WorldXY, JustificationStyle.LeftJustified, 1, true);
          }
          else
          {
            RhinoApp.WriteLine(err);
            return Result.Cancel;
          }
        }
        else if (outputModel.LayoutStyle == LayoutStyle.Us4View)
        {
          // Third-angle layout: front at (0,0), right to its right, top above it, and perspective
          // diagonally up and right. The front plane has X across and Z up.
          var frontPlane = new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.ZAxis);
          var topPlane = Plane.WorldXY;
          var rightPlane = Plane.WorldYZ;

          // The annotation box is computed and set once, before any view in this layout is
          // computed, so every view uses the same box.
          BoundingBox labelBox = dlg.AnnotationBoxWorldAxisViews();
          dlg.SetWorldAnnotationBoundingBox(labelBox);
          
          var vp = Make2DHelper.GetPlanView(frontPlane, bboxRough);
          // A parallel document viewport looking the same way as the generic front camera replaces
          // it when GetParallelViewport finds one.
          var namedVPort = GetParallelViewport(doc, vp.CameraDirection, Localization.LocalizeString("Front", 1809), bboxRough);
          if (namedVPort != null)
            vp = new ViewportInfo(namedVPort);
          if (dlg.ComputeHld(vp, Localization.LocalizeString("Front view ", g_assembly, 762), out string err))
          {
            dlg.Draw2D(new Point2d(0, 0), Plane.WorldXY, JustificationStyle.LeftJustified, 1, false);
          }
          else
          {
            RhinoApp.WriteLine(err);
            return Result.Cancel;
          }

          // The spacing comes from the box the helper reports after the front view is drawn. The
          // gap is one fifth of its diagonal length, taken before Z is zeroed. For a diagonal of
          // (30, 40, 0) the gap is 10, so the right view starts at x = 40 and the top view at y =
          // 50.
          var bbox = dlg.Make2DBoundingBox();
          Vector3d frontDiag = bbox.Diagonal;
          double space = frontDiag.Length / 5.0;
          frontDiag.Z = 0;
          frontDiag.X += space;
          frontDiag.Y += space;

          var rightVp = Make2DHelper.GetPlanView(rightPlane, bboxRough);
          var namedVPort2 = GetParallelViewport(doc, rightVp.CameraDirection, Localization.LocalizeString("Right", 1810), bboxRough);
          if (namedVPort2 != null)
            rightVp = namedVPort2;
          if (dlg.ComputeHld(rightVp, Localization.LocalizeString("Right view ", g_assembly, 763), out err))
          {
            dlg.Draw2D(new Point2d(frontDiag.X, 0), Plane.WorldXY, JustificationStyle.LeftJustified, 1, false);
          }
          else
          {
            RhinoApp.WriteLine(err);
            return Result.Cancel;
          }

          // The right view's drawn width is kept so that the perspective cell can be sized to it.
          bbox = dlg.Make2DBoundingBox();
          Vector3d rightDiag = bbox.Diagonal;
          rightDiag.Z = 0;

          var topVp = Make2DHelper.GetPlanView(topPlane, bboxRough);
          var namedVPort3 = GetParallelViewport(doc, topVp.CameraDirection, Localization.LocalizeString("Top", 1817), bboxRough);
          if (namedVPort3 != null)
            topVp = namedVPort3;
          if (dlg.ComputeHld(topVp, Localization.LocalizeString("Top view ", g_assembly, 764), out err))
          {
            dlg.Draw2D(new Point2d(0, frontDiag.Y), Plane.WorldXY, JustificationStyle.LeftJustified, 1, false);
          }
          else
          {
            RhinoApp.WriteLine(err);
            return Result.Cancel;
          }

          // Perspective viewport
          bbox = dlg.Make2DBoundingBox();
          var topDiag = bbox.Diagonal;

          topDiag.Z = 0;
          // The perspective scale is the right view's width by the top view's height. It fits the
          // perspective drawing to the cell beside the top view and above the right view.
          var perspectiveScale = new Vector2d(rightDiag.X, topDiag.Y);
          var perspectiveVpPort = GetPerspectiveViewport(doc, projectedView, Localization.LocalizeString("Perspective", 1818));
          if (perspectiveVpPort != null)
          {
            var perspectiveVp = new ViewportInfo(perspectiveVpPort);
            if (dlg.ComputeHld(perspectiveVp, Localization.LocalizeString("Perspective view ", g_assembly, 765), out err))
            {
              // A parallel viewport found under the perspective name is drawn at scale 1. A true
              // perspective is drawn with the scale vector.
              if (perspectiveVpPort.IsParallelProjection)
              {
                dlg.Draw2D(new Point2d(frontDiag.X, frontDiag.Y), Plane.WorldXY, JustificationStyle.LeftJustified,1, false);
              }
              else
              {
                dlg.Draw2D(new Point2d(frontDiag.X, frontDiag.Y), Plane.WorldXY, JustificationStyle.LeftJustified, perspectiveScale, false);
              }
            }
            else
            {
              RhinoApp.WriteLine(err);
              return Result.Cancel;
            }
          }
          else
          {
            // With no suitable document viewport, the helper builds a perspective camera around
            // the selection box.
            ViewportInfo perspectiveVp = Make2DHelper.GetPerspectiveView(bboxRough);
            if (dlg.ComputeHld(perspectiveVp, Localization.LocalizeString("Perspective view ", g_assembly, 766), out err))
            {
              dlg.Draw2D(new Point2d(frontDiag.X, frontDiag.Y), Plane.WorldXY, JustificationStyle.LeftJustified, perspectiveScale, false);
            }
            else
            {
              RhinoApp.WriteLine(err);
              return Result.Cancel;
            }
          }
        }
        else if (outputModel.LayoutStyle == LayoutStyle.Eu4View)
        {
          // First-angle layout mirrors the third-angle placement: perspective at the origin, top
          // to its right, right view above it, and front diagonally up and right.
          var frontPlane = new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.ZAxis);
          var topPlane = Plane.WorldXY;
          var rightPlane = Plane.WorldYZ;

          BoundingBox labelBox = dlg.AnnotationBoxWorldAxisViews();
          dlg.SetWorldAnnotationBoundingBox(labelBox);

          Vector3d bboxDiag = Vector3d.Unset;
          double space = 0;

          var perspectiveVpPort = GetPerspectiveViewport(doc, projectedView, Localization.LocalizeString("Perspective", 1856));
          // A parallel viewport found under the perspective name is drawn first, at the origin.
          // Its drawn size, plus a gap of one fifth of its diagonal length, then sets the offsets
          // of all the other views.
          if (perspectiveVpPort != null && perspectiveVpPort.IsParallelProjection)
          {
            var perspectiveVp = new ViewportInfo(perspectiveVpPort);
            if (dlg.ComputeHld(perspectiveVp, Localization.LocalizeString("Perspective view ", g_assembly, 770), out string err))
            {
              dlg.Draw2D(Point2d.Origin, Plane.WorldXY, JustificationStyle.LeftJustified, 1, false);
              bboxDiag = dlg.Make2DBoundingBox().Diagonal;
              space = bboxDiag.Length / 5.0;
              bboxDiag.Z = 0;
              bboxDiag.X += space;
              bboxDiag.Y += space;
            }
            else
            {
              RhinoApp.WriteLine(err);
              return Result.Cancel;
            }
          }


          // Right view
          var dlgRightView = new Make2DHelper(doc, objrefs, clippingPlaneArray, outputModel, currentRectpline, isParallelProjection);
          // dlgRightView, created just above, holds the right view's computation so that the top
          // view can be computed on dlg before either one is drawn. Both positions depend on sizes
          // known only after both computations.
          var rightVp = Make2DHelper.GetPlanView(rightPlane, bboxRough); 
          var rightVpPort = GetParallelViewport(doc, rightVp.CameraDirection, Localization.LocalizeString("Right", 1819), bboxRough);
          if (rightVpPort != null)
            rightVp = rightVpPort;
          if (!dlgRightView.ComputeHld(rightVp, Localization.LocalizeString("Right view ", g_assembly, 767), out string err2))
          {
            RhinoApp.WriteLine(err2);
            return Result.Cancel;
          }
          // Only the right view's width is used later, to line the perspective cell up with the
          // right view.
          var rightBbox = dlgRightView.Make2DBoundingBox();
          var rightDiag = rightBbox.Diagonal;
          // for perspective viewport try to line up with right view
          var perspectiveRightXScale = rightDiag.X;

          var TopVp = Make2DHelper.GetPlanView(topPlane, bboxRough);
          var topNamedVp = GetParallelViewport(doc, TopVp.CameraDirection, Localization.LocalizeString("Top", 1830), bboxRough);
          if (topNamedVp != null)
            TopVp = topNamedVp;
          if (!dlg.ComputeHld(TopVp, Localization.LocalizeString("Top view ", g_assembly, 768), out string err1))
          {
            RhinoApp.WriteLine(err1);
            return Result.Cancel;
          }

          // Unset here means no parallel perspective was drawn. The offsets then come from the
          // right view's width and the top view's height, each plus one fifth of the top
          // diagonal's length. For a right width of 30 and a top diagonal of (30, 40, 0), the gap
          // is 10 and the offsets are (40, 50).
          if (bboxDiag == Vector3d.Unset)
          {
            // rectangle might have changed lets check new bounding box
            bboxDiag = dlg.Make2DBoundingBox().Diagonal;
            var perspectiveTopYScale = bboxDiag.Y;

            space = bboxDiag.Length / 5.0;
            bboxDiag.X = perspectiveRightXScale + space;
            bboxDiag.Y = perspectiveTopYScale + space;
            bboxDiag.Z = 0;
          }

          // The two views are drawn only now, once the offsets are known. Each helper draws the
          // result it computed last.
          dlg.Draw2D(new Point2d(bboxDiag.X, 0), Plane.WorldXY, JustificationStyle.LeftJustified, 1, false);
          dlgRightView.Draw2D(new Point2d(0, bboxDiag.Y), Plane.WorldXY, JustificationStyle.LeftJustified, 1, false);

          // Front view
          var frontVp = Make2DHelper.GetPlanView(frontPlane, bboxRough);
          // The front view goes diagonally opposite the perspective cell, at both offsets.
          var namedVPort = GetParallelViewport(doc, frontVp.CameraDirection, Localization.LocalizeString("Front", 1854), bboxRough);
          if (namedVPort != null)
            frontVp = namedVPort;
          if (dlg.ComputeHld(frontVp, Localization.LocalizeString("Front view ", g_assembly, 769), out err1))
          {
            dlg.Draw2D(new Point2d(bboxDiag.X, bboxDiag.Y), Plane.WorldXY, JustificationStyle.LeftJustified,1, false);
          }
          else
          {
            RhinoApp.WriteLine(err1);
            return Result.Cancel;
          }
          // The perspective cell is scaled to the right view's width and the vertical offset,
          // which includes the gap.
          var perspectiveFrontRightScale = new Vector2d(rightDiag.X, bboxDiag.Y);

          // A true perspective viewport is drawn here, at the origin. The parallel case was drawn
          // at the start of this layout.
          if (perspectiveVpPort != null && !perspectiveVpPort.IsParallelProjection)
          {
            var perspectiveVp = new ViewportInfo(perspectiveVpPort);
            if (dlg.ComputeHld(perspectiveVp, Localization.LocalizeString("Perspective view ", g_assembly, 770), out string err))
            {
              dlg.Draw2D(Point2d.Origin, Plane.WorldXY, JustificationStyle.LeftJustified, perspectiveFrontRightScale, false);
            }
            else
            {
              RhinoApp.WriteLine(err);
              return Result.Cancel;
            }
          }

          // When no perspective viewport exists, one is generated from the selection box and drawn
          // at the origin.
          if (perspectiveVpPort == null)
          {
            ViewportInfo perspectiveVp = Make2DHelper.GetPerspectiveView(bboxRough);
            if (dlg.ComputeHld(perspectiveVp, Localization.LocalizeString("Perspective view ", g_assembly, 771), out string err))
            {
              dlg.Draw2D(Point2d.Origin, Plane.WorldXY, JustificationStyle.LeftJustified, perspectiveFrontRightScale, false);
            }
            else
            {
              RhinoApp.WriteLine(err);
              return Result.Cancel;
            }
          }
        }
        // The options are saved only after every view has been computed and drawn. Every failure
        // path above returns before this line.
        outputModel.SaveToSettings(Settings);

        // Deselect source geometry
        foreach(var obj in selectedObjs)
        {
          // Objects that were selected before drawing are deselected. Null entries are skipped.
          obj?.Select(false);
        }

        doc.Views.Redraw();

        sw.Stop();
        // The elapsed time is printed in seconds with two decimals. For example, 2340 ms prints as
        // 2.34.
        RhinoApp.WriteLine(string.Format(Localization.LocalizeString("Time to Make2D was {0:0.00} seconds", g_assembly, 805), sw.Elapsed.TotalMilliseconds / 1000.0));
      }
      return Result.Success;
    }
    
    /// <summary>
    /// Shows the options panel modally with the model as its data context, so edits go straight
    /// into the model. Result is preset to Nothing, and RunCommand draws only when the dialog
    /// returns Success.
    /// </summary>
    static Result RunInteractive(ref Make2DProperties model, bool isClippingPlanes)
    {
      var dialog = new CommandDialog
      {
        Title = Localization.LocalizeString("2-D Drawing Options", g_assembly, 772),
        DataContext = model,
        Content = new Make2DPanel(isClippingPlanes)
      };

      dialog.Result = Result.Nothing;
      dialog.ShowHelpButton = true;
      dialog.HelpButtonClick += WinOnHelpButtonClick;
      return dialog.ShowModal(RhinoEtoApp.MainWindow);
    }

    /// <summary>
    /// Returns true when every pair of matching edges in the two polylines is parallel or
    /// antiparallel. Only directions are compared, never lengths or positions, so two rectangles of
    /// different sizes with the same orientation match. The loop stops at the shorter polyline, and
    /// a polyline with fewer than two points gives true.
    /// </summary>
    static bool ParallelPolylines(Polyline register_pline, Polyline rect_pline)
    {
      for (int i = 1; i < register_pline.Count && i < rect_pline.Count; i++)
      {
        Vector3d reg_vec = register_pline[i] - register_pline[i - 1];
        Vector3d rect_vec = rect_pline[i] - rect_pline[i - 1];
        if (reg_vec.IsParallelTo(rect_vec) == 0)
          return false;
      }

      return true;
    }

    /// <summary>
    /// Opens the Make2D help page when the dialog's help button is pressed.
    /// </summary>
    static void WinOnHelpButtonClick(object sender, EventArgs eventArgs)
    {
      RhinoHelp.Show("commands/make2d.htm");
    }

    /// <summary>
    /// Command-line version of the options dialog. Each pass clears and rebuilds every option from
    /// the model's current values, so a change shows up in the next prompt. The loop ends when the
    /// user presses Enter, which gives Nothing because AcceptNothing is on, or when the result is
    /// not Success.
    /// </summary>
    static Result RunScript(ref Make2DProperties model)
    {
      var rc = Result.Success;
      var layout = model.LayoutStyle;
      // The order of these entries must match the LayoutStyle values, because the chosen index is
      // cast straight to LayoutStyle.
      string[] layout_options = { 
                                  Localization.LocalizeString("View", g_assembly, 536),
                                  Localization.LocalizeString("CPlane", g_assembly, 537),
                                  Localization.LocalizeString("ThirdAngleProjection", g_assembly, 538),
                                  Localization.LocalizeString("FirstAngleProjection", g_assembly, 794),
      };

      var output = model.OutputProperties;
      // As with layouts, the order here must match the OutputProperties values that the chosen
      // index is cast to.
      string[] output_options = { 
                                  Localization.LocalizeString("FromInputObjects", g_assembly, 106),
                                  Localization.LocalizeString("ByOutputLayers", g_assembly, 107),
                                  Localization.LocalizeString("MaintainSourceLayers", g_assembly, 108)
      };

      var go = new GetOption();
      go.SetCommandPrompt(Localization.LocalizeString("Change option or press Enter to accept", g_assembly, 773));
      go.AcceptNothing(true);

      while( rc == Result.Success )
      {
        go.ClearCommandOptions();

        var layout_list = go.AddOptionList(Localization.LocalizeCommandOptionName("Layout", 787), layout_options, (int)layout);
        var output_list = go.AddOptionList(Localization.LocalizeCommandOptionName("Properties", 808), output_options, (int)output);

        // Each toggle is built from the model's current value with its off and on labels. Its
        // CurrentValue is read back only when that option was the one picked.
        var hidden_toggle = new OptionToggle(model.CreateHidden, Localization.LocalizeCommandOptionValue("No", 797), Localization.LocalizeCommandOptionValue("Yes", 798));
        int hidden_index = go.AddOptionToggle(Localization.LocalizeCommandOptionName("CreateHiddenLines", 784), ref hidden_toggle);

        var tangent_toggle = new OptionToggle(model.ShowTangents, Localization.LocalizeCommandOptionValue("No", 795), Localization.LocalizeCommandOptionValue("Yes", 796));
        int tangent_index = go.AddOptionToggle(Localization.LocalizeCommandOptionName("ShowTangents", 783), ref tangent_toggle);

        var sihlouette_toggle = new OptionToggle(model.CreateSceneSilhouette, Localization.LocalizeCommandOptionValue("No", 828), Localization.LocalizeCommandOptionValue("Yes", 829));
        int silhouette_index = go.AddOptionToggle(Localization.LocalizeCommandOptionName("CreateSceneSilhouette", 825), ref sihlouette_toggle);

        var clipping_toggle = new OptionToggle(model.CreateClippingPlaneIntersections, Localization.LocalizeCommandOptionValue("No", 830), Localization.LocalizeCommandOptionValue("Yes", 831));
        int clipping_index = go.AddOptionToggle(Localization.LocalizeCommandOptionName("CreateClippingPlaneIntersections", 809), ref clipping_toggle);
        
        var rect_toggle = new OptionToggle(model.ShowViewRectangle, Localization.LocalizeCommandOptionValue("No", 799), Localization.LocalizeCommandOptionValue("Yes", 800));
        int rect_index = go.AddOptionToggle(Localization.LocalizeCommandOptionName("ShowViewRectangle", 785), ref rect_toggle);

        var group_toggle = new OptionToggle(model.CreateGroup, Localization.LocalizeCommandOptionValue("No", 400), Localization.LocalizeCommandOptionValue("Yes", 401));
        int group_index = go.AddOptionToggle(Localization.LocalizeCommandOptionName("GroupOutput", 396), ref group_toggle);

        int layername_index = go.AddOption(Localization.LocalizeCommandOptionName("LayerName", 827), model.LayerName);
        var get_rc = go.Get();
        // The command result is checked first, so a cancelled prompt returns before any option is
        // applied.
        rc = go.CommandResult();
        if (rc != Result.Success)
          return rc;

        // The picked option is found by comparing its index with the index that AddOption returned
        // for each option. Only that one setting changes on a pass.
        if (get_rc == GetResult.Option && go.Option() != null)
        {
          if (layout_list == go.Option().Index)
          {
            model.LayoutStyle = (LayoutStyle)go.Option().CurrentListOptionIndex;
            layout = model.LayoutStyle;
          }
          else if (output_list == go.Option().Index)
          {
            model.OutputProperties = (OutputProperties)go.Option().CurrentListOptionIndex;
            output = model.OutputProperties;
          }
          else if (tangent_index == go.Option().Index)
          {
            model.ShowTangents = tangent_toggle.CurrentValue;
          }
          else if (hidden_index == go.Option().Index)
          {
            model.CreateHidden = hidden_toggle.CurrentValue;
          }
          else if (rect_index == go.Option().Index)
          {
            model.ShowViewRectangle = rect_toggle.CurrentValue;
          }
          else if( silhouette_index == go.Option().Index)
          {
            model.CreateSceneSilhouette = sihlouette_toggle.CurrentValue;
          }
          else if (clipping_index == go.Option().Index)
          {
            model.CreateClippingPlaneIntersections = clipping_toggle.CurrentValue;
          }
          else if (group_index == go.Option().Index)
          {
            model.CreateGroup = group_toggle.CurrentValue;
          }
          else if (layername_index == go.Option().Index)
          {
            // GetLayerName returns the old name on Enter and null on cancel. Only a non-blank
            // result replaces the model's layer name.
            var new_name = GetLayerName(Localization.LocalizeString("Layer", g_assembly, 824), model.LayerName);
            if (!string.IsNullOrWhiteSpace(new_name))
              model.LayerName = new_name;
          }
        }
        else if( get_rc == GetResult.Cancel || get_rc == GetResult.Nothing )
        {
          break;
        }
      }      

      return rc;
    }
    
    /// <summary>
    /// Returns the position of the first named view whose name equals the view's active viewport
    /// name, or -1 if there is none. The counter is incremented before the check, so the first
    /// named view is 0. Names are compared case-sensitively.
    /// </summary>
    static int EqualsNamedView(RhinoDoc doc, RhinoView view)
    {
      int index = -1;
      foreach (var namedView in doc.NamedViews)
      {
        index++;
        if(view.ActiveViewport != null && namedView.Name == view.ActiveViewport.Name)
          return index;
        
      }

      return -1;
    }


    /// <summary>
    /// Asks for a layer name until a valid one is entered, showing the old name as the default each
    /// time. Enter returns the old name unchanged and any other non-success result returns null.
    /// The name is trimmed before it is checked, so "  Walls  " is accepted as "Walls".
    /// </summary>
    static string GetLayerName(string prompt, string oldName)
    {
      string layer_name;
      while (true)
      {
        // Get a string from the user, allowing escape key to cancel command
        layer_name = oldName;
        var rc = RhinoGet.GetString(prompt, true, ref layer_name);
        if (rc == Result.Nothing)
          return oldName;
        if (rc != Result.Success)
          return null;

        layer_name = layer_name.Trim();
        // Verify name is valid. Layer names cannot be empty or contain
        // double colons, and cannot begin with a space or have a space
        // right before a double colon.
        if (string.IsNullOrWhiteSpace(layer_name))
        {
          // After a rejected name, the loop asks again with the reason shown in the prompt.
          RhinoApp.SetCommandPrompt(Localization.LocalizeString("Layer name cannot be blank.",781));
        }
        else if (!Layer.IsValidName(layer_name))
        {
          RhinoApp.SetCommandPrompt(Localization.LocalizeString("Layer name is invalid",782));
        }
        else
        {
          break;
        }
      }

      return layer_name;
    }
    
    /// <summary>
    /// Unions each object's fast, non-accurate bounding box, starting from an empty box. Objects
    /// whose geometry is null are skipped. If every geometry is null, the empty box is returned.
    /// </summary>
    public static BoundingBox RoughBoundingBox(ObjRef[] objrefs)
    {
      var bbox = BoundingBox.Empty;

      foreach (var objref in objrefs)
      {
        var geometry = objref.Geometry();
        if( null != geometry )
          bbox.Union(geometry.GetBoundingBox(false));
      }

      return bbox;
    }

    /// <summary>
    /// Finds the viewport to use as the perspective view. A viewport whose name matches is returned
    /// at once, even if it is parallel. Otherwise perspective viewports are collected, or, if there
    /// are none, viewports looking along one of four downward diagonals. With one candidate it is
    /// returned. With several, the active view's viewport is returned if it is one of them,
    /// otherwise the first. With none, the result is null.
    /// </summary>
    public static RhinoViewport GetPerspectiveViewport(RhinoDoc doc, RhinoView activeView, string name)
    {
      List<RhinoViewport> viewportList = new List<RhinoViewport>();
      foreach (var namedView in doc.Views)
      {
        var vport = namedView.ActiveViewport;
        if (vport != null)
        {
          if (vport.Name == name)
            return vport;
          else if (!vport.IsParallelProjection)
            viewportList.Add(namedView.ActiveViewport);
        }
      }

      // Viewport could be parallel projected perspective view
      if (viewportList.Count == 0)
      {
        foreach (var namedView in doc.Views)
        {
          var viewport = namedView.ActiveViewport;
          if (viewport != null)
          {
            // The unit directions are compared with exact equality and no tolerance, so a camera
            // slightly off a diagonal is not collected.
            var vpDir = viewport.CameraDirection;
            vpDir.Unitize();
            var topRight = new Vector3d(1, 1, -1);
            topRight.Unitize();
            var topLeft = new Vector3d(1, -1, -1);
            topLeft.Unitize();
            var bottomRight = new Vector3d(-1, 1, -1);
            bottomRight.Unitize();
            var bottomLeft = new Vector3d(-1, -1, -1);
            bottomLeft.Unitize();
            if (vpDir.Equals(topRight) || vpDir.Equals(topLeft) || vpDir.Equals(bottomRight) || vpDir.Equals(bottomLeft))
              viewportList.Add(namedView.ActiveViewport);
          }
        }
      }

      if (viewportList.Count == 1)
        return viewportList[0];
      else if (viewportList.Count > 1)
      {
        foreach (var vport in viewportList)
        {
          // Returning active view
          if (vport == activeView.ActiveViewport)
            return vport;
        }
 
        // From list return first
        return viewportList[0];
      }
      else
        return null;
    }

    /// <summary>
    /// Finds a parallel viewport whose camera looks in the same sense as inDir. A single match is
    /// used whatever its name. Among several, the last one named `name` is used, and if none has
    /// that name the result is null.
    /// </summary>
    public static ViewportInfo GetParallelViewport(RhinoDoc doc, Vector3d inDir, string name, BoundingBox bbox)
    {
      List<RhinoViewport> viewportList = new List<RhinoViewport>();
      RhinoViewport vport = null;
      foreach (var namedView in doc.Views)
      {
        var activeViewport = namedView.ActiveViewport;
        if (activeViewport != null && activeViewport.IsParallelProjection)
        {
          // Get all parallel views in the same direction
          if (activeViewport.CameraDirection.IsParallelTo(inDir) == 1)
            viewportList.Add(namedView.ActiveViewport);
        }
      }

      if (viewportList.Count == 1)
      {
        vport = viewportList[0];
      }

      foreach (var viewport in viewportList)
      {
        if(viewport.Name == name)
          vport = viewport;
      }

      // The chosen viewport's camera is refitted to the selection box in the same way as the View
      // layout. The result is a ViewportInfo whose camera and frustum are set from the box's
      // diagonal.
      if (vport != null)
      {
        var vp = new ViewportInfo(vport);
        var toWorld = vp.GetXform(CoordinateSystem.Camera, CoordinateSystem.World);

        var bboxCorners = bbox.GetCorners();
        var center = bbox.Center;
        
        var newBbox = new BoundingBox(bboxCorners, toWorld);
        // The box is inflated by 1% of its diagonal when its volume is below the model tolerance,
        // so a flat selection still gives a frustum with depth.
        if (newBbox.Volume < doc.ModelAbsoluteTolerance)
          newBbox.Inflate(0.01 * newBbox.Diagonal.Length);

        var diagonal = newBbox.Diagonal;
        vp.SetCameraLocation(center + diagonal.Z * vp.CameraZ);
        vp.SetFrustum(-1.1 * diagonal.X / 2, 1.1 * diagonal.X / 2, -1.1 * diagonal.Y / 2, 1.1 * diagonal.Y / 2,
                      0.9 * diagonal.Z / 2, 1.1 * diagonal.Z * 3 / 2);
        return vp;
      }

      return null;
    }
  }
}
