/*
 * Splits a mesh with curves. A shared helper prompts for one mesh and for curves, pulls each curve
 * onto the mesh, and hands back the mesh, its attributes and the pulled polyline curves. The split
 * then runs on a background task with ESC cancelling and progress, and the pieces are added with
 * the source object's attributes. A test command reuses the helper just to add the pulled curves.
 * The file also holds a cleanup command with a tolerance remembered across runs that replaces
 * amended meshes, a mesh-picking test, a switch for printing intersection errors, and a scripted
 * selection test.
 */
using System;
using System.Threading.Tasks;
using Rhino;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Commands;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Geometry.Intersect;
using Rhino.Input.Custom;
using Rhino.UI;


namespace MeshCommands
{
    [CommandStyle(Style.Hidden)]
    public class NewSplitMeshWithCurveCommand : Command
    {
        public override string EnglishName => "NewMeshSplitWithCurve";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The same tolerance is used both to pull the curves and to split.
            double tolerance = doc.GetAdmendedTolerance();

            var mesh_tolerance_res = RequestMeshAndPulledCurves(
                doc,
                tolerance,
                out Mesh mesh,
                out ObjectAttributes obj_attributes,
                out RhinoList<PolylineCurve> pulled_curves);

            // Only Cancel stops here, because the helper returns Nothing when the input is valid.
            if (mesh_tolerance_res == Result.Cancel)
                return Result.Cancel;

            // log created here and passed to the Split function, because
            // mesh.SplitWithPolylines doesn't recognize whether it's being called from command line or not
            // it then prints all logs into GUI instead of the command line
            // although mesh.SplitWithPolylines has arg Layback, which is sent back to mesh.SplitWithProjectedPolylines, correct command history is not reached
            TextLog text_log = TextLog.NewCommandLine();

            var cancel = new GetCancel()
            {
                ProgressMessage = Localization.LocalizeString("Mesh partition in progress. Press ESC to cancel.", 18),
                ProgressReporting = true
            };
            // Assigned inside the task and read only after the wait below returns.
            Mesh[] meshes = null;
            var partition_task = Task.Run(() =>
            {
                meshes = mesh.SplitWithProjectedPolylines(pulled_curves, tolerance,
                    text_log, cancel.Token, cancel.Progress);
            });

            // The wait blocks with ESC handling; a cancelled split adds nothing to the document.
            if (cancel.Wait(partition_task, doc) == Result.Cancel)
                return Result.Cancel;

            // Nothing is returned when the split produced no pieces, for example when no curve
            // could be pulled.
            if (meshes == null || meshes.Length == 0)
                return Result.Nothing;

            // Each piece takes the source object's attributes; the source mesh is not deleted
            // here, so the pieces are added alongside it.
            for (int i = 0; i < meshes.Length; i++)
                doc.Objects.AddMesh(meshes[i], obj_attributes);

            
            return Result.Success;
        }

        /// <summary>
        /// Every out parameter is set to null first so that each return path leaves them assigned;
        /// callers read them only when the result is not Cancel.
        /// </summary>
        internal static Result RequestMeshAndPulledCurves(
            RhinoDoc doc, double mesh_tolerance, out Mesh mesh, out ObjectAttributes obj_attributes,
            out RhinoList<PolylineCurve> pulled_curves)
        {
            mesh = null;
            obj_attributes = null;
            pulled_curves = null;

            var gm = new GetObject
            {
                GroupSelect = true,
                SubObjectSelect = false,
                GeometryFilter = ObjectType.Mesh
            };
            gm.EnablePreSelect(true, true);
            gm.SetCommandPrompt(Localization.LocalizeString("Select mesh to pull curves to and then use to split:", 19));
            gm.AppendTeleranceOptions();

            if (!gm.AwaitResult(minimumCount: 1, changeCallback: null, minimumObjectCount: 1))
                return Result.Cancel;
            // The ?. chain yields null when the reference is missing, which ends the helper with
            // Failure.
            mesh = gm.Object(0)?.Mesh();
            if (mesh == null)
                return Result.Failure;

            // The picked object's attributes are carried to the split pieces; document defaults
            // stand in when the object cannot be read.
            obj_attributes = gm.Object(0).Object()?.Attributes;
            if (obj_attributes == null)
                obj_attributes = doc.CreateDefaultAttributes();

            var gs = new GetObject
            {
                GroupSelect = true,
                SubObjectSelect = false,
                GeometryFilter = ObjectType.Curve
            };
            gs.SetCommandPrompt(Localization.LocalizeString("Select curve to split:", 20));
            gs.AppendTeleranceOptions();

            if (!gs.AwaitResult(minimumCount: 1, changeCallback: null, minimumObjectCount: 0)) // wait for curve selection
                return Result.Cancel;

            // We aim to be robust against multiple objects select ing for both curves and meshes.
            pulled_curves = new RhinoList<PolylineCurve>();
            for (int i = 0; i < gs.ObjectCount; i++)
            {
                // Null references and non-curve entries are skipped.
                var splitter = gs?.Object(i)?.Curve();
                if (splitter == null)
                    continue;

                // Curves that do not pull are dropped, so the list can be empty even when curves
                // were selected.
                var pulled = mesh.PullCurve(splitter, mesh_tolerance);
                if (pulled == null)
                    continue; // ignore this splitter curve, since it's probably off the mesh.

                pulled_curves.Add(pulled);
            }

            return Result.Nothing; // Default return of GetResult.Nothing for valid input.
        }
    }



    [CommandStyle(Style.Hidden)]
    public class TestPullCurveToMeshCommand : Command
    {
        public override string EnglishName => "TestPullCurveToMesh";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {

            // Reuses the split command's prompts and pulling step without splitting anything.
            var mesh_tolerance_res = NewSplitMeshWithCurveCommand.RequestMeshAndPulledCurves(
                doc,
                doc.GetAdmendedTolerance(),
                out Mesh mesh,
                out ObjectAttributes obj_attributes,
                out RhinoList<PolylineCurve> pulled_curves);

            if (mesh_tolerance_res == Result.Cancel)
                return Result.Cancel;

            // Pulled curves are added with default attributes, not the mesh's.
            for (int i = 0; i < pulled_curves.Count; i++)
                doc.Objects.AddCurve(pulled_curves[i]);
            
            return Result.Success;
        }
    }

    [CommandStyle(Style.Hidden)]
    public class TestNewMeshCleanUpCommand : Command
    {
        public override string EnglishName => "TestNewMeshCleanUp";

        /// <summary>
        /// Static, so a tolerance chosen in one run becomes the starting value of the next run in
        /// the same session; it is null until the user first changes it.
        /// </summary>
        static double? overriden_tolerance = null;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.ClearObjects();
            go.GroupSelect = true;
            go.EnablePreSelect(true, true);
            go.SubObjectSelect = false;
            go.GeometryFilter = ObjectType.Mesh;
            go.SetCommandPrompt(Localization.LocalizeString("Select meshes to clean up:", 21));

            // The first run starts from the model absolute tolerance; after the user enters 0.01,
            // later runs start from 0.01.
            double tolerance = overriden_tolerance ?? doc.ModelAbsoluteTolerance; 

            var opt_tol = new OptionDouble(tolerance);
            go.AddOptionDouble(Localization.LocalizeCommandOptionName("Tolerance", 26), ref opt_tol);

            // Each time an option changes, the callback copies the option's value into both the
            // local tolerance and the remembered tolerance.
            if (!go.AwaitResult(minimumCount: 1, changeCallback: (index, _) =>
            {
                tolerance = opt_tol.CurrentValue;
                overriden_tolerance = opt_tol.CurrentValue;
                return true;
            }))
                return Result.Cancel;

            var meshes = new RhinoList<Mesh>();
            var guids = new RhinoList<Guid>();
            for (int m = 0; m < go.ObjectCount; m++)
            {
                var objref = go.Object(m);
                if (objref == null)
                    continue;
                var obj = objref.Object();
                if (obj == null)
                    continue;
                var mesh = obj.ExtractMeshFromObject();
                if (mesh == null)
                    continue;
                meshes.Add(mesh);
                // Both lists skip the same objects, so index i in guids always matches index i in
                // meshes.
                guids.Add(go.Object(m).ObjectId);
            }

            // The option value is read again after selection, so the final value is used even if
            // the callback never ran.
            tolerance = opt_tol.CurrentValue;
            overriden_tolerance = opt_tol.CurrentValue;

            // check and asses the meshes
            var b = new bool[meshes.Count];
            // b receives one flag per mesh; the loop below treats a true flag as a mesh that was
            // changed.
            bool ok = meshes.CheckAndPerformAmendements(tolerance, null, b);

            // The e format prints scientific notation, e.g. 0.001 prints as 1.000000e-003.
            RhinoApp.WriteLine("Tolerance {0:e}. ", tolerance);
            if (ok)
            {
                RhinoApp.WriteLine("All meshes are OK.");
            }
            else
            {
             
                for (int i = 0; i < meshes.Count; i++)
                {
                    // Meshes that were not flagged, or that are null, are reported as OK and left
                    // in place.
                    if (!b[i] || meshes[i] == null)
                    {
                        RhinoApp.WriteLine("Mesh {0} is OK.", i.ToString());
                        continue;
                    }

                    // this has just been fixed
                    Guid guid;

                    // A mesh that passes validation is added normally; a mesh that still fails is
                    // added through the overload whose last argument is false, so it is accepted
                    // even though it is invalid.
                    if(meshes[i].IsValidWithLog(out var log))
                    {
                        guid = doc.Objects.AddMesh(meshes[i]);

                        RhinoApp.WriteLine("Mesh {0} was broken. Fixed with {1}.", i.ToString(), guid.ToString());
                      
                    }

                    else
                    {
                        guid = doc.Objects.AddMesh(meshes[i], null, null, false, false);

                        RhinoApp.WriteLine("Mesh {0} was and is still broken: id {1}. Error: {2}.", i.ToString(), guid.ToString(), log);
                    }


                    // remove old ones
                    if (guid != Guid.Empty)
                        doc.Objects.Delete(guids[i], true);
                }
            }




            return Result.Success;
        }
    }

    [CommandStyle(Style.Hidden)]
    public class TestBlastBadMeshCommand : Command
    {
        public override string EnglishName => "TestBlastBadMesh";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.GroupSelect = true;
            go.EnablePreSelect(true, true);
            go.SubObjectSelect = false;
            go.GeometryFilter = ObjectType.Mesh;
            go.SetCommandPrompt(Localization.LocalizeString("Select meshes that are bad:", 22));

            // The result is not checked; whatever objects were picked are read below.
            go.GetMultiple(1, 0);

            var meshes = new System.Collections.Generic.List<Mesh>();
            for (int m = 0; m < go.ObjectCount; m++)
            {
                var mesh = go?.Object(m)?.Mesh();
                if (mesh != null)
                    meshes.Add(mesh);
            }

            return Result.Success;
        }
    }

    [CommandStyle(Style.Hidden)]
    public class TestPrintMeshIntersectionErrorsCommand : Command
    {
        public override string EnglishName => "TestPrintMeshIntersectionErrors";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Flips a process-wide static switch, which stays as set until the command is run
            // again.
            Intersection.PrintMeshIntersectionErrors = !Intersection.PrintMeshIntersectionErrors;
            if(Intersection.PrintMeshIntersectionErrors)
                RhinoApp.WriteLine("Mesh intersection errors are getting printed.");
            else
                RhinoApp.WriteLine("Mesh intersection errors are silenced.");

            return Result.Success;
        }
    }

    [CommandStyle(Style.Hidden | Style.ScriptRunner)]
    public class TestRemoveJustBeforeMeshSplitCommand : Command
    {
        public override string EnglishName => "TestRemoveJustBeforeMeshSplit";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var gs = new GetObject
            {
                GeometryFilter = ObjectType.Mesh
            };
            gs.SetCommandPrompt("Splitter");
            // Success is judged from CommandResult rather than from the value Get returns.
            gs.Get();
            if (gs.CommandResult() != Result.Success)
                return Result.Cancel;

            var tm = new GetObject
            {
                GeometryFilter = ObjectType.Mesh
            };
            tm.SetCommandPrompt("Split");
            if (tm.CommandResult() != Result.Success)
                return Result.Cancel;


            return Result.Success;
        }
    }

}
