/*
 * Builds a docked Rhino panel that edits the size, scale, position and rotation of the selected
 * objects, plus pivot, construction-plane and copy options, with every control bound to a
 * BoxEditViewModel. The constructor fetches or creates that view model in the document's
 * RuntimeData, so all panels for one document share it. It then lays out four expanders, each with
 * X/Y/Z numeric boxes, a uniform checkbox and an increment box, followed by an options expander.
 * The show, hide, close and dispose callbacks hook or unhook the view model's events depending on
 * how many panels of this type are visible for the document, and closing also saves the expander
 * states. Apply and Reset hand the actual work to the view model.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using System.Runtime.InteropServices;

using Rhino;
using Rhino.Commands;
using Rhino.Runtime;

using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Display;
using Rhino.DocObjects;

namespace Commands.Commands.BoxEdit
{
    /// <summary>
    /// PanelId and GetVisiblePanelCount both read this Guid through the type, so it is the key
    /// Rhino uses to find every instance of this panel for a document.
    /// </summary>
    [Guid("14F035DC-C7E5-4EA5-BFAF-891CADF90BD0")]
    public class BoxEditPanel : Panel, IPanel, IHelp
    {
        /// <summary>
        /// Localized captions shared by the X/Y/Z rows of all the expanders; the Min/Cen/Max
        /// strings below are also the three choices in each pivot axis list.
        /// </summary>
        private readonly string m_x_string = Localization.LocalizeString("X:", 845);
        private readonly string m_y_string = Localization.LocalizeString("Y:", 846);
        private readonly string m_z_string = Localization.LocalizeString("Z:", 847);
        private readonly string m_uniform_string = Localization.LocalizeString("Uniform", 848);
        private readonly string m_increment_string = Localization.LocalizeString("Increment:", 849);
        private readonly string m_min_string = Localization.LocalizeString("Min", 850);
        private readonly string m_cen_string = Localization.LocalizeString("Cen", 851);
        private readonly string m_max_string = Localization.LocalizeString("Max", 852);
        /// <summary>
        /// Its text comes from the view model's SelectedObjectText through a binding set in the
        /// constructor.
        /// </summary>
        private readonly Label m_sel_obj_ct;
        private readonly Button m_apply_button;
        private readonly Button m_reset_button;
        private readonly Expander m_size_expander;
        /// <summary>
        /// Each numeric box is built around its own axis view model taken from ViewModel, and its
        /// Increment follows the increment box of its section.
        /// </summary>
        internal BoxEditNumericUpDown SizeX;
        internal BoxEditNumericUpDown SizeY;
        internal BoxEditNumericUpDown SizeZ;
        private readonly Expander m_scale_expander;
        internal BoxEditNumericUpDown ScaleX;
        internal BoxEditNumericUpDown ScaleY;
        internal BoxEditNumericUpDown ScaleZ;
        private readonly Expander m_position_expander;
        internal BoxEditNumericUpDown MoveX;
        internal BoxEditNumericUpDown MoveY;
        internal BoxEditNumericUpDown MoveZ;
        private readonly Expander m_rotation_expander;
        internal BoxEditNumericUpDown RotX;
        internal BoxEditNumericUpDown RotY;
        internal BoxEditNumericUpDown RotZ;
        /// <summary>
        /// Of the four uniform checkboxes, this is the only one kept as a field; the size, scale
        /// and position ones are constructor locals.
        /// </summary>
        private readonly CheckBox m_rot_lock;
        private readonly Expander m_options_expander;
        /// <summary>
        /// Selected index 0, 1 or 2 (X, Y, Z) is bound to UniformConstraint.
        /// </summary>
        private readonly RadioButtonList m_uniform_constraint;
        /// <summary>
        /// Selected index is bound to PivotMode, in the item order bounding boxes, gumball, block
        /// insertion points.
        /// </summary>
        private readonly RadioButtonList m_r_pivot_mode;
        /// <summary>
        /// Holds the three per-axis pivot lists, so one Enabled binding turns all three on or off
        /// together.
        /// </summary>
        private readonly TableLayout m_pivots;
        private readonly RadioButtonList m_r_pivot_x;
        private readonly RadioButtonList m_r_pivot_y;
        private readonly RadioButtonList m_r_pivot_z;
        /// <summary>
        /// Index 0 is world CPlane and 1 is current CPlane, bound to CPlaneMode.
        /// </summary>
        private readonly RadioButtonList m_r_cplane;
        private readonly CheckBox m_chk_local;
        private readonly CheckBox m_chk_show;
        private readonly CheckBox m_chk_copy;
        private readonly CheckBox m_chk_selcopy;

        /// <summary>
        /// Comes from the Guid attribute on the class.
        /// </summary>
        public static Guid PanelId => typeof(BoxEditPanel).GUID;
        /// <summary>
        /// Set once in the constructor. It is null when the serial number matches no document, and
        /// in that case the constructor returns before building any control.
        /// </summary>
        private BoxEditViewModel ViewModel { get; }

        /// <summary>
        /// Disposes the base control first, then passes disposing = true, so events are unhooked
        /// only when no panel of this type is visible for the document.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            UnHookEvents(ViewModel.DocumentRuntimeSerialNumber, true);
        }

        // ********************************************************
        // Keyboard shortcuts go here
        // include any keyboard shortcut commands in this if statement
        // ********************************************************
        #region Keyboard Shortcuts
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Pressing G acts like clicking Apply and marks the key as handled.
            if (e.Key == Keys.G)
            {
                m_apply_button.PerformClick();
                e.Handled = true;
            }
            // The base handler still runs for every key, including G.
            base.OnKeyDown(e);
        }
        #endregion

        #region construction

        /// <summary>
        /// Takes a document runtime serial number rather than a RhinoDoc, and looks up the document
        /// and its shared view model from it.
        /// </summary>
        public BoxEditPanel(uint documentSerialNumber)
        {
            MinimumSize = new Size(200, 300);
            // Registered before the view model lookup. The lambda reads ViewModel only when
            // loading completes, so the controls are filled once the layout exists.
            LoadComplete += (sender, e) => { ViewModel.UpdateControls(); };

            // Returns null for an unknown serial number, and the null-conditional call then leaves
            // ViewModel null.
            var doc = RhinoDoc.FromRuntimeSerialNumber(documentSerialNumber);
            // GetValue returns the view model already stored under this type key for the document,
            // or creates one with the factory and stores it, so every panel instance for the
            // document shares one view model.
            ViewModel = doc?.RuntimeData.GetValue(
                typeof(BoxEditViewModel), 
                rhinoDoc => new BoxEditViewModel(rhinoDoc.RuntimeSerialNumber));

            // Leaves the panel empty with all control fields null.
            if (ViewModel == null)
                return;

            // On macOS, PanelShown is also called with reason Show when loading completes, which
            // hooks events and fills the controls.
            if (HostUtils.RunningOnOSX)
            {
                LoadComplete += (s, e) =>
                    {
                        PanelShown(ViewModel.DocumentRuntimeSerialNumber, ShowPanelReason.Show);
                    };
            }

            // The document's distance display precision caps the decimal places of every numeric
            // box in all four sections.
            int dp = ViewModel.Document.DistanceDisplayPrecision;
            // Child controls inherit this DataContext once they are placed in Content, and the
            // BindDataContext calls below resolve against it.
            DataContext = ViewModel;

            // The expanded state is restored from the "SizeExpanded" setting, defaulting to
            // expanded; PanelClosing writes it back.
            m_size_expander = new Expander
            {
                Header = Localization.LocalizeString("Size:", 853),
                Expanded = ViewModel.GetSetting("SizeExpanded", true)
            };
            // The increment box is seeded from the view model by SetBaseValue. Reading Value back
            // right away makes the model hold exactly what the box shows, so the two start equal.
            var e_size_inc = new NumericUpDownByOrderOfMagnitude { TabIndex = 5 };
            e_size_inc.SetBaseValue(ViewModel.SizeIncrement);
            ViewModel.SizeIncrement = e_size_inc.Value;  //  set from e_size_inc object
            // Keeps SizeIncrement equal to the box as the user changes it.
            e_size_inc.ValueChanged += (sender, args) =>
                {
                    ViewModel.SizeIncrement = e_size_inc.Value;
                };
            e_size_inc.Width = 70;

            // Starts with the increment box's current value; the handler that follows keeps it in
            // step afterwards.
            SizeX = new BoxEditNumericUpDown
                (ViewModel.SizeXViewModel)
            {
                TabIndex = 1, MaximumDecimalPlaces = dp,
                Increment = e_size_inc.Value
            };
            // Each of the three size boxes gets its own ValueChanged subscription, and they run in
            // subscription order after the one that updates the view model.
            e_size_inc.ValueChanged += (sender, args) =>
                {
                    SizeX.Increment = e_size_inc.Value;
                };

            SizeY = new BoxEditNumericUpDown
                (ViewModel.SizeYViewModel)
            {
                TabIndex = 2, MaximumDecimalPlaces = dp,
                Increment = e_size_inc.Value
            };
            e_size_inc.ValueChanged += (sender, args) =>
                {
                    SizeY.Increment = e_size_inc.Value;
                };

            SizeZ = new BoxEditNumericUpDown
                (ViewModel.SizeZViewModel)
            {
                TabIndex = 3, MaximumDecimalPlaces = dp,
                Increment = e_size_inc.Value
            };
            e_size_inc.ValueChanged += (sender, args) =>
                {
                    SizeZ.Increment = e_size_inc.Value;
                };

            // Bound to SizeLock in the view model.
            var checkbox_size = new CheckBox { Text = m_uniform_string, TabIndex = 4 };
            checkbox_size.CheckedBinding.BindDataContext((BoxEditViewModel m) => m.SizeLock);
            // indent is the small related spacing used throughout. padding_constr sets radio-list
            // spacing to 10 horizontally and indent.Width vertically.
            var indent = RhinoLayout.Spacing(RhinoLayout.SpacingType.SmallRelated);
            var padding_constr = new Size(10, indent.Width);
            // Panel padding, used for the left and right margins of the outer layouts and the
            // bottom margin of the button row.
            var uniform_padding = RhinoLayout.Padding(RhinoLayout.PaddingType.Panel);
            // Three rows laid out label, box, extra cell. The extra cell is the uniform checkbox
            // on X, the "Increment:" caption on Y and the increment box on Z, followed by an empty
            // trailing cell.
            m_size_expander.Content = new RhinoPanelTableLayout
                {
                    Rows =
                    {
                        new TableRow(
                            new Label { Text = m_x_string, VerticalAlignment = VerticalAlignment.Center },
                            SizeX, checkbox_size),
                        new TableRow(
                            new Label { Text = m_y_string }, SizeY,
                            new StaticAlignedLabel { Text = m_increment_string, VerticalAlignment = VerticalAlignment.Bottom }),
                        new TableRow(
                            new Label { Text = m_z_string }, SizeZ, e_size_inc, null)
                    }
                };
            // The expanded state is restored from "ScaleExpanded" and saved again in PanelClosing.
            m_scale_expander = new Expander
            {
                Header = Localization.LocalizeString("Scale:", 854),
                Expanded = ViewModel.GetSetting("ScaleExpanded", true)
            };
            // Same seeding pattern as the size increment: the base value comes from
            // ScaleIncrement, then Value is written back so the model matches the box.
            var e_scale_inc = new NumericUpDownByOrderOfMagnitude { TabIndex = 5 };
            e_scale_inc.SetBaseValue(ViewModel.ScaleIncrement);
            ViewModel.ScaleIncrement = e_scale_inc.Value;  //  set from e_scale_inc object
            e_scale_inc.ValueChanged += (sender, args) =>
                {
                    ViewModel.ScaleIncrement = e_scale_inc.Value;
                };
            e_scale_inc.Width = 70;

            // UseDistanceDisplayMode is turned off for the scale and rotation boxes; the size and
            // position boxes keep the control's default.
            ScaleX = new BoxEditNumericUpDown(ViewModel.ScaleXViewModel)
            {
                TabIndex = 1, MaximumDecimalPlaces = dp,
                UseDistanceDisplayMode = false,
                Increment = e_scale_inc.Value
            };
            // Pushes each new scale increment into the X box; Y and Z get their own handlers
            // below.
            e_scale_inc.ValueChanged += (sender, args) =>
                {
                    ScaleX.Increment = e_scale_inc.Value;
                };

            ScaleY = new BoxEditNumericUpDown(ViewModel.ScaleYViewModel)
            {
                TabIndex = 2, MaximumDecimalPlaces = dp,
                UseDistanceDisplayMode = false,
                Increment = e_scale_inc.Value
            };
            e_scale_inc.ValueChanged += (sender, args) =>
                {
                    ScaleY.Increment = e_scale_inc.Value;
                };

            ScaleZ = new BoxEditNumericUpDown(ViewModel.ScaleZViewModel)
            {
                TabIndex = 3, MaximumDecimalPlaces = dp,
                UseDistanceDisplayMode = false,
                Increment = e_scale_inc.Value
            };
            e_scale_inc.ValueChanged += (sender, args) =>
                {
                    ScaleZ.Increment = e_scale_inc.Value;
                };

            // Bound to ScaleLock in the view model.
            var checkbox_scale = new CheckBox { Text = m_uniform_string, TabIndex = 4 };
            checkbox_scale.CheckedBinding.BindDataContext((BoxEditViewModel m) => m.ScaleLock);

            // Same three-row grid as the size section, but a plain TableLayout with indent spacing
            // instead of RhinoPanelTableLayout.
            m_scale_expander.Content = new TableLayout
            {
                Spacing = 
                    indent,
                Rows =
                    {
                        new TableRow(
                            new Label { Text = m_x_string }, ScaleX, checkbox_scale),
                        new TableRow(
                            new Label { Text = m_y_string }, ScaleY,
                            new StaticAlignedLabel { Text = m_increment_string, VerticalAlignment = VerticalAlignment.Bottom }),
                        new TableRow(
                            new Label { Text = m_z_string }, ScaleZ, e_scale_inc, null)
                    }
            };

            // The expanded state is restored from "PositionExpanded" and saved again in
            // PanelClosing.
            m_position_expander = new Expander
            {
                Header = Localization.LocalizeString("Position:", 855),
                Expanded = ViewModel.GetSetting("PositionExpanded", true)
            };
            // Seeded from PositionIncrement, with the resulting Value written straight back to the
            // model.
            var e_move_inc = new NumericUpDownByOrderOfMagnitude { TabIndex = 5 };
            e_move_inc.SetBaseValue(ViewModel.PositionIncrement);
            ViewModel.PositionIncrement = e_move_inc.Value;  //  set from e_move_inc object
            e_move_inc.ValueChanged += (sender, args) =>
                {
                    ViewModel.PositionIncrement = e_move_inc.Value;
                };
            e_move_inc.Width = 70;

            // The position boxes keep distance display mode and use the document's distance
            // precision.
            MoveX = new BoxEditNumericUpDown(ViewModel.PositionXViewModel)
            {
                TabIndex = 1, MaximumDecimalPlaces = dp,
                Increment = e_move_inc.Value
            };
            e_move_inc.ValueChanged += (sender, args) =>
                {
                    MoveX.Increment = e_move_inc.Value;
                };

            MoveY = new BoxEditNumericUpDown(ViewModel.PositionYViewModel)
            {
                TabIndex = 2, MaximumDecimalPlaces = dp,
                Increment = e_move_inc.Value
            };
            e_move_inc.ValueChanged += (sender, args) =>
                {
                    MoveY.Increment = e_move_inc.Value;
                };

            MoveZ = new BoxEditNumericUpDown(ViewModel.PositionZViewModel)
            {
                TabIndex = 3, MaximumDecimalPlaces = dp,
                Increment = e_move_inc.Value
            };

            e_move_inc.ValueChanged += (sender, args) =>
                {
                    MoveZ.Increment = e_move_inc.Value;
                };

            // Bound to PositionLock in the view model.
            var checkbox_position = new CheckBox { Text = m_uniform_string, TabIndex = 4 };
            checkbox_position.CheckedBinding.BindDataContext((BoxEditViewModel m) => m.PositionLock);

            // Label, box and lock/caption/increment columns, as in the other sections.
            m_position_expander.Content = new TableLayout
            {
                Spacing = indent,
                Rows =
                    {
                        new TableRow(
                            new Label { Text = m_x_string }, MoveX, checkbox_position),
                        new TableRow(
                            new Label { Text = m_y_string }, MoveY,
                            new StaticAlignedLabel { Text = m_increment_string, VerticalAlignment = VerticalAlignment.Bottom }),
                        new TableRow(
                            new Label { Text = m_z_string }, MoveZ, e_move_inc, null)
                    }
            };
            // The expanded state is restored from "RotationExpanded" and saved again in
            // PanelClosing.
            m_rotation_expander = new Expander
            {
                Header = Localization.LocalizeString("Rotation:", 856),
                Expanded = ViewModel.GetSetting("RotationExpanded", true)
            };
            // Seeded from RotationIncrement, with the resulting Value written straight back to the
            // model.
            var e_rot_inc = new NumericUpDownByOrderOfMagnitude { TabIndex = 5 };
            e_rot_inc.SetBaseValue(ViewModel.RotationIncrement); 
            ViewModel.RotationIncrement = e_rot_inc.Value;  //  set from e_rot_inc object
            e_rot_inc.ValueChanged += (sender, args) =>
                {
                    ViewModel.RotationIncrement = e_rot_inc.Value;
                };
            e_rot_inc.Width = 70;

            // Like the scale boxes, the rotation boxes have distance display mode turned off.
            RotX = new BoxEditNumericUpDown(ViewModel.RotationXViewModel)
            {
                TabIndex = 1, MaximumDecimalPlaces = dp,
                UseDistanceDisplayMode = false,
                Increment = e_rot_inc.Value
            };
            e_rot_inc.ValueChanged += (sender, args) =>
                {
                    RotX.Increment = e_rot_inc.Value;
                };

            RotY = new BoxEditNumericUpDown(ViewModel.RotationYViewModel)
            {
                TabIndex = 2, MaximumDecimalPlaces = dp,
                UseDistanceDisplayMode = false,
                Increment = e_rot_inc.Value
            };
            e_rot_inc.ValueChanged += (sender, args) =>
                {
                    RotY.Increment = e_rot_inc.Value;
                };

            RotZ = new BoxEditNumericUpDown(ViewModel.RotationZViewModel)
            {
                TabIndex = 3, MaximumDecimalPlaces = dp,
                UseDistanceDisplayMode = false,
                Increment = e_rot_inc.Value
            };
            e_rot_inc.ValueChanged += (sender, args) =>
                {
                    RotZ.Increment = e_rot_inc.Value;
                };

            // Bound to RotationLock in the view model.
            m_rot_lock = new CheckBox { Text = m_uniform_string, TabIndex = 4 };
            m_rot_lock.CheckedBinding.BindDataContext((BoxEditViewModel m) => m.RotationLock);
            

            // X row holds the lock, Y row the increment caption and Z row the increment box.
            m_rotation_expander.Content = new TableLayout
            {
                Spacing = indent,
                Rows =
                    {
                        new TableRow(
                            new Label { Text = m_x_string }, RotX, m_rot_lock),
                        new TableRow(
                            new Label { Text = m_y_string }, RotY, 
                            new StaticAlignedLabel { Text = m_increment_string, VerticalAlignment = VerticalAlignment.Bottom }),
                        new TableRow(
                            new Label { Text = m_z_string }, RotZ, e_rot_inc, null)
                    }
            };
            // The expanded state is restored from "OptionsExpanded" and saved again in
            // PanelClosing.
            m_options_expander = new Expander
            {
                Header = Localization.LocalizeString("Options:", 857),
                Expanded = ViewModel.GetSetting("OptionsExpanded", true)
            };

            // The item order fixes the index sent to UniformConstraint: 0 = X, 1 = Y, 2 = Z. Its
            // Enabled state follows EnableUniformConstraint.
            m_uniform_constraint = new RadioButtonList { Spacing = padding_constr, TabIndex = 1 };
            m_uniform_constraint.Items.Add(Localization.LocalizeString("X", 257));
            m_uniform_constraint.Items.Add(Localization.LocalizeString("Y", 429));
            m_uniform_constraint.Items.Add(Localization.LocalizeString("Z", 1112));
            m_uniform_constraint.SelectedIndexBinding.BindDataContext((BoxEditViewModel m) => m.UniformConstraint);
            m_uniform_constraint.Bind(c => c.Enabled, ViewModel, m => m.EnableUniformConstraint);

            // Indents the constraint list by indent.Width on the left only.
            var constraint_panel = new StackLayout
            {
                Padding = new Padding(indent.Width, 0, 0, 0),
                Items =
                    {
                        new StackLayoutItem(m_uniform_constraint, false)
                    },
                TabIndex = 1
            };

            // The order of the three items below sets the PivotMode index, so reordering them
            // changes the meaning of the stored values.
            m_r_pivot_mode = new RadioButtonList { Spacing = padding_constr, Orientation = Orientation.Vertical, TabIndex = 1 };
            m_r_pivot_mode.Items.Add(Localization.LocalizeString("Use bounding boxes", 1397));
            m_r_pivot_mode.Items.Add(Localization.LocalizeString("Use gumball", 1302));
            m_r_pivot_mode.Items.Add(Localization.LocalizeString("Block instances use insertion points", 1398));
            m_r_pivot_mode.SelectedIndexBinding.BindDataContext((BoxEditViewModel m) => m.PivotMode);
            // Changing the pivot mode makes the view model refresh the controls, which is how
            // states that depend on the mode, such as EnablePivots, get re-evaluated.
            m_r_pivot_mode.SelectedIndexChanged += (sender, e) =>
                {
                    ViewModel.UpdateControls();
                };

            // Min, Cen, Max map to indices 0, 1, 2 of PivotX; the Y and Z lists below use the same
            // order.
            m_r_pivot_x = new RadioButtonList { Spacing = padding_constr, TabIndex = 1 };
            m_r_pivot_x.Items.Add(m_min_string);
            m_r_pivot_x.Items.Add(m_cen_string);
            m_r_pivot_x.Items.Add(m_max_string);
            m_r_pivot_x.SelectedIndexBinding.BindDataContext((BoxEditViewModel m) => m.PivotX);

            m_r_pivot_y = new RadioButtonList { Spacing = padding_constr, TabIndex = 2 };
            m_r_pivot_y.Items.Add(m_min_string);
            m_r_pivot_y.Items.Add(m_cen_string);
            m_r_pivot_y.Items.Add(m_max_string);
            m_r_pivot_y.SelectedIndexBinding.BindDataContext((BoxEditViewModel m) => m.PivotY);

            m_r_pivot_z = new RadioButtonList { Spacing = padding_constr, TabIndex = 3 };
            m_r_pivot_z.Items.Add(m_min_string);
            m_r_pivot_z.Items.Add(m_cen_string);
            m_r_pivot_z.Items.Add(m_max_string);
            m_r_pivot_z.SelectedIndexBinding.BindDataContext((BoxEditViewModel m) => m.PivotZ);

            m_pivots = new TableLayout
            {
                Spacing = indent,
                Rows =
                    {
                        new TableRow(
                            new Label { Text = m_x_string },
                            m_r_pivot_x),
                        new TableRow(
                            new Label { Text = m_y_string },
                            m_r_pivot_y),
                        new TableRow(
                            new Label { Text = m_z_string },
                            m_r_pivot_z)
                    }
            };
            // Enables or disables all three axis pivot lists together from EnablePivots.
            m_pivots.Bind(c => c.Enabled, ViewModel, m => m.EnablePivots);

            // Laid out vertically, with the selected index bound to CPlaneMode.
            m_r_cplane = new RadioButtonList { TabIndex = 4, Spacing = indent };
            m_r_cplane.Items.Add(Localization.LocalizeString("Use world CPlane", 858));
            m_r_cplane.Items.Add(Localization.LocalizeString("Use current CPlane", 859));
            m_r_cplane.SelectedIndexBinding.BindDataContext((BoxEditViewModel m) => m.CPlaneMode);
            m_r_cplane.Orientation = Orientation.Vertical;

            // Bound to LocalMode. Toggling it refreshes the controls, and its own Enabled state
            // follows EnableLocal.
            m_chk_local = new CheckBox { Text = Localization.LocalizeString("Transform objects individually", 860), TabIndex = 5 };
            m_chk_local.CheckedBinding.BindDataContext((BoxEditViewModel m) => m.LocalMode);
            m_chk_local.CheckedChanged += (sender, e) =>
                {
                    ViewModel.UpdateControls();
                };
            m_chk_local.Bind(c => c.Enabled, ViewModel, m => m.EnableLocal);

            // Bound to ShowBbox, and toggling it also refreshes the controls through the view
            // model.
            m_chk_show = new CheckBox { Text = Localization.LocalizeString("Show bounding box", 861), TabIndex = 6 };
            m_chk_show.CheckedBinding.BindDataContext((BoxEditViewModel m) => m.ShowBbox);
            m_chk_show.CheckedChanged += (sender, e) =>
                {
                    ViewModel.UpdateControls();
                };

            // Bound to CopyObjects. Toggling it only re-evaluates whether "Select copied objects"
            // is enabled.
            m_chk_copy = new CheckBox { Text = Localization.LocalizeString("Copy objects", 862), TabIndex = 7 };
            m_chk_copy.CheckedBinding.BindDataContext((BoxEditViewModel m) => m.CopyObjects);
            m_chk_copy.CheckedChanged += (sender, e) =>
                {
                    UpdateSelCopy();
                };

            // Checked is a nullable bool, so comparing with true treats null as unchecked. This
            // sets the initial state; UpdateSelCopy keeps it current.
            m_chk_selcopy = new CheckBox
                {
                    Text = Localization.LocalizeString("Select copied objects", 863),
                    TabIndex = 8,
                    Enabled = m_chk_copy.Checked == true
                };
            m_chk_selcopy.CheckedBinding.BindDataContext((BoxEditViewModel m) => m.SelectCopiedObjects);

            // Indents "Select copied objects" by two indents so it sits under "Copy objects".
            var checkbox_block = new TableLayout
                {
                    Padding = new Padding(indent.Width * 2, 0, 0, 0),
                    Rows = { new TableRow(m_chk_selcopy) }
                };

            var checkbox_layout = new TableLayout
                {
                    Spacing = indent, 
                    Rows = { new TableRow(m_chk_copy), new TableRow(checkbox_block), null }
                };

            // Stacks the uniform constraint, pivot mode, pivot grid, CPlane choice and the three
            // option checkboxes, with null rows as empty space between groups.
            m_options_expander.Content = new TableLayout
                {
                    Spacing = indent, 
                    Rows =
                        {
                            new TableRow(
                                new TableLayout
                                    {
                                        Rows = 
                                            { 
                                                new TableRow( 
                                                    new Label
                                                        { 
                                                            Text = Localization.LocalizeString("Uniform:", 971), 
                                                            VerticalAlignment = VerticalAlignment.Top
                                                        },
                                                    constraint_panel)
                                            }
                                    }),
                            null, null,
                            new TableRow(
                                new TableLayout
                                    {
                                        Spacing = indent,
                                        Rows =
                                            {
                                                new TableRow(
                                                    new Label
                                                        { 
                                                            Text = Localization.LocalizeString("Pivot location:", 864), 
                                                            VerticalAlignment = VerticalAlignment.Top
                                                        },
                                                    m_r_pivot_mode)
                                            }
                                    }),
                            m_pivots, null, null,
                            m_r_cplane, m_chk_local, m_chk_show, checkbox_layout
                        }
                };

            // The placeholder text is replaced by the SelectedObjectText binding on the next line.
            m_sel_obj_ct = new Label { Text = Localization.LocalizeString("0 objects selected", 640) };
            m_sel_obj_ct.Bind(c => c.Text, ViewModel, m => m.SelectedObjectText);

            var local_object_ct_panel = new TableLayout()
            {
                Padding = uniform_padding,
                Rows =
                    {
                        new TableRow(m_sel_obj_ct, null)
                    }
            };

            // Both buttons call the public methods below, and the G key shortcut goes through the
            // Apply button's click.
            m_apply_button = new Button { Text = Localization.LocalizeString("Apply", 865) };
            m_apply_button.Click += (sender, e) => { Apply(); };
            m_reset_button = new Button { Text = Localization.LocalizeString("Reset", 866) };
            m_reset_button.Click += (sender, e) => { Reset(); };

            // On macOS, Reset sits on the left and Apply on the right with a spacer between them.
            // Elsewhere, Apply and Reset come first with the spacer after.
            var apply_reset_row = !HostUtils.RunningOnOSX ? 
                new TableRow(m_apply_button, m_reset_button, null) : 
                new TableRow(m_reset_button, null, m_apply_button);

            var apply_reset_table = new TableLayout()
                {
                    Padding = new Padding(uniform_padding.Left, 0, uniform_padding.Right, uniform_padding.Bottom),
                    Spacing = indent,
                    Rows =
                        {
                            apply_reset_row
                        }
                };
            apply_reset_table.Spacing = indent;

            // Only the five expanders scroll; the object count and the buttons above stay fixed.
            var scroller = new Scrollable
                {
                    Border = BorderType.None,
                    Padding = 0,
                    Content = new RhinoPanelTableLayout
                        {
                            Padding = new Padding(uniform_padding.Left, 0, uniform_padding.Right, 0),
                            Rows =
                                {
                                    new TableRow(m_size_expander),
                                    new TableRow(m_scale_expander),
                                    new TableRow(m_position_expander),
                                    new TableRow(m_rotation_expander),
                                    new TableRow(m_options_expander),
                                    null //  need this to get scroll bar recalibrated when expanders collapse
                                }
                        }
                };
            
            // A divider with the same side margins as the other sections.
            var separator = new TableLayout
            {
                Padding = new Padding(uniform_padding.Left, 0, uniform_padding.Right, 0),
                Rows = { new Divider() }
            };

            // Row order is object count, buttons, divider, then the scroller, which is the only
            // row that grows in height. The layout starts disabled.
            Content = new TableLayout
                {
                    Padding = 0,
                    Spacing = indent,
                    Rows =
                        {
                            local_object_ct_panel,
                            apply_reset_table,
                            separator,
                            new TableRow(scroller) { ScaleHeight = true }
                        },
                    Enabled = false
                };
            // The whole UI is enabled through EnableUserInterface, which PanelShown sets when
            // objects are selected and Apply sets after transforming.
            Content.Bind(c => c.Enabled, ViewModel, m => m.EnableUserInterface);
        }

        #endregion

        #region Send section

        /// <summary>
        /// Asks Rhino for every instance of this panel type in the view model's document and counts
        /// the visible ones. A null result counts as 0.
        /// </summary>
        private int GetVisiblePanelCount()
        {
            var panels = Panels.GetPanels(GetType().GUID, ViewModel.Document);
            int visible_ct = 0;
            if (panels!=null)
                foreach (var panel in panels)
                {
                    if ((panel as BoxEditPanel).Visible) visible_ct++;
                }
            return visible_ct;
        }

        /// <summary>
        /// Does nothing for any reason other than Show or for another document.
        /// </summary>
        public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
        {
            // Hook events but not for temporary shows, e.g., Rhino exit
            // When panel is hidden due to a rebuild -- we don't want to hook and unhook events
            // we want to wait until all of the objects have been built, this means that we
            // automatically show ourselves at the end of the rebuild
            if (reason == ShowPanelReason.Show && documentSerialNumber == ViewModel.DocumentRuntimeSerialNumber)
            {
                // Hooks events first, then finds the selection, so the object count below reflects
                // the current selection.
                ViewModel.HookEvents();
                ViewModel.FindSelectedObjects();
                // Only turns the UI on; with zero objects, EnableUserInterface keeps whatever
                // value it already had.
                if (ViewModel.ObjectCount() > 0)
                {
                    ViewModel.EnableUserInterface = true;
                }

                ViewModel.UpdatePanelControls(false);
                ViewModel.UpdateEnabledStates();

                // Drawing is allowed only after controls and enabled states have been refreshed.
                ViewModel.AllowDraw = true;
            }
        }

        /// <summary>
        /// Returns whether events were actually unhooked, which PanelClosing uses to decide whether
        /// to save expander states.
        /// </summary>
        private bool UnHookEvents(uint documentSerialNumber, bool disposing)
        {
            bool bShouldUnhook = ShouldUnhook(documentSerialNumber, disposing);
            if (bShouldUnhook)
            {
                // Turns drawing off before events are unhooked.
                ViewModel.AllowDraw = false;
                ViewModel.UnHookEvents();
            }
            
            return bShouldUnhook;
        }

        /// <summary>
        /// Returns false for another document. Otherwise it compares the visible count with a limit
        /// of 1 when disposing and 2 otherwise. For example, when hiding with a count of 1, 1 &lt;
        /// 2 unhooks; with 2 visible nothing is unhooked; when disposing, only a count of 0
        /// unhooks.
        /// </summary>
        private bool ShouldUnhook(uint documentSerialNumber, bool disposing)
        {
            if (documentSerialNumber != ViewModel.DocumentRuntimeSerialNumber)
                return false;

            int visible_ct = GetVisiblePanelCount();
            return (visible_ct<(disposing?1:2));
        }

        /// <summary>
        /// The reason is ignored; hiding always goes through the visible-count check.
        /// </summary>
        public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
        {
            UnHookEvents(documentSerialNumber, false);
        }

        /// <summary>
        /// Saves expander states only if this call unhooked events, so nothing is saved while
        /// another panel for the document stays visible.
        /// </summary>
        public void PanelClosing(uint documentSerialNumber, bool onCloseDocument)
        {
            if (!UnHookEvents(documentSerialNumber, false)) return;

            // GetSetting gets the current state as its default, so with no stored value the two
            // are equal and nothing is written. For example, if the stored value is true and the
            // expander is now collapsed, false is saved.
            if (m_size_expander.Expanded != ViewModel.GetSetting("SizeExpanded", m_size_expander.Expanded))
                ViewModel.SaveSetting("SizeExpanded", m_size_expander.Expanded);
            if (m_scale_expander.Expanded != ViewModel.GetSetting("ScaleExpanded", m_scale_expander.Expanded))
                ViewModel.SaveSetting("ScaleExpanded", m_scale_expander.Expanded);
            if (m_position_expander.Expanded != ViewModel.GetSetting("PositionExpanded", m_position_expander.Expanded))
                ViewModel.SaveSetting("PositionExpanded", m_position_expander.Expanded);
            if (m_rotation_expander.Expanded != ViewModel.GetSetting("RotationExpanded", m_rotation_expander.Expanded))
                ViewModel.SaveSetting("RotationExpanded", m_rotation_expander.Expanded);
            if (m_options_expander.Expanded != ViewModel.GetSetting("OptionsExpanded", m_options_expander.Expanded))
                ViewModel.SaveSetting("OptionsExpanded", m_options_expander.Expanded);
        }

        /// <summary>
        /// Ties the enabled state of "Select copied objects" to whether "Copy objects" is checked,
        /// with null counted as unchecked.
        /// </summary>
        private void UpdateSelCopy()
        {
            m_chk_selcopy.Enabled = m_chk_copy.Checked == true;
        }

        /// <summary>
        /// Unhooks view-model events directly, without the visible-count check, and sets
        /// ApplyingBoxEditCommand while the transform runs.
        /// </summary>
        public void Apply()
        {
            ViewModel.UnHookEvents();
            ViewModel.ApplyingBoxEditCommand = true;
            var copy = m_chk_copy.Checked == true;
            var select = m_chk_selcopy.Checked == true;
            // Controls are refreshed only when TransformObjects reports success.
            if (ViewModel.TransformObjects(copy, select))
            {
                ViewModel.UpdatePanelControls(true);
            }
            // Whether or not the transform succeeded, the flag is cleared, events are rehooked and
            // the UI is enabled again.
            ViewModel.ApplyingBoxEditCommand = false;
            ViewModel.HookEvents();
            ViewModel.EnableUserInterface = true;
        }

        /// <summary>
        /// Reset just asks the view model to refresh the controls, the same call made when loading
        /// completes.
        /// </summary>
        public void Reset()
        {
            ViewModel.UpdateControls();
        }

        #endregion

        /// <summary>
        /// Relative help page path reported through IHelp.
        /// </summary>
        public string HelpUrl => "commands/boxedit.htm";
    }
}
