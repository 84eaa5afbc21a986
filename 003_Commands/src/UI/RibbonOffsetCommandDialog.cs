/*
 * Builds the options dialog for a ribbon offset command, plus a display conduit that previews the
 * result in the viewports. The constructor creates a RibbonOffsetViewModel that holds the
 * document, input curve, side point and direction, and makes it the DataContext. It binds each
 * input control to a view-model property, so edits flow into the view model instead of being read
 * back by the dialog. When the dialog is shown, it asks the view model to create the offset if
 * none exists yet. When it closes, it resets the view model's preview conduit and redraws the
 * views. DrawOffsetPreview holds the curves, breps and cross sections to show and draws them after
 * regular objects; Reset only drops these references, while DisposePreviewObjects also disposes
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Rhino.UI.Forms;
using Rhino.UI.Controls;
using Rhino;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.Geometry;

namespace Commands.UI
{
    internal class RibbonOffsetCommandDialog : CommandDialog
    {
        /// <summary>
        /// The same object assigned to DataContext below; AddSlash uses this field, while the Shown
        /// and Closing handlers reach the view model through DataContext.
        /// </summary>
        private RibbonOffsetViewModel m_vm;

        public RibbonOffsetCommandDialog(Rhino.RhinoDoc doc, Rhino.Geometry.Curve inputCurve, Rhino.Geometry.Point3d offsetSideLocation, Rhino.Geometry.Vector3d directionVector3D)
        {
            Title = Localization.LocalizeString("Ribbon offset options", 2080);
            m_vm = new RibbonOffsetViewModel { Document = doc, InputCurve = inputCurve, OffsetSideLocation = offsetSideLocation, DirectionVector3D = directionVector3D };
            DataContext = m_vm;
            // Subscribing here means the offset is first computed when the dialog appears, not
            // during construction.
            Shown += RibbonOffsetCommandDialog_Shown;
            Closing += RibbonOffsetCommandDialog_Closing;

            // Offset settings
            var offsetDistLabel = new Eto.Forms.Label { Text = Localization.LocalizeString("Offset distance:", 2081) };
            // MinValue 0 keeps the offset distance from going negative through the stepper.
            var offsetDistNumBox = new Eto.Forms.NumericStepper
            {
                MinValue = 0,
                Value = 1,
                Increment = 1,
                DecimalPlaces = 2
            };
            // AfterDelay(0.1, true) postpones writing to the view model until 0.1 s after the last
            // change and restarts the timer on each change, so holding the stepper arrow sends one
            // update instead of one per step.
            offsetDistNumBox.BindDataContext(
                Eto.Forms.Binding.Property((Eto.Forms.NumericStepper c) => c.Value).AfterDelay(0.1, true),
                Eto.Forms.Binding.Property((RibbonOffsetViewModel m) => m.OffsetDistance));

            var blendRadiusLabel = new Eto.Forms.Label { Text = Localization.LocalizeString("Blend radius:", 2082) };
            // MinValue 0.01 keeps the blend radius strictly positive; the stepper cannot reach
            // zero.
            var blendRadiusNumBox = new Eto.Forms.NumericStepper
            {
                Value = 1,
                Increment = 0.1,
                DecimalPlaces = 2,
                MinValue = 0.01
            };
            blendRadiusNumBox.BindDataContext(
                Eto.Forms.Binding.Property((Eto.Forms.NumericStepper c) => c.Value).AfterDelay(0.1, true),
                Eto.Forms.Binding.Property((RibbonOffsetViewModel m) => m.BlendRadius));

            // Curve options
            var noRebuildRadio = new Eto.Forms.RadioButton
            {
                Text = Localization.LocalizeString("Do not change offset curve", 2083),
            };
            // Unlike the steppers, the radio buttons bind without a delay, so the rebuild mode
            // changes in the view model immediately.
            noRebuildRadio.BindDataContext(
                c => c.Checked,
                (RibbonOffsetViewModel m) => m.DoNotRebuild);

            // Passing noRebuildRadio as the controller puts this button in the same group, so the
            // three radios are mutually exclusive while the view model still sees three separate
            // bool properties.
            var rebuildRadio = new Eto.Forms.RadioButton(noRebuildRadio)
            {
                Text = Localization.LocalizeString("Rebuild offset curve with", 2084),
            };
            rebuildRadio.BindDataContext(
                c => c.Checked,
                (RibbonOffsetViewModel m) => m.RebuildCurve);
            // Whole numbers only, starting at 5, since DecimalPlaces is 0 and MinValue is 5.
            var ctrlPointsNumBox = new Eto.Forms.NumericStepper
            {
                MinValue = 5,
                DecimalPlaces = 0,
                Increment = 1,
                Value = 5
            };
            // Enabled follows the same RebuildCurve property as the rebuild radio's Checked, so
            // the count can only be edited while that option is selected.
            ctrlPointsNumBox.BindDataContext(
                c => c.Enabled,
                (RibbonOffsetViewModel m) => m.RebuildCurve);
            ctrlPointsNumBox.BindDataContext(
                Eto.Forms.Binding.Property((Eto.Forms.NumericStepper c) => c.Value).AfterDelay(0.1, true),
                Eto.Forms.Binding.Property((RibbonOffsetViewModel m) => m.ControlPointCount));

            var refitRadio = new Eto.Forms.RadioButton(noRebuildRadio)
            {
                Text = Localization.LocalizeString("Refit offset curve within", 2085)
            };
            refitRadio.BindDataContext(
                c => c.Checked,
                (RibbonOffsetViewModel m) => m.RefitCurve);
            // Refit tolerance with a floor of 0 and a starting value of 0.01.
            var refitValueNumBox = new Eto.Forms.NumericStepper()
            {
                MinValue = 0,
                Increment = 0.1,
                DecimalPlaces = 2,
                Value = 0.01,

            };
            refitValueNumBox.BindDataContext(
                Eto.Forms.Binding.Property((Eto.Forms.NumericStepper c) => c.Value).AfterDelay(0.1, true),
                Eto.Forms.Binding.Property((RibbonOffsetViewModel m) => m.RefitValue));
            // Like the control point stepper, this is only editable while the refit radio is
            // selected.
            refitValueNumBox.BindDataContext(
                c => c.Enabled,
                (RibbonOffsetViewModel m) => m.RefitCurve);



            // Ribbon generation method
            var gMethodDropDown = new Eto.Forms.DropDown();
            // The order of the following Add calls defines the meaning of RibbonGenerationIndex: 0
            // is None, 1 is Sweep 2 and 2 is the mixed method, so reordering them changes what the
            // view model receives.
            gMethodDropDown.Items.Clear();
            gMethodDropDown.Items.Add(Localization.LocalizeString("None", 2086));
            gMethodDropDown.Items.Add(Localization.LocalizeString("Sweep 2", 2087));
            gMethodDropDown.Items.Add(Localization.LocalizeString("Mixed Sweep2 / NetworkSrf", 2088));


            // SelectedIndex is bound rather than the text, so the localized item strings never
            // reach the view model.
            gMethodDropDown.BindDataContext(
                Eto.Forms.Binding.Property((Eto.Forms.DropDown c) => c.SelectedIndex).AfterDelay(0.1, true),
                Eto.Forms.Binding.Property((RibbonOffsetViewModel m) => m.RibbonGenerationIndex));

            var addSlashBtn = new Eto.Forms.Button()
            {
                Text = Localization.LocalizeString("Add Slash", 2089)
            };

            // The click does not call AddSlash directly; it hands it to the CommandDialog's
            // PushPickButton, which runs it as a pick action.
            addSlashBtn.Click += (sender, e) =>
            {
                this.PushPickButton(delegate (object s, EventArgs e2) { AddSlash(); });
                return;
            };

            // The view model decides when adding a slash is allowed, through EnableAddSlashButton.
            addSlashBtn.BindDataContext(
                c => c.Enabled,
                (RibbonOffsetViewModel m) => m.EnableAddSlashButton);


            var alignChkbx = new Eto.Forms.CheckBox()
            {
                Text = Localization.LocalizeString("Align cross sections", 2090),
                Checked = false,
            };
            alignChkbx.BindDataContext(
                c => c.Enabled,
                (RibbonOffsetViewModel m) => m.EnableAlignCrossSections);
            // A shorter 0.05 s delay than the steppers, enough to collapse quick repeated toggles
            // into one update.
            alignChkbx.BindDataContext(
                Eto.Forms.Binding.Property((Eto.Forms.CheckBox c) => c.Checked).AfterDelay(0.05, true),
                Eto.Forms.Binding.Property((RibbonOffsetViewModel m) => m.SimpleCrossSections));

            var enablePreviewsCheckBox = new Eto.Forms.CheckBox
            {
                Text = Localization.LocalizeString("Preview", 2091),
            };
            // ShowPreview is bound the same way; what the preview shows is left to the view model.
            enablePreviewsCheckBox.BindDataContext(
                Eto.Forms.Binding.Property((Eto.Forms.CheckBox c) => c.Checked).AfterDelay(0.05, true),
                Eto.Forms.Binding.Property((RibbonOffsetViewModel m) => m.ShowPreview));




            // Extra options
            var exportCssCheckBox = new Eto.Forms.CheckBox
            {
                Text = Localization.LocalizeString("Output cross sections", 2092)
            };
            exportCssCheckBox.BindDataContext(
            c => c.Checked,
            (RibbonOffsetViewModel m) => m.ExportCrossSections);

            var curveSegmentCheckBox = new Eto.Forms.CheckBox
            {
                Text = Localization.LocalizeString("Output curve segments", 2235)
            };
            curveSegmentCheckBox.BindDataContext(
                c => c.Checked,
                (RibbonOffsetViewModel m) => m.ExportSegments);


            // Outer layout stacking the three sections, each introduced by a LabelSeparator row.
            var tl = new Eto.Forms.TableLayout
            {
                Spacing = new Eto.Drawing.Size(4, 4),
                Padding = new Eto.Drawing.Padding(10)
            };

            //Offset
            var offsetBox = new Eto.Forms.TableLayout
            {
                Spacing = new Eto.Drawing.Size(4, 4),
                Padding = new Eto.Drawing.Padding(4, 0, 0, 0)
            };

            // The empty trailing cell with ScaleWidth absorbs extra width, so the label and
            // stepper keep their natural size.
            offsetBox.Rows.Add(new Eto.Forms.TableRow(
                new Eto.Forms.TableCell(offsetDistLabel) { },
                new Eto.Forms.TableCell(offsetDistNumBox) { },

                new Eto.Forms.TableCell() { ScaleWidth = true }));

            // This second row has only two cells; it lines up under the first two columns of the
            // row above.
            offsetBox.Rows.Add(new Eto.Forms.TableRow(
                new Eto.Forms.TableCell(blendRadiusLabel) { },
                new Eto.Forms.TableCell(blendRadiusNumBox) { }));


            var ctrlPtsBox = new Eto.Forms.TableLayout
            {
                Spacing = new Eto.Drawing.Size(4, 4),
                Padding = new Eto.Drawing.Padding(4, 8, 0, 0)
            };

            ctrlPtsBox.Rows.Add(new Eto.Forms.TableRow(
                new Eto.Forms.TableCell(noRebuildRadio) { }));

            // Stepper and trailing label sit in the same row as the radio, reading as one
            // sentence.
            ctrlPtsBox.Rows.Add(new Eto.Forms.TableRow(
                new Eto.Forms.TableCell(rebuildRadio) { },
                new Eto.Forms.TableCell(ctrlPointsNumBox) { },
                new Eto.Forms.TableCell(new Eto.Forms.Label { Text = Localization.LocalizeString("control points", 2093) }) { }));

            ctrlPtsBox.Rows.Add(new Eto.Forms.TableRow(
                new Eto.Forms.TableCell(refitRadio) { },
                new Eto.Forms.TableCell(refitValueNumBox) { }));

            //Ribbon surface settings
            var rgmBox = new Eto.Forms.TableLayout
            {
                Spacing = new Eto.Drawing.Size(4, 4),
                Padding = new Eto.Drawing.Padding(4, 8, 0, 0)
            };

            rgmBox.Rows.Add(new Eto.Forms.TableRow(
                new Eto.Forms.TableCell(new Eto.Forms.Label { Text = Localization.LocalizeString("Surface creation method:", 2094) }) { },
                new Eto.Forms.TableCell(gMethodDropDown) { }));

            // An empty row used as vertical spacing between the dropdown and the controls below
            // it.
            rgmBox.Rows.Add(new Eto.Forms.TableRow(
                new Eto.Forms.TableCell { },
                new Eto.Forms.TableCell() { }));

            // An empty first cell puts the button in the dropdown's column, indenting it under the
            // method selector.
            rgmBox.Rows.Add(new Eto.Forms.TableRow(
                new Eto.Forms.TableCell { },
                new Eto.Forms.TableCell(addSlashBtn) { }));

            rgmBox.Rows.Add(new Eto.Forms.TableRow(
                new Eto.Forms.TableCell { },
                new Eto.Forms.TableCell(alignChkbx) { }));

            rgmBox.Rows.Add(new Eto.Forms.TableRow(
                new Eto.Forms.TableCell { },
                new Eto.Forms.TableCell(enablePreviewsCheckBox) { }));

            var outputBox = new Eto.Forms.TableLayout
            {
                Spacing = new Eto.Drawing.Size(4, 4),
                Padding = new Eto.Drawing.Padding(4, 8, 0, 0)
            };

            outputBox.Rows.Add(new Eto.Forms.TableRow(
                new Eto.Forms.TableCell(exportCssCheckBox) { }));

            outputBox.Rows.Add(new Eto.Forms.TableRow(
                new Eto.Forms.TableCell(curveSegmentCheckBox) { }));

            tl.Rows.Add(new Eto.Forms.TableRow(
                new Eto.Forms.TableCell(new Eto.Forms.TableLayout(new LabelSeparator { Text = Localization.LocalizeString("Offset curve options", 2095) })
                { Padding = new Eto.Drawing.Padding(0, 0, 0, 10) })));

            tl.Rows.Add(new Eto.Forms.TableRow(
                new Eto.Forms.TableCell(offsetBox) { ScaleWidth = true }));  // offset

            tl.Rows.Add(new Eto.Forms.TableRow(
                 new Eto.Forms.TableCell(ctrlPtsBox) { }));

            tl.Rows.Add(new Eto.Forms.TableRow(
                new Eto.Forms.TableCell(new Eto.Forms.TableLayout(new LabelSeparator { Text = Localization.LocalizeString("Ribbon surface options", 2096) })
                { Padding = new Eto.Drawing.Padding(0, 0, 0, 10) })));

            tl.Rows.Add(new Eto.Forms.TableRow(
                new Eto.Forms.TableCell(rgmBox) { }));

            tl.Rows.Add(new Eto.Forms.TableRow(
                new Eto.Forms.TableCell(new Eto.Forms.TableLayout(new LabelSeparator { Text = Localization.LocalizeString("Additional output options", 2097) })
                { Padding = new Eto.Drawing.Padding(0, 0, 0, 10) })));

            // The layout is added directly; Eto converts a control to a TableRow implicitly.
            tl.Rows.Add(outputBox);

            Content = tl;
        }


        // Callbacks
        void AddSlash()
        {
            m_vm.AddSlashClick();
        }

        private void RibbonOffsetCommandDialog_Shown(object sender, EventArgs e)
        {
            // Returns quietly if DataContext has been replaced or cleared, not only for the
            // expected view model.
            if (!(DataContext is RibbonOffsetViewModel vm))
                return;

            // The offset is only created when none exists, so showing the dialog again keeps an
            // already computed curve.
            if (vm.OffsetCurve == null)
            {
                vm.CreateRibbonOffset();
            }
        }

        private void RibbonOffsetCommandDialog_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (!(DataContext is RibbonOffsetViewModel vm))
                    return;

                // Reset drops the preview geometry and disables the conduit without disposing it,
                // and the redraw then removes the preview from the viewports.
                vm.DrawOffsetPreviewConduit?.Reset();

                vm.Document?.Views.Redraw();
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, and e.Cancel is never set, so the dialog
                // still closes if cleanup fails.
                HostUtils.DebugString("Exception caught during RibbonOffset_Closing");
                HostUtils.ExceptionReport(ex);
            }
        }
    }


    /// <summary>
    /// Class to draw the ribbon preview.
    /// </summary>
    public class DrawOffsetPreview : Rhino.Display.DisplayConduit
    {
        /// <summary>
        /// Cleared by Reset; DisposePreviewObjects leaves this list untouched.
        /// </summary>
        public List<Rhino.Geometry.TextDot> Dots { get; } = new List<Rhino.Geometry.TextDot>();

        /// <summary>
        /// Setters are public and getters private, so callers can hand geometry in, but only the
        /// conduit reads it back.
        /// </summary>
        public Rhino.Geometry.Curve[] DrawSegments { private get; set; }
        public Rhino.Geometry.Curve DrawCurve { private get; set; }
        public Rhino.Geometry.Brep[] DrawBreps { private get; set; }
        public Rhino.Geometry.Curve[] DrawCrossSections { private get; set; }
        /// <summary>
        /// Initialized to an empty list, and Reset and DisposePreviewObjects only clear it, so it
        /// is not null unless a caller assigns null.
        /// </summary>
        public List<Rhino.Geometry.Curve> DrawSweepCrossSections { get; set; } = new List<Rhino.Geometry.Curve>();

        /// <summary>
        /// Only ever set to null in the shown code; no geometry is drawn from it.
        /// </summary>
        private Rhino.Geometry.Point3d[] DrawPoints { get; set; }

        readonly System.Random m_rnd = new Random();

        /// <summary>
        /// Releases references without disposing, so geometry still owned elsewhere stays usable;
        /// setting Enabled to false stops the conduit from drawing.
        /// </summary>
        public void Reset()
        {
            Dots.Clear();
            DrawSegments = null;
            DrawCurve = null;
            DrawBreps = null;
            DrawCrossSections = null;
            DrawPoints = null;
            Enabled = false;
            DrawSweepCrossSections.Clear();
        }

        /// <summary>
        /// Disposes every held curve and brep, then nulls the arrays so later draws skip them;
        /// callers must not still use these objects. Unlike Reset, it leaves Dots alone.
        /// </summary>
        public void DisposePreviewObjects()
        {
            if (DrawSegments?.Length > 0)
            {
                foreach (var curve in DrawSegments)
                {
                    curve.Dispose();
                }

                DrawSegments = null;
            }

            if (DrawCurve != null)
            {
                DrawCurve.Dispose();
                DrawCurve = null;
            }

            if (DrawBreps?.Length > 0)
            {
                foreach (var brep in DrawBreps)
                {
                    brep.Dispose();
                }

                DrawBreps = null;
            }

            if (DrawCrossSections?.Length > 0)
            {
                foreach (var crossSection in DrawCrossSections)
                {
                    crossSection.Dispose();
                }

                DrawCrossSections = null;
            }

            // Points are plain structs, so there is nothing to dispose; the array is simply
            // dropped.
            if (DrawPoints?.Length > 0)
            {
                DrawPoints = null;
            }

            Enabled = false;

            // The list is cleared rather than set to null, keeping the same list instance for
            // callers that add to it later.
            if (DrawSweepCrossSections?.Count > 0)
            {
                foreach (var crv in DrawSweepCrossSections)
                {
                    crv.Dispose();
                }
                DrawSweepCrossSections.Clear();
            }
        }

        /// <summary>
        /// Only DrawCurve enlarges the viewport's bounding box; GetBoundingBox(true) requests an
        /// accurate box, and an invalid box is skipped instead of being included.
        /// </summary>
        protected override void CalculateBoundingBox(Rhino.Display.CalculateBoundingBoxEventArgs e)
        {
            base.CalculateBoundingBox(e);

            if (DrawCurve == null)
            {
                return;
            }

            var bbox = DrawCurve.GetBoundingBox(true);
            if (bbox.IsValid)
            {
                e.IncludeBoundingBox(bbox);
            }
        }

        /// <summary>
        /// Runs after the document objects are drawn, so the preview lies on top of them.
        /// </summary>
        protected override void PostDrawObjects(Rhino.Display.DrawEventArgs e)
        {
            try
            {
                base.PostDrawObjects(e);

                if (DrawBreps != null)
                {
                    foreach (var brep in DrawBreps)
                    {
                        // Breps are shown as wireframes using the object colour and surface edge
                        // thickness of the viewport's current display mode.
                        e.Display.DrawBrepWires(brep, e.Viewport.DisplayMode.DisplayAttributes.ObjectColor,
                            e.Viewport.DisplayMode.DisplayAttributes.SurfaceEdgeThickness);
                    }
                }

                // Zero-length curves are skipped here and for the cross sections below.
                if (DrawCurve != null && DrawCurve.GetLength() > 0)
                {
                    // The offset curve is drawn in the current layer's colour, so it matches where
                    // new objects would go.
                    e.Display.DrawCurve(DrawCurve, e.RhinoDoc.Layers.CurrentLayer.Color);

                }

                if (DrawCrossSections != null)
                {
                    foreach (var crv in DrawCrossSections)
                    {
                        if (crv.GetLength() > 0)
                        {
                            // Cross sections use the application's tracking colour, which sets
                            // them apart from the offset curve.
                            e.Display.DrawCurve(crv, ApplicationSettings.AppearanceSettings.TrackingColor);
                        }
                    }
                }

                if (DrawSweepCrossSections != null)
                {
                    foreach (var crv in DrawSweepCrossSections)
                    {
                        if (crv.GetLength() > 0)
                        {
                            e.Display.DrawCurve(crv, ApplicationSettings.AppearanceSettings.TrackingColor);
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                // A failure while drawing is written to the command line instead of escaping the
                // display pipeline; the rest of that frame's preview is skipped.
                RhinoApp.WriteLine(e1.Message);
            }
        }
    }
}
