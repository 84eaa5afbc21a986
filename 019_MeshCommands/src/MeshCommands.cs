/*
 * Defines the plug-in singleton and three commands. A hidden report command copies a chosen mesh,
 * its splitters and optional expected results onto three layers of a new 3dm file. It writes a
 * header and result areas into the file notes, saves the file and a viewport capture to the
 * desktop, and then offers a way to send them. The intersect and self-intersect commands share one
 * static routine. It gathers meshes from the selection and runs intersection work on background
 * tasks that share a cancel token, progress object and command-line log. Once the tasks have been
 * waited on, it adds the resulting polylines and meshes to the document, selected.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Collections;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.FileIO;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Security;
using System.Text;

namespace MeshCommands
{
    ///<summary>
    /// <para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
    /// class. DO NOT create instances of this class yourself. It is the
    /// responsibility of Rhino to create an instance of this class.</para>
    /// <para>To complete plug-in information, please also see all PlugInDescription
    /// attributes in AssemblyInfo.cs (you might need to click "Project" ->
    /// "Show All Files" to see it in the "Solution Explorer" window).</para>
    ///</summary>
    public class MeshCommandsPlugIn : Rhino.PlugIns.PlugIn
    {
        public MeshCommandsPlugIn()
        {
            // Rhino constructs the plug-in itself, so the constructor is where the static Instance
            // gets set; it stays null until loading has happened.
            Instance = this;
        }

        ///<summary>Gets the only instance of the MeshCommandsPlugIn plug-in.</summary>
        public static MeshCommandsPlugIn Instance
        {
            get; private set;
        }


    }

    [CommandStyle(Style.Hidden)]
    public class MeshSplitReportCommand : Command
    {
        public MeshSplitReportCommand()
        {
            // Same pattern as the plug-in: Rhino creates the command and the constructor publishes
            // that instance.
            Instance = this;
        }

        public static MeshSplitReportCommand Instance { get; private set; }

        /// <summary>
        /// A fixed literal rather than a localized name, so the command is typed the same in every
        /// language.
        /// </summary>
        public override string EnglishName => "TestMeshSplitReport";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The header carries {@...} placeholders that the three Replace calls below fill in;
            // one area line per expected result is appended after it later.
            var sb = new StringBuilder(
                "MEASURED SPLITS\n\n" + 
                "#Rhino version: {@version}\n" + 
                "#Rhino commit: {@commit}\n" + 
                "#Author: {@author}\n" +
                "#other comments can be added here\n\n"
            );
            // ToString(4) keeps all four version components, so the full build number appears in
            // the notes.
            sb.Replace("{@version}", RhinoApp.Version.ToString(4));
            sb.Replace("{@commit}", RhinoApp.VersionControlRevision);
            sb.Replace("{@author}", RhinoApp.LicenseUserName);

            var gm = new GetObject()
            {
                GeometryFilter = ObjectType.Mesh
            };
            gm.SetCommandPrompt("Select one mesh to get split to report: ");
            gm.EnablePreSelect(true, true);
            // Only a picked object continues; cancelling or any other result ends the command
            // before anything is written.
            if (gm.Get() != GetResult.Object)
                return Result.Cancel;

            var gstd = new GetObject()
            {
                GeometryFilter = ObjectType.Mesh | ObjectType.Curve
            };
            gstd.SetCommandPrompt("Select meshes or curves as splitter to report: ");
            gstd.DisablePreSelect();
            // GetMultiple(1, 0) needs at least one object and sets no upper limit; pre-selection
            // is disabled so the mesh already picked is not taken again as a splitter.
            if (gstd.GetMultiple(1, 0) != GetResult.Object)
                return Result.Cancel;

            var gmr = new GetObject()
            {
                GeometryFilter = ObjectType.Mesh
            };
            gmr.SetCommandPrompt("Select expected results (optional): ");
            gmr.DisablePreSelect();
            // The result is not checked, so this step never ends the command; whatever objects it
            // holds are written below.
            gmr.GetMultiple(1, 0);

            var test_file = new File3dm();
            // Layer A receives the mesh, B the splitters and C the expected results; C is hidden
            // so the saved file opens showing only the inputs.
            int i1 = test_file.AllLayers.AddLayer("A", Color.Magenta);
            int i2 = test_file.AllLayers.AddLayer("B", Color.Aqua);
            int i3 = test_file.AllLayers.AddLayer("C", Color.DarkGreen);
            test_file.AllLayers.FindIndex(i3).IsVisible = false;

            var att = new ObjectAttributes
            {
                LayerIndex = i1
            };
            // One attributes object is reused for every group, and its LayerIndex is changed
            // before each group to pick the layer.
            test_file.Objects.AddMesh((Rhino.Geometry.Mesh)gm.Object(0).Object().Geometry, att);

            att.LayerIndex = i2;
            var targets = gstd.Objects();
            for (int i = 0; i < targets.Length; i++)
            {
                var obj = targets[i];
                var geom = gstd.Object(i).Object().Geometry;

                // The filter admits only meshes and curves, so anything that is not a mesh is cast
                // to Curve.
                if (geom is Rhino.Geometry.Mesh)
                    test_file.Objects.AddMesh((Rhino.Geometry.Mesh)geom, att);
                else
                    test_file.Objects.AddCurve((Rhino.Geometry.Curve)geom, att);

            }


            att.LayerIndex = i3;
            var results = gmr.Objects();
            for (int i = 0; i < results.Length; i++)
            {
                var obj = results[i];
                var geom = (Rhino.Geometry.Mesh)gmr.Object(i).Object().Geometry;
                test_file.Objects.AddMesh(geom, att);

                // One area per expected result, formatted with the invariant culture so the
                // decimal separator is a dot whatever the user's locale.
                var amp = Rhino.Geometry.AreaMassProperties.Compute(geom);
                sb.AppendLine(amp.Area.ToString(CultureInfo.InvariantCulture));
            }

            // The notes receive the filled header plus the area lines, and are made visible so
            // they show when the file is opened.
            test_file.Notes.Notes = sb.ToString();
            test_file.Notes.IsVisible = true;

            // Both files go to the desktop and overwrite any earlier
            // report of the same name.
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            test_file.Write(Path.Combine(desktop, "MeshSplitReport.3dm"), new File3dmWriteOptions());

            // capture current view to image.
            var current_view = doc.Views.ActiveView;
            // The active view is captured at a fixed 800 by 600 pixels and saved beside the 3dm
            // file, so both sit together on the desktop.
            var bitmap = current_view.CaptureToBitmap(new Size(800, 600));
            bitmap.Save(Path.Combine(desktop, "MeshSplitReport.jpg"));


            // Only when the licence organization equals this literal does the command build a
            // prefilled issue link; every other user gets the plain message in the else branch.
            if (RhinoApp.LicenseUserOrganization == "TelteRa")
            {
                // The query string is already percent-encoded (%20 for spaces) and carries the
                // summary, description and field values for the new issue.
                string complete_url =
                    "https://teltera.myjetbrains.com/youtrack/newIssue?" +
                    "project=RH" +
                    "&summary=MeshSplit%20report%20of%202022-04-19" +
                    "&description=Case%20is%20not%20working.%20Attaching%20image%20and%20file." +
                    "&c=visible%20to%20Developers" +
                    "&c=Subsystem%20MeshSplit" +
                    "&c=Release%20target%208.x" +
                    "&c=Assignee%20devlead";

                // Yes/No/Cancel question with Yes as the default button.
                var button = Eto.Forms.MessageBox.Show(
                                    "Opening now your default browser to create a YouTrack issue.\n\n" +
                                    "If you choose no, I'll just copy a link to YT.\n\n" +
                                    "Attach\"MeshSplitReport.3dm\" and the image on your desktop to get this fixed.",
                                    "Send report", Eto.Forms.MessageBoxButtons.YesNoCancel, Eto.Forms.MessageBoxType.Question,
                                    Eto.Forms.MessageBoxDefaultButton.Yes);


                // Yes opens the link in the default browser, No copies it to the clipboard, and
                // Cancel does neither.
                if (button == Eto.Forms.DialogResult.Yes)
                {
                    // https://github.com/dotnet/corefx/issues/10361
                    Process.Start(complete_url);
                }

                else if (button == Eto.Forms.DialogResult.No)
                    Eto.Forms.Clipboard.Instance.Text = complete_url;

            }

            else
            {
                // Users outside that organization are only told where the saved file is and where
                // to send it.
                Eto.Forms.MessageBox.Show(
                                    "Please send the file \"MeshSplitReport.3dm\" on your desktop to https://discourse.teltera.com/.",
                                    "Send report", Eto.Forms.MessageBoxType.Information
                                    );
            }


            // Success is returned whichever button was chosen; the files are already written by
            // this point.
            return Result.Success;
        }




    }

    [CommandStyle(Style.None)]
    public class NewMeshIntersectCommand : Command
    {
        public override string EnglishName
        {
            get { return LOC.COMMANDNAME("MeshIntersect"); }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // False selects the pairwise mode: every selected mesh is intersected with the others
            // in a single call.
            return RunIntersection(doc, false);
        }

        /// <summary>
        /// The flag picks the work shape: one task per mesh running GetSelfIntersections, or one
        /// task running Intersection.MeshMesh over the whole list. Both feed a bag of (index,
        /// polylines, mesh) tuples, which is read only after the wait.
        /// </summary>
        internal static Result RunIntersection(RhinoDoc doc, bool searchSelfIntersections)
        {
            var go = new GetObject();
            go.ClearObjects();
            go.GroupSelect = true;
            go.EnablePreSelect(true, true);
            go.SubObjectSelect = false;
            // Surfaces, breps, SubD and extrusions are accepted too; ExtractMeshFromObject turns
            // them into meshes in memory, and the document objects themselves are not changed.
            go.GeometryFilter = ObjectType.Surface | ObjectType.Brep | ObjectType.Mesh | ObjectType.SubD | ObjectType.Extrusion;
            go.SetCommandPrompt(Localization.LocalizeString("Select meshes or objects that will be converted to meshes in memory:", 35));

            go.AppendAllOptions(add_degeneracy_options: true, add_collapse_extremities: false);

            // Self-intersection can work on a single object, but pairwise intersection needs at
            // least two.
            if (!go.AwaitResult(minimumCount: searchSelfIntersections ? 1 : 2, changeCallback: null))
                return Result.Cancel;

            var bounding_box = BoundingBox.Empty;
            var meshes = new RhinoList<Mesh>();

            // Null references, objects and meshes are skipped, so meshes can hold fewer items than
            // ObjectCount.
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
                bounding_box.Union(mesh.GetBoundingBox(true));
            }

            //increase the bounding box by 5%
            if (bounding_box.IsValid)
            {
                // Scaling about the centre by 1.05 grows each dimension by 5%, e.g. a box 10 units
                // wide becomes 10.5, moving each side out by 0.25.
                Transform xform = Rhino.Geometry.Transform.Scale(bounding_box.Center, 1.05);
                bounding_box.Transform(xform);
            }

            // A concurrent bag, because in self-intersection mode several tasks add results at
            // once; the bag has no defined order, so the order of added objects can vary between
            // runs.
            var results = new System.Collections.Concurrent.ConcurrentBag<
                    System.Tuple<int, Polyline[], Mesh>>();
                    
            var cancel = new GetCancel()
            {
                ProgressReporting = true,
                ProgressMessage = Localization.LocalizeString("Press ESC to cancel intersection.", 36)
            };

            var parallel_options = new System.Threading.Tasks.ParallelOptions();
            parallel_options.CancellationToken = cancel.Token;
            var tolerance = doc.GetAdmendedTolerance();
            // Amendments are applied before any task starts, so every task works on the amended
            // meshes.
            meshes.CheckAndPerformAmendements(tolerance, null, null);

            // One command-line log is shared by all tasks, so their messages go to the command
            // line rather than to a separate window.
            var text_log = TextLog.NewCommandLine();
            var tasks = new System.Collections.Generic.List<System.Threading.Tasks.Task>();


            if (searchSelfIntersections)
            {
                // The adapter splits one progress reporter into meshes.Count slots, and each mesh
                // reports into its own slot.
                var parallel_adapter = new ParallelProgressAdapter(cancel.Progress, meshes.Count);
                for (int i = 0; i < meshes.Count; i++)
                {
                    // A per-iteration copy is taken because the lambda would otherwise capture the
                    // shared loop variable and see its final value.
                    int current = i;

                    if(meshes[current] == null)
                    {
                        // A null mesh marks its slot as finished so that overall progress can
                        // still reach its end.
                        parallel_adapter[current].Report(1);
                        continue;
                    }

                    var task = System.Threading.Tasks.Task.Run(() =>
                    {
                        // Tasks that start after ESC was pressed return at once without doing any
                        // work.
                        if (cancel.Token.IsCancellationRequested)
                            return;

                        // CurrentCoplanarResult selects how coplanar overlaps come back: 2 asks
                        // for overlap polylines and 1 for an overlap mesh. Here the overlap mesh
                        // output is discarded.
                        if (meshes[current].GetSelfIntersections(
                            tolerance,
                            out var pts,
                            GetExtensions.CurrentCoplanarResult == 2,
                            out var ccs,
                            GetExtensions.CurrentCoplanarResult == 1,
                            out _, 
                            text_log,
                            cancel.Token,
                            parallel_adapter[current]))
                        {
                            // Each mesh adds two tuples, its intersection polylines and its
                            // overlap polylines; either array may be null, and the output loop
                            // checks for that.
                            results.Add(System.Tuple.Create(current, pts, (Mesh)null));
                            results.Add(System.Tuple.Create(current, ccs, (Mesh)null));
                        }

                    });
                    tasks.Add(task);
                }
            }
            else
            {
                tasks.Add(System.Threading.Tasks.Task.Run(() =>
                {
                    if (cancel.Token.IsCancellationRequested)
                        return;

                    // All meshes go into one call with the undivided progress reporter; the
                    // overlap mesh output is kept in this mode.
                    if (Intersection.MeshMesh(
                        meshes,
                        tolerance,
                        out Polyline[] pts,
                        GetExtensions.CurrentCoplanarResult == 2,
                        out Polyline[] ccs,
                        GetExtensions.CurrentCoplanarResult == 1,
                        out Mesh mesh,
                        text_log,
                        cancel.Token,
                        cancel.Progress))
                    {
                        // Index 0 is used because there is only one call; the overlap mesh rides
                        // in the first tuple.
                        results.Add(System.Tuple.Create(0, pts, mesh));
                        results.Add(System.Tuple.Create(0, ccs, (Mesh)null));
                    }

                }));
            }

            // If ESC ended the wait, the cancel object's own command result is returned and
            // nothing is added to the document.
            if (Result.Cancel == cancel.WaitAll(tasks.ToArray(), doc))
                return cancel.CommandResult();

            var attributes = doc.CreateDefaultAttributes();

            // Counts document objects added, not intersecting pairs: three polylines plus one
            // overlap mesh give 4.
            int count = 0;
            foreach (var tup in results)
            {
                var pts = tup.Item2;
                if (pts != null)
                {
                    for (int i = 0; i < pts.Length; i++)
                    {
                        var guid = doc.Objects.AddPolyline(pts[i], attributes);
                        // Guid.Empty means the add failed, so that item is neither counted nor
                        // selected.
                        if (guid != Guid.Empty)
                        {
                            count++;
                            doc.Objects.Select(guid);
                        }
                    }
                }
                var mesh = tup.Item3;
                if (mesh != null)
                {
                    var guid = doc.Objects.AddMesh(mesh, attributes);
                    if (guid != Guid.Empty)
                    {
                        count++;
                        doc.Objects.Select(guid);
                    }
                }
            }

            go.Dispose();
            RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("A total of {0} intersections were computed.", 37), count);
            // Redraws so the newly added, selected results appear.
            doc.Views.Redraw();

            return Result.Success;
        }

    }

    [CommandStyle(Style.None)]
    public class NewMeshSelfIntersectCommand : Command
    {
        public override string EnglishName
        {
            get { return LOC.COMMANDNAME("MeshSelfIntersect"); }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // True selects self-intersection mode, which accepts a single object.
            return NewMeshIntersectCommand.RunIntersection(doc, true);
        }


    }
}
