/*
 * Toggles a mode that follows the perspective camera and switches the construction plane to match
 * it: top, bottom, right, left, front, back, or a named construction plane whose normal points
 * toward the camera. RunCommand reads the options, saves them to the command settings and
 * subscribes or unsubscribes the handlers, and the stored properties are what the handlers read
 * later. On Windows, updates come from right-button drags reported by IxvatecModeMouseCallback,
 * and on other platforms from the display pipeline's bounding-box pass. Both paths go through
 * ExecuteOperations, which calls FindBestCandidateCPlane. A DrawForeground handler can also draw a
 * label in the corner of the view that names the chosen plane.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects.Tables;
using Rhino.DocObjects;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.Display;
using Rhino.Input.Custom;
using Eto.Drawing;

namespace Commands.Commands
{
    /// <summary>
    /// Transparent style lets the command run while another command is active.
    /// </summary>
    [CommandStyle(Style.Transparent)]
    public class OneViewCommand : Command
    {
        public override string EnglishName => LOC.COMMANDNAME("OneView");

        const string ONE_VIEW_ANGLE_OPTION = "ONE_VIEW_Angle";
        const string ONE_VIEW_UPDATE_CPLANE = "ONE_VIEW_UpdateCPlane";
        const string ONE_VIEW_RETURN_TO_TOP = "ONE_VIEW_ReturnCPlaneToTop";
        const string ONE_VIEW_MAXIMIZE = "ONE_VIEW_Maximize";
        const string ONE_VIEW_LABEL = "ONE_VIEW_ViewLabel";

        readonly string m_no_string = Localization.LocalizeString("No", 880);
        readonly string m_yes_string = Localization.LocalizeString("Yes", 881);
        const double ONE_DEGREE = Math.PI / 180.0;
        
        bool Active { get; set; }
        double StickyAngle { get; set; }
        bool IsUpdateCPlaneActive { get; set; }
        bool ReturnToTopCPlane { get; set; }
        bool Maximize { get; set; }
        double ParallelViewLensLength { get; set; }
        bool DrawPredictiveLabels { get; set; }

        /// <summary>
        /// Option values start from the saved settings. The settings are saved and the mode changed
        /// only when the user ends the prompt with Enter, while cancelling returns and leaves
        /// everything as it was.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            ParallelViewLensLength = 50.0;
            var opt_angle = new OptionDouble(Settings.GetDouble(ONE_VIEW_ANGLE_OPTION, 10.0), 1.0, 45.0);
            var opt_enable = new OptionToggle(true, m_no_string, m_yes_string);
            var opt_updatecplane = new OptionToggle(Settings.GetBool(ONE_VIEW_UPDATE_CPLANE, true), m_no_string, m_yes_string);
            var opt_return = new OptionToggle(Settings.GetBool(ONE_VIEW_RETURN_TO_TOP, true), m_no_string, m_yes_string);
            var opt_drawlabel = new OptionToggle(Settings.GetBool(ONE_VIEW_LABEL, true), m_no_string, m_yes_string);
            var opt_maximize = new OptionToggle(Settings.GetBool(ONE_VIEW_MAXIMIZE, true), m_no_string, m_yes_string);

            GetOption go = new GetOption();
            go.AcceptNothing(true);
            // The option list is rebuilt on every pass because ReturnCPlaneToTop is offered only
            // while UpdateCPlane is Yes. Choosing an option loops back, and an empty Enter leaves
            // the loop.
            for (; ; )
            {
                go.ClearCommandOptions();

                go.SetCommandPrompt(string.Format(Localization.LocalizeString("Set options for {0}", 882), LocalName));
                go.AddOptionToggle(Localization.LocalizeString("Enabled", 883), ref opt_enable);
                go.AddOptionDouble(Localization.LocalizeString("Angle", 884), ref opt_angle);
                go.AddOptionToggle(Localization.LocalizeString("UpdateCPlane", 885), ref opt_updatecplane);
                if (opt_updatecplane.CurrentValue)
                {
                    go.AddOptionToggle(Localization.LocalizeString("ReturnCPlaneToTop", 886), ref opt_return);
                }
                go.AddOptionToggle(Localization.LocalizeString("ViewLabel", 887), ref opt_drawlabel);
                go.AddOptionToggle(Localization.LocalizeCommandOptionName("MaximizePerspective", 1286), ref opt_maximize);

                GetResult res = go.Get();

                if (res == GetResult.Cancel)
                    return go.CommandResult();
                if (res != GetResult.Nothing)
                    continue;

                break;
            }

            // The angle, limited to between 1 and 45 degrees, is stored in radians, so the default
            // of 10 becomes about 0.1745.
            StickyAngle = ONE_DEGREE * opt_angle.CurrentValue;
            IsUpdateCPlaneActive = opt_updatecplane.CurrentValue;
            DrawPredictiveLabels = opt_drawlabel.CurrentValue;
            ReturnToTopCPlane = opt_return.CurrentValue;
            Maximize = opt_maximize.CurrentValue;
            Active = opt_enable.CurrentValue;

            Settings.SetDouble(ONE_VIEW_ANGLE_OPTION, opt_angle.CurrentValue);
            Settings.SetBool(ONE_VIEW_UPDATE_CPLANE, IsUpdateCPlaneActive);
            Settings.SetBool(ONE_VIEW_LABEL, DrawPredictiveLabels);
            Settings.SetBool(ONE_VIEW_RETURN_TO_TOP, ReturnToTopCPlane);
            Settings.SetBool(ONE_VIEW_MAXIMIZE, Maximize);

            opt_angle.Dispose();
            opt_enable.Dispose();
            opt_updatecplane.Dispose();
            opt_return.Dispose();
            opt_drawlabel.Dispose();
            
            if (Active)
            {
                if (Maximize)
                {
                    MaximizePerspectiveView(doc);
                }
                
                if (HostUtils.RunningOnWindows)
                {
                    // Removing the handler before adding it keeps repeated runs of the command
                    // from subscribing it twice.
                    IxvatecModeMouseCallback.RightMouseDrag -= ExecuteOperationsWindows;
                    IxvatecModeMouseCallback.RightMouseDrag += ExecuteOperationsWindows;
                }
                else
                {
                    DisplayPipeline.CalculateBoundingBox -= ExecuteOperationsMac;
                    DisplayPipeline.CalculateBoundingBox += ExecuteOperationsMac;
                }
                if (DrawPredictiveLabels)
                {
                    DisplayPipeline.DrawForeground -= CustomOverlayDraw;
                    DisplayPipeline.DrawForeground += CustomOverlayDraw;
                }
                else
                {
                    DisplayPipeline.DrawForeground -= CustomOverlayDraw;
                }

                RhinoApp.WriteLine(Localization.LocalizeString("{0} command is now enabled.", 888), LocalName);
            }
            else
            {
                if (HostUtils.RunningOnWindows)
                {
                    IxvatecModeMouseCallback.RightMouseDrag -= ExecuteOperationsWindows;
                }
                else
                {
                    DisplayPipeline.CalculateBoundingBox -= ExecuteOperationsMac;
                }
                DisplayPipeline.DrawForeground -= CustomOverlayDraw;
                
                RhinoApp.WriteLine(Localization.LocalizeString("{0} command is now disabled.", 889), LocalName);
            }

            doc.Views.Redraw();
            return Result.Success;
        }

        #region Helper functions

        /// <summary>
        /// Walks the views in order and stops at whichever comes first: a maximized view, which
        /// means nothing changes, or a docked perspective view with a valid camera and frustum,
        /// which is then maximized.
        /// </summary>
        void MaximizePerspectiveView(RhinoDoc doc)
        {
            bool foundMaximized = false;
            RhinoView firstPerspective = null;

            // Find the perspective view that we want to maximize
            foreach (var view in doc.Views)
            {
                if (view.Maximized)
                {
                    foundMaximized = true;
                    break;
                }

                if (view.ActiveViewport.IsPerspectiveProjection &&
                    !view.Floating
                    && view.ActiveViewport.IsValidCamera
                    && view.ActiveViewport.IsValidFrustum)
                {
                    firstPerspective = view;
                    break;
                }
            }

            if (foundMaximized)
                return;

            if (firstPerspective != null)
                firstPerspective.Maximized = true;
        }

        /// <summary>
        /// The sender is ignored because the view is taken from the event arguments.
        /// </summary>
        void ExecuteOperationsWindows(object sender, MouseCallbackEventArgs e)
        {
            if (e is null || e.View is null)
            {
                return;
            }
            
            var vp = e.View.ActiveViewport;
            var doc = e.View.Document;
            
            ExecuteOperations(vp, doc);
        }

        void ExecuteOperationsMac(object sender, CalculateBoundingBoxEventArgs e)
        {
            if (e is null || e.Viewport is null)
            {
                return;
            }
            
            var vp = e.Viewport;
            var doc = e.RhinoDoc;
            
            ExecuteOperations(vp, doc);
        }
        
        /// <summary>
        /// Parallel projections and page layout views are left alone. If a plane lies within the
        /// sticky angle, the viewport's construction plane is replaced with it: a named plane is
        /// applied as a whole and a standard one through UpdateCPlane. Otherwise the plane reverts
        /// to Top only when both UpdateCPlane and ReturnCPlaneToTop are on. Exceptions are reported
        /// to Rhino rather than thrown, since this runs inside an event.
        /// </summary>
        void ExecuteOperations(RhinoViewport viewport, RhinoDoc doc)
        {
            try
            {
                if (viewport == null) { return; }
                if (!viewport.IsPerspectiveProjection) { return; }
                
                var parentView = viewport.ParentView;

                if (parentView is RhinoPageView)
                    return;

                if (FindBestCandidateCPlane(doc, viewport.CameraDirection, g_directions, out var i, out var isUserDef, out var angle_dist))
                {
                    if (IsUpdateCPlaneActive)
                    {
                        if (isUserDef)
                        {
                            viewport.SetConstructionPlane(doc.NamedConstructionPlanes[i]);
                        }
                        else
                        {
                            UpdateCPlane(viewport, g_directions[i]);
                        }
                    }
                }
                else if (IsUpdateCPlaneActive && ReturnToTopCPlane)
                {
                    UpdateCPlane(viewport, g_directions[0]);
                }
            }
            catch (Exception ex)
            {
                HostUtils.ExceptionReport(ex);    
            }
        }

        /// <summary>
        /// Index order matches g_names, g_rect_colors and g_font_colors, and index 0 (Top) is the
        /// plane used for the return to Top. The normals work out to +Z, -Z, +X, -X, -Y and +Y; for
        /// example, front is X cross Z, which gives -Y.
        /// </summary>
        static readonly Plane[] g_directions = new[]
        {
            new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis), //top
            new Plane(Point3d.Origin, Vector3d.XAxis, -Vector3d.YAxis), //bottom
            new Plane(Point3d.Origin, Vector3d.YAxis, Vector3d.ZAxis), //right
            new Plane(Point3d.Origin, -Vector3d.YAxis, Vector3d.ZAxis), //left
            new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.ZAxis), //front
            new Plane(Point3d.Origin, -Vector3d.XAxis, Vector3d.ZAxis), //back
        };

        /// <summary>
        /// Matches on exact equality of the Z axes only, so a plane tilted even slightly off one of
        /// the six normals falls through to the localized "User" label in black on white.
        /// </summary>
        void GetConstructionPlaneNameAndColor(Plane plane, out string name, out System.Drawing.Color color, out System.Drawing.Color fontColor)
        {
            for (int i = 0; i < g_directions.Length; i++)
            {
                if (g_directions[i].ZAxis == plane.ZAxis)
                {
                    name = g_names[i];
                    color = g_rect_colors[i];
                    fontColor = g_font_colors[i];
                    return;
                }
            }

            name = Localization.LocalizeString("User", 896);
            color = System.Drawing.Color.White;
            fontColor = System.Drawing.Color.Black;
        }

        /// <summary>
        /// Labels only perspective views in model space. Printing, view capture, the model-and-page
        /// overlay pass and page views are skipped.
        /// </summary>
        void CustomOverlayDraw(object sender, DrawEventArgs drawEventArgs)
        {
            try
            {
                if (drawEventArgs == null || drawEventArgs.Display == null) { return; }
                if (drawEventArgs.Display.IsPrinting || drawEventArgs.Display.IsInViewCapture) { return; }
                var viewport = drawEventArgs.Viewport;
                if (viewport == null) { return; }
                if (!viewport.IsPerspectiveProjection) { return; }
                if(drawEventArgs.Display.IsPrinting || drawEventArgs.Display.IsInViewCapture) { return; }
                if (drawEventArgs.Display.DisplayPipelineAttributes.ContextForDraw is DisplayPipelineAttributes.ContextsForDraw.ModelAndPageOverlay) { return; }
                var parentView = viewport.ParentView;

                if (parentView is RhinoPageView)
                    return;

                var viewSize = viewport.Size;

                string name;
                System.Drawing.Color fillColor;
                System.Drawing.Color textColor;
                // When no plane is within the sticky angle, the label names the viewport's current
                // construction plane and is put in parentheses to show that it was not chosen from
                // the camera direction.
                if (!FindBestCandidateCPlane(drawEventArgs.RhinoDoc, viewport.CameraDirection, g_directions, out var i, out var isUserDef, out var angle_dist))
                {
                    var cplane = drawEventArgs.Viewport.GetConstructionPlane();

                    if (!string.IsNullOrEmpty(cplane.Name))
                    {
                        name = cplane.Name;
                        fillColor = System.Drawing.Color.FromArgb(240, 240, 240);
                        textColor = System.Drawing.Color.Black;
                    }
                    else
                    {
                        GetConstructionPlaneNameAndColor(drawEventArgs.Viewport.ConstructionPlane(), out name, out fillColor, out textColor);
                    }

                    name = "(" + name + ")";
                }
                else if (isUserDef)
                {
                    var namedPlane = drawEventArgs.RhinoDoc.NamedConstructionPlanes[i];
                    name = namedPlane.Name;
                    fillColor = System.Drawing.Color.FromArgb(240, 240, 240);
                    textColor = System.Drawing.Color.Black;
                }
                else
                {
                    var plane = g_directions[i];
                    GetConstructionPlaneNameAndColor(plane, out name, out fillColor, out textColor);
                }

                float dpiScale = drawEventArgs.Display.DpiScale;
                // At a DPI scale of 1 this gives a rectangle 48 by 14 pixels whose left edge is 53
                // pixels from the right of the view and whose top is at y = 7. The text is
                // centered 29 pixels from the right edge at y = 13, so in an 800-pixel-wide view
                // the rectangle starts at x = 747 and the text center is at x = 771.
                int font_w = (int)(dpiScale * 14.0f), rect_w = (int)(dpiScale * 48.0f), font_h = (int)(dpiScale * 12.0f);
                
                var pt_text = new Point2d(viewSize.Width - 5.0f*dpiScale - (rect_w/2), font_w-dpiScale);
                var rec = new System.Drawing.Rectangle((int)(viewSize.Width - 5.0f*dpiScale - rect_w), (int)(font_w - 7.0f*dpiScale), rect_w, font_w);
            
                drawEventArgs.Display.Draw2dRectangle(rec, fillColor, 0, fillColor);
                drawEventArgs.Display.Draw2dText(name, textColor, pt_text, true, font_h);
            }
            catch (Exception ex)
            {
                HostUtils.ExceptionReport(ex);    
            }
        }

        static readonly System.Drawing.Color[] g_rect_colors = new[]
        {
            System.Drawing.Color.Blue,
            System.Drawing.Color.LightBlue,
            System.Drawing.Color.Pink,
            System.Drawing.Color.DarkRed,
            System.Drawing.Color.LightGreen,
            System.Drawing.Color.DarkGreen
        };

        static readonly System.Drawing.Color[] g_font_colors = new[]
        {
            System.Drawing.Color.White,
            System.Drawing.Color.Black,
            System.Drawing.Color.Black,
            System.Drawing.Color.White,
            System.Drawing.Color.Black,
            System.Drawing.Color.White
        };
        
        static readonly string[] g_names = new[]
        {
            Localization.LocalizeString("Top", 890),
            Localization.LocalizeString("Bottom", 891),
            Localization.LocalizeString("Right", 892),
            Localization.LocalizeString("Left", 893),
            Localization.LocalizeString("Front", 894),
            Localization.LocalizeString("Back", 895),
        };
        
        /// <summary>
        /// Starts from a copy of the viewport's current construction plane so its other settings
        /// carry over. The name is cleared so the label stops showing a named plane that no longer
        /// applies.
        /// </summary>
        static bool UpdateCPlane(RhinoViewport viewport, Plane plane)
        {
            var cplane = viewport.GetConstructionPlane();
            cplane.Name = "";
            cplane.Plane = plane;
            viewport.SetConstructionPlane(cplane);
            return true;
        }

        /// <summary>
        /// U is the dot product and D is the scalar triple product of sign with v1 cross v2, so
        /// Atan2 gives the angle from v1 to v2, positive when it turns counterclockwise about sign.
        /// </summary>
        double SignedAngle(Vector3d v1, Vector3d v2, Vector3d sign)
        {
            double U = v1 * v2;
            double D = ( (v1.X) * (v2.Y) *sign.Z) + 
                        ((v2.X) * (sign.Y) * (v1.Z)) + 
                        ((sign.X) * (v1.Y) * (v2.Z)) - 
                        ((v1.Z) * (v2.Y) * (sign.X)) - 
                        ((v2.Z) * (sign.Y) * (v1.X)) - 
                        ((sign.Z) * (v1.Y) * (v2.X));
            return Math.Atan2(D, U);
        }

        /// <summary>
        /// Reversing the camera direction (a local copy of the struct) gives the direction from the
        /// scene toward the viewer, which is compared with each plane's normal. A named plane wins
        /// outright when it is within StickyAngle. Otherwise the standard search starts from the
        /// best named angle and takes over only when strictly closer. For example, with a 10 degree
        /// limit, a named plane at 12 degrees loses to Top at 5 degrees, and the method returns
        /// true with Top.
        /// </summary>
        bool FindBestCandidateCPlane(RhinoDoc doc, Vector3d cameraDir, Plane[] directions, out int planeI, out bool custom, out double angleDist)
        {
            cameraDir.Reverse();
            custom = true;
            angleDist = double.PositiveInfinity;
            planeI = -1;

            if (doc != null)
            {
                planeI = FindNearestPlaneCustoms(cameraDir, out angleDist, doc.NamedConstructionPlanes);
                if (planeI != -1 && angleDist <= StickyAngle)
                    return true;
            }

            FindNearestPlane(cameraDir, ref angleDist, directions, ref custom, ref planeI);
            // Still -1 only when no plane is closer than the infinite starting distance, which
            // happens when there are no named planes and the directions array is empty.
            if (planeI == -1) { return false; }
            return angleDist <= StickyAngle;
        }

        /// <summary>
        /// Strict less-than means ties keep the earlier index, and custom is cleared only when a
        /// standard plane actually improves on the incoming distance.
        /// </summary>
        static void FindNearestPlane(Vector3d cameraDir, ref double difference, Plane[] directions, ref bool custom, ref int bestI)
        {
            for (int i = 0; i < directions.Length; i++)
            {
                var angle = Vector3d.VectorAngle(directions[i].ZAxis, cameraDir);
                if (angle < difference)
                {
                    difference = angle;
                    bestI = i;
                    custom = false;
                }
            }
        }

        /// <summary>
        /// Returns -1 with an infinite difference when the document has no named construction
        /// planes.
        /// </summary>
        static int FindNearestPlaneCustoms(Vector3d cameraDir, out double difference, NamedConstructionPlaneTable cPlanes)
        {
            int bestI = -1;
            difference = double.PositiveInfinity;

            var count = cPlanes.Count;
            for (int i = 0; i < count; i++)
            {
                var cplane = cPlanes[i];
                var planeAngle = Vector3d.VectorAngle(cplane.Plane.ZAxis, cameraDir);
                if (planeAngle < difference)
                {
                    difference = planeAngle;
                    bestI = i;
                }
            }

            return bestI;
        }

        #endregion
    
    }

    /// <summary>
    /// A single instance is created by the static constructor the first time the type is used, for
    /// example when RunCommand subscribes to RightMouseDrag, and that instance turns itself on.
    /// Handlers attach through the static event.
    /// </summary>
    class IxvatecModeMouseCallback : MouseCallback
    {
        public static event EventHandler<MouseCallbackEventArgs> RightMouseDrag;
        private static IxvatecModeMouseCallback g_instance_callback;
        private IxvatecModeMouseCallback()
        {
            Enabled = true;
        }
        
        static IxvatecModeMouseCallback()
        {
            g_instance_callback = new IxvatecModeMouseCallback();
        }

        /// <summary>
        /// Fires on every mouse move while the right button flag is set, so the construction plane
        /// follows the camera during the drag as well as at release.
        /// </summary>
        protected override void OnMouseMove(MouseCallbackEventArgs e)
        {
            base.OnMouseMove(e);
            
            if ((e.MouseButton & MouseButton.Right) != 0)
            {
                OnMouseDrag_Right(e);
            }
        }

        protected override void OnMouseUp(MouseCallbackEventArgs e)
        {
            base.OnMouseUp(e);
            
            if ((e.MouseButton & MouseButton.Right) != 0)
            {
                OnMouseDrag_Right(e);
            }
            
        }

        void OnMouseDrag_Right(MouseCallbackEventArgs e)
        {
            // The sender passed to handlers is the active viewport, not this callback object.
            RightMouseDrag?.Invoke(e.View.ActiveViewport, e);
        }
    }
}
