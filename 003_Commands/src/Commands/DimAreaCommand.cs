/*
 * Adds an annotation whose text is an area text field tied to a picked closed curve, hatch,
 * surface, polysurface or mesh. RunCommand loops on the object prompt, where the Type toggle
 * switches between a leader and plain text. Once an object is picked, it places one annotation and
 * ends. For a leader, a history record stores the first point on the object returned with the
 * leader points, and ReplayHistory moves the leader's plane origin to that point when history is
 * replayed.
 */
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Collections;

namespace Commands.Commands
{
    public class DimAreaCommand : Rhino.Commands.Command
    {
        public override string EnglishName { get { return Rhino.UI.LOC.COMMANDNAME("DimArea"); } }

        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            var rc = Rhino.Commands.Result.Nothing;
            // True selects Leader, the toggle's "on" value, and false places plain text.
            bool bType = true;
            // Each pass builds a new getter. Choosing an option re-prompts, and any other result
            // ends the loop.
            while (true)
            {
                using (var go = new GetObject())
                {
                    go.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Select closed curve, hatch, surface, polysurface, mesh, or SubD", 1976));

                    var option_leader = new OptionToggle(bType, Rhino.UI.Localization.LocalizeString("Text", 613), Rhino.UI.Localization.LocalizeString("Leader", 614));
                    int imenu_type = go.AddOptionToggle(Rhino.UI.Localization.LocalizeString("Type", 1559), ref option_leader);

                    go.GeometryFilter = Rhino.DocObjects.ObjectType.Curve |
                      Rhino.DocObjects.ObjectType.Surface |
                      Rhino.DocObjects.ObjectType.Brep |
                      Rhino.DocObjects.ObjectType.Mesh |
                      Rhino.DocObjects.ObjectType.Hatch;
                    // Curves must be closed to pass; the other types are filtered by type only.
                    go.GeometryAttributeFilter = GeometryAttributeFilter.ClosedCurve;
                    go.InactiveDetailPickEnabled = true;

                    var get_rc = go.Get();
                    if (get_rc == GetResult.Option)
                    {
                        if (imenu_type != go.Option().Index)
                            continue;
                        bType = option_leader.CurrentValue;
                        continue;
                    }
                    if (get_rc == GetResult.Object)
                    {
                        using (var objref = go.Object(0))
                        {
                            if (objref != null)
                            {

                                var id = objref.ObjectId;

                                // The object may already be gone; clear the selection and ask again.
                                if (id == System.Guid.Empty)
                                {
                                    doc.Objects.UnselectAll();
                                    doc.Views.Redraw();
                                    continue;
                                }

                                var component_index = objref.GeometryComponentIndex;
                                // The field names the object by id, so the displayed area comes
                                // from that object rather than a stored number.
                                var expr = String.Format("%<Area(\"{0}\")>%", id);

                                // When a subobject was picked, the field names it as
                                // id:type,index.
                                if (!component_index.IsUnset())
                                    expr = string.Format("%<Area(\"{0}:{1},{2}\")>%", id, (int)component_index.ComponentIndexType, component_index.Index);

                                var plane = new Plane(Plane.WorldXY);
                                var style = doc.DimStyles.Current;

                                if (bType)
                                {
                                    var pts = new List<Point3d>();
                                    var gnc = new GetNC();
                                    ObjRef cobj = null;
                                    // Fills the plane, the leader points and, in cobj, the object
                                    // used for history with the first point. Fewer than two points
                                    // make no leader.
                                    rc = gnc.GetCurve(ref plane, ref pts, ref cobj, doc, mode);
                                    if (rc == Rhino.Commands.Result.Success && pts.Count > 1)
                                    {
                                        var leader = Leader.Create(expr, plane, style, pts.ToArray());

                                        // Recording is switched on for the add so the history
                                        // record is kept, and then the previous setting is
                                        // restored.
                                        bool enabled = Rhino.ApplicationSettings.HistorySettings.RecordingEnabled;
                                        if (!enabled)
                                            Rhino.ApplicationSettings.HistorySettings.RecordingEnabled = true;

                                        HistoryRecord history = null;
                                        if (cobj != null)
                                        {
                                            history = new HistoryRecord(this, ReplayHistoryVersion);
                                            // If the point cannot be stored on the object, the
                                            // leader is added without history.
                                            if (!history.SetPoint3dOnObject(ReplayHistory_LeaderIndex, cobj, pts[0]))
                                                history = null;
                                        }

                                        doc.Objects.AddLeader(leader, null, history, false);
                                        Rhino.ApplicationSettings.HistorySettings.RecordingEnabled = enabled;

                                        rc = Rhino.Commands.Result.Success;
                                    }
                                }
                                else
                                {
                                    // Created on world XY; only its plane origin is moved to the
                                    // picked point later.
                                    var text_entity = TextEntity.Create(expr, Plane.WorldXY, style, false, 0.0, 0.0);
                                    using (var gp = new GetPoint())
                                    {
                                        gp.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Text position", 1118));
                                        gp.Get();
                                        rc = gp.CommandResult();
                                        if (rc == Rhino.Commands.Result.Success)
                                        {
                                            plane.Origin = gp.Point();
                                            text_entity.Plane = plane;
                                            doc.Objects.AddText(text_entity, null);
                                        }
                                    }
                                }



                            }
                        }
                        // The command ends once an object is handled, even if the later input was
                        // cancelled, and rc carries that result.
                        break;
                    }

                    // A cancel or any other non-object result ends the command with the getter's
                    // result.
                    rc = go.CommandResult();
                    break;
                }
            }
            doc.Views.Redraw();
            return rc;
        }

        protected override bool ReplayHistory(Rhino.DocObjects.ReplayHistoryData replay)
        {
            // Records stamped with another version are not replayed.
            if (ReplayHistoryVersion != replay.HistoryVersion)
                return false;

            var objorigin = Point3d.Unset;
            if (!replay.TryGetPoint3dOnObject(ReplayHistory_LeaderIndex, out objorigin))
                return false;
            if (Point3d.Unset == objorigin)
                return false;

            var results = replay.Results;
            // Only the first result is updated, and it must be a leader.
            var leader_object = results[0].ExistingObject as LeaderObject;
            if (leader_object == null)
                return false;
            var leader = leader_object.Geometry as Leader;
            var plane = leader.Plane;
            plane.Origin = objorigin;
            leader.Plane = plane;

            // Only the plane origin is changed before the leader is written back to the result.
            replay.Results[0].UpdateToLeader(leader, null);

            return true;
        }

        /// <summary>
        /// Stamped on new records and compared on replay, so changing it stops existing records
        /// from replaying.
        /// </summary>
        private const int ReplayHistoryVersion = 1;
        /// <summary>
        /// Key under which the leader's first point is stored on the object.
        /// </summary>
        private const int ReplayHistory_LeaderIndex = 100;
    }
}
