/*
 * Places a text or leader annotation whose content is a %<CurveLength(...)>% field formula built
 * from a picked curve. RunCommand asks for the curve, and rebuilds that prompt only when the Type
 * toggle is changed. It then forms the formula from the object id, adding the component index when
 * a polycurve segment was picked. In leader mode GetNC supplies the plane and points, and when it
 * returns an annotation reference a history record ties the first point to that object;
 * ReplayHistory later reads the point back and moves the leader plane origin to it. Text mode asks
 * for one point and places the text there.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.UI;

namespace Commands.Commands
{
  public class DimCurveLengthCommand : Command
  {
    /// <summary>
    /// Key under which the history record stores the leader's first point; RunCommand writes it and
    /// ReplayHistory reads it with the same value.
    /// </summary>
    const int tag_arrow = 100;
    /// <summary>
    /// Stored with each history record; ReplayHistory returns false for any record whose version
    /// differs from this value.
    /// </summary>
    const int HistoryVersion = 1;

    public override string EnglishName => LOC.COMMANDNAME("DimCurveLength");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Stays Nothing if the picked reference is null; otherwise the leader, point or getter steps
      // below set it.
      var rc = Result.Nothing;
      var doLeader = true;
      // Repeats only through the continue after an option click; every other path reaches the
      // break at the end of the body, so the loop exists only to rebuild the prompt with the new
      // toggle value.
      while (true)
      {
        var get_obj = new GetObject();
        get_obj.SetCommandPrompt(Localization.LocalizeString("Select curve", 104));

        // Built fresh on each pass from doLeader so the toggle shows the last chosen type; true
        // means Leader, false means Text.
        var boolToggle = new OptionToggle(doLeader, Localization.LocalizeString("Text", 609), Localization.LocalizeString("Leader", 610));
        var opIdx = get_obj.AddOptionToggle(Localization.LocalizeString("Type", 1558), ref boolToggle);
        get_obj.GeometryFilter = ObjectType.Curve;
        // Pre-selected objects are ignored, so the curve is always picked at this prompt.
        get_obj.DisablePreSelect();
        get_obj.InactiveDetailPickEnabled = true;

        var get_rc = get_obj.Get();
        switch (get_rc)
        {
          // Command Option modified
          case GetResult.Option:
            // Only one option is added, but the index is still checked before taking the toggle's
            // value.
            if (opIdx == get_obj.Option().Index)
              doLeader = boolToggle.CurrentValue;
            continue;

          // Object picked
          case GetResult.Object:
          {
            var obj_ref = get_obj.Object(0);
            if (obj_ref != null)
            {
              // Left empty when the reference has no id, in which case the annotation is created
              // with an empty string.
              var obj_id_fmt = "";
              var id = obj_ref.ObjectId;
              if (id != System.Guid.Empty)
              {
                // Dimension input for length of an object given its GUID
                obj_id_fmt = $"%<CurveLength(\"{id}\")>%";

                // Dimension input for length of a specific curve within a polycurve given the GUID
                // of a polycurve and the index of the subcurve
                if (!obj_ref.GeometryComponentIndex.IsUnset())
                  obj_id_fmt = $"%<CurveLength(\"{id}:{(int) obj_ref.GeometryComponentIndex.ComponentIndexType},{obj_ref.GeometryComponentIndex.Index}\")>%";
              }

              // Copied from WorldXY; GetNC may replace it by ref in leader mode, while text mode
              // only moves its origin.
              var plane = new Plane(Plane.WorldXY);
              var style = doc.DimStyles.Current;
              if (doLeader)
              {
                var pts = new List<Point3d>();
                var get_nc = new GetNC();
                ObjRef annotation_ref = null;
                // Fills plane, pts and annotation_ref; a leader needs at least two points, so a
                // single point or a non-success result adds nothing and rc keeps the returned
                // value.
                rc = get_nc.GetCurve(ref plane, ref pts, ref annotation_ref, doc, mode);
                if (rc == Result.Success && pts.Count > 1)
                {
                  var leader = Leader.Create(obj_id_fmt, plane, style, pts.ToArray());
                  // Recording is forced on for the add below, and the user's setting is put back
                  // right after it.
                  var recording_enabled = HistorySettings.RecordingEnabled;
                  if (!recording_enabled)
                    HistorySettings.RecordingEnabled = true;
                  HistoryRecord history = null;
                  if (annotation_ref != null)
                  {
                    history = new HistoryRecord(this, HistoryVersion);
                    // Links the first pick point to the annotation reference under tag_arrow; if
                    // that fails, the leader is still added but without history.
                    if (!history.SetPoint3dOnObject(tag_arrow, annotation_ref, pts[0]))
                      history = null;
                  }
                  doc.Objects.AddLeader(leader, null, history, false);
                  HistorySettings.RecordingEnabled = recording_enabled;
                  rc = Result.Success;
                }
              }
              else
              {
                // Created on WorldXY with the formula; its plane is replaced once a position is
                // picked.
                var text_obj = TextEntity.Create(obj_id_fmt, Plane.WorldXY, style, false, 0, 0);

                using (var gp = new GetPoint())
                {
                  gp.SetCommandPrompt(Localization.LocalizeString("Text position", 977));
                  gp.Get();
                  // A cancelled or failed point pick leaves the text unused and returns that
                  // result.
                  rc = gp.CommandResult();
                  if (rc == Result.Success)
                  {
                    plane.Origin = gp.Point();
                    text_obj.Plane = plane;
                    doc.Objects.AddText(text_obj);
                  }
                }
              }
            }
          }
            break;

          default:
            // Cancel and any other result pass the getter's own command result through.
            rc = get_obj.CommandResult();
            break;
        }
        break;
      }

      doc.Views.Redraw();
      return rc;
    }

    protected override bool ReplayHistory(ReplayHistoryData replay)
    {
      // Records written with another HistoryVersion are rejected and not replayed.
      if (HistoryVersion != replay.HistoryVersion) return false;
      var pt = new Point3d();
      // A missing or unset stored point ends the replay without changing the leader.
      if (!replay.TryGetPoint3dOnObject(tag_arrow, out pt)) return false;
      if (Point3d.Unset == pt) return false;
      var results = replay.Results;
      // The first result is taken as the leader being updated; anything that is not a LeaderObject
      // stops the replay.
      var results0 = results[0];
      var leaderobj = results0.ExistingObject as LeaderObject;
      if (leaderobj is null) return false;
      var leader = leaderobj.Geometry as Leader;
      var plane = leader.Plane;
      // Only the plane origin moves to the stored point; the plane's axes and the leader's text
      // stay as they were.
      plane.Origin = pt;
      leader.Plane = plane;
      replay.Results[0].UpdateToLeader(leader, null);
      return true;
    }
  }
}
