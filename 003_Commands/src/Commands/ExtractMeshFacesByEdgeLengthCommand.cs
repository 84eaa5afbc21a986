/*
 * Extracts or selects the edges of a single mesh, with options kept between runs. RunCommand
 * remembers the preselected non-mesh objects, asks for one mesh, and hands it with the stored
 * settings to a view model. The view model runs the command-line loop for scripted runs and the
 * dialog otherwise. Only on success are its settings written back, after which the edges are
 * either selected or added as lines. The select variant sets BSelectOnly and then reuses the same
 * flow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.Display;

namespace Commands.Commands
{
    public class ExtractMeshEdgesCommand : Command
    {
        public override string EnglishName => LOC.COMMANDNAME("ExtractMeshEdges");

        /// <summary>
        /// Stored in the command's settings, so values persist across runs and the default applies
        /// the first time.
        /// </summary>
        public double LessThanAngleDegrees
        {
            get { return Settings.GetDouble("LessThanAngleDegrees", 0.0); }
            set { Settings.SetDouble("LessThanAngleDegrees", value); }
        }

        public double GreaterThanAngleDegrees
        {
            get { return Settings.GetDouble("GreaterThanAngleDegrees", 0.0); }
            set { Settings.SetDouble("GreaterThanAngleDegrees", value); }
        }

        public int ExtractBy
        {
            get { return Settings.GetInteger("ExtractBy", 0); }
            set { Settings.SetInteger("ExtractBy", value); }
        }

        public bool JoinResults
        {
            get { return Settings.GetBool("JoinResults", false); }
            set { Settings.SetBool("JoinResults", value); }
        }

        /// <summary>
        /// Chooses between selecting edges and adding them as lines; the derived command sets it
        /// before this class's RunCommand reads it.
        /// </summary>
        protected bool BSelectOnly = false;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Get a list of selected objects
            var iter_settings = new ObjectEnumeratorSettings
            {
                SelectedObjectsFilter = true,
                ObjectTypeFilter = Rhino.DocObjects.ObjectType.AnyObject
            };
            // Captured before the mesh prompt, because the steps that follow unselect everything;
            // the non-mesh part can then be restored later.
            var pre_selected_objects = doc.Objects.GetObjectList(iter_settings).ToList();

            // Get a list of anything that is not a mesh, including Nurbs surfaces. We'll save these and
            // re-select them after the operation, since they can't be used in mesh edge extraction
            var pre_selected_others = new List<RhinoObject>(pre_selected_objects.Count);
            foreach (var s in pre_selected_objects)
            {
                if (Rhino.DocObjects.ObjectType.Mesh!=s.ObjectType)
                    pre_selected_others.Add(s);
            }

            // Select a mesh
            var go = new GetObject();
            go.SetCommandPrompt(Localization.LocalizeString("Select mesh", 478));
            go.GeometryFilter = Rhino.DocObjects.ObjectType.Mesh;
            GetResult selectget_rc = go.Get();
            ObjRef objref_mesh;
            Mesh mesh;
            // A pick that yields no ObjRef or no mesh is a failure; any other outcome of the
            // prompt cancels the command.
            if (GetResult.Object==selectget_rc && go.Objects().Length>0)
            {
                objref_mesh = go.Object(0);
                if (objref_mesh==null)
                    return Result.Failure;
                mesh = objref_mesh.Mesh();
                if (mesh==null)
                    return Result.Failure;
                doc.Objects.UnselectAll();
                doc.Views.Redraw();
            }
            else
                return Result.Cancel;

            // Get settings
            var vm = new ExtractMeshEdgesViewModel(doc, objref_mesh, mesh, LessThanAngleDegrees, GreaterThanAngleDegrees, ExtractBy, JoinResults, BSelectOnly);

            // Computes the first preview before the user sees the options.
            vm.UpdateView();

            Result rc;
            if (RunMode.Scripted==mode)
            {
                rc = vm.CommandLine();
            }
            else
            {
                rc = vm.Dialog();
            }
            // A cancelled or failed run leaves the stored settings unchanged.
            if (rc != Result.Success)
                return rc;

            LessThanAngleDegrees = vm.LessThanAngleDegrees;
            GreaterThanAngleDegrees = vm.GreaterThanAngleDegrees;
            ExtractBy = vm.ExtractBy;
            JoinResults = vm.JoinResults;
            // Only the select variant restores the earlier non-mesh selection, and it does so
            // before selecting the edges.
            if (BSelectOnly)
            {

                // Reselect the shapes that we selected at the beginning
                foreach (var s in pre_selected_others)
                    s.Select(true);
                rc = vm.SelectEdgesInModel();
            }
            else
            {
                rc = vm.AddDisplayLinesToDoc();
            }

            return rc;
        }
    }

    public class SelectMeshEdgesCommand : ExtractMeshEdgesCommand
    {
        public override string EnglishName => LOC.COMMANDNAME("SelMeshEdges");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Must be set before base.RunCommand, which reads it after the options step.
            BSelectOnly = true;
            return base.RunCommand(doc, mode);
        }
    }
}
