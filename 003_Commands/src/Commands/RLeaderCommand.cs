/*
 * Creates leader annotations and lets existing leaders be edited. RunCommand gathers points and a
 * plane through GetNC and builds a Leader with the current dimension style. It then collects the
 * text, from the command line in scripted mode or through a semi-modal dialog while a display
 * conduit previews the leader. Afterwards it wraps over-wide text, records history when GetNC
 * reported an object being labeled, and adds the leader. ReplayHistory reads the recorded point
 * and detail id back and moves the leader's plane origin to that point. RLeaderEditCommand picks a
 * leader through LeaderGetObject and edits it in a modal dialog, committing the text when the
 * dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Display;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Rhino.UI.ViewModels;
using Command = Rhino.Commands.Command;
      
namespace Commands.Commands
{
  public class TestRLeaderCommand : Rhino.Commands.Command
  {
    public override string EnglishName => LOC.COMMANDNAME("Leader");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      List<Point3d> picks = new List<Point3d>();
      // GetNC fills the plane and the picks by reference, and the plane becomes the leader's
      // plane.
      Plane plane = new Plane(Plane.WorldXY);

      int curDimStyleIndex = doc.DimStyles.CurrentIndex;
      GetNC gObj = new GetNC();

      ObjRef objOfGeometryToLabel = null;
      // A leader is built only on success with at least two points; a successful pick of a single
      // point returns Success without adding anything.
      Result rc = gObj.GetCurve(ref plane, ref picks, ref objOfGeometryToLabel, doc, mode);
      if (Result.Success == rc && picks.Count > 1)
      {
        DimensionStyle currentDimensionStyle = doc.DimStyles.Current;
        // If the style's font quartet is not installed, the font on the current style object is
        // replaced with the default font before the leader is created from it.
        if (!Rhino.UI.Annotations.Functions.QuartetNameIsInstalled(currentDimensionStyle.Font.QuartetName))
          currentDimensionStyle.Font = Rhino.UI.Annotations.Functions.DefaultRhinoFont;

        var leader = Leader.Create(string.Empty, plane, currentDimensionStyle, picks.ToArray());

        var lmodel = new RLeaderViewModel(0, doc, leader, currentDimensionStyle);
      
        ViewportType vt = gObj.ViewportType;
        // A page view's main viewport sets the preview conduit to page space, and any other
        // viewport type sets it to model space.
        ActiveSpace activespace =  vt == ViewportType.PageViewMainViewport ? ActiveSpace.PageSpace : ActiveSpace.ModelSpace;
        Result result = mode == RunMode.Scripted ? RunScript(lmodel, doc) : RunInteractive(lmodel, doc, leader, activespace);

        
        // If the current dimension style index no longer matches the one saved at the start, it is
        // restored before the failure is returned.
        if (result != Result.Success)
        {
          if (curDimStyleIndex != doc.DimStyles.CurrentIndex)
            doc.DimStyles.SetCurrent(curDimStyleIndex, true);
          return result;
        }

        // wrap text, if necessary
        double width = leader.TextModelWidth;
        // Wrapping happens only when the wrap width is smaller than the text width: a width of 12
        // with a wrap width of 10 wraps at 10, while a wrap width of 15 leaves the text unwrapped.
        if (lmodel.WrapWidth < width)
        {
          leader.TextIsWrapped = true;
          leader.FormatWidth = lmodel.WrapWidth;
          leader.WrapText();
        }

        HistoryRecord history = null;
        if (objOfGeometryToLabel != null)
        {
          // History is skipped only when the pick has an instance definition part and the object
          // is instance definition geometry.
          if (objOfGeometryToLabel.InstanceDefinitionPart() == null || !objOfGeometryToLabel.Object().IsInstanceDefinitionGeometry)
          {
            // Version 2 is the only version that ReplayHistory accepts.
            history = new HistoryRecord(this, 2);
            // get other optional history information

            // get detail view object
            Guid detailViewId = Guid.Empty;
            ObjRef objRefDetail = null;

            // get point on edge
            Point3d onCurve = Point3d.Origin;
            // If the reference has no curve parameter, onCurve stays at the origin.
            double t; Curve crv = objOfGeometryToLabel.CurveParameter(out t);
            if (crv != null) onCurve = crv.PointAt(t);

            // get point render geometry belongs to
            uint detailSerialNumber = objOfGeometryToLabel.SelectionViewDetailSerialNumber();
            // A serial number of 0 leaves detailViewId as Guid.Empty, meaning no detail.
            if (0 < detailSerialNumber)
            {
              RhinoObject detailRef = doc.Objects.Find(detailSerialNumber);
              detailViewId = detailRef == null ? Guid.Empty : detailRef.Id;
            }

            //Create the objref for the replay history
            objRefDetail = new ObjRef(doc, detailViewId);

            // Keys 100, 200 and 201 are written in sequence, and the chain stops at the first
            // failed write; ReplayHistory reads back keys 100 and 201.
            bool success = history.SetPoint3dOnObject(100, objOfGeometryToLabel, onCurve);
            if (success)
              success = history.SetObjRef(200, objRefDetail);
            if (success)
              success = history.SetGuid(201, detailViewId);
          }
        }

        // history is null here when no labeled object was reported or when the instance-definition
        // check skipped it.
        doc.Objects.AddLeader(leader, null, history, false);
      }
      // This covers failures from GetNC itself, which never reached the restore inside the block
      // above.
      if (Result.Success != rc && curDimStyleIndex != doc.DimStyles.CurrentIndex)
        doc.DimStyles.SetCurrent(curDimStyleIndex, true);
      doc.Views.Redraw();

      return rc;
    }
    
    /// <summary>
    /// Returning false at any step means this leader is not updated by replay.
    /// </summary>
    protected override bool ReplayHistory(ReplayHistoryData replay)
    {
      // This command was updated in Rhino 7 SR15 (version 2) and support for replaying
      // history was added. Only support replaying "leaders" created by this version.
      // This means that we don't run into problems running the version 6 RLeader
      // command and where the same history could produce different results due to
      // differences in behavior between versions
      if (2 != replay.HistoryVersion)
        return false;

      // Get the point on the curve where the leader should be based
      Point3d onCurve = new Point3d();

      Guid detailViewId = Guid.Empty;
      // A missing key 100 ends the replay with false.
      if (!replay.TryGetPoint3dOnObject(100, out onCurve))
      {
        return false;
      }

      // If the point was "unset" we can't replay this leader
      if (Point3d.Unset == onCurve)
        return false;


      // Get the detail view
      if (!replay.TryGetGuid(201, out detailViewId))
      {
        return false;
      }

      // Guid.Empty means the leader was made outside any detail, so the point is used as recorded.
      if (Guid.Empty != detailViewId)
      {
        //Find the recorded detail viweport
        DetailViewObject detail = replay.Document.Objects.Find(detailViewId) as DetailViewObject;

        //Modify the target point to reflect the model-to-paper move
        if (detail != null)
        {
          // Maps the recorded model-space point into the page space of the detail that was
          // recorded, when that detail still exists.
          Transform xform = detail.WorldToPageTransform;
          onCurve.Transform(xform);
        }
      }

      // Results[0] is expected to be the leader; anything that is not a LeaderObject ends the
      // replay with false.
      ReplayHistoryResult result = replay.Results[0];
      LeaderObject leaderObj = result.ExistingObject as LeaderObject;

      if (null == leaderObj)
        return false;

      Leader leaderGeom = leaderObj.Geometry as Leader;

      // Modify the leader plane to start at the new base point
      Plane leaderPlane = leaderGeom.Plane;
      // Only the plane origin changes and the axes are kept, so the leader is moved without being
      // rotated.
      leaderPlane.Origin = onCurve;
      leaderGeom.Plane = leaderPlane;

      replay.Results[0].UpdateToLeader(leaderGeom, null);

      return true;
    }

    /// <summary>
    /// The conduit previews the leader while the semi-modal dialog is open and is disabled once the
    /// dialog returns, whatever its result.
    /// </summary>
    static Result RunInteractive(RLeaderViewModel model, RhinoDoc doc, Leader leader, ActiveSpace activespace)
    {
      CommandDialog dialog = new CommandDialog
      {
        Title = Rhino.UI.Localization.LocalizeString("Leader", 539),
        MinimumSize = Rhino.Runtime.HostUtils.RunningOnOSX ? new Eto.Drawing.Size(327, 594) : new Eto.Drawing.Size(327, 594),
        DataContext = model,
        Content = new RLeaderPanel(true, false) { DataContext = model },
        UpdateSourceOnApply = true,
        Resizable = true,
        FocusDefaultButtonOnLoad = false
      };

      // The redraw on Shown makes the conduit's preview appear as soon as the dialog opens.
      dialog.Shown += (sender, e) =>
      {
          doc.Views.Redraw();
      };

      var conduit = new RLeaderConduit
      {
        Enabled = true,
        LeaderGeom = leader,
        doc = doc,
        SpaceFilter = activespace
      };
      
      var rc = dialog.ShowSemiModal(doc, RhinoEtoApp.MainWindow);

      conduit.Enabled = false;

      return rc;
    }

    /// <summary>
    /// Loops over single text prompts. A typed string or an empty Enter sets both text fields and
    /// returns Success, Cancel returns Cancel, and any other result prompts again.
    /// </summary>
    static Result RunScript(RLeaderViewModel model, RhinoDoc doc)
    {
      Result rc = Result.Nothing;
      var result = GetResult.NoResult;
      int curDimStyleIndex = doc.DimStyles.CurrentIndex;      
      while (result != GetResult.Cancel && result != GetResult.Nothing)
      {
        var gsp = new GetString();
        gsp.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Text string", 435));
        gsp.AcceptUndo(false);
        gsp.AcceptNothing(true);
        result = gsp.Get();
        if (result == GetResult.String || result == GetResult.Nothing)
        {
          string s = gsp.StringResult();
          RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("Text string: {0}", 96), s);
          model.PlainText = s;

          model.TextString = s;
          result = GetResult.Cancel;
          rc = Result.Success;
        }
        else if (result == GetResult.Cancel)
        {
          rc = Result.Cancel;
          result = GetResult.Cancel;
          break;
        }
      }

      return rc;
    }

    /// <summary>
    /// Draws the leader after the document's objects, in the current layer's color, or in black
    /// when no document is set.
    /// </summary>
    private class RLeaderConduit : DisplayConduit
    {
      public Leader LeaderGeom { get; set; }
      public RhinoDoc doc { get; set; }
      protected override void PostDrawObjects(DrawEventArgs e)
      {
        if (LeaderGeom != null)
        {
          var color = doc == null ? Color.Black : doc.Layers.CurrentLayer.Color;
            e.Display.DrawAnnotation(LeaderGeom, color);
        }
      }
     }
  }

  /// <summary>
  /// Rejects any object that is not a LeaderObject with Leader geometry before applying the base
  /// filter.
  /// </summary>
  class LeaderGetObject : GetObject
  {
    public override bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
    {
      var leaderObj = rhObject as LeaderObject;
      var leader = geometry as Leader;
      if (leaderObj == null || leader == null)
        return false;

      return base.CustomGeometryFilter(rhObject, geometry, componentIndex);
    }
  }

  public class RLeaderEditCommand : Rhino.Commands.Command
  {
    public override string EnglishName => LOC.COMMANDNAME("RLeaderEdit");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var getLeader = new LeaderGetObject();
      getLeader.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Leader to edit", 168));
      // The annotation filter narrows picks to annotations, and LeaderGetObject narrows them
      // further to leaders.
      getLeader.GeometryFilter = ObjectType.Annotation;
      var result = getLeader.Get();
      if (result != GetResult.Object)
        return result == GetResult.Cancel ? Result.Cancel : Result.Failure;

      var objref = getLeader.Object(0);

      if (objref == null) return Result.Failure;

      var leaderObj = objref.Object() as LeaderObject;

      if (leaderObj == null) return Result.Failure;

      Leader leader = leaderObj.LeaderGeometry;

      if (leader == null) return Result.Failure;

      // create ViewModel for leader
      var lmodel = new RLeaderViewModel(0, doc, new LeaderObject[] { leaderObj }, Cep.Endpoint);

      // create dialog / panel
      var panel = new RLeaderPanel(true, false);
      panel.SetDataContext(lmodel);
      var dialog = new CommandDialog
      {
        Title = Rhino.UI.Localization.LocalizeString("Edit Leader", 169),
        MinimumSize = Rhino.Runtime.HostUtils.RunningOnOSX ? new Eto.Drawing.Size(327, 594) : new Eto.Drawing.Size(327, 594),
        Content = panel,
        Resizable = true,
        FocusDefaultButtonOnLoad = false
      };
      dialog.AbortButton.Text = Rhino.UI.Localization.LocalizeString("Close", 82);

      dialog.HelpButtonClick += (sender, args) =>
      {
        RhinoHelp.Show("commands/leader.htm");
      };

      // Text is committed on every close, whichever button closed the dialog.
      dialog.Closed += (sender, args) =>
      {
        lmodel.CommitTextString();
      };

      var rc = dialog.ShowModal(RhinoEtoApp.MainWindow);
      doc.Views.Redraw();
      return rc;
    }
  }
}
