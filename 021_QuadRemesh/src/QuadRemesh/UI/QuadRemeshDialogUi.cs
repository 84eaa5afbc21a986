/*
 * Shows the remesh options in a fixed-size dialog whose controls are all bound to one
 * QuadRemesherViewModel, the dialog's DataContext. Most controls write straight into the view
 * model's EngineSettings. The edge length, symmetry and SubD options go through view-model
 * properties instead. OK closes with Success and Cancel closes with Cancel. Vm is public, so the
 * settings can be read after the dialog closes.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace QuadRemesh.UI
{
    /// <summary>
    /// The detailed options dialog: its controls are bound to the view model. It answers Cancel
    /// unless OK closes it.
    /// </summary>
    public class QuadRemeshDialogUi : Dialog<Result>
    {
        public QuadRemesherViewModel Vm { get; }

        public QuadRemeshDialogUi(RhinoDoc doc, PersistentSettings settings)
        {
            // The view model gets the persistent settings store when it is created.
            Vm = new QuadRemesherViewModel(doc) { PersistentSettings = settings };
            Resizable = false;
            Padding = new Padding(10);
            // The result stays Cancel unless OK replaces it, so closing the window any other way
            // counts as Cancel.
            Result = Result.Cancel;

            var targetCount = new NumericStepper { MinValue = 1, MaxValue = 1000000 };
            // The stepper works in doubles; the setter casts back to int, dropping any fraction.
            targetCount.ValueBinding.BindDataContext(Binding.Delegate((QuadRemesherViewModel m) => (double)m.EngineSettings.TargetQuadCount, (m, v) => m.EngineSettings.TargetQuadCount = (int)v));
            // Limited to 1 through 100, matching the percent in its label.
            var adaptiveSize = new NumericStepper { MinValue = 1, MaxValue = 100 };
            adaptiveSize.ValueBinding.BindDataContext(Binding.Delegate((QuadRemesherViewModel m) => m.EngineSettings.AdaptiveSize, (m, v) => m.EngineSettings.AdaptiveSize = v));
            var edgeLength = new NumericStepper { MinValue = 0, DecimalPlaces = 2 };
            edgeLength.ValueBinding.BindDataContext(Binding.Delegate((QuadRemesherViewModel m) => m.TargetEdgeLength, (m, v) => m.TargetEdgeLength = v));
            // The item order must match UseBrepFacesMode (index 0 None, 1 Smart, 2 Strict),
            // because the binding passes the selected index straight through.
            var facesMode = new DropDown { Items = { Localization.LocalizeString("None", 6), Localization.LocalizeString("Smart", 7), Localization.LocalizeString("Strict", 8) } };
            facesMode.SelectedIndexBinding.BindDataContext(Binding.Delegate((QuadRemesherViewModel m) => m.EngineSettings.UseBrepFacesMode, (m, v) => m.EngineSettings.UseBrepFacesMode = v));

            // As DefaultButton and AbortButton, the buttons respond to Enter and Escape
            // respectively.
            DefaultButton = new Button { Text = Localization.LocalizeString("OK", 23) };
            DefaultButton.Click += (sender, e) => Close(Result.Success);
            AbortButton = new Button { Text = Localization.LocalizeString("Cancel", 24) };
            AbortButton.Click += (sender, e) => Close(Result.Cancel);

            Content = new TableLayout
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(new Label { Text = Localization.LocalizeString("Target quad count", 25) }, targetCount),
                    new TableRow(new Label { Text = Localization.LocalizeString("Adaptive size (%)", 26) }, adaptiveSize),
                    new TableRow(null, Check(Localization.LocalizeString("Adaptive quad count", 27), m => m.EngineSettings.AdaptiveQuadCount, (m, v) => m.EngineSettings.AdaptiveQuadCount = v)),
                    new TableRow(new Label { Text = Localization.LocalizeString("Target edge length", 28) }, edgeLength),
                    new TableRow(null, Check(Localization.LocalizeString("Detect hard edges", 29), m => m.EngineSettings.DetectHardEdges, (m, v) => m.EngineSettings.DetectHardEdges = v)),
                    new TableRow(new Label { Text = Localization.LocalizeString("Surface face mode", 30) }, facesMode),
                    new TableRow(new Label { Text = Localization.LocalizeString("Symmetry", 31) }, new StackLayout
                    {
                        Orientation = Orientation.Horizontal,
                        Items =
                        {
                            Check("X", m => m.SymmetryX, (m, v) => m.SymmetryX = v),
                            Check("Y", m => m.SymmetryY, (m, v) => m.SymmetryY = v),
                            Check("Z", m => m.SymmetryZ, (m, v) => m.SymmetryZ = v)
                        }
                    }),
                    new TableRow(null, Check(Localization.LocalizeString("Convert to SubD", 32), m => m.ConvertToSubD, (m, v) => m.ConvertToSubD = v)),
                    new TableRow(null, Check(Localization.LocalizeString("Interpolate SubD", 33), m => m.InterpolateSubD, (m, v) => m.InterpolateSubD = v)),
                    new TableRow(null, new StackLayout { Orientation = Orientation.Horizontal, Spacing = 5, Items = { DefaultButton, AbortButton } })
                }
            };
            // Assigned after the layout is built, so every binding above picks up the view model
            // at once.
            DataContext = Vm;
        }

        /// <summary>
        /// Binds a check box to a bool on the view model through the given getter and setter; any
        /// checked state other than true is written as false.
        /// </summary>
        static CheckBox Check(string text, System.Func<QuadRemesherViewModel, bool> get, System.Action<QuadRemesherViewModel, bool> set)
        {
            var check = new CheckBox { Text = text };
            check.CheckedBinding.BindDataContext(Binding.Delegate((QuadRemesherViewModel m) => (bool?)get(m), (m, v) => set(m, v == true)));
            return check;
        }
    }
}
