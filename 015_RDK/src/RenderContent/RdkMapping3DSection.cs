/*
 * Builds and drives a panel that edits 3D texture mapping for the selected render contents: the
 * projection mode, mapping channel, offset, repeat or size, rotation and two preview toggles.
 * InitializeComponents creates the controls and InitializeLayout arranges them. The per-control
 * Set methods called from UpdateControls then fill them from the view model, unhooking control
 * events while they write so that loading values is not sent back. User edits travel the other
 * way, through the On handlers into view-model properties, and the view model's property-changed
 * notifications come back through ViewModelChanged. Offset and repeat each have a lock that ties
 * the three axes together through SetLockedValue, drags are wrapped in an undo record, and
 * rotation is sent only when a dial drag ends.
 */
using System;
using System.Linq;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.InternalRdkViewModel;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.Display;
using Rhino.Runtime;
using Rhino.DocObjects;
using Rhino;
using Eto.Drawing;
using Rhino.Commands;
using Rhino.PlugIns;
using System.Runtime.InteropServices;

using RDK.Controls;

namespace RDK.RenderContent
{
    /// <summary>
    /// GuidAttribute gives this type a fixed Type.GUID. ViewModelId reads the same kind of
    /// attribute from the view-model type.
    /// </summary>
    [Guid("536D1020-D3DC-40FA-A077-93CFC4EAC60C")]
    class RdkMapping3DSection : Mapping3DSection
    {
        #region private data

        /// <summary>
        /// Starts true in the constructor and changes only in SetHidden, which copies the view
        /// model's section state. Hidden reports it, and while it is true the control events stay
        /// unhooked.
        /// </summary>
        bool m_hidden;
        /// <summary>
        /// Lock toggle for the offset group. Its Locked state decides, in OnOffsetChangedHelper,
        /// whether editing one axis also rewrites the other two.
        /// </summary>
        TwoLockButton m_offset_btn;
        /// <summary>
        /// Offset per axis, with a slider range of -1 to 1 that values may pass. Each shows 2
        /// decimals until a drag starts and raises it to 3.
        /// </summary>
        SliderLocked m_offset_x_stepper;
        SliderLocked m_offset_y_stepper;
        SliderLocked m_offset_z_stepper;

        /// <summary>
        /// Lock toggle for the repeat group. It works the same way as m_offset_btn, but through
        /// OnRepeatChangedHelper.
        /// </summary>
        TwoLockButton m_repeat_btn;
        /// <summary>
        /// Repeat per axis, shown as Size in the WCS modes. The slider range is 0 to 10, and values
        /// may pass it; in WCS modes a zero is replaced by 0.001.
        /// </summary>
        SliderLocked m_repeat_x_stepper;
        SliderLocked m_repeat_y_stepper;
        SliderLocked m_repeat_z_stepper;

        /// <summary>
        /// Rotation per axis. Angle is written as a float from the view model and read back into a
        /// Vector3d only when a drag ends.
        /// </summary>
        RotationDial m_rotation_x_dial;
        RotationDial m_rotation_y_dial;
        RotationDial m_rotation_z_dial;

        /// <summary>
        /// Holds a NumericUpDownWithUnitParsingLocked instance. It shows whole channel numbers from
        /// 1 up, or the Varies text when the selection has no single value.
        /// </summary>
        NumericUpDownWithUnitParsing m_mapping_channel_stepper;

        /// <summary>
        /// EnableDisableControls rewrites the text of these labels so that they read U/V/W or X/Y/Z
        /// to match the projection mode.
        /// </summary>
        Label m_rotation_x_label;
        Label m_rotation_y_label;
        Label m_rotation_z_label;

        /// <summary>
        /// The repeat label switches between Repeat and Size. The offset label keeps its text.
        /// </summary>
        Label m_offset_label;
        Label m_repeat_label;
        Label m_x_label;
        Label m_y_label;
        Label m_z_label;

        /// <summary>
        /// Holds both preview toggles, with multiple selection so that each toggle can be on or off
        /// by itself.
        /// </summary>
        SegmentedButton m_preview_buttons;

        ButtonSegmentedItem m_preview_in_3d_btn;
        ButtonSegmentedItem m_preview_local_mapping_btn;

        /// <summary>
        /// Edge length, in pixels, of the preview icons requested in InitializeComponents, so each
        /// icon is 16 by 16.
        /// </summary>
        int m_seg_button_size = 16;

        /// <summary>
        /// Both tables are resized in OnSizeChanged to 40% of the section width, so the offset
        /// column and its header stay the same width.
        /// </summary>
        TableLayout m_offset_inner_table;
        TableLayout m_offset_label_with_button_table;

        /// <summary>
        /// Item order is fixed: 0 is the mapping channel, 1 is WCS/OCS and 2 is WCS/OCS box style.
        /// OnProjectionChanged and SetProjectionMode depend on this order.
        /// </summary>
        DropDown m_projection_dd;

        /// <summary>
        /// Two possible homes for m_button_table. OnSizeChanged puts it in the first, beside the
        /// rotation dials, when the section is wide, and in the second, on its own row, when it is
        /// narrow.
        /// </summary>
        Panel m_buttons_first_location_panel;
        Panel m_buttons_second_location_panel;

        TableLayout m_button_table;

        /// <summary>
        /// The plain and "varies" icons for each preview button. SetPreviewIn3D and
        /// SetPreviewLocalMapping swap between them depending on whether the view model has a
        /// single value.
        /// </summary>
        Eto.Drawing.Image m_preview_in_3d_img;
        Eto.Drawing.Image m_preview_in_3d_varies_img;
        Eto.Drawing.Image m_preview_local_mapping_img;
        Eto.Drawing.Image m_preview_local_mapping_varies_img;

        /// <summary>
        /// Each record is created when a drag begins on one of its three steppers and disposed when
        /// that drag ends, so its life spans the whole drag.
        /// </summary>
        NewUndoRecord m_offset_undo;
        NewUndoRecord m_repeat_undo;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates and lays out the controls but hooks no control events. Those are hooked later
        /// through SetHidden or the Set methods. InitializeComponents must run before
        /// InitializeLayout, which places the controls it creates.
        /// </summary>
        public RdkMapping3DSection()
        {
            m_hidden = true;

            InitializeComponents();
            InitializeLayout();

            LoadComplete += OnLoadComplete;
            UnLoad += OnUnLoad;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Returns the English caption paired with the localized caption for string id 516.
        /// </summary>
        public override LocalizeStringPair Caption
        {
            get { return new LocalizeStringPair("Mapping", Rhino.UI.Localization.LocalizeString("Mapping", 516)); }
        }

        public override Guid ViewModelId
        {
            get { return typeof(RdkMapping3DViewModel).GUID; }
        }

        /// <summary>
        /// Adds the table padding on both sides to the content height. For example, content 300
        /// high with a padding value of 5 reports 310.
        /// </summary>
        public override int SectionHeight
        {
            get { return Content.Height + 2 * m_table_padding_int_value; }
        }

        public override bool Hidden
        {
            get { return m_hidden; }
        }


        /// <summary>
        /// m_control_hook stops the handlers from being added twice. It is a single flag, not a
        /// count, so an inner Unregister/Register pair, such as the one in SetLockedValue, leaves
        /// all handlers hooked even inside an outer pair.
        /// </summary>
        public override void RegisterControlEvents()
        {
            if (!m_control_hook)
            {
                m_offset_btn.Click += OnOffsetClicked;
                m_offset_x_stepper.PropertyChanged += OnOffset_X_Changed;
                m_offset_y_stepper.PropertyChanged += OnOffset_Y_Changed;
                m_offset_z_stepper.PropertyChanged += OnOffset_Z_Changed;

                m_repeat_btn.Click += OnRepeatClicked;              
                m_repeat_x_stepper.PropertyChanged += OnRepeat_X_Changed;
                m_repeat_y_stepper.PropertyChanged += OnRepeat_Y_Changed;
                m_repeat_z_stepper.PropertyChanged += OnRepeat_Z_Changed;

                m_rotation_x_dial.AngleChanged += OnRotation_X_Changed;
                m_rotation_y_dial.AngleChanged += OnRotation_Y_Changed;
                m_rotation_z_dial.AngleChanged += OnRotation_Z_Changed;

                m_mapping_channel_stepper.ValueChanged += OnMappingChannelChanged;

                m_preview_local_mapping_btn.Click += OnPreviewLocalMappingChanged;

                m_projection_dd.SelectedIndexChanged += OnProjectionChanged;

                m_preview_in_3d_btn.Click += OnPreviewIn3DChanged;

                m_control_hook = true;
            }
        }

        /// <summary>
        /// Removes the same fifteen handlers that RegisterControlEvents adds, and only when they
        /// are hooked. Code that writes to a control calls this first, so the write does not
        /// trigger a handler that pushes the value back into the view model.
        /// </summary>
        public override void UnRegisterControlEvents()
        {
            if (m_control_hook)
            {
                m_offset_btn.Click -= OnOffsetClicked;
                m_offset_x_stepper.PropertyChanged -= OnOffset_X_Changed;
                m_offset_y_stepper.PropertyChanged -= OnOffset_Y_Changed;
                m_offset_z_stepper.PropertyChanged -= OnOffset_Z_Changed;

                m_repeat_btn.Click -= OnRepeatClicked;
                m_repeat_x_stepper.PropertyChanged -= OnRepeat_X_Changed;
                m_repeat_y_stepper.PropertyChanged -= OnRepeat_Y_Changed;
                m_repeat_z_stepper.PropertyChanged -= OnRepeat_Z_Changed;

                m_rotation_x_dial.AngleChanged -= OnRotation_X_Changed;
                m_rotation_y_dial.AngleChanged -= OnRotation_Y_Changed;
                m_rotation_z_dial.AngleChanged -= OnRotation_Z_Changed;

                m_mapping_channel_stepper.ValueChanged -= OnMappingChannelChanged;

                m_preview_local_mapping_btn.Click -= OnPreviewLocalMappingChanged;

                m_projection_dd.SelectedIndexChanged -= OnProjectionChanged;

                m_preview_in_3d_btn.Click -= OnPreviewIn3DChanged;

                m_control_hook = false;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            
            // Now tweak things depending on the sizes
            if (Width > 0 && Height > 0)
            {
                // Keeps the offset steppers and their header at 40% of the section. For example, a
                // width of 300 gives both tables a width of 120. Zero-sized layouts are skipped.
                m_offset_inner_table.Width = (int)(0.4f * Width);
                m_offset_label_with_button_table.Width = (int)(0.4f * Width);
            }

            // Adjust what column the top sticker buttons go into
            var  how_narrow = 360;
            // For example, a section 340 wide puts the buttons beside the dials on Windows, where
            // the limit is 320, but on its own row elsewhere, where the limit is 360.
            if (HostUtils.RunningOnWindows)
                how_narrow = 320;

            if (Width > how_narrow)
            {
                m_buttons_first_location_panel.Content = m_button_table;
            }
            else
            {
                m_buttons_second_location_panel.Content = m_button_table;
            }
        }

        /// <summary>
        /// Event that fires when the section's view model is activated
        /// </summary>
        public override void OnViewModelActivated(object sender, EventArgs e)
        {
            base.OnViewModelActivated(sender, e);
        }

        /// <summary>
        /// Routes each changed property name to the method that reloads the matching controls,
        /// using exact string matches. Offset, RepeatOrSize and Rotation refresh all three axes
        /// because the view model stores each one as a single vector.
        /// </summary>
        public override void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.ViewModelChanged(sender, e);


            if (e.PropertyName.Equals("IsSubTexture"))
            {
                EnableDisableControls();
            }

            // SetHidden can unhook every control event and skip the refresh when the section
            // becomes hidden.
            if (e.PropertyName.Equals("SectionState"))
            {
                SetHidden();
            }

            if (e.PropertyName.Equals("OffsetLocked"))
            {
                SetOffsetLocked();
            }

            if (e.PropertyName.Equals("Offset"))
            {
                SetOffsetX();
                SetOffsetY();
                SetOffsetZ();
            }

            if (e.PropertyName.Equals("RepeatLocked"))
            {
                SetRepeatLocked();
            }
            if (e.PropertyName.Equals("RepeatOrSize"))
            {
                SetRepeatX();
                SetRepeatY();
                SetRepeatZ();
            }

            if (e.PropertyName.Equals("Rotation"))
            {
                SetRotationX();
                SetRotationY();
                SetRotationZ();
            }

            if (e.PropertyName.Equals("MappingChannel"))
            {
                SetMappingChannel();
            }

            if (e.PropertyName.Equals("PreviewLocalMapping"))
            {
                SetPreviewLocalMapping();
            }

            if (e.PropertyName.Equals("ProjectionMode"))
            {
                SetProjectionMode();
            }

            if (e.PropertyName.Equals("PreivewIn3D"))
            {
                SetPreviewIn3D();
            }
            
        }
        
        /// <summary>
        /// When PreviewLocalMapping has no value, the selected contents disagree. In that case the
        /// varies icon and tooltip are shown, and Selected keeps its previous state.
        /// </summary>
        void SetPreviewLocalMapping()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();

            if (ViewModel.PreviewLocalMapping.HasValue)
            {
                m_preview_local_mapping_btn.Selected = ViewModel.PreviewLocalMapping.Value;   
                m_preview_local_mapping_btn.Image = m_preview_local_mapping_img;
                m_preview_local_mapping_btn.ToolTip = Rhino.UI.Localization.LocalizeString("Preview local mapping", 524);
            }
            else
            {
                m_preview_local_mapping_btn.Image = m_preview_local_mapping_varies_img;
                m_preview_local_mapping_btn.ToolTip = Rhino.UI.Localization.LocalizeString("Preview local mapping (varies)", 1813);
            }

            RegisterControlEvents();
        }

        #endregion

        #region Functions

        void InitializeComponents()
        {


            // Each icon is fetched at m_seg_button_size square. The varies variants are kept ready
            // for the case where the selection holds mixed values.
            m_preview_in_3d_img = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_TextureMappingPreviewIn3DSvg, new Size(m_seg_button_size, m_seg_button_size));
            m_preview_in_3d_varies_img = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_TextureMappingPreviewIn3DVariesSvg, new Size(m_seg_button_size, m_seg_button_size));
            m_preview_local_mapping_img = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_TextureMappingPreviewLocalMappingNewSvg, new Size(m_seg_button_size, m_seg_button_size));
            m_preview_local_mapping_varies_img = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_TextureMappingPreviewLocalMappingNewVariesSvg, new Size(m_seg_button_size, m_seg_button_size));

            m_offset_label = RhinoLayout.NewLabelSeparator(Rhino.UI.Localization.LocalizeString("Offset", 517), WrapMode.None);
            m_repeat_label = RhinoLayout.NewLabelSeparator(Rhino.UI.Localization.LocalizeString("Repeat", 518), WrapMode.None);
            m_rotation_x_label = RhinoLayout.NewLabelSeparator(Rhino.UI.Localization.LocalizeString("Rotation U", 474), WrapMode.None);
            m_rotation_y_label = RhinoLayout.NewLabelSeparator(Rhino.UI.Localization.LocalizeString("Rotation V", 476), WrapMode.None);
            m_rotation_z_label = RhinoLayout.NewLabelSeparator(Rhino.UI.Localization.LocalizeString("Rotation W", 477), WrapMode.None);
            m_x_label = RhinoLayout.NewLabelSeparator(Rhino.UI.Localization.LocalizeString("U", 520), WrapMode.None);
            m_y_label = RhinoLayout.NewLabelSeparator(Rhino.UI.Localization.LocalizeString("V", 521), WrapMode.None);
            m_z_label = RhinoLayout.NewLabelSeparator(Rhino.UI.Localization.LocalizeString("W", 522), WrapMode.None);

            m_offset_btn = new TwoLockButton();

            m_buttons_first_location_panel = new Panel();
            m_buttons_second_location_panel = new Panel();

            // Every offset stepper gets the same setup: a range of -1 to 1 that values may cross
            // and 2 decimals. The first argument passes this section to the stepper.
            m_offset_x_stepper = new SliderLocked(this, false);
            m_offset_x_stepper.SetMinMax(-1, 1);
            m_offset_x_stepper.AllowValuesToCrossRange = true;
            m_offset_x_stepper.NewUIStyle = true;
            m_offset_x_stepper.Decimals = 2;
            m_offset_y_stepper = new SliderLocked(this, false);
            m_offset_y_stepper.SetMinMax(-1, 1);
            m_offset_y_stepper.AllowValuesToCrossRange = true;
            m_offset_y_stepper.NewUIStyle = true;
            m_offset_y_stepper.Decimals = 2;
            m_offset_z_stepper = new SliderLocked(this, false);
            m_offset_z_stepper.SetMinMax(-1, 1);
            m_offset_z_stepper.AllowValuesToCrossRange = true;
            m_offset_z_stepper.NewUIStyle = true;
            m_offset_z_stepper.Decimals = 2;

            m_repeat_btn = new TwoLockButton();
            // The repeat steppers are set up like the offset ones, except for a range of 0 to 10.
            m_repeat_x_stepper = new SliderLocked(this, false);
            m_repeat_x_stepper.SetMinMax(0, 10);
            m_repeat_x_stepper.AllowValuesToCrossRange = true;
            m_repeat_x_stepper.NewUIStyle = true;
            m_repeat_x_stepper.Decimals = 2;
            m_repeat_y_stepper = new SliderLocked(this, false);
            m_repeat_y_stepper.SetMinMax(0, 10);
            m_repeat_y_stepper.AllowValuesToCrossRange = true;
            m_repeat_y_stepper.NewUIStyle = true;
            m_repeat_y_stepper.Decimals = 2;
            m_repeat_z_stepper = new SliderLocked(this, false);
            m_repeat_z_stepper.SetMinMax(0, 10);
            m_repeat_z_stepper.AllowValuesToCrossRange = true;
            m_repeat_z_stepper.NewUIStyle = true;
            m_repeat_z_stepper.Decimals = 2;

            // DrawValue is turned on for all three dials.
            m_rotation_x_dial = new RotationDial();
            m_rotation_x_dial.DrawValue = true;
            m_rotation_y_dial = new RotationDial();
            m_rotation_y_dial.DrawValue = true;
            m_rotation_z_dial = new RotationDial();
            m_rotation_z_dial.DrawValue = true;

            // MinValue 1 and zero decimal places keep the channel a whole number of at least 1.
            // OnMappingChannelChanged depends on this when it casts Value to int.
            m_mapping_channel_stepper = new NumericUpDownWithUnitParsingLocked()
            {
                HideAlternateTextWhenValueChanges = true,
                Increment = 1,
                DecimalPlaces = 0,
                MinValue = 1,
                AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 533),
                Width = 60,
                ValueUpdateMode = Rhino.UI.Controls.NumericUpDownWithUnitParsingUpdateMode.UserInteractionOnly | Rhino.UI.Controls.NumericUpDownWithUnitParsingUpdateMode.NumberChange,
                TextAlignment = Eto.Forms.TextAlignment.Left,
                EscKeyDeletesValue = false
            };

            // The string shown is localized. Only the index is used to pick the projection mode,
            // so the order of these three Add calls is the contract.
            m_projection_dd = new DropDown();
            m_projection_dd.Items.Add(Rhino.UI.Localization.LocalizeString("Mapping Channel", 479), "0");
            m_projection_dd.Items.Add(Rhino.UI.Localization.LocalizeString("WCS/OCS", 513), "0");
            m_projection_dd.Items.Add(Rhino.UI.Localization.LocalizeString("WCS/OCS (box style)", 519), "0");

            m_preview_in_3d_btn = new ButtonSegmentedItem() { ToolTip = Rhino.UI.Localization.LocalizeString("Preview in 3D", 523) , Image = m_preview_in_3d_img };
            m_preview_local_mapping_btn = new ButtonSegmentedItem() { ToolTip = Rhino.UI.Localization.LocalizeString("Preview local mapping", 524) , Image = m_preview_local_mapping_img };
            
            // Multiple selection mode lets the two toggles be selected independently. Their click
            // handlers read each item's Selected state, not the segmented button's selection.
            m_preview_buttons = new SegmentedButton() { Style="nofocusnoborder", SelectionMode = SegmentedSelectionMode.Multiple};
            m_preview_buttons.Items.Add(m_preview_in_3d_btn);
            m_preview_buttons.Items.Add(m_preview_local_mapping_btn);
        }

        /// <summary>
        /// Stacks four rows: the offset/repeat block, the rotation dials, the narrow-layout button
        /// panel and the projection/channel controls. The padding and spacing values line the axis
        /// labels up with the stepper rows.
        /// </summary>
        void InitializeLayout()
        {
            var indent = 10;
            int row_y_pad = 17;
            int row_spacing = 19;

            if (HostUtils.RunningOnOSX)
            {
                row_y_pad = 17;
                row_spacing = 19;
            }

            // An inner panel on the right-side column of rotation controls
            var rotation_x = new Panel() { Padding = new Padding(indent, 0, 0, 0), Content = m_rotation_x_label };
            var rotation_y = new Panel() { Padding = new Padding(indent, 0, 0, 0), Content = m_rotation_y_label };
            var rotation_z = new Panel() { Padding = new Padding(indent, 0, 0, 0), Content = m_rotation_z_label };

            // Places the projection dropdown above the channel stepper. The trailing null row
            // takes up spare height.
            var mapping_channel_table = new TableLayout()
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(m_projection_dd),
                    new TableRow(m_mapping_channel_stepper), 
                    null
                }
            };

            // The null cell after the preview buttons takes the spare width, so the buttons keep
            // their natural size at the left.
            m_button_table = new TableLayout()
            {
               Spacing = new Size(5, 5),
               Rows =
               {
                   new TableRow(m_preview_buttons, null),

                    null
               }
            };

            // The top padding of 17 and row spacing of 19 place the three axis labels beside the
            // three rows of repeat and offset steppers, which share a row with this table in
            // bottom_table.
            var xyz_head_table = new TableLayout()
            {
                Padding = new Padding(0, row_y_pad, 0, 0),
                Spacing = new Size(0, row_spacing),
                Rows =
                {
                    new TableRow(m_x_label),
                    new TableRow(m_y_label),
                    new TableRow(m_z_label),                  
                    null
                }
            };

            // Holds the three offset steppers in a column. OnSizeChanged later sets its width.
            m_offset_inner_table = new TableLayout()
            {
                Padding = new Padding(0, 6, 0, 0),
                Spacing = new Size(0, 1),
                Rows =
                {
                    new TableRow(m_offset_x_stepper),
                    new TableRow(m_offset_y_stepper),
                    new TableRow(m_offset_z_stepper),
                }
            };

            // The first row holds the rotation captions and the second holds the dials. The
            // wide-layout button panel is the fourth cell of the dial row, so the buttons appear
            // to the right of the dials when OnSizeChanged puts them there.
            var middle_table = new TableLayout()
            {
                Spacing = new Size(0, 0),
                Rows =
                {
                    new TableRow(rotation_x, rotation_y, rotation_z, null),
                    new TableRow(m_rotation_x_dial, m_rotation_y_dial, m_rotation_z_dial, m_buttons_first_location_panel), 

                    null
                }
            };

            // Holds the three repeat steppers. Their column is the one that scales in
            // bottom_table.
            var inner_bottom_table = new TableLayout()
            {
                Padding = new Padding(0, 6, 0, 0),
                Spacing = new Size(0, 1),
                Rows =
                {
                    new TableRow(m_repeat_x_stepper),
                    new TableRow(m_repeat_y_stepper),
                    new TableRow(m_repeat_z_stepper),
                }
            };

            m_offset_label_with_button_table = new TableLayout()
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(m_offset_btn, m_offset_label, null)
                }
            };

            var repeat_label_with_button_table = new TableLayout()
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(m_repeat_btn , m_repeat_label, null)
                }
            };

            // The repeat header cell scales and the offset header does not. This matches
            // bottom_table, where the repeat column scales and the offset column keeps the width
            // set in OnSizeChanged.
            var offset_repeat_buttons_cell = new TableLayout()
            {
                Padding = new Padding(0, 0, 0, 2),
                Rows =
                {
                    new TableRow(new TableCell(repeat_label_with_button_table, true), new TableCell(m_offset_label_with_button_table, false))
                }
            };

            // The columns are axis labels, then repeat, then offset, in the same order as the
            // header row above them.
            var bottom_table = new TableLayout()
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(new TableCell (xyz_head_table, false), new TableCell (inner_bottom_table, true), new TableCell(m_offset_inner_table, false) ),
                    null
                }
            };

            var outter_table = new TableLayout()
            {
                Spacing = new Size(5, 0),
                Rows =
                {
                    offset_repeat_buttons_cell,
                    bottom_table,
                    null
                }
            };

            // m_buttons_second_location_panel sits between the dials and the channel controls. It
            // is empty unless OnSizeChanged moves the button table into it.
            var overall_table = new TableLayout()
            {
                Padding = m_table_padding,
                Spacing = new Size(5, 5),
                Rows =
                {
                    outter_table,
                    middle_table,
                    m_buttons_second_location_panel,
                    mapping_channel_table,
                    null
                }
            };

            Content = overall_table;
        }

        /// <summary>
        /// Hooked in the constructor. No work is done on load or unload.
        /// </summary>
        void OnLoadComplete(object sender, EventArgs e)
        {

        }
        void OnUnLoad(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// Flips the lock, applies it to all three offset steppers and then stores it in the view
        /// model. If the view model reports OffsetLocked back, SetOffsetLocked applies the same
        /// state again.
        /// </summary>
        void OnOffsetClicked(object sender, EventArgs e)
        {
            if (null == ViewModel)
                return;

            m_offset_btn.Locked = !m_offset_btn.Locked;

            m_offset_x_stepper.SetLock(m_offset_btn.Locked);
            m_offset_y_stepper.SetLock(m_offset_btn.Locked);
            m_offset_z_stepper.SetLock(m_offset_btn.Locked);

            ViewModel.OffsetLocked = m_offset_btn.Locked;
        }

        /// <summary>
        /// Rewrites both partners from the source when the lock is on, then sends all three axes as
        /// one vector. The write to ViewModel.Offset is the only place offset edits reach the view
        /// model.
        /// </summary>
        void OnOffsetChangedHelper(SliderLocked from, SliderLocked to1, SliderLocked to2)
        {
            if (null == ViewModel)
                return;

            if (m_offset_btn.Locked)
            {
                SetLockedValue(from, to1);
                SetLockedValue(from, to2);
            }

            // The vector is filled only when all three steppers hold a value. If any axis is
            // empty, for example when it shows varies, the offset sent is (0,0,0).
            Vector3d offset = new Vector3d();
            if (m_offset_x_stepper.Value1.HasValue && m_offset_y_stepper.Value1.HasValue && m_offset_z_stepper.Value1.HasValue)
            {
                offset.X = m_offset_x_stepper.Value1.Value;
                offset.Y = m_offset_y_stepper.Value1.Value;
                offset.Z = m_offset_z_stepper.Value1.Value;

            }

            ViewModel.Offset = offset;
        }

        /// <summary>
        /// One handler receives every notification from the X offset stepper and tells them apart
        /// by PropertyName: OnChanging, Value1, OnBeginChange and OnEndChanged. ViewPortUpdate runs
        /// first for each of them.
        /// </summary>
        void OnOffset_X_Changed(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (null == ViewModel)
                return;

            ViewPortUpdate(e);

            // The first change of a drag raises the display from 2 to 3 decimals. When the group
            // is locked, the partners follow, so all three show the same precision.
            if (e.PropertyName.CompareTo("OnChanging") == 0)
            {
                if (m_offset_x_stepper.Decimals == 2)
                {
                    m_offset_x_stepper.Decimals = 3;
                    if (m_offset_x_stepper.IsLocked)
                    {
                        m_offset_y_stepper.Decimals = 3;
                        m_offset_z_stepper.Decimals = 3;
                    }
                }
            }

            // For ordinary content, each Value1 change is sent straight away. When the parent is
            // an environment, nothing is sent until OnEndChanged.
            if (e.PropertyName.CompareTo("Value1") == 0)
            {
                if (false == ViewModel.ParentIsEnvironment())
                {
                    // SetEventPriority returns the previous setting. Passing it back afterwards
                    // restores whatever priority was in force before this push.
                    var temp_record = ViewModel.SetEventPriority(EventPriority.Plugin);
                    OnOffsetChangedHelper(m_offset_x_stepper, m_offset_y_stepper, m_offset_z_stepper);
                    ViewModel.SetEventPriority(temp_record);
                }
            }

            if (e.PropertyName.Equals("OnBeginChange"))
            {

                // Created at the start of the drag. The OnEndChanged branch disposes it, and that
                // happens after any value it sends.
                m_offset_undo = new NewUndoRecord(Rhino.UI.Localization.LocalizeString("Offset changed", 1937), ViewModel);
            }

            if (e.PropertyName.Equals("OnEndChanged"))
            {
                // This is the single send for environment parents, made once the drag has
                // finished.
                if(ViewModel.ParentIsEnvironment())
                    OnOffsetChangedHelper(m_offset_x_stepper, m_offset_y_stepper, m_offset_z_stepper);

                if (m_offset_undo != null)
                    m_offset_undo.Dispose();

                // At the end of a locked drag, the partners copy the source's precision and get
                // values recomputed from the source. Each partner is then range-checked against
                // its current value before the new value is written.
                if (m_offset_x_stepper.IsLocked)
                {
                    m_offset_y_stepper.Decimals = m_offset_x_stepper.Decimals;
                    m_offset_z_stepper.Decimals = m_offset_x_stepper.Decimals;
                    var y_value = SetLockedValue(m_offset_x_stepper, m_offset_y_stepper);
                    var z_value = SetLockedValue(m_offset_x_stepper, m_offset_z_stepper);
                    m_offset_y_stepper.CheckMinMaxRangesAndAdjust(m_offset_y_stepper.Value1);
                    m_offset_z_stepper.CheckMinMaxRangesAndAdjust(m_offset_z_stepper.Value1);
                    // Events are unhooked so that the partner writes do not re-enter the partner
                    // handlers. UpdateRange is cleared around each write, so the slider range is
                    // not adjusted by the write.
                    UnRegisterControlEvents();
                    m_offset_y_stepper.UpdateRange = false;
                    m_offset_y_stepper.Value1 = y_value;
                    m_offset_y_stepper.UpdateRange = true;
                    m_offset_z_stepper.UpdateRange = false;
                    m_offset_z_stepper.Value1 = z_value;
                    m_offset_z_stepper.UpdateRange = true;
                    RegisterControlEvents();
                }
            }
        }

        /// <summary>
        /// Same flow as OnOffset_X_Changed, with Y as the source and X and Z as the partners.
        /// </summary>
        void OnOffset_Y_Changed(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (null == ViewModel)
                return;

            ViewPortUpdate(e);

            if (e.PropertyName.CompareTo("OnChanging") == 0)
            {
                if (m_offset_y_stepper.Decimals == 2)
                {
                    m_offset_y_stepper.Decimals = 3;
                    if (m_offset_y_stepper.IsLocked)
                    {
                        m_offset_x_stepper.Decimals = 3;
                        m_offset_z_stepper.Decimals = 3;
                    }
                }
            }

            if (e.PropertyName.CompareTo("Value1") == 0)
            {
                if (false == ViewModel.ParentIsEnvironment())
                {
                    var temp_record = ViewModel.SetEventPriority(EventPriority.Plugin);
                    OnOffsetChangedHelper(m_offset_y_stepper, m_offset_x_stepper, m_offset_z_stepper);
                    ViewModel.SetEventPriority(temp_record);
                }
            }

            if (e.PropertyName.Equals("OnBeginChange"))
            {

                m_offset_undo = new NewUndoRecord(Rhino.UI.Localization.LocalizeString("Offset changed", 1938), ViewModel);
            }

            if (e.PropertyName.Equals("OnEndChanged"))
            {
                if (ViewModel.ParentIsEnvironment())
                    OnOffsetChangedHelper(m_offset_y_stepper, m_offset_x_stepper, m_offset_z_stepper);

                if (m_offset_undo != null)
                    m_offset_undo.Dispose();

                if (m_offset_y_stepper.IsLocked)
                {
                    m_offset_x_stepper.Decimals = m_offset_y_stepper.Decimals;
                    m_offset_z_stepper.Decimals = m_offset_y_stepper.Decimals;
                    var x_value = SetLockedValue(m_offset_y_stepper, m_offset_x_stepper);
                    var z_value = SetLockedValue(m_offset_y_stepper, m_offset_z_stepper);
                    m_offset_x_stepper.CheckMinMaxRangesAndAdjust(m_offset_x_stepper.Value1);
                    m_offset_z_stepper.CheckMinMaxRangesAndAdjust(m_offset_z_stepper.Value1);
                    UnRegisterControlEvents();
                    m_offset_x_stepper.UpdateRange = false;
                    m_offset_x_stepper.Value1 = x_value;
                    m_offset_x_stepper.UpdateRange = true;
                    m_offset_z_stepper.UpdateRange = false;
                    m_offset_z_stepper.Value1 = z_value;
                    m_offset_z_stepper.UpdateRange = true;
                    RegisterControlEvents();
                }
            }
        }

        /// <summary>
        /// Same flow as OnOffset_X_Changed, with Z as the source and X and Y as the partners.
        /// </summary>
        void OnOffset_Z_Changed(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (null == ViewModel)
                return;

            ViewPortUpdate(e);

            if (e.PropertyName.CompareTo("OnChanging") == 0)
            {
                if (m_offset_z_stepper.Decimals == 2)
                {
                    m_offset_z_stepper.Decimals = 3;
                    if (m_offset_z_stepper.IsLocked)
                    {
                        m_offset_x_stepper.Decimals = 3;
                        m_offset_y_stepper.Decimals = 3;
                    }
                }
            }

            if (e.PropertyName.CompareTo("Value1") == 0)
            {
                if (false == ViewModel.ParentIsEnvironment())
                {
                    var temp_record = ViewModel.SetEventPriority(EventPriority.Plugin);
                    OnOffsetChangedHelper(m_offset_z_stepper, m_offset_x_stepper, m_offset_y_stepper);
                    ViewModel.SetEventPriority(temp_record);
                }
            }

            if (e.PropertyName.Equals("OnBeginChange"))
            {

                m_offset_undo = new NewUndoRecord(Rhino.UI.Localization.LocalizeString("Offset changed", 1939), ViewModel);
            }

            if (e.PropertyName.Equals("OnEndChanged"))
            {
                if (ViewModel.ParentIsEnvironment())
                    OnOffsetChangedHelper(m_offset_z_stepper, m_offset_x_stepper, m_offset_y_stepper);

                if (m_offset_undo != null)
                    m_offset_undo.Dispose();

                if (m_offset_z_stepper.IsLocked)
                {
                    m_offset_x_stepper.Decimals = m_offset_z_stepper.Decimals;
                    m_offset_y_stepper.Decimals = m_offset_z_stepper.Decimals;
                    var x_value = SetLockedValue(m_offset_z_stepper, m_offset_x_stepper);
                    var y_value = SetLockedValue(m_offset_z_stepper, m_offset_y_stepper);
                    m_offset_x_stepper.CheckMinMaxRangesAndAdjust(m_offset_x_stepper.Value1);
                    m_offset_y_stepper.CheckMinMaxRangesAndAdjust(m_offset_y_stepper.Value1);
                    UnRegisterControlEvents();
                    m_offset_x_stepper.UpdateRange = false;
                    m_offset_x_stepper.Value1 = x_value;
                    m_offset_x_stepper.UpdateRange = true;
                    m_offset_y_stepper.UpdateRange = false;
                    m_offset_y_stepper.Value1 = y_value;
                    m_offset_y_stepper.UpdateRange = true;
                    RegisterControlEvents();
                }
            }
        }

        /// <summary>
        /// Flips the repeat lock, applies it to all three repeat steppers and stores it in the view
        /// model as RepeatLocked.
        /// </summary>
        void OnRepeatClicked(object sender, EventArgs e)
        {
            if (null == ViewModel)
                return;

            m_repeat_btn.Locked = !m_repeat_btn.Locked;

            m_repeat_x_stepper.SetLock(m_repeat_btn.Locked);
            m_repeat_y_stepper.SetLock(m_repeat_btn.Locked);
            m_repeat_z_stepper.SetLock(m_repeat_btn.Locked);

            ViewModel.RepeatLocked = m_repeat_btn.Locked;
        }

        /// <summary>
        /// Works like OnOffsetChangedHelper, but the vector goes to RepeatOrSize. If any axis is
        /// empty, the vector sent is (0,0,0).
        /// </summary>
        void OnRepeatChangedHelper(SliderLocked from, SliderLocked to1, SliderLocked to2)
        {
            if (null == ViewModel)
                return;

            if (m_repeat_btn.Locked)
            {
                SetLockedValue(from, to1);
                SetLockedValue(from, to2);
            }

            Vector3d repeat = new Vector3d();
            if (m_repeat_x_stepper.Value1.HasValue && m_repeat_y_stepper.Value1.HasValue && m_repeat_z_stepper.Value1.HasValue)
            {
                repeat.X = m_repeat_x_stepper.Value1.Value;
                repeat.Y = m_repeat_y_stepper.Value1.Value;
                repeat.Z = m_repeat_z_stepper.Value1.Value;
            }

            ViewModel.RepeatOrSize = repeat;
        }

        /// <summary>
        /// Follows the offset handler flow, with extra handling for zero. In the WCS modes, a
        /// repeat or size of exactly 0 is replaced by 0.001 before the value is sent.
        /// </summary>
        void OnRepeat_X_Changed(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (null == ViewModel)
                return;

            ViewPortUpdate(e);

            if (e.PropertyName.CompareTo("OnChanging") == 0)
            {
                if (m_repeat_x_stepper.Decimals == 2)
                {
                    m_repeat_x_stepper.Decimals = 3;
                    if (m_repeat_x_stepper.IsLocked)
                    {
                        m_repeat_y_stepper.Decimals = 3;
                        m_repeat_z_stepper.Decimals = 3;
                    }
                }
            }

            if (e.PropertyName.CompareTo("Value1") == 0)
            {
                if (false == ViewModel.ParentIsEnvironment())
                {
                    // Covers the live path. Events are unhooked around the write, so replacing 0
                    // with 0.001 does not raise another Value1 notification into this handler
                    // before the helper runs.
                    if (ViewModel.ProjectionMode == TextureProjectionMode.WcsBox || ViewModel.ProjectionMode == TextureProjectionMode.Wcs)
                    {
                        if (m_repeat_x_stepper.Value1.HasValue && m_repeat_x_stepper.Value1.Value == 0)
                        {
                            UnRegisterControlEvents();
                            m_repeat_x_stepper.Value1 = 0.001;
                            RegisterControlEvents();
                        }
                    }

                    var temp_record = ViewModel.SetEventPriority(EventPriority.Plugin);
                    OnRepeatChangedHelper(m_repeat_x_stepper, m_repeat_y_stepper, m_repeat_z_stepper);
                    ViewModel.SetEventPriority(temp_record);
                }
                
            }

            if (e.PropertyName.Equals("OnBeginChange"))
            {

                m_repeat_undo = new NewUndoRecord(Rhino.UI.Localization.LocalizeString("Repeat changed", 1940), ViewModel);
            }

            if (e.PropertyName.Equals("OnEndChanged"))
            {
                // For environment parents, the same zero replacement is applied once, followed by
                // the single send at the end of the drag.
                if (ViewModel.ParentIsEnvironment())
                {
                    if (ViewModel.ProjectionMode == TextureProjectionMode.WcsBox || ViewModel.ProjectionMode == TextureProjectionMode.Wcs)
                    {
                        if (m_repeat_x_stepper.Value1.HasValue && m_repeat_x_stepper.Value1.Value == 0)
                        {
                            UnRegisterControlEvents();
                            m_repeat_x_stepper.Value1 = 0.001;
                            RegisterControlEvents();
                        }
                    }

                    OnRepeatChangedHelper(m_repeat_x_stepper, m_repeat_y_stepper, m_repeat_z_stepper);
                }

                // The undo record is disposed before the final zero check and the locked partner
                // update below.
                if (m_repeat_undo != null)
                    m_repeat_undo.Dispose();

                if (ViewModel.ProjectionMode == TextureProjectionMode.WcsBox || ViewModel.ProjectionMode == TextureProjectionMode.Wcs)
                {
                    if (m_repeat_x_stepper.Value1.HasValue && m_repeat_x_stepper.Value1.Value == 0)
                    {
                        // You shouldn't ever be able to have a low precision value of zero, we need at least 0.001
                        if (m_repeat_x_stepper.Decimals < 3)
                            m_repeat_x_stepper.Decimals = 3;

                        // This check runs for every parent type after the drag. With 3 decimals,
                        // 0.001 shows as 0.001 instead of rounding to 0.00.
                        UnRegisterControlEvents();
                        m_repeat_x_stepper.Value1 = 0.001;
                        RegisterControlEvents();
                    }
                }
                // At the end of a locked drag, the partners copy the source's precision and get
                // values recomputed by SetLockedValue. They are written with events unhooked and
                // range updates off, as in the offset handlers.
                if (m_repeat_x_stepper.IsLocked)
                {
                    m_repeat_y_stepper.Decimals = m_repeat_x_stepper.Decimals;
                    m_repeat_z_stepper.Decimals = m_repeat_x_stepper.Decimals;
                    var y_value = SetLockedValue(m_repeat_x_stepper, m_repeat_y_stepper);
                    var z_value = SetLockedValue(m_repeat_x_stepper, m_repeat_z_stepper);
                    m_repeat_y_stepper.CheckMinMaxRangesAndAdjust(m_repeat_y_stepper.Value1);
                    m_repeat_z_stepper.CheckMinMaxRangesAndAdjust(m_repeat_z_stepper.Value1);
                    UnRegisterControlEvents();
                    m_repeat_y_stepper.UpdateRange = false;
                    m_repeat_y_stepper.Value1 = y_value;
                    m_repeat_y_stepper.UpdateRange = true;
                    m_repeat_z_stepper.UpdateRange = false;
                    m_repeat_z_stepper.Value1 = z_value;
                    m_repeat_z_stepper.UpdateRange = true;
                    RegisterControlEvents();
                }
            }
        }

        /// <summary>
        /// Same flow as OnRepeat_X_Changed, with Y as the source and X and Z as the partners,
        /// including the 0.001 replacement in the WCS modes.
        /// </summary>
        void OnRepeat_Y_Changed(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (null == ViewModel)
                return;

            ViewPortUpdate(e);

            if (e.PropertyName.CompareTo("OnChanging") == 0)
            {
                if (m_repeat_y_stepper.Decimals == 2)
                {
                    m_repeat_y_stepper.Decimals = 3;
                    if (m_repeat_y_stepper.IsLocked)
                    {
                        m_repeat_x_stepper.Decimals = 3;
                        m_repeat_z_stepper.Decimals = 3;
                    }
                }
            }

            if (e.PropertyName.CompareTo("Value1") == 0)
            {
                if (false == ViewModel.ParentIsEnvironment())
                {
                    if (ViewModel.ProjectionMode == TextureProjectionMode.WcsBox || ViewModel.ProjectionMode == TextureProjectionMode.Wcs)
                    {
                        if (m_repeat_y_stepper.Value1.HasValue && m_repeat_y_stepper.Value1.Value == 0)
                        {
                            UnRegisterControlEvents();
                            m_repeat_y_stepper.Value1 = 0.001;
                            RegisterControlEvents();
                        }
                    }

                    var temp_record = ViewModel.SetEventPriority(EventPriority.Plugin);
                    OnRepeatChangedHelper(m_repeat_y_stepper, m_repeat_x_stepper, m_repeat_z_stepper);
                    ViewModel.SetEventPriority(temp_record);
                }
            }

            if (e.PropertyName.Equals("OnBeginChange"))
            {

                m_repeat_undo = new NewUndoRecord(Rhino.UI.Localization.LocalizeString("Repeat changed", 1941), ViewModel);
            }

            if (e.PropertyName.Equals("OnEndChanged"))
            {
                if (ViewModel.ParentIsEnvironment())
                {
                    if (ViewModel.ProjectionMode == TextureProjectionMode.WcsBox || ViewModel.ProjectionMode == TextureProjectionMode.Wcs)
                    {
                        if (m_repeat_y_stepper.Value1.HasValue && m_repeat_y_stepper.Value1.Value == 0)
                        {
                            UnRegisterControlEvents();
                            m_repeat_y_stepper.Value1 = 0.001;
                            RegisterControlEvents();
                        }
                    }

                    OnRepeatChangedHelper(m_repeat_y_stepper, m_repeat_x_stepper, m_repeat_z_stepper);
                }

                if (m_repeat_undo != null)
                    m_repeat_undo.Dispose();

                if (ViewModel.ProjectionMode == TextureProjectionMode.WcsBox || ViewModel.ProjectionMode == TextureProjectionMode.Wcs)
                {
                    if (m_repeat_y_stepper.Value1.HasValue && m_repeat_y_stepper.Value1.Value == 0)
                    {
                        // You shouldn't ever be able to have a low precision value of zero, we need at least 0.001
                        if (m_repeat_y_stepper.Decimals < 3)
                            m_repeat_y_stepper.Decimals = 3;

                        UnRegisterControlEvents();
                        m_repeat_y_stepper.Value1 = 0.001;
                        RegisterControlEvents();
                    }
                }
                if (m_repeat_y_stepper.IsLocked)
                {
                    m_repeat_x_stepper.Decimals = m_repeat_y_stepper.Decimals;
                    m_repeat_z_stepper.Decimals = m_repeat_y_stepper.Decimals;
                    var x_value = SetLockedValue(m_repeat_y_stepper, m_repeat_x_stepper);
                    var z_value = SetLockedValue(m_repeat_y_stepper, m_repeat_z_stepper);
                    m_repeat_x_stepper.CheckMinMaxRangesAndAdjust(m_repeat_x_stepper.Value1);
                    m_repeat_z_stepper.CheckMinMaxRangesAndAdjust(m_repeat_z_stepper.Value1);
                    UnRegisterControlEvents();
                    m_repeat_x_stepper.UpdateRange = false;
                    m_repeat_x_stepper.Value1 = x_value;
                    m_repeat_x_stepper.UpdateRange = true;
                    m_repeat_z_stepper.UpdateRange = false;
                    m_repeat_z_stepper.Value1 = z_value;
                    m_repeat_z_stepper.UpdateRange = true;
                    RegisterControlEvents();
                }
                
                
            }
        }

        /// <summary>
        /// Same flow as OnRepeat_X_Changed, with Z as the source and X and Y as the partners,
        /// including the 0.001 replacement in the WCS modes.
        /// </summary>
        void OnRepeat_Z_Changed(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (null == ViewModel)
                return;

            ViewPortUpdate(e);

            if (e.PropertyName.CompareTo("OnChanging") == 0)
            {
                if (m_repeat_z_stepper.Decimals == 2)
                {
                    m_repeat_z_stepper.Decimals = 3;
                    if (m_repeat_z_stepper.IsLocked)
                    {
                        m_repeat_x_stepper.Decimals = 3;
                        m_repeat_y_stepper.Decimals = 3;
                    }
                }
            }

            if (e.PropertyName.CompareTo("Value1") == 0)
            {
                if (false == ViewModel.ParentIsEnvironment())
                {
                    if (ViewModel.ProjectionMode == TextureProjectionMode.WcsBox || ViewModel.ProjectionMode == TextureProjectionMode.Wcs)
                    {
                        if (m_repeat_z_stepper.Value1.HasValue && m_repeat_z_stepper.Value1.Value == 0)
                        {
                            UnRegisterControlEvents();
                            m_repeat_z_stepper.Value1 = 0.001;
                            RegisterControlEvents();
                        }
                    }

                    var temp_record = ViewModel.SetEventPriority(EventPriority.Plugin);
                    OnRepeatChangedHelper(m_repeat_z_stepper, m_repeat_x_stepper, m_repeat_y_stepper);
                    ViewModel.SetEventPriority(temp_record);
                }
            }

            if (e.PropertyName.Equals("OnBeginChange"))
            {

                m_repeat_undo = new NewUndoRecord(Rhino.UI.Localization.LocalizeString("Repeat changed", 1942), ViewModel);
            }

            if (e.PropertyName.Equals("OnEndChanged"))
            {

                if (ViewModel.ParentIsEnvironment())
                {
                    if (ViewModel.ProjectionMode == TextureProjectionMode.WcsBox || ViewModel.ProjectionMode == TextureProjectionMode.Wcs)
                    {
                        if (m_repeat_z_stepper.Value1.HasValue && m_repeat_z_stepper.Value1.Value == 0)
                        {
                            UnRegisterControlEvents();
                            m_repeat_z_stepper.Value1 = 0.001;
                            RegisterControlEvents();
                        }
                    }

                    OnRepeatChangedHelper(m_repeat_z_stepper, m_repeat_x_stepper, m_repeat_y_stepper);
                }

                if (m_repeat_undo != null)
                    m_repeat_undo.Dispose();

                if (ViewModel.ProjectionMode == TextureProjectionMode.WcsBox || ViewModel.ProjectionMode == TextureProjectionMode.Wcs)
                {
                    if (m_repeat_z_stepper.Value1.HasValue && m_repeat_z_stepper.Value1.Value == 0)
                    {
                        // You shouldn't ever be able to have a low precision value of zero, we need at least 0.001
                        if (m_repeat_z_stepper.Decimals < 3)
                            m_repeat_z_stepper.Decimals = 3;

                        UnRegisterControlEvents();
                        m_repeat_z_stepper.Value1 = 0.001;
                        RegisterControlEvents();
                    }
                }

                if (m_repeat_z_stepper.IsLocked)
                {
                    m_repeat_x_stepper.Decimals = m_repeat_z_stepper.Decimals;
                    m_repeat_y_stepper.Decimals = m_repeat_z_stepper.Decimals;
                    var x_value = SetLockedValue(m_repeat_z_stepper, m_repeat_x_stepper);
                    var y_value = SetLockedValue(m_repeat_z_stepper, m_repeat_y_stepper);
                    m_repeat_x_stepper.CheckMinMaxRangesAndAdjust(m_repeat_x_stepper.Value1);
                    m_repeat_y_stepper.CheckMinMaxRangesAndAdjust(m_repeat_y_stepper.Value1);
                    UnRegisterControlEvents();
                    m_repeat_x_stepper.UpdateRange = false;
                    m_repeat_x_stepper.Value1 = x_value;
                    m_repeat_x_stepper.UpdateRange = true;
                    m_repeat_y_stepper.UpdateRange = false;
                    m_repeat_y_stepper.Value1 = y_value;
                    m_repeat_y_stepper.UpdateRange = true;
                    RegisterControlEvents();
                }
            
            }
        }
        
        /// <summary>
        /// Reads all three dials, so changing one axis still sends the current angles of the other
        /// two.
        /// </summary>
        void OnRotationChangedHelper()
        {
            if (null == ViewModel)
                return;

            Vector3d rotation = new Vector3d();
            rotation.X = m_rotation_x_dial.Angle;
            rotation.Y = m_rotation_y_dial.Angle;
            rotation.Z = m_rotation_z_dial.Angle;

            ViewModel.Rotation = rotation;
        }

        /// <summary>
        /// Angle changes during a drag are ignored. Only EndDrag sends the rotation, so the view
        /// model gets one update for each drag.
        /// </summary>
        void OnRotation_X_Changed(object sender, AngleChangedEvent e)
        {
            if (e.Type == AngleChangedType.EndDrag)
            {
                OnRotationChangedHelper();
            }
        }

        void OnRotation_Y_Changed(object sender, AngleChangedEvent e)
        {
            if (e.Type == AngleChangedType.EndDrag)
            {
                OnRotationChangedHelper();
            }
        }

        void OnRotation_Z_Changed(object sender, AngleChangedEvent e)
        {
            if (e.Type == AngleChangedType.EndDrag)
            {
                OnRotationChangedHelper();
            }
        }

        /// <summary>
        /// The cast truncates, but the stepper allows only whole numbers from 1, so for example 2.0
        /// becomes 2.
        /// </summary>
        void OnMappingChannelChanged(object sender, EventArgs e)
        {
            if (null == ViewModel)
                return;

            ViewModel.MappingChannel = (int)m_mapping_channel_stepper.Value;
        }

        /// <summary>
        /// Sends the toggle's state after the click. SetPreviewLocalMapping rewrites it with events
        /// unhooked when the view model changes.
        /// </summary>
        void OnPreviewLocalMappingChanged(object sender, EventArgs e)
        {
            if (null == ViewModel)
                return;

            ViewModel.PreviewLocalMapping = m_preview_local_mapping_btn.Selected;
        }

        void OnPreviewIn3DChanged(object sender, EventArgs e)
        {
            if (null == ViewModel)
                return;

            ViewModel.PreviewIn3D = m_preview_in_3d_btn.Selected;
        }

        /// <summary>
        /// Maps dropdown index 0, 1 or 2 to MappingChannel, Wcs or WcsBox. Any other index, such as
        /// -1, leaves the mode unchanged. DisplayData then refreshes every control, because the
        /// labels, the channel stepper's visibility and the zero handling for repeat all depend on
        /// the mode.
        /// </summary>
        void OnProjectionChanged(object sender, EventArgs e)
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();

            int selcted_item = m_projection_dd.SelectedIndex;
            if (selcted_item == 0)
            {
                ViewModel.ProjectionMode = TextureProjectionMode.MappingChannel;
            }
            else if (selcted_item == 1)
            {
                ViewModel.ProjectionMode = TextureProjectionMode.Wcs;
            }
            else if (selcted_item == 2)
            {
                ViewModel.ProjectionMode = TextureProjectionMode.WcsBox;
            }

            RegisterControlEvents();
            DisplayData();
        }
        
        /// <summary>
        /// Works out a partner's new value from the source and both lock-time values, writes it
        /// into the partner with range updates off, and returns it. For example, with the source
        /// locked at 4 and now at 6, and the partner locked at 2, the partner becomes 6/4*2 = 3.
        /// </summary>
        double SetLockedValue(SliderLocked from, SliderLocked to)
        {
            UnRegisterControlEvents();

            double locked_value = to.LockedValue;
            double value = 0.0;
            if (from.Value1.HasValue)
                value = from.Value1.Value;
            // The proportional path needs a non-zero partner lock value. A partner locked at 0
            // would stay at 0 under any ratio, so that case uses the difference path below.
            if (0.0 != locked_value && from.Value1.HasValue)
            {
                var from_locked_value = from.LockedValue;

                // For example, with the partner locked at 2 and the source locked at 0 and now at
                // 0.5, the partner becomes 2 + 0.5 - 0 = 2.5, because a ratio against zero cannot
                // be taken.
                if (Math.Abs(from_locked_value) < 1.0e-12)
                {
                    // Could be 1e-16 or zero.
                    // In this case, we need to use the ratio from the locked value to the current value
                    value = to.LockedValue + from.Value1.Value - from.LockedValue;
                }
                else
                {
                    // To be clear, even though LockedValue1 might have changed, the ratio won't since we are dragging and haven't updated it yet.
                    value = (from.Value1.Value / from_locked_value) * locked_value;
                }
            }
            else
            {
                // Here the partner started at zero (or the source has no value), so it takes only
                // the source's change since locking. For example, a source locked at 1 and now at
                // 1.5 gives the partner 0.5. A source with no value leaves the partner at 0.
                if (from.Value1.HasValue)
                    value = from.Value1.Value - from.LockedValue;
            }
            // Writes the value with UpdateRange off, so the partner's slider range is not changed
            // by this write.
            to.UpdateRange = false;
            to.Value1 = value;
            var ret = value;
            to.UpdateRange = true;

            RegisterControlEvents();

            return ret;
        }
        
        /// <summary>
        /// No-op. The varies states here come from null view-model values, not from this switch.
        /// </summary>
        public override void CanVaries(bool can)
        {

        }

        /// <summary>
        /// Lets the view model refresh its values before SetHidden decides visibility. When the
        /// section is shown, SetHidden has already run UpdateControls, so the controls are filled
        /// twice.
        /// </summary>
        public override void DisplayData()
        {
            if (null == ViewModel)
                return;

            ViewModel.DisplayData();

            SetHidden();

            UpdateControls();
        }

        /// <summary>
        /// Every setter reads the view model directly, so the order affects only when controls
        /// change. EnableDisableControls runs last and leaves the events hooked.
        /// </summary>
        void UpdateControls()
        {

            SetProjectionMode();
            SetOffsetX();
            SetOffsetY();
            SetOffsetZ();
            SetOffsetLocked();
            SetRepeatX();
            SetRepeatY();
            SetRepeatZ();
            SetRepeatLocked();
            SetRotationX();
            SetRotationY();
            SetRotationZ();
            SetMappingChannel();
            SetPreviewLocalMapping();
            SetPreviewIn3D();
            EnableDisableControls();
        }

        /// <summary>
        /// When the section is hidden, the events are unhooked and nothing is refreshed. When it is
        /// shown, the events are hooked again and every control is reloaded from freshly displayed
        /// data.
        /// </summary>
        public override void SetHidden()
        {
            if (null == ViewModel)
                return;

            // Refreshes the state before it is read, so m_hidden reflects the current selection.
            ViewModel.CheckMappingSectionState();
            m_hidden = ViewModel.MappingSectionState;

            if (m_hidden)
            {
                UnRegisterControlEvents();
                return;
            }

            RegisterControlEvents();

            ViewModel.DisplayData();

            UpdateControls();

        }

        /// <summary>
        /// A missing Offset means the selection has mixed values. The stepper is then left empty,
        /// which also empties the vector OnOffsetChangedHelper would send.
        /// </summary>
        void SetOffsetX()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();

            if (ViewModel.Offset.HasValue)
            {
                Rhino.Geometry.Vector3d offset = ViewModel.Offset.Value;
                m_offset_x_stepper.Value1 = offset.X;
            }
            else
            {
                m_offset_x_stepper.Value1 = null;
            }

            RegisterControlEvents();
        }

        void SetOffsetY()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();

            if (ViewModel.Offset.HasValue)
            {
                Rhino.Geometry.Vector3d offset = ViewModel.Offset.Value;
                m_offset_y_stepper.Value1 = offset.Y;
            }

            else
            {
                m_offset_y_stepper.Value1 = null;
            }

            RegisterControlEvents();
        }

        void SetOffsetZ()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();

            if (ViewModel.Offset.HasValue)
            {
                Rhino.Geometry.Vector3d offset = ViewModel.Offset.Value;
                m_offset_z_stepper.Value1 = offset.Z;
            }

            else
            {
                m_offset_z_stepper.Value1 = null;
            }

            RegisterControlEvents();
        }
        /// <summary>
        /// When OffsetLocked has no value, the button and steppers keep their current lock state.
        /// When it has a value, all four are set to it together.
        /// </summary>
        void SetOffsetLocked()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();

            if (ViewModel.OffsetLocked.HasValue)
            {
                m_offset_btn.Locked = ViewModel.OffsetLocked.Value;

                m_offset_x_stepper.SetLock(ViewModel.OffsetLocked.Value);
                m_offset_y_stepper.SetLock(ViewModel.OffsetLocked.Value);
                m_offset_z_stepper.SetLock(ViewModel.OffsetLocked.Value);
            }
            RegisterControlEvents();
        }

        /// <summary>
        /// When RepeatOrSize has no value, the X stepper is emptied. The Y and Z setters behave the
        /// same way.
        /// </summary>
        void SetRepeatX()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();

            
            
            if (ViewModel.RepeatOrSize.HasValue)
            {
                Rhino.Geometry.Vector3d repeat = ViewModel.RepeatOrSize.Value;
                m_repeat_x_stepper.Value1 = repeat.X;
            }
            else
            {
                m_repeat_x_stepper.Value1 = null;
            }
            

            RegisterControlEvents();
        }

        void SetRepeatY()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();

           
            
            if (ViewModel.RepeatOrSize.HasValue)
            {
                Rhino.Geometry.Vector3d repeat = ViewModel.RepeatOrSize.Value;
                m_repeat_y_stepper.Value1 = repeat.Y;
            }

            else
            {
                m_repeat_y_stepper.Value1 = null;
            }
            

            RegisterControlEvents();
        }

        void SetRepeatZ()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();

            
            
            if (ViewModel.RepeatOrSize.HasValue)
            {
                Rhino.Geometry.Vector3d repeat = ViewModel.RepeatOrSize.Value;
                m_repeat_z_stepper.Value1 = repeat.Z;
            }

            else
            {
                m_repeat_z_stepper.Value1 = null;
            }
            

            RegisterControlEvents();
        }

        /// <summary>
        /// Works like SetOffsetLocked for the repeat group. A missing value leaves the lock state
        /// unchanged.
        /// </summary>
        void SetRepeatLocked()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();

            if (ViewModel.RepeatLocked.HasValue)
            {
                m_repeat_btn.Locked = ViewModel.RepeatLocked.Value;

                m_repeat_x_stepper.SetLock(ViewModel.RepeatLocked.Value);
                m_repeat_y_stepper.SetLock(ViewModel.RepeatLocked.Value);
                m_repeat_z_stepper.SetLock(ViewModel.RepeatLocked.Value);
            }
            RegisterControlEvents();
        }

        /// <summary>
        /// The angle is narrowed to float for the dial. A missing Rotation resets the dial to 0
        /// instead of showing a varies state.
        /// </summary>
        void SetRotationX()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();

            if (ViewModel.Rotation.HasValue)
            {
                Rhino.Geometry.Vector3d rotation = ViewModel.Rotation.Value;
                m_rotation_x_dial.Angle = (float)rotation.X;
            }

            else
            {
                m_rotation_x_dial.Angle = 0.0f;
            }

            RegisterControlEvents();
        }

        void SetRotationY()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();

            if (ViewModel.Rotation.HasValue)
            {
                Rhino.Geometry.Vector3d rotation = ViewModel.Rotation.Value;
                m_rotation_y_dial.Angle = (float)rotation.Y;
            }

            else
            {
                m_rotation_y_dial.Angle = 0.0f;
            }

            RegisterControlEvents();
        }

        void SetRotationZ()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();

            if (ViewModel.Rotation.HasValue)
            {
                Rhino.Geometry.Vector3d rotation = ViewModel.Rotation.Value;
                m_rotation_z_dial.Angle = (float)rotation.Z;
            }

            else
            {
                m_rotation_z_dial.Angle = 0.0f;
            }

            RegisterControlEvents();
        }

        /// <summary>
        /// A missing channel shows the Varies text over the stepper but keeps its previous number.
        /// That number is sent back only if the user changes the value.
        /// </summary>
        void SetMappingChannel()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();

            if (ViewModel.MappingChannel.HasValue)
            {
                m_mapping_channel_stepper.IsAlternateTextVisible = false;
                m_mapping_channel_stepper.Value = (double)ViewModel.MappingChannel.Value;
            }
            else
            {
                m_mapping_channel_stepper.IsAlternateTextVisible = true;
            }

            RegisterControlEvents();
        }

        /// <summary>
        /// Maps the mode back to dropdown index 1, 2 or 0. A mode outside these three leaves the
        /// selection as it was, and a null mode clears the selection with -1.
        /// </summary>
        void SetProjectionMode()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();

            if (ViewModel.ProjectionMode != null)
            {
                TextureProjectionMode mode = (TextureProjectionMode)ViewModel.ProjectionMode;

                if (mode == TextureProjectionMode.Wcs)
                {
                    m_projection_dd.SelectedIndex = 1;
                }
                else if (mode == TextureProjectionMode.WcsBox)
                {
                    m_projection_dd.SelectedIndex = 2;
                }
                else if (mode == TextureProjectionMode.MappingChannel)
                {
                    m_projection_dd.SelectedIndex = 0;
                }
            }
            else
            {
                m_projection_dd.SelectedIndex = -1;
            }

            RegisterControlEvents();
        }
        
        /// <summary>
        /// Like SetPreviewLocalMapping: with no single value, the varies icon and tooltip are shown
        /// and Selected is left as it was.
        /// </summary>
        void SetPreviewIn3D()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();

            if (ViewModel.PreviewIn3D.HasValue)
            {
                m_preview_in_3d_btn.Selected = ViewModel.PreviewIn3D.Value;
                m_preview_in_3d_btn.Image = m_preview_in_3d_img;
                m_preview_in_3d_btn.ToolTip = Rhino.UI.Localization.LocalizeString("Preview in 3D", 523);
            }
            else
            {
                m_preview_in_3d_btn.Image = m_preview_in_3d_varies_img;
                m_preview_in_3d_btn.ToolTip = Rhino.UI.Localization.LocalizeString("Preview in 3D (varies)", 1814);
            }

            RegisterControlEvents();
        }
        
        public override void EnableDisableControls()
        {
            // Enable mapping channels only when it is really used by mapping
            // or in custom mode.
            // Otherwise, hide it.

            if (null == ViewModel)
                return;

            // Label text and visibility change only when ProjectionMode has a value. The enable
            // states below are set even when it has none.
            UnRegisterControlEvents();

            if (ViewModel.ProjectionMode.HasValue)
            {
                TextureProjectionMode mode = ViewModel.ProjectionMode.Value;
                // IsSubTexture defaults to false when it has no value, so mixed selections in a
                // WCS mode get the X/Y/Z labels.
                bool is_tex = false;
                if(ViewModel.IsSubTexture.HasValue)
                    is_tex = ViewModel.IsSubTexture.Value;
                if (mode == TextureProjectionMode.MappingChannel)
                {
                    m_x_label.Text = Rhino.UI.Localization.LocalizeString("U", 539);
                    m_y_label.Text = Rhino.UI.Localization.LocalizeString("V", 540);
                    m_z_label.Text = Rhino.UI.Localization.LocalizeString("W", 541);
                    m_repeat_label.Text = Rhino.UI.Localization.LocalizeString("Repeat", 542);
                    m_rotation_x_label.Text = Rhino.UI.Localization.LocalizeString("Rotation U", 525);
                    m_rotation_y_label.Text = Rhino.UI.Localization.LocalizeString("Rotation V", 526);
                    m_rotation_z_label.Text = Rhino.UI.Localization.LocalizeString("Rotation W", 527);
                    m_mapping_channel_stepper.Visible = true;

                }
                else if (!is_tex && (mode == TextureProjectionMode.Wcs || mode == TextureProjectionMode.WcsBox))
                {
                    m_x_label.Text = Rhino.UI.Localization.LocalizeString("X", 543);
                    m_y_label.Text = Rhino.UI.Localization.LocalizeString("Y", 544);
                    m_z_label.Text = Rhino.UI.Localization.LocalizeString("Z", 545);
                    m_repeat_label.Text = Rhino.UI.Localization.LocalizeString("Size", 546);
                    m_rotation_x_label.Text = Rhino.UI.Localization.LocalizeString("Rotation X", 528);
                    m_rotation_y_label.Text = Rhino.UI.Localization.LocalizeString("Rotation Y", 529);
                    m_rotation_z_label.Text = Rhino.UI.Localization.LocalizeString("Rotation Z", 530);
                    m_mapping_channel_stepper.Visible = false;
                }
                else
                {
                    m_x_label.Text = Rhino.UI.Localization.LocalizeString("U", 539);
                    m_y_label.Text = Rhino.UI.Localization.LocalizeString("V", 540);
                    m_z_label.Text = Rhino.UI.Localization.LocalizeString("W", 541);
                    m_repeat_label.Text = Rhino.UI.Localization.LocalizeString("Repeat", 542);
                    m_rotation_x_label.Text = Rhino.UI.Localization.LocalizeString("Rotation U", 531);
                    m_rotation_y_label.Text = Rhino.UI.Localization.LocalizeString("Rotation V", 532);
                    m_rotation_z_label.Text = Rhino.UI.Localization.LocalizeString("Rotation W", 534);
                    m_mapping_channel_stepper.Visible = true;
                }
            }

            // Walks every content in the selection. parent_is_tex becomes true as soon as any
            // texture's direct parent is itself a texture. An empty selection leaves it false, and
            // everything is enabled.
            var col = ViewModel.RenderContentCollectionReader;

            var it = col.Iterator();
            var bm = it.First();
            bool on_all = bm != null;
            bool on_custom_all = on_all;
            bool in_visible_all = on_all;
            bool parent_is_tex = false;
            while (bm != null)
            {
                RenderTexture tex = bm as RenderTexture;
                if (tex != null)
                {
                    on_custom_all = on_custom_all && (ViewModel.ProjectionMode == TextureProjectionMode.WcsBox || ViewModel.ProjectionMode == TextureProjectionMode.Wcs);
                    in_visible_all = in_visible_all && IsInVisibleSlot(tex);

                    on_all = on_all && (tex.TopLevelParent as RenderMaterial != null);
                    parent_is_tex = parent_is_tex || (tex.Parent as RenderTexture != null);
                }

                bm = it.Next();
            }

            // The iterator is disposed after the walk ends, which happens when Next returns null.
            if (it != null)
                it.Dispose();

            // When any selected texture sits under another texture, the projection dropdown, both
            // preview toggles and the channel stepper are disabled together.
            if (parent_is_tex)
                m_projection_dd.Enabled = false;
            else
                m_projection_dd.Enabled = true;

            m_preview_in_3d_btn.Enabled = !parent_is_tex;

            m_preview_local_mapping_btn.Enabled = !parent_is_tex;

            m_mapping_channel_stepper.Enabled = !parent_is_tex;

            RegisterControlEvents();
        }

        /// <summary>
        /// Returns true only when the texture's direct parent is a material and its child slot name
        /// matches that material's diffuse, transparency or bump slot. A texture under anything
        /// else returns false.
        /// </summary>
        private bool IsInVisibleSlot(RenderTexture texture)
        {
            RenderMaterial mat = texture.Parent as RenderMaterial;
            if (mat != null)
            {
                string slot = texture.ChildSlotName;
                if (slot.Equals(mat.TextureChildSlotName(RenderMaterial.StandardChildSlots.Diffuse)))
                    return true;
                else if (slot.Equals(mat.TextureChildSlotName(RenderMaterial.StandardChildSlots.Transparency)))
                    return true;
                else if (slot.Equals(mat.TextureChildSlotName(RenderMaterial.StandardChildSlots.Bump)))
                    return true;
            }

            return false;
        }
        #endregion

    }
}
