/*
 * Builds a flat elevation drawing of the selected objects as seen along a direction the user
 * picks. RunCommand first collects the objects and the clipping planes active in the view where
 * they were picked. It then asks for a viewing origin, a direction point and an up point, and
 * turns them into a viewing plane. Options are held in one Make2DProperties model, edited either
 * by the command-line loop in RunScript or by the modal dialog in RunInteractive, whose
 * ElevationPanel binds to that same model. Make2DHelper then computes hidden lines for a plan view
 * framed on that plane and draws them. The options are saved back to Settings only when the
 * drawing succeeds.
 */
using Eto.Drawing;
using Eto.Forms;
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
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Command = Rhino.Commands.Command;

namespace Commands.Commands.Make2DCommand
{
    /// <summary>
    /// The Hidden style keeps this command out of the list of commands offered to the user.
    /// </summary>
    [CommandStyle(Style.Hidden)]
    public class ElevationCommand : Command
    {
        /// <summary>
        /// Assembly handed to each LocalizeString call in this class so strings resolve against
        /// this plugin's resources.
        /// </summary>
        static readonly Assembly g_assembly = typeof(ElevationCommand).Assembly;

        public override string EnglishName
        {
            get { return LOC.COMMANDNAME("Elevation"); }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Get objects to draw
            GetObject go = new GetObject();
            go.SetCommandPrompt(Localization.LocalizeString("Select objects to draw elevation for", g_assembly, 98));
            
            // Accepts surfaces, polysurfaces, curves, meshes, points, point clouds, block
            // instances, text dots and annotations; with GroupSelect on, clicking one member of a
            // group selects the whole group.
            go.GeometryFilter = Rhino.DocObjects.ObjectType.Surface | Rhino.DocObjects.ObjectType.PolysrfFilter | Rhino.DocObjects.ObjectType.Curve | Rhino.DocObjects.ObjectType.Mesh | Rhino.DocObjects.ObjectType.Point | Rhino.DocObjects.ObjectType.PointSet | Rhino.DocObjects.ObjectType.InstanceReference | Rhino.DocObjects.ObjectType.TextDot | Rhino.DocObjects.ObjectType.Annotation;
            go.GroupSelect = true;
            // At least one object; the upper bound of 0 means there is no limit.
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();
            Rhino.DocObjects.ObjRef[] objrefs = go.Objects();

            // The view the objects were picked in; its viewport id decides which clipping planes
            // count as active.
            RhinoView view = go.View();
            if (view == null)
                return Result.Failure;
            ViewportInfo vi = new ViewportInfo(view.ActiveViewport);
            // Hidden and locked clipping planes are enumerated too, so a plane that cannot be seen
            // still counts if it clips this viewport.
            ObjectEnumeratorSettings settings = new ObjectEnumeratorSettings() { ActiveObjects = true, HiddenObjects = true, LockedObjects = true };
            var theseObjs = doc.Objects.GetObjectsByType<ClippingPlaneObject>(settings).ToArray();

            List<ClippingPlaneObject> activeClippingPlanes = new List<ClippingPlaneObject>();
            foreach (var obj in theseObjs)
            {
                // Only planes enabled for the picking viewport are kept; they reach the helper
                // later unless the clipping-plane option is turned on.
                if (obj.ClippingPlaneGeometry.ViewportIds().Contains(vi.Id))
                    activeClippingPlanes.Add(obj);
            }

            // Get viewing origin
            GetPoint gpt = new GetPoint();
            gpt.SetCommandPrompt(Localization.LocalizeString("Get viewing origin", g_assembly, 774));
            gpt.Get();
            if (gpt.CommandResult() != Result.Success)
                return gpt.CommandResult();
            Point3d viewingOrigin = gpt.Point();

            GetDirection gpt2 = new GetDirection();
            gpt2.SetCommandPrompt(Localization.LocalizeString("Get viewing direction point", g_assembly, 775));
            gpt2.SetBasePoint(viewingOrigin, true);
            // An unset second point means no reference arrow is drawn yet, only the live arrow
            // from the origin to the cursor.
            gpt2.DrawArrowFromPoint(viewingOrigin, Point3d.Unset, false);

            Point3d viewingDirectionPoint;
            // Repeats until the point is valid and at least model tolerance from the origin; a
            // coincident point would give a zero direction that cannot be unitized.
            do
            {
                gpt2.Get();
                if (gpt2.CommandResult() != Result.Success)
                    return gpt2.CommandResult();
                viewingDirectionPoint = gpt2.Point();
            } while (!viewingDirectionPoint.IsValid || viewingDirectionPoint.DistanceTo(viewingOrigin) < doc.ModelAbsoluteTolerance);

            // The view is read again after the picks because the Enter fallback for the up point
            // needs its construction plane.
            view = go.View();
            if (view == null)
                return Result.Failure;
            
            Vector3d viewingDirection = viewingDirectionPoint - viewingOrigin;
            viewingDirection.Unitize();

            // Plane through the origin normal to the viewing direction; constraining the up pick
            // to it makes a picked up vector perpendicular to the direction.
            Plane dirPlane = new Plane(viewingOrigin, viewingDirection);
            Point3d upPoint = Point3d.Unset;

            // Get up direction point
            GetDirection gpt3 = new GetDirection();
            gpt3.SetCommandPrompt(Localization.LocalizeString("Get viewing direction point", g_assembly, 775));
            gpt3.SetBasePoint(viewingOrigin, true);
            // Shows the chosen direction as a fixed reference arrow next to the live arrow to the
            // cursor.
            gpt3.DrawArrowFromPoint(viewingOrigin, viewingDirectionPoint, false);
            // This prompt replaces the one set just before it.
            gpt3.SetCommandPrompt(Localization.LocalizeString("Get up direction point. Press Enter to set normal to active CPlane", g_assembly, 776));
            gpt3.Constrain(dirPlane, true);
            gpt3.AcceptNothing(true);
            do
            {
                gpt3.Get();
                if (gpt3.CommandResult() != Result.Success)
                    return gpt3.CommandResult();

                // Enter gives Nothing, so the up point becomes the origin plus twice the CPlane
                // normal; with a world-top CPlane that is origin + (0,0,2), giving up vector
                // (0,0,1). That point is not held to dirPlane.
                if (gpt3.Result() == GetResult.Nothing)
                    upPoint = viewingOrigin + 2 * view.ActiveViewport.ConstructionPlane().Normal;
                else if (gpt3.Result() == GetResult.Point)
                    upPoint = gpt3.Point();
            } while (!upPoint.IsValid || upPoint.DistanceTo(viewingOrigin) < doc.ModelAbsoluteTolerance);

            Vector3d upVector = upPoint - viewingOrigin;
            upVector.Unitize();
         
            // The x axis is direction × up: direction (0,1,0) with up (0,0,1) gives (1,0,0). A
            // zero result means up is parallel to the direction, which can happen through the
            // Enter fallback when the CPlane normal lies along the view.
            Vector3d xaxis = Vector3d.CrossProduct(viewingDirection, upVector);
            if (!xaxis.IsValid || xaxis.IsZero)
                return Result.Failure;

            xaxis.Unitize();

            // For direction (0,1,0) and up (0,0,1), the plane has x (1,0,0) and y (0,0,1), so its
            // normal x × y is (0,-1,0) and points back toward the viewer.
            Plane viewingPlane = new Plane(viewingOrigin, xaxis, upVector);
            if (!viewingPlane.IsValid)
                return Result.Failure;

            RhinoView view2 = doc.Views.ActiveView;
            if (view2?.ActiveViewport == null)
                return Result.Failure;

            List<RhinoView> supported_views = new List<RhinoView>();
            
            // Standard and page views are both taken. The active view is put first and the others
            // follow in enumeration order; views without an active viewport are skipped.
            foreach (RhinoView view3 in doc.Views.GetViewList(true, true))
            {
                if (view3.ActiveViewport != null)
                {
                    if (view3.Equals(view2))
                        supported_views.Insert(0, view3);
                    else
                        supported_views.Add(view3);
                }
            }
            Make2DProperties model = Make2DProperties.FromSettings(Settings, supported_views.ToArray());
            // The layout is forced to CPlane whatever the stored settings say.
            model.LayoutStyle = LayoutStyle.CPlane;
  
            // The helper is built before the options are shown so that dot and annotation counts
            // can be read from it.
            Make2DHelper m2d = new Make2DHelper(doc, objrefs, null, model, null, true);

            bool isClippingPlanes = (activeClippingPlanes.Count > 0);
            bool isDot = (m2d.DotObjectsCount() > 0);
            bool isAnnotation = (m2d.AnnotationObjectsCount() > 0);

            // Scripted runs take their options on the command line; otherwise the dialog edits
            // model in place. Any result other than Success ends the command before any geometry
            // is made.
            Result res = mode == RunMode.Scripted ? RunScript(ref model) : RunInteractive(ref model, isClippingPlanes, isDot, isAnnotation);
            if (res != Result.Success)
                return res;

            m2d.UpdateProperties(model, true, null);
            // The UI labels this flag as ignoring clipping planes; only when it is off are the
            // planes found earlier handed to the helper.
            if (!model.CreateClippingPlaneIntersections)
                m2d.AddActiveClippingPlanes(activeClippingPlanes.ToArray());

            Stopwatch timer = Stopwatch.StartNew();
            // The selection's bounding box lets GetPlanView frame the projection on the viewing
            // plane.
            BoundingBox objsbbox = RoughBoundingBox(objrefs);
            ViewportInfo vi_projection = Make2DHelper.GetPlanView(viewingPlane, objsbbox);

            bool success = m2d.ComputeHld(vi_projection, Localization.LocalizeString("Elevation... ", g_assembly, 777), out string modelErrorString);
            if (success)
                m2d.Draw2D(new Point2d(0.0, 0.0), Plane.WorldXY, JustificationStyle.LeftJustified, 1.0, false);
            if (!success)
            {
                // On failure, the helper's error text is printed and Cancel is returned, so
                // settings are not saved and the selection stays as it was.
                RhinoApp.WriteLine(modelErrorString);
                return Result.Cancel;
            }
            model.SaveToSettings(Settings);
            foreach (var objref in objrefs)
                objref?.Object().Select(false);
            doc.Views.Redraw();

            timer.Stop();
            // Elapsed milliseconds divided by 1000 give seconds; 1234.5 ms prints as 1.23.
            RhinoApp.WriteLine(string.Format(Localization.LocalizeString("Time spent was {0:0.00} seconds", g_assembly, 778), (timer.Elapsed.TotalMilliseconds / 1000.0)));

            return Result.Success;
        }

        /// <summary>
        /// Opens the options dialog modally over the main window with model as its DataContext, so
        /// the panel's bindings write straight into the object the caller uses afterwards. The
        /// dialog's Result starts as Nothing.
        /// </summary>
        static Result RunInteractive(ref Make2DProperties model, bool isClippingPlanes, bool isDot, bool isAnnotation)
        {
            var dlg = new CommandDialog
            {
                Title = Localization.LocalizeString("Elevation Options", g_assembly, 779),
                Resizable = true,
                DataContext = model,
                Content = new ElevationPanel(isClippingPlanes),
                ClientSize = new Size(300, 320),
                MinimumSize = new Size(300, 300),
                Result = Result.Nothing,
                ShowHelpButton = true,
            };
            dlg.HelpButtonClick += WinOnHelpButtonClick;
            return dlg.ShowModal(RhinoEtoApp.MainWindow);
        }

        /// <summary>
        /// Opens the Make2D help topic when the dialog's help button is pressed.
        /// </summary>
        private static void WinOnHelpButtonClick(object sender, System.EventArgs eventArgs)
        {
            RhinoHelp.Show("commands/make2d.htm");
        }

        /// <summary>
        /// Runs the command-line options loop. Each pass rebuilds the five options from the current
        /// model values, so toggles show the latest state, and then applies the one picked. Enter
        /// (Nothing) or Cancel leaves the loop. A non-success command result breaks out at once and
        /// is returned, so the caller stops.
        /// </summary>
        static Result RunScript(ref Make2DProperties model)
        {
            Result rc = Result.Success;
            GetOption go = new GetOption();
            go.SetCommandPrompt(Localization.LocalizeString("Change option or press Enter to accept", g_assembly, 773));
            go.AcceptNothing(true);
            while (rc == Result.Success)
            {
                go.ClearCommandOptions();
                OptionToggle o1 = new OptionToggle(model.ShowTangents, Localization.LocalizeCommandOptionValue("No", 795),
                                                   Localization.LocalizeCommandOptionValue("Yes", 796));
                int i1 = go.AddOptionToggle(Localization.LocalizeCommandOptionName("ShowTangents", 783), ref o1);
                OptionToggle o2 = new OptionToggle(model.CreateHidden, Localization.LocalizeCommandOptionValue("No", 797),
                                                   Localization.LocalizeCommandOptionValue("Yes", 798));
                int i2 = go.AddOptionToggle(Localization.LocalizeCommandOptionName("CreateHiddenLines", 784), ref o2);
                OptionToggle o3 = new OptionToggle(model.CreateSceneSilhouette, Localization.LocalizeCommandOptionValue("No", 828),
                                                   Localization.LocalizeCommandOptionValue("Yes", 829));
                int i3 = go.AddOptionToggle(Localization.LocalizeCommandOptionName("CreateSceneSilhouette", 825), ref o3);
                OptionToggle o4 = new OptionToggle(model.CreateClippingPlaneIntersections, Localization.LocalizeCommandOptionValue("No", 830),
                                                   Localization.LocalizeCommandOptionValue("Yes", 831));
                // The option shown as IgnoreClippingPlanes writes
                // CreateClippingPlaneIntersections.
                int i4 = go.AddOptionToggle(Localization.LocalizeCommandOptionName("IgnoreClippingPlanes", 793), ref o4);
                int i5 = go.AddOption(Localization.LocalizeCommandOptionName("LayerName", 827), model.LayerName);

                GetResult getResult = go.Get();
                rc = go.CommandResult();
                if (rc != Result.Success)
                    break;

                // The indexes returned when the options were added tell which option was clicked.
                if (GetResult.Option == getResult && go.Option() != null)
                {
                    if (i1 == go.Option().Index)
                        model.ShowTangents = o1.CurrentValue;
                    else if (i2 == go.Option().Index)
                        model.CreateHidden = o2.CurrentValue;
                    else if (i3 == go.Option().Index)
                        model.CreateSceneSilhouette = o3.CurrentValue;
                    else if (i4 == go.Option().Index)
                        model.CreateClippingPlaneIntersections = o4.CurrentValue;
                    else if (i5 == go.Option().Index)
                    {
                      // A null result (prompt cancelled) or a blank name leaves the current layer
                      // name in place.
                      string layerName = GetLayerName(Localization.LocalizeString("Layer", g_assembly, 824), model.LayerName);
                      if (!string.IsNullOrWhiteSpace(layerName))
                        model.LayerName = layerName;
                    }
                }
                else
                {
                    if (GetResult.Nothing == getResult || GetResult.Cancel == getResult)
                      break;
                }
            }
            return rc;
        }

        /// <summary>
        /// Prompts until a usable layer name is given. Enter with no input returns oldName, and
        /// cancel or any other failure returns null. Input is trimmed first, so "  Walls " becomes
        /// "Walls". A blank name or one rejected by Layer.IsValidName shows a message and asks
        /// again.
        /// </summary>
        private static string GetLayerName(string prompt, string oldName)
        {
          string newName;
          do
          {
            // Reset each pass so the old name is offered as the default again.
            newName = oldName;
            Result rc = RhinoGet.GetString(prompt, true, ref newName);
            if (rc == Result.Nothing)
              return oldName;
            if (rc != Result.Success)
              return null;

            newName = newName.Trim();
            if (string.IsNullOrWhiteSpace(newName))
            {
              RhinoApp.SetCommandPrompt(Localization.LocalizeString("Layer name cannot be blank.", g_assembly, 781));
              continue;
            }

            if (Layer.IsValidName(newName))
              break;
            RhinoApp.SetCommandPrompt(Localization.LocalizeString("Layer name is invalid", g_assembly, 782));

          } while (true);
          return newName;
        }

        /// <summary>
        /// Unions the bounding box of each object, computed without the accurate flag, so the
        /// result can be larger than a tight box. Null geometry is skipped. With no geometry the
        /// box stays Empty.
        /// </summary>
        public static BoundingBox RoughBoundingBox(Rhino.DocObjects.ObjRef[] objrefs)
        {
            BoundingBox box = BoundingBox.Empty;
            foreach (var objref in objrefs)
            {
                var geom = objref.Geometry();
                if (geom != null)
                    box.Union(geom.GetBoundingBox(false));
            }
            return box;
        }

        /// <summary>
        /// Returns the active view's viewport if it uses a perspective projection; otherwise
        /// returns the first perspective viewport among the document's views, or null when there is
        /// none.
        /// </summary>
        public static RhinoViewport GetPerspectiveViewport(RhinoDoc doc, RhinoView activeView)
        {
            if (activeView != null && activeView.ActiveViewport != null && activeView.ActiveViewport.IsPerspectiveProjection)
                return activeView.ActiveViewport;

            RhinoViewport vp = null;
            foreach (var view in doc.Views)
            {
                if (view.ActiveViewport.IsPerspectiveProjection)
                {
                    vp = view.ActiveViewport;
                    break;
                }
            }
            return vp;
        }



    }
}
