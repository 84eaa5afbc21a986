/*
 * Builds an Eto panel for editing the 2D texture mapping of the render contents a view model
 * holds, and keeps it in step with that view model in both directions. The editable values are
 * projection mode, U/V offset, repeat or size, Z rotation, mapping channel, environment mapping
 * mode and two toggles. User edits flow from control event handlers into view-model properties,
 * while view-model property notifications flow through ViewModelChanged into per-control Set
 * methods. Those Set methods wrap their writes in UnRegisterControlEvents and
 * RegisterControlEvents so a refresh is not echoed back as a user edit. Locked U/V slider pairs
 * are kept in proportion by SetLockedValue, and the rotation and channel area switches between a
 * side-by-side and a stacked arrangement as the width crosses 240 pixels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;

using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;

using Eto.Drawing;
using Eto.Forms;

using RDK.Controls;

namespace RDK.RenderContent
{
    /// <summary>
    /// Mapping section whose controls are created and laid out once in the constructor; the view
    /// model it reads and writes is the one identified by ViewModelId. The fields below hold the
    /// controls so that handlers and Set methods can reach them after layout.
    /// </summary>
    [Guid("B97556EE-B9EA-4EA5-B670-44AD894ED69B")]
    class RdkMapping2DSection : Mapping2DSection
    {
        /// <summary>
        /// Backing value of the Hidden property. It starts true and is replaced only by SetHidden
        /// from the view model's MappingSectionState, so the section reports hidden until a view
        /// model has been consulted.
        /// </summary>
        bool m_hidden;

        /// <summary>
        /// The two items of m_buttons1. Because the segmented button uses multiple selection, each
        /// item toggles on its own, and their Selected values map to the separate Repeat and
        /// PreviewLocalMapping view-model properties.
        /// </summary>
        ButtonSegmentedItem m_radio_button_repeat;
        ButtonSegmentedItem m_radio_button_preview_local_mapping;
        SegmentedButton m_buttons1;
        
        /// <summary>
        /// Wraps the projection drop-down with 2 pixels of bottom padding. Both rotation/channel
        /// arrangements place this panel, not the drop-down itself, at the top of their right-hand
        /// column.
        /// </summary>
        Panel m_dropdown_panel;
        /// <summary>
        /// Lock buttons and slider pairs for offset and repeat. While a lock is on, editing one
        /// slider of a pair rescales its partner through SetLockedValue.
        /// </summary>
        TwoLockButton m_offset_btn;
        SliderLocked m_offset_x_stepper;
        SliderLocked m_offset_y_stepper;
        TwoLockButton m_repeat_btn;
        SliderLocked m_repeat_x_stepper;
        SliderLocked m_repeat_y_stepper;
        RotationDial m_rotation_z_dial;
        /// <summary>
        /// Visible only for the MappingChannel projection. It holds whole-number channel indices
        /// starting at 1.
        /// </summary>
        NumericUpDownWithUnitParsingLocked m_mapping_channel_stepper;
        
        // labels
        Label m_rotation_label;
        Label m_offset_label;
        Label m_repeat_label;
        Label m_x_label;
        Label m_y_label;

        /// <summary>
        /// Visible only for the EnvironmentMap projection. Its item keys are enum member names, so
        /// SetEnvironmentMappingMode can select by key and OnEnvironmentMappingModeChanged can
        /// parse the key back.
        /// </summary>
        DropDown m_environment_mapping_mode_dd;

        /// <summary>
        /// Left padding in pixels applied to the rotation caption's panel in the side-by-side
        /// arrangement.
        /// </summary>
        int label_padding = 24;
        /// <summary>
        /// Records which rotation/channel arrangement m_rotation_channel_panel holds: true for side
        /// by side, false for stacked. It starts true because InitializeLayout builds the
        /// side-by-side one, and SetRotationMappingTable rebuilds only when the width calls for the
        /// other arrangement.
        /// </summary>
        bool big_layout = true;
        /// <summary>
        /// Edge length in pixels of the icons for the segmented buttons. It is set to 16 in
        /// InitializeComponents before the icons are fetched.
        /// </summary>
        int m_seg_button_size;

        /// <summary>
        /// Kept as fields because OnSizeChanged resizes both to 40% of the section width after
        /// layout.
        /// </summary>
        TableLayout m_offset_main_table;
        TableLayout m_offset_label_with_button_table;

        /// <summary>
        /// Item order is a contract. Indices 0 to 4 are mapped to projection modes by the switch in
        /// OnProjectionModeChanged and mapped back by SetProjectionMode, so reordering the items
        /// requires updating both.
        /// </summary>
        DropDown m_projection_dd;

        /// <summary>
        /// Normal and "varies" icons for the two toggle items. SetRepeat and SetPreviewLocalMapping
        /// swap between them depending on whether the view model has one value or a mixed one.
        /// </summary>
        Image m_preview_local_mapping_img;
        Image m_preview_local_mapping_varies_img;
        Image m_repeat_img;
        Image m_repeat_varies_img;
        
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Zero sizes skip the resize. Example: a section 300 pixels wide gives both offset
            // tables a width of (int)(0.4 * 300) = 120 and keeps the side-by-side rotation
            // arrangement, since 300 > 240.
            if (Width > 0 && Height > 0)
            {
                m_offset_main_table.Width = (int)(0.4f * Width);
                m_offset_label_with_button_table.Width = (int)(0.4f * Width);
                SetRotationMappingTable();
            }
        }

        /// <summary>
        /// Chooses one of two arrangements for the rotation dial and the projection/channel column,
        /// based on Width. Above 240 pixels the dial and column sit side by side with a stretching
        /// empty cell between them; at 240 or less they are stacked. Thanks to big_layout each
        /// branch runs only when the width crosses the threshold, so repeated resizes on one side
        /// of it do nothing. Both branches create new caption and table objects and replace
        /// m_rotation_channel_panel.Content as a whole.
        /// </summary>
        void SetRotationMappingTable()
        {
            TableLayout mapping_layout = null;
            if (Width > 240)
            {
                if (!big_layout)
                {
                    // The side-by-side arrangement puts a freshly created caption inside
                    // rotation_label_panel, whose left padding is reset to label_padding.
                    m_rotation_label = RhinoLayout.NewLabelSeparator(Rhino.UI.Localization.LocalizeString("Rotation", 470), WrapMode.None);
                    rotation_label_panel.Padding = new Padding(label_padding, 0, 0, 0);
                    rotation_label_panel.Content = m_rotation_label;
                    m_radio_button_table = new TableLayout
                    {
                        Spacing = new Size(5, 0),
                        Rows =
                                {
                                    new TableRow(m_dropdown_panel),
                                    new TableRow(m_environment_mapping_mode_dd),
                                    new TableRow(m_mapping_channel_stepper),
                                    new TableRow{ ScaleHeight = true},
                                    new TableRow(m_bottom_table)
                                }
                    };

                    m_rotation_inner_table = new TableLayout
                    {
                        Padding = new Padding(5, 0, 0, 0),
                        Spacing = new Size(0, 0),
                        Rows =
                                {

                                    new TableRow(rotation_label_panel,null),
                                    new TableRow(m_rotation_z_dial,null)
                                }
                    };

                    mapping_layout = new TableLayout()
                    {
                        Rows =
                                {
                                    new TableRow( new TableCell(m_rotation_inner_table),new TableCell(null, true), new TableCell(m_radio_button_table))
                                }
                    };

                    // A single assignment of the panel's content swaps the whole arrangement; the
                    // offset and repeat area above it is not touched.
                    m_rotation_channel_panel.Content = mapping_layout;
                    big_layout = true;
                }
            }
            else
            {
                if (big_layout)
                {
                    // The stacked arrangement uses a centered caption placed directly in the
                    // table, without the padded panel, and puts the dial table above the
                    // projection/channel column in two rows.
                    m_rotation_label = RhinoLayout.NewLabelSeparator(Rhino.UI.Localization.LocalizeString("Rotation", 470), WrapMode.None);
                    m_rotation_label.TextAlignment = TextAlignment.Center;
                    m_radio_button_table = new TableLayout
                    {
                        Spacing = new Size(5, 0),
                        Rows =
                                {
                                    new TableRow(m_dropdown_panel),
                                    new TableRow(m_environment_mapping_mode_dd),
                                    new TableRow(m_mapping_channel_stepper),
                                    new TableRow{ ScaleHeight = true},
                                    new TableRow(m_bottom_table)
                                }
                    };

                    m_rotation_inner_table = new TableLayout
                    {
                        Padding = new Padding(5, 0, 0, 0),
                        Spacing = new Size(0, 0),
                        Rows =
                                {

                                    new TableRow(m_rotation_label),
                                    new TableRow(m_rotation_z_dial)
                                }
                    };

                    mapping_layout = new TableLayout()
                    {
                        Rows =
                                {
                                    new TableRow( new TableCell(m_rotation_inner_table) ),
                                    new TableRow( new TableCell(m_radio_button_table) )
                                }
                    };

                    m_rotation_channel_panel.Content = mapping_layout;
                    big_layout = false;
                }
            }
        }

        /// <summary>
        /// Creates the controls and the images they show. It must run before InitializeLayout,
        /// which places these objects into tables.
        /// </summary>
        private void InitializeComponents()
        {
            m_seg_button_size = 16;
            // Each icon is requested as an m_seg_button_size square, so 16 by 16 pixels here.
            m_repeat_img = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_TextureMappingRepeatNewSvg, new Size(m_seg_button_size, m_seg_button_size));
            m_repeat_varies_img = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_TextureMappingRepeatNewVariesSvg, new Size(m_seg_button_size, m_seg_button_size));
            m_preview_local_mapping_img = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_TextureMappingPreviewLocalMappingNewSvg, new Size(m_seg_button_size, m_seg_button_size));
            m_preview_local_mapping_varies_img = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_TextureMappingPreviewLocalMappingNewVariesSvg, new Size(m_seg_button_size, m_seg_button_size));

            m_radio_button_repeat = new ButtonSegmentedItem { ToolTip = Rhino.UI.Localization.LocalizeString("Repeat", 473), Image = m_repeat_img };
            m_radio_button_preview_local_mapping = new ButtonSegmentedItem { ToolTip = Rhino.UI.Localization.LocalizeString("Preview local mapping", 480), Image = m_preview_local_mapping_img };
            
            // Multiple selection lets both toggle items be on at the same time.
            m_buttons1 = new SegmentedButton { Style = "nofocusnoborder", SelectionMode = SegmentedSelectionMode.Multiple };
            m_buttons1.Items.Add(m_radio_button_repeat);
            m_buttons1.Items.Add(m_radio_button_preview_local_mapping);


            m_projection_dd = new DropDown();
            m_projection_dd.Items.Add(Rhino.UI.Localization.LocalizeString("Environment map", 463), "0");
            m_projection_dd.Items.Add(Rhino.UI.Localization.LocalizeString("Screen", 464), "0");
            m_projection_dd.Items.Add(Rhino.UI.Localization.LocalizeString("WCS/OCS", 465), "0");
            m_projection_dd.Items.Add(Rhino.UI.Localization.LocalizeString("WCS/OCS (box style)", 466), "0");
            m_projection_dd.Items.Add(Rhino.UI.Localization.LocalizeString("Mapping Channel", 467), "0");
            // The padding panel is created once here and reused by every layout rebuild in
            // SetRotationMappingTable.
            m_dropdown_panel = new Panel();
            m_dropdown_panel.Padding = new Padding(0, 0, 0, 2);
            m_dropdown_panel.Content = m_projection_dd;

            // The U, V and Repeat captions set here are only initial texts. EnableDisableControls
            // rewrites them for each projection mode, for example to X, Y and Size for top-level
            // WCS projections.
            m_offset_label = RhinoLayout.NewLabelSeparator(Rhino.UI.Localization.LocalizeString("Offset", 468), WrapMode.None);
            m_repeat_label = RhinoLayout.NewLabelSeparator(Rhino.UI.Localization.LocalizeString("Repeat", 469), WrapMode.None);
            m_rotation_label = RhinoLayout.NewLabelSeparator(Rhino.UI.Localization.LocalizeString("Rotation", 470), WrapMode.None);
            m_x_label = RhinoLayout.NewLabelSeparator(Rhino.UI.Localization.LocalizeString("U", 471), WrapMode.None);
            m_y_label = RhinoLayout.NewLabelSeparator(Rhino.UI.Localization.LocalizeString("V", 472), WrapMode.None);

            m_offset_btn = new TwoLockButton();
            // Offset sliders span -1 to 1 and show two decimals. The OnChanging branch of the
            // handlers raises this to three during a drag.
            m_offset_x_stepper = new SliderLocked(this, false);
            m_offset_x_stepper.SetMinMax(-1.0, 1.0);
            m_offset_x_stepper.AllowValuesToCrossRange = true;
            m_offset_x_stepper.NewUIStyle = true;
            m_offset_x_stepper.Decimals = 2;
            m_offset_y_stepper = new SliderLocked(this, false);
            m_offset_y_stepper.SetMinMax(-1.0, 1.0);
            m_offset_y_stepper.AllowValuesToCrossRange = true;
            m_offset_y_stepper.NewUIStyle = true;
            m_offset_y_stepper.Decimals = 2;

            m_repeat_btn = new TwoLockButton();
            // Repeat sliders span 0 to 10. Zero lies inside this range, so the repeat handlers
            // replace 0 with 0.001 themselves when the projection is Wcs or WcsBox.
            m_repeat_x_stepper = new SliderLocked(this, false);
            m_repeat_x_stepper.SetMinMax(0.0, 10.0);
            m_repeat_x_stepper.AllowValuesToCrossRange = true;
            m_repeat_x_stepper.NewUIStyle = true;
            m_repeat_x_stepper.Decimals = 2;
            m_repeat_y_stepper = new SliderLocked(this, false);
            m_repeat_y_stepper.SetMinMax(0.0, 10.0);
            m_repeat_y_stepper.AllowValuesToCrossRange = true;
            m_repeat_y_stepper.NewUIStyle = true;
            m_repeat_y_stepper.Decimals = 2;

            m_rotation_z_dial = new RotationDial();
            m_rotation_z_dial.DrawValue = true;
            
            // The stepper commits on lost focus and takes whole numbers from 1 upward in steps of
            // 1. It can show the localized "Varies" text in place of a number, which
            // SetMappingChannel turns on when the view model has no single channel.
            m_mapping_channel_stepper = new NumericUpDownWithUnitParsingLocked() { HideAlternateTextWhenValueChanges = true, Increment = 1, DecimalPlaces = 0, MinValue = 1, AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 478), Width = 60, ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.LostFocus, TextAlignment = TextAlignment.Left, EscKeyDeletesValue = false };

            m_environment_mapping_mode_dd = new DropDown();
            // Each item's key is the enum member's name from ToString, for example "Spherical".
            // SetEnvironmentMappingMode assigns the same form to SelectedKey.
            m_environment_mapping_mode_dd.Items.Add(Rhino.UI.Localization.LocalizeString("Automatic", 481), TextureEnvironmentMappingMode.Automatic.ToString());
            m_environment_mapping_mode_dd.Items.Add(Rhino.UI.Localization.LocalizeString("Spherical", 482), TextureEnvironmentMappingMode.Spherical.ToString());
            m_environment_mapping_mode_dd.Items.Add(Rhino.UI.Localization.LocalizeString("Environment map", 483), TextureEnvironmentMappingMode.EnvironmentMap.ToString());
            m_environment_mapping_mode_dd.Items.Add(Rhino.UI.Localization.LocalizeString("Box", 484), TextureEnvironmentMappingMode.Box.ToString());
            m_environment_mapping_mode_dd.Items.Add(Rhino.UI.Localization.LocalizeString("Light probe", 485), TextureEnvironmentMappingMode.LightProbe.ToString());
            m_environment_mapping_mode_dd.Items.Add(Rhino.UI.Localization.LocalizeString("Cube", 486), TextureEnvironmentMappingMode.Cube.ToString());
            m_environment_mapping_mode_dd.Items.Add(Rhino.UI.Localization.LocalizeString("Vertical cross cube", 487), TextureEnvironmentMappingMode.VerticalCrossCube.ToString());
            m_environment_mapping_mode_dd.Items.Add(Rhino.UI.Localization.LocalizeString("Horizontal cross cube", 488), TextureEnvironmentMappingMode.HorizontalCrossCube.ToString());
            m_environment_mapping_mode_dd.Items.Add(Rhino.UI.Localization.LocalizeString("Hemispherical", 489), TextureEnvironmentMappingMode.Hemispherical.ToString());
        }

        /// <summary>
        /// Layout pieces that SetRotationMappingTable reads or replaces after construction, so they
        /// are fields rather than locals of InitializeLayout.
        /// </summary>
        TableLayout m_bottom_table;
        Panel m_rotation_channel_panel;
        TableLayout m_rotation_inner_table;
        TableLayout m_radio_button_table;
        Panel rotation_label_panel;

        /// <summary>
        /// Assembles the section in three stacked parts. First a header row with the repeat and
        /// offset lock buttons and captions, then a row with the U/V captions, the repeat slider
        /// pair and the offset slider pair, then the rotation/channel panel. The result becomes
        /// Content, which SectionHeight measures.
        /// </summary>
        private void InitializeLayout()
        {
            int vert_offset = 10;
            // The caption column gets a top padding of 10 pixels, or 17 on macOS, and 20 pixels
            // between its two captions, placing them beside the slider rows.
            if (Rhino.Runtime.HostUtils.RunningOnOSX)
            {
                vert_offset = 17;
            }

            var mapping_room_buttons_table_layout = new TableLayout
            {
                Padding = new Padding(0, vert_offset, 0, 0),
                Spacing = new Size(0, 20),
                Rows =
                {
                    new TableRow(m_x_label),
                    new TableRow(m_y_label),
                    null
                }
            };

            // The offset and repeat slider pairs each use 6 pixels of top padding and 3 pixels
            // between rows, so the two columns keep the same vertical rhythm.
            var mapping_offset_label_table_layout = new TableLayout
            {
                Padding = new Padding(0, 6, 0, 0),
                Spacing = new Size(0, 3),
                Rows =
                {
                    new TableRow(m_offset_x_stepper),
                    new TableRow(m_offset_y_stepper)
                }
            };
            
           rotation_label_panel = new Panel();
            rotation_label_panel.Padding = new Padding(label_padding, 0, 0, 0);
            rotation_label_panel.Content = m_rotation_label;

            m_rotation_inner_table = new TableLayout
            {
                Padding = new Padding(5, 0, 0, 0),
                Spacing = new Size(0, 0),
                Rows =
                {

                    new TableRow(rotation_label_panel,null),
                    new TableRow(m_rotation_z_dial,null)
                }
            };

            var mapping_repeats_table_layout = new TableLayout
            {
                Padding = new Padding(0, 6, 0, 0),
                Spacing = new Size(0, 3),
                Rows =
                {
                    new TableRow(m_repeat_x_stepper),
                    new TableRow(m_repeat_y_stepper)
                }
            };

            // The toggle buttons sit in their own table at the foot of the right-hand column. The
            // ScaleHeight row above it in m_radio_button_table takes up spare height, so this
            // table stays at the bottom.
            m_bottom_table = new TableLayout
            {
                Padding = new Padding(0, 2, 0, 0),
                Spacing = new Size(5, 5),
                Rows =
                {
                        new TableRow(m_buttons1, null),
                    null
                }
            };

            m_radio_button_table = new TableLayout
            {
                Spacing = new Size(5, 0),
                Rows =
                {
                    new TableRow(m_dropdown_panel),
                    new TableRow(m_environment_mapping_mode_dd),
                    new TableRow(m_mapping_channel_stepper),
                    new TableRow{ ScaleHeight = true},
                    new TableRow(m_bottom_table)
                }
            };

            var mapping_offset_table_layout = new TableLayout
            {
                Spacing = new Size(5, 0),

                Rows =
                {
                    new TableRow( new TableCell(mapping_offset_label_table_layout,true)),
                    null
                }
            };

            m_offset_main_table = new TableLayout
            {
                Spacing = new Size(5, 0),
                Rows =
                {
                    mapping_offset_table_layout,
                    null
                }
            };

            var mapping_repeats_main_table_layout = new TableLayout
            {
                Spacing = new Size(5, 0),
                Rows =
                {
                    new TableRow( new TableCell(mapping_repeats_table_layout,true)),
                    null
                }
            };

            var mapping_repeats_outer_table_layout = new TableLayout
            {
                Spacing = new Size(5, 0),
                Rows =
                {
                    mapping_repeats_main_table_layout,
                    null
                }
            };

            m_offset_label_with_button_table = new TableLayout
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(m_offset_btn,m_offset_label,null),
                }
            };


            var repeats_label_table_layout = new TableLayout
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(m_repeat_btn,m_repeat_label,null),
                }
            };

            // The repeat header cell scales and the offset header cell does not. This matches the
            // row below, where the repeat sliders scale and the offset table gets its width from
            // OnSizeChanged.
            var mapping_label_buttons_layout = new TableLayout
            {
                Padding = new Padding(0, 0, 0, 2),
                Rows =
                {
                    new TableRow(new TableCell(repeats_label_table_layout,true), new TableCell(m_offset_label_with_button_table)),
                }
            };

            // One row holding the caption column, the scaling repeat sliders and the fixed-width
            // offset table side by side.
            var mapping_layout = new TableLayout
            {
                Spacing = new Size(5, 0),
                Rows =
                {
                    new TableRow( new TableCell(mapping_room_buttons_table_layout,false),  new TableCell(mapping_repeats_outer_table_layout,true), new TableCell(m_offset_main_table,false)),
                    null,
                }
            };

            var mapping_main_layout = new TableLayout
            {
                Spacing = new Size(5, 0),
                Rows =
                {
                    new TableRow( mapping_label_buttons_layout) ,
                    new TableRow( mapping_layout) ,
                    null
                }
            };

            // The initial side-by-side arrangement. It matches what SetRotationMappingTable builds
            // for widths above 240 and the starting value true of big_layout.
            var rotation_channel_layout = new TableLayout()
            {
                Rows =
                {
                    new TableRow( new TableCell(m_rotation_inner_table),new TableCell(null, true), new TableCell(m_radio_button_table))
                }
            };

            // The panel is the swap point: SetRotationMappingTable replaces its Content instead of
            // editing the outer table.
            m_rotation_channel_panel = new Panel();
            m_rotation_channel_panel.Content = rotation_channel_layout;

            var m_table = new TableLayout()
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow( mapping_main_layout) ,
                    new TableRow(m_rotation_channel_panel),
                        null,
                }
            };

            Content = m_table;
        }



        /// <summary>
        /// Controls are built, then placed, then the load and unload events are hooked, and the
        /// section starts out hidden. Control change events are not hooked here.
        /// </summary>
        public RdkMapping2DSection()
        {
            m_hidden = true;
            InitializeComponents();
            InitializeLayout();

            LoadComplete += OnLoadComplete;
            UnLoad += OnUnLoad;
        }

        public override Guid ViewModelId
        {
            get { return typeof(RdkMapping2DViewModel).GUID; }
        }

        public override LocalizeStringPair Caption
        {
            get { return new LocalizeStringPair("Mapping", Rhino.UI.Localization.LocalizeString("Mapping", 462)); }
        }

        public override int SectionHeight
        {
            // Measured from the laid-out content plus the base class padding on top and bottom, so
            // the height follows whichever rotation arrangement is current.
            get { return Content.Height + 2 * m_table_padding_int_value; }
        }

        public override bool Hidden
        {
            get { return m_hidden; }
        }

        InternalRdkViewModel.NewUndoRecord m_offset_undo;
        InternalRdkViewModel.NewUndoRecord m_repeat_undo;

        private void OnLoadComplete(object sender, EventArgs e)
        {
        }

        private void OnUnLoad(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// m_control_hook keeps this method and UnRegisterControlEvents from attaching or detaching
        /// the handlers twice. The flag is a bool, not a count, so a Register call nested inside an
        /// outer Unregister/Register pair reattaches the handlers before the outer pair ends.
        /// </summary>
        public override void RegisterControlEvents()
        {
            if (!m_control_hook)
            {
                m_projection_dd.SelectedIndexChanged += OnProjectionModeChanged;
                m_offset_btn.Click += OnOffsetClicked;
                m_offset_x_stepper.PropertyChanged += OnOffset_X_Changed;
                m_offset_y_stepper.PropertyChanged += OnOffset_Y_Changed;
                m_repeat_btn.Click += OnRepeatClicked;
                m_repeat_x_stepper.PropertyChanged += OnRepeat_X_Changed;
                m_repeat_y_stepper.PropertyChanged += OnRepeat_Y_Changed;
                m_rotation_z_dial.AngleChanged += OnRotation_Z_dial_Changed;
                m_mapping_channel_stepper.ValueChanged +=OnMappingChannelChanged;
                m_radio_button_repeat.Click += OnRepeatChanged;
                m_radio_button_preview_local_mapping.Click += OnPreviewLocalMappingChanged;
                m_environment_mapping_mode_dd.SelectedIndexChanged += OnEnvironmentMappingModeChanged;
                m_control_hook = true;
            }
        }

        public override void UnRegisterControlEvents()
        {
            if (m_control_hook)
            {
                m_projection_dd.SelectedIndexChanged -= OnProjectionModeChanged;
                m_offset_btn.Click -= OnOffsetClicked;
                m_offset_x_stepper.PropertyChanged -= OnOffset_X_Changed;
                m_offset_y_stepper.PropertyChanged -= OnOffset_Y_Changed;
                m_repeat_btn.Click -= OnRepeatClicked;
                m_repeat_x_stepper.PropertyChanged -= OnRepeat_X_Changed;
                m_repeat_y_stepper.PropertyChanged -= OnRepeat_Y_Changed;
                m_rotation_z_dial.AngleChanged -= OnRotation_Z_dial_Changed;
                m_mapping_channel_stepper.ValueChanged -= OnMappingChannelChanged;
                m_radio_button_repeat.Click -= OnRepeatChanged;
                m_radio_button_preview_local_mapping.Click -= OnPreviewLocalMappingChanged;
                m_environment_mapping_mode_dd.SelectedIndexChanged -= OnEnvironmentMappingModeChanged;
                m_control_hook = false;
            }
        }

        /// <summary>
        /// Maps the drop-down index to a projection mode and pushes it to the view model. It then
        /// refreshes the controls through DisplayData and reapplies the per-mode captions and
        /// visibility. An index outside 0 to 4, such as -1 with no selection, leaves mode at its
        /// MappingChannel default.
        /// </summary>
        private void OnProjectionModeChanged(object sender, EventArgs e)
        {
            if (null == ViewModel)
                return;

            var mode = TextureProjectionMode.MappingChannel;
            UnRegisterControlEvents();

            var index = m_projection_dd.SelectedIndex;

            switch (index)
            {
                case 0: mode = TextureProjectionMode.EnvironmentMap;
                    break;
                case 1: mode = TextureProjectionMode.Screen;
                    break;
                case 2: mode = TextureProjectionMode.Wcs;
                    break;
                case 3: mode = TextureProjectionMode.WcsBox;
                    break;
                case 4: mode = TextureProjectionMode.MappingChannel;
                    break;
            }

            RegisterControlEvents();

            ViewModel.ProjectionMode = mode;
            DisplayData();
            EnableDisableControls(mode);
        }

        /// <summary>
        /// Flips the lock state and applies it to both sliders and to the view model, in that
        /// order.
        /// </summary>
        void OnOffsetClicked(object sender, EventArgs e)
        {
            if (null == ViewModel)
                return;

            m_offset_btn.Locked = !m_offset_btn.Locked;

            m_offset_x_stepper.SetLock(m_offset_btn.Locked);
            m_offset_y_stepper.SetLock(m_offset_btn.Locked);
            ViewModel.OffsetLocked = m_offset_btn.Locked;
        }

        /// <summary>
        /// Builds the offset vector the view model receives from both sliders. When the pair is
        /// locked, the partner is rescaled first, so the values read below already reflect the
        /// link. A slider without a value contributes 0, and Z is always 0. Example: X at 0.25 and
        /// Y empty give (0.25, 0, 0).
        /// </summary>
        void OnOffsetChangedHelper(SliderLocked from, SliderLocked to)
        {
            if (null == ViewModel)
                return;

            if (m_offset_btn.Locked)
            {
                SetLockedValue(from, to);
            }

            var new_value = new Vector3d();

            if (m_offset_x_stepper.Value1.HasValue)
            {
                new_value.X = m_offset_x_stepper.Value1.Value;
            }

            if (m_offset_y_stepper.Value1.HasValue)
            {
                new_value.Y = m_offset_y_stepper.Value1.Value;
            }

            ViewModel.Offset = new_value;
        }

        /// <summary>
        /// Dispatches on the property name the slider raises. Value1 pushes the offset live, except
        /// under an environment parent, where only OnEndChanged pushes it. OnBeginChange opens an
        /// undo record and OnEndChanged disposes it, so a whole drag forms one undo step. On
        /// OnEndChanged with the pair locked, the Y slider copies X's decimals and its linked
        /// value.
        /// </summary>
        void OnOffset_X_Changed(object sender, PropertyChangedEventArgs e)
        {
            if (null == ViewModel)
                return;

            // We need to update if the value changes by small values, value1 is prohibited for now since
            // it doesn't trigger when the value really changes by a small amount
            ViewPortUpdate(e);

            // When the user drags we want to increase the decimal places, so we see the values change,
            // it goes back to the defined decimals if they let go. Only when we are changing, so it doesn't affect the textbox.
            if (e.PropertyName.CompareTo("OnChanging") == 0)
            {
                // Only a setting of exactly 2 is widened to 3, and any other setting is left as it
                // is. A locked partner is widened along with it, so both show the same precision.
                if (m_offset_x_stepper.Decimals == 2)
                {
                    m_offset_x_stepper.Decimals = 3;
                    if (m_offset_x_stepper.IsLocked)
                        m_offset_y_stepper.Decimals = 3;
                }
            }
            if ((e.PropertyName.CompareTo("Value1") == 0) && !ViewModel.ParentIsEnvironment())
            {
                // SetEventPriority returns the previous priority, and that value is restored right
                // after the push. The LocalToContentChange level therefore applies only to this
                // live update.
                var old_priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.LocalToContentChange);
                OnOffsetChangedHelper(m_offset_x_stepper, m_offset_y_stepper);
                ViewModel.SetEventPriority(old_priority);
            }
            if (e.PropertyName.Equals("OnBeginChange"))
            {
                m_offset_undo = new InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Offset changed", 509), ViewModel);
            }
            if (e.PropertyName.Equals("OnEndChanged"))
            {
                // Under an environment parent the Value1 branch above is skipped, so this is where
                // the drag's final offset reaches the view model.
                if (ViewModel.ParentIsEnvironment())
                {
                    OnOffsetChangedHelper(m_offset_x_stepper, m_offset_y_stepper);
                }

                if (null != m_offset_undo)
                {
                    m_offset_undo.Dispose();
                }

                if (m_offset_x_stepper.IsLocked)
                {
                    // When the user drags we want to increase the decimal places, so we see the values change,
                    // it goes back to the defined decimals if they let go. Only when we are changing, so it doesn't affect the textbox.
                    m_offset_y_stepper.Decimals = m_offset_x_stepper.Decimals;
                    // The partner is range-checked against its current value and then given
                    // locked_value again. UpdateRange is off and the handlers are detached for
                    // this write, so it does not start another update cycle.
                    var locked_value = SetLockedValue(m_offset_x_stepper, m_offset_y_stepper);
                    m_offset_y_stepper.CheckMinMaxRangesAndAdjust(m_offset_y_stepper.Value1);
                    UnRegisterControlEvents();
                    m_offset_y_stepper.UpdateRange = false;
                    m_offset_y_stepper.Value1 = locked_value;
                    m_offset_y_stepper.UpdateRange = true;
                    RegisterControlEvents();
                }
            }
        }

        /// <summary>
        /// Mirror of OnOffset_X_Changed with the roles swapped: Y is the edited slider, and X is
        /// the partner that follows when the pair is locked.
        /// </summary>
        void OnOffset_Y_Changed(object sender, PropertyChangedEventArgs e)
        {
            if (null == ViewModel)
                return;

            // We need to update if the value changes by small values, value1 is prohibited for now since
            // it doesn't trigger when the value really changes by a small amount
            ViewPortUpdate(e);

            // When the user drags we want to increase the decimal places, so we see the values change,
            // it goes back to the defined decimals if they let go. Only when we are changing, so it doesn't affect the textbox.
            if (e.PropertyName.CompareTo("OnChanging") == 0)
            {
                if (m_offset_y_stepper.Decimals == 2)
                {
                    m_offset_y_stepper.Decimals = 3;
                    if (m_offset_y_stepper.IsLocked)
                        m_offset_x_stepper.Decimals = 3;
                }
            }

            if ((e.PropertyName.CompareTo("Value1") == 0) && !ViewModel.ParentIsEnvironment())
            {
                var old_priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.LocalToContentChange);
                OnOffsetChangedHelper(m_offset_y_stepper, m_offset_x_stepper);
                ViewModel.SetEventPriority(old_priority);
            }
            if (e.PropertyName.Equals("OnBeginChange"))
            {
                m_offset_undo = new InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Offset changed", 551), ViewModel);
            }

            if (e.PropertyName.Equals("OnEndChanged"))
            {
                if (ViewModel.ParentIsEnvironment())
                {
                    OnOffsetChangedHelper(m_offset_y_stepper, m_offset_x_stepper);
                }

                if (null != m_offset_undo)
                    m_offset_undo.Dispose();

                if (m_offset_y_stepper.IsLocked)
                {
                    // When the user drags we want to increase the decimal places, so we see the values change,
                    // it goes back to the defined decimals if they let go. Only when we are changing, so it doesn't affect the textbox.
                    m_offset_x_stepper.Decimals = m_offset_y_stepper.Decimals;
                    var locked_value = SetLockedValue(m_offset_y_stepper, m_offset_x_stepper);
                    m_offset_x_stepper.CheckMinMaxRangesAndAdjust(m_offset_x_stepper.Value1);
                    UnRegisterControlEvents();
                    m_offset_x_stepper.UpdateRange = false;
                    m_offset_x_stepper.Value1 = locked_value;
                    m_offset_x_stepper.UpdateRange = true;
                    RegisterControlEvents();
                }
            }
        }

        /// <summary>
        /// Same toggle as OnOffsetClicked, applied to the repeat pair and the view model's
        /// RepeatLocked.
        /// </summary>
        void OnRepeatClicked(object sender, EventArgs e)
        {
            if (null == ViewModel)
                return;

            m_repeat_btn.Locked = !m_repeat_btn.Locked;

            m_repeat_x_stepper.SetLock(m_repeat_btn.Locked);
            m_repeat_y_stepper.SetLock(m_repeat_btn.Locked);
            ViewModel.RepeatLocked = m_repeat_btn.Locked;
        }

        /// <summary>
        /// Follows the offset helper's pattern, but the vector goes to RepeatOrSize, which the
        /// section captions as Size for top-level WCS projections. Example: with the pair locked at
        /// 2 and 4 and X dragged to 3, Y is first set to 6, giving (3, 6, 0).
        /// </summary>
        void OnRepeatChangedHelper(SliderLocked from, SliderLocked to)
        {
            if (null == ViewModel)
                return;

            if (m_repeat_btn.Locked)
            {
                SetLockedValue(from, to);
            }

            var new_value = new Vector3d();

            if (m_repeat_x_stepper.Value1.HasValue)
            {
                new_value.X = m_repeat_x_stepper.Value1.Value;
            }

            if (m_repeat_y_stepper.Value1.HasValue)
            {
                new_value.Y = m_repeat_y_stepper.Value1.Value;
            }

            ViewModel.RepeatOrSize = new_value;
        }

        /// <summary>
        /// Follows the offset X handler's event flow with one addition: for Wcs and WcsBox
        /// projections a value of exactly 0 is replaced by 0.001 before it is pushed. Unlike the
        /// offset handler, begin and end events are examined only when the property name is not
        /// Value1.
        /// </summary>
        void OnRepeat_X_Changed(object sender, PropertyChangedEventArgs e)
        {
            if (null == ViewModel)
                return;

            // We need to update if the value changes by small values, value1 is prohibited for now since
            // it doesn't trigger when the value really changes by a small amount
            ViewPortUpdate(e);

            // When the user drags we want to increase the decimal places, so we see the values change,
            // it goes back to the defined decimals if they let go. Only when we are changing, so it doesn't affect the textbox.
            if (e.PropertyName.CompareTo("OnChanging") == 0)
            {
                if (m_repeat_x_stepper.Decimals == 2)
                {
                    m_repeat_x_stepper.Decimals = 3;
                    if (m_repeat_x_stepper.IsLocked)
                        m_repeat_y_stepper.Decimals = 3;
                }
            }
            if (e.PropertyName.CompareTo("Value1") == 0) // value1 is not firing when slider changed a small amount OnChanged..
            {
                if (!ViewModel.ParentIsEnvironment())
                {
                    var old_priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.LocalToContentChange);
                    // A null projection mode counts as the enum's default value through
                    // GetValueOrDefault. The 0.001 substitution runs with the handlers detached,
                    // so writing it does not re-enter this method.
                    if (ViewModel.ProjectionMode.GetValueOrDefault() == TextureProjectionMode.Wcs || ViewModel.ProjectionMode.GetValueOrDefault() == TextureProjectionMode.WcsBox)
                    {
                        if (m_repeat_x_stepper.Value1.HasValue)
                        {
                            if (m_repeat_x_stepper.Value1.Value == 0.0d)
                            {
                                UnRegisterControlEvents();
                                m_repeat_x_stepper.Value1 = 0.001;
                                RegisterControlEvents();
                            }
                        }
                    }
                    OnRepeatChangedHelper(m_repeat_x_stepper, m_repeat_y_stepper);
                    ViewModel.SetEventPriority(old_priority);
                }
            }
            else
            {
                if (e.PropertyName.Equals("OnBeginChange"))
                {
                    m_repeat_undo = new InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Repeat changed", 553), ViewModel);
                }
                else if (e.PropertyName.Equals("OnEndChanged"))
                {
                    if (ViewModel.ParentIsEnvironment())
                    {
                        // Same zero substitution on the environment-parent path, where the value
                        // is pushed only once the drag ends.
                        if (ViewModel.ProjectionMode.GetValueOrDefault() == TextureProjectionMode.Wcs || ViewModel.ProjectionMode.GetValueOrDefault() == TextureProjectionMode.WcsBox)
                        {
                            if (m_repeat_x_stepper.Value1.HasValue)
                            {
                                if (m_repeat_x_stepper.Value1.Value == 0.0d)
                                {
                                    UnRegisterControlEvents();
                                    m_repeat_x_stepper.Value1 = 0.001;
                                    RegisterControlEvents();
                                }
                            }
                        }
                        OnRepeatChangedHelper(m_repeat_x_stepper, m_repeat_y_stepper);
                    }
                    if (null != m_repeat_undo)
                    {
                        m_repeat_undo.Dispose();
                    }
                    // After the undo record closes, a zero is replaced again with 0.001, and the
                    // decimals are raised to at least 3, since with 2 decimals 0.001 would display
                    // as 0.00.
                    if (ViewModel.ProjectionMode.GetValueOrDefault() == TextureProjectionMode.Wcs || ViewModel.ProjectionMode.GetValueOrDefault() == TextureProjectionMode.WcsBox)
                    {
                        if (m_repeat_x_stepper.Value1.HasValue)
                        {
                            if (m_repeat_x_stepper.Value1.Value == 0.0d)
                            {
                                if (m_repeat_x_stepper.Decimals < 3)
                                    m_repeat_x_stepper.Decimals = 3;
                                UnRegisterControlEvents();
                                m_repeat_x_stepper.Value1 = 0.001;
                                RegisterControlEvents();
                            }
                        }
                    }
                    // With the pair locked, Y takes X's decimals and its scaled value. The same
                    // detach-and-rewrite sequence as the offset handlers keeps this write from
                    // feeding back.
                    if (m_repeat_x_stepper.IsLocked)
                    {
                        // When the user drags we want to increase the decimal places, so we see the values change,
                        // it goes back to the defined decimals if they let go. Only when we are changing, so it doesn't affect the textbox.
                        m_repeat_y_stepper.Decimals = m_repeat_x_stepper.Decimals;
                        var locked_value = SetLockedValue(m_repeat_x_stepper, m_repeat_y_stepper);
                        m_repeat_y_stepper.CheckMinMaxRangesAndAdjust(m_repeat_y_stepper.Value1);
                        UnRegisterControlEvents();
                        m_repeat_y_stepper.UpdateRange = false;
                        m_repeat_y_stepper.Value1 = locked_value;
                        m_repeat_y_stepper.UpdateRange = true;
                        RegisterControlEvents();
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of OnRepeat_X_Changed for the Y slider, with X as the partner. Here the event
        /// priority is set after the zero substitution, while the X handler sets it before; both
        /// restore it after pushing.
        /// </summary>
        void OnRepeat_Y_Changed(object sender, PropertyChangedEventArgs e)
        {
            if (null == ViewModel)
                return;

            // We need to update if the value changes by small values, value1 is prohibited for now since
            // it doesn't trigger when the value really changes by a small amount
            ViewPortUpdate(e);

            // When the user drags we want to increase the decimal places, so we see the values change,
            // it goes back to the defined decimals if they let go. Only when we are changing, so it doesn't affect the textbox.
            if (e.PropertyName.CompareTo("OnChanging") == 0)
            {
                if (m_repeat_y_stepper.Decimals == 2)
                {
                    m_repeat_y_stepper.Decimals = 3;
                    if (m_repeat_y_stepper.IsLocked)
                        m_repeat_x_stepper.Decimals = 3;
                }
            }
            if ((e.PropertyName.CompareTo("Value1") == 0))
            {
                if (!ViewModel.ParentIsEnvironment())
                {
                    if (ViewModel.ProjectionMode.GetValueOrDefault() == TextureProjectionMode.Wcs || ViewModel.ProjectionMode.GetValueOrDefault() == TextureProjectionMode.WcsBox)
                    {
                        if (m_repeat_y_stepper.Value1.HasValue)
                        {
                            if (m_repeat_y_stepper.Value1.Value == 0.0d)
                            {
                                UnRegisterControlEvents();
                                m_repeat_y_stepper.Value1 = 0.001;
                                RegisterControlEvents();
                            }
                        }
                    }
                    var old_priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.LocalToContentChange);
                    OnRepeatChangedHelper(m_repeat_y_stepper, m_repeat_x_stepper);
                    ViewModel.SetEventPriority(old_priority);
                }
            }
            else
            {
                if (e.PropertyName.Equals("OnBeginChange"))
                {
                    m_repeat_undo = new InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Repeat changed", 1936), ViewModel);
                }

                if (e.PropertyName.Equals("OnEndChanged"))
                {
                    if (ViewModel.ParentIsEnvironment())
                    {
                        if (ViewModel.ProjectionMode.GetValueOrDefault() == TextureProjectionMode.Wcs || ViewModel.ProjectionMode.GetValueOrDefault() == TextureProjectionMode.WcsBox)
                        {
                            if (m_repeat_y_stepper.Value1.HasValue)
                            {
                                if (m_repeat_y_stepper.Value1.Value == 0.0d)
                                {
                                    UnRegisterControlEvents();
                                    m_repeat_y_stepper.Value1 = 0.001;
                                    RegisterControlEvents();
                                }
                            }
                        }
                        OnRepeatChangedHelper(m_repeat_y_stepper, m_repeat_x_stepper);
                    }

                    // As in the other three drag handlers, the record is disposed only if a begin
                    // event created it.
                    if (null != m_repeat_undo)
                        m_repeat_undo.Dispose();
                    if (ViewModel.ProjectionMode.GetValueOrDefault() == TextureProjectionMode.Wcs || ViewModel.ProjectionMode.GetValueOrDefault() == TextureProjectionMode.WcsBox)
                    {
                        if (m_repeat_y_stepper.Value1.HasValue)
                        {
                            if (m_repeat_y_stepper.Value1.Value == 0.0d)
                            {
                                if (m_repeat_y_stepper.Decimals < 3)
                                    m_repeat_y_stepper.Decimals = 3;
                                UnRegisterControlEvents();
                                m_repeat_y_stepper.Value1 = 0.001;
                                RegisterControlEvents();
                            }
                        }
                    }
                    if (m_repeat_y_stepper.IsLocked)
                    {
                        // When the user drags we want to increase the decimal places, so we see the values change,
                        // it goes back to the defined decimals if they let go. Only when we are changing, so it doesn't affect the textbox.
                        m_repeat_x_stepper.Decimals = m_repeat_y_stepper.Decimals;
                        var locked_value = SetLockedValue(m_repeat_y_stepper, m_repeat_x_stepper);
                        m_repeat_x_stepper.CheckMinMaxRangesAndAdjust(m_repeat_x_stepper.Value1);
                        UnRegisterControlEvents();
                        m_repeat_x_stepper.UpdateRange = false;
                        m_repeat_x_stepper.Value1 = locked_value;
                        m_repeat_x_stepper.UpdateRange = true;
                        RegisterControlEvents();
                    }
                }
            }
        }

        /// <summary>
        /// Only the angle from the Ended event is committed, so intermediate angles during a drag
        /// leave the view model unchanged. X and Y of the rotation vector are always 0, and Z takes
        /// the dial angle.
        /// </summary>
        void OnRotation_Z_dial_Changed(object sender, AngleChangedEvent e)
        {
            if (null == ViewModel)
                return;

            var new_value = new Vector3d { Z = m_rotation_z_dial.Angle };

            if (e.Type == AngleChangedType.Ended)
            {
                // Assign the final value once the changes stopped.
                ViewModel.Rotation = new_value;
            }
        }

        void OnMappingChannelChanged(object sender, EventArgs e)
        {
            if (null == ViewModel)
                return;

            // The stepper's Value is cast to int, which truncates any fractional part toward zero.
            ViewModel.MappingChannel = (int)m_mapping_channel_stepper.Value;
        }

        /// <summary>
        /// Each toggle item's Selected state is written directly to its view-model flag on click.
        /// </summary>
        void OnRepeatChanged(object sender, EventArgs e)
        {
            if (null == ViewModel)
                return;

            ViewModel.Repeat = m_radio_button_repeat.Selected;
        }
        void OnPreviewLocalMappingChanged(object sender, EventArgs e)
        {
            if (null == ViewModel)
                return;

            ViewModel.PreviewLocalMapping = m_radio_button_preview_local_mapping.Selected;
        }

        /// <summary>
        /// Turns the selected key back into an enum member by comparing it with each member's name.
        /// A key that matches none keeps Automatic, and no selection returns without touching the
        /// view model.
        /// </summary>
        void OnEnvironmentMappingModeChanged(object sender, EventArgs e)
        {
            if (null == ViewModel)
                return;

            if (null == m_environment_mapping_mode_dd.SelectedKey)
                return;

            var selected_option = m_environment_mapping_mode_dd.SelectedKey;
            
            var mode = TextureEnvironmentMappingMode.Automatic;
            if (TextureEnvironmentMappingMode.Spherical.ToString().Equals(selected_option))
            {
                mode = TextureEnvironmentMappingMode.Spherical;
            }
            if (TextureEnvironmentMappingMode.EnvironmentMap.ToString().Equals(selected_option))
            {
                mode = TextureEnvironmentMappingMode.EnvironmentMap;
            }
            if (TextureEnvironmentMappingMode.Box.ToString().Equals(selected_option))
            {
                mode = TextureEnvironmentMappingMode.Box;
            }
            
            if (TextureEnvironmentMappingMode.LightProbe.ToString().Equals(selected_option))
            {
                mode = TextureEnvironmentMappingMode.LightProbe;
            }
            
            if (TextureEnvironmentMappingMode.Cube.ToString().Equals(selected_option))
            {
                mode = TextureEnvironmentMappingMode.Cube;
            }
            if (TextureEnvironmentMappingMode.VerticalCrossCube.ToString().Equals(selected_option))
            {
                mode = TextureEnvironmentMappingMode.VerticalCrossCube;
            }
            if (TextureEnvironmentMappingMode.HorizontalCrossCube.ToString().Equals(selected_option))
            {
                mode = TextureEnvironmentMappingMode.HorizontalCrossCube;
            }
            if (TextureEnvironmentMappingMode.Hemispherical.ToString().Equals(selected_option))
            {
                mode = TextureEnvironmentMappingMode.Hemispherical;
            }

            ViewModel.EnvironmentMappingMode = mode;
        }


        /// <summary>
        /// Called when the ViewModel has been registered
        /// </summary>
        public override void OnViewModelActivated(object sender, EventArgs e)
        {
            base.OnViewModelActivated(sender, e);
        }

        /// <summary>
        /// for a locked combined UV textbox, scale the from value to produce to value with the same proportions
        /// </summary>
        /// <param name="from">Midified value</param>
        /// <param name="to">Value to change</param>
        double SetLockedValue(SliderLocked from, SliderLocked to)
        {
            // We unregister the controls here because otherwise changing the one value would change both.
            UnRegisterControlEvents();
            // Here locked_value is the partner's LockedValue and from_locked_value is the
            // edited slider's LockedValue. The partner is scaled so the pair keeps the ratio it
            // had at lock time. Example: locked at 2 and 4, dragging the first slider to 3 gives 3
            // / 2 * 4 = 6.
            var locked_value = to.LockedValue;
            // Stays 0.0 when the edited slider has no value. In that case the partner is left as
            // it was and 0.0 is returned.
            double new_value = 0.0;
            if (from.Value1.HasValue)
            {
                var new_value1 = (double)from.Value1.Value;
                if (0.0d != locked_value)
                {
                    var from_locked_value = from.LockedValue;
                    // When the edited slider was locked at zero or within 1e-12 of it, a ratio is
                    // undefined, so the partner moves by the same difference instead. Example:
                    // locked at 0 and 4, dragging to 0.5 gives 4 + 0.5 - 0 = 4.5.
                    if (Math.Abs(from_locked_value) < 1e-12)
                    {
                        new_value1 = to.LockedValue + from.Value1.Value - from.LockedValue;
                    }

                    else
                    {
                        new_value1 = from.Value1.Value / from_locked_value * locked_value;
                    }
                }

                else
                {
                    // When the partner was locked at exactly 0, it takes the edited slider's
                    // change since lock time. Example: locked at 2 and 0, dragging to 3 gives 3 -
                    // 2 = 1.
                    new_value1 = from.Value1.Value - from.LockedValue;
                }

                // UpdateRange is off only for this write. The handlers were detached above, so
                // setting the partner does not run its change handler and rescale the edited
                // slider in return.
                to.UpdateRange = false;
                to.Value1 = new_value1;
                new_value = new_value1;
                to.UpdateRange = true;
            }

            RegisterControlEvents();

            return new_value;
        }
        
        /// <summary>
        /// Routes each view-model property notification to the Set method for the controls it
        /// affects, so a change refreshes only those. IsSubTexture changes the WCS captions, so it
        /// reruns EnableDisableControls, but only when a single projection mode is known.
        /// SectionState goes through SetHidden, which refreshes all controls when the section
        /// becomes visible.
        /// </summary>
        public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ViewModelChanged(sender, e);
            
            if (e.PropertyName.Equals("IsSubTexture"))
            {
                if (null == ViewModel.ProjectionMode)
                    return;

                EnableDisableControls(ViewModel.ProjectionMode.Value);
            }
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
            }
            if (e.PropertyName.Equals("RepeatLocked"))
            {
                SetRepeatLocked();
            }
            // RepeatOrSize notifications refresh the size sliders here. The Repeat toggle is
            // refreshed further below.
            if (e.PropertyName.Equals("RepeatOrSize"))
            {
                SetRepeatX();
                SetRepeatY();
            }
            if (e.PropertyName.Equals("ProjectionMode"))
            {
                SetProjectionMode();
            }
            if (e.PropertyName.Equals("Rotation"))
            {
                SetRotationZ();
            }
            if (e.PropertyName.Equals("MappingChannel"))
            {
                SetMappingChannel();
            }
            if (e.PropertyName.Equals("Repeat"))
            {
                SetRepeat();
            }
            if (e.PropertyName.Equals("PreviewLocalMapping"))
            {
                SetPreviewLocalMapping();
            }
            if (e.PropertyName.Equals("EnvironmentMappingMode"))
            {
                SetEnvironmentMappingMode();
            }
        }

        /// <summary>
        /// With a single value the item shows that state with its normal icon and tooltip. With a
        /// mixed value its Selected state is left as it was, and the varies icon and tooltip are
        /// shown instead.
        /// </summary>
        void SetRepeat()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();
            // Setting the label
            if (ViewModel.Repeat.HasValue)
            {
                m_radio_button_repeat.Selected = ViewModel.Repeat.Value;
                m_radio_button_repeat.ToolTip = Rhino.UI.Localization.LocalizeString("Repeat", 473);
                m_radio_button_repeat.Image = m_repeat_img;
            }
            else
            {
                m_radio_button_repeat.ToolTip = Rhino.UI.Localization.LocalizeString("Repeat (varies)", 537);
                m_radio_button_repeat.Image = m_repeat_varies_img;
            }
            RegisterControlEvents();
        }

        void SetPreviewLocalMapping()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();
            // Setting the label
            if (ViewModel.PreviewLocalMapping.HasValue)
            {
                m_radio_button_preview_local_mapping.Selected = ViewModel.PreviewLocalMapping.Value;
                m_radio_button_preview_local_mapping.ToolTip = Rhino.UI.Localization.LocalizeString("Preview local mapping", 480);
                m_radio_button_preview_local_mapping.Image = m_preview_local_mapping_img;
            }
            else
            {
                m_radio_button_preview_local_mapping.ToolTip = Rhino.UI.Localization.LocalizeString("Preview local mapping (varies)", 1480);
                m_radio_button_preview_local_mapping.Image = m_preview_local_mapping_varies_img;
            }
            RegisterControlEvents();
        }

        /// <summary>
        /// Inverse of the switch in OnProjectionModeChanged. A mode other than the five listed
        /// leaves the selection as it was, but EnableDisableControls still runs with that mode. No
        /// value clears the selection with index -1.
        /// </summary>
        void SetProjectionMode()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();
            // Setting the label
            if (ViewModel.ProjectionMode.HasValue)
            {
                var value = ViewModel.ProjectionMode.Value;
                if (value == TextureProjectionMode.EnvironmentMap)
                {
                    m_projection_dd.SelectedIndex = 0;
                } 
                else if (value == TextureProjectionMode.Screen)
                {
                    m_projection_dd.SelectedIndex = 1;
                }
                else if (value == TextureProjectionMode.Wcs)
                {
                    m_projection_dd.SelectedIndex = 2;
                }
                else if (value == TextureProjectionMode.WcsBox)
                {
                    m_projection_dd.SelectedIndex = 3;
                }
                else if (value == TextureProjectionMode.MappingChannel)
                {
                    m_projection_dd.SelectedIndex = 4;
                }
                EnableDisableControls(value);
            }
            else
            {
                m_projection_dd.SelectedIndex = -1;
            }
            RegisterControlEvents();
        }

        /// <summary>
        /// Asks the view model to recompute the section state, then stores it in m_hidden. A hidden
        /// section detaches its control events and returns without refreshing. A shown one attaches
        /// them, has the view model prepare its data, and refreshes the controls through
        /// UpdateControls.
        /// </summary>
        public override void SetHidden()
        {
            if (null == ViewModel)
                return;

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
        /// Copies one component of the view model's offset into its slider, or sets the slider to
        /// null when the selection has no single offset. SetOffsetY, SetRepeatX and SetRepeatY
        /// follow the same pattern for their slider.
        /// </summary>
        void SetOffsetX()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();
            if (ViewModel.Offset.HasValue)
            {
                var offset = ViewModel.Offset.Value;
                m_offset_x_stepper.Value1 = offset.X;
            }
            else
                m_offset_x_stepper.Value1 = null;
            RegisterControlEvents();
        }

        void SetOffsetY()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();
            if (ViewModel.Offset.HasValue)
            {
                var offset = ViewModel.Offset.Value;
                m_offset_y_stepper.Value1 = offset.Y;
            }
            else
                m_offset_y_stepper.Value1 = null;
            RegisterControlEvents();
        }

        /// <summary>
        /// Applies the lock state to the button and both sliders. A null lock state leaves all
        /// three as they were.
        /// </summary>
        void SetOffsetLocked()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();
            // Setting the label
            if (ViewModel.OffsetLocked.HasValue)
            {
                m_offset_btn.Locked = ViewModel.OffsetLocked.Value;
                m_offset_x_stepper.SetLock(ViewModel.OffsetLocked.Value);
                m_offset_y_stepper.SetLock(ViewModel.OffsetLocked.Value);
            }
            RegisterControlEvents();
        }

        void SetRepeatX()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();
            if (ViewModel.RepeatOrSize.HasValue)
            {
                var repeat = ViewModel.RepeatOrSize.Value;
                m_repeat_x_stepper.Value1 = repeat.X;
            }
            else
                m_repeat_x_stepper.Value1 = null;
            RegisterControlEvents();
        }

        void SetRepeatY()
        {
            if (null == ViewModel)
                return;
            
            UnRegisterControlEvents();
            if (ViewModel.RepeatOrSize.HasValue)
            {
                var repeat = ViewModel.RepeatOrSize.Value;
                m_repeat_y_stepper.Value1 = repeat.Y;
            }
            else
                m_repeat_y_stepper.Value1 = null;
            RegisterControlEvents();
        }

        void SetRepeatLocked()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();
            // Setting the label
            if (ViewModel.RepeatLocked.HasValue)
            {
                m_repeat_btn.Locked = ViewModel.RepeatLocked.Value;
                m_repeat_x_stepper.SetLock(ViewModel.RepeatLocked.Value);
                m_repeat_y_stepper.SetLock(ViewModel.RepeatLocked.Value);
            }
            RegisterControlEvents();
        }

        /// <summary>
        /// The dial takes the Z component converted to float. With no single rotation, the dial
        /// keeps its previous angle.
        /// </summary>
        void SetRotationZ()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();
            if (ViewModel.Rotation.HasValue)
            {
                var rotation = ViewModel.Rotation.Value;
                m_rotation_z_dial.Angle = (float)rotation.Z;
            }
            RegisterControlEvents();
        }

        /// <summary>
        /// Without a single channel the stepper shows its "Varies" text and keeps its last numeric
        /// value. With one channel it hides that text and shows the number.
        /// </summary>
        void SetMappingChannel()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();

            if (ViewModel.MappingChannel.HasValue)
            {
                m_mapping_channel_stepper.IsAlternateTextVisible = false;
                m_mapping_channel_stepper.Value = ViewModel.MappingChannel.Value;
            }
            else
            {
                m_mapping_channel_stepper.IsAlternateTextVisible = true;
            }

            RegisterControlEvents();
        }

        void SetEnvironmentMappingMode()
        {
            if (null == ViewModel)
                return;

            UnRegisterControlEvents();

            if (ViewModel.EnvironmentMappingMode.HasValue)
            {
                // On a nullable that holds a value, ToString gives the member's name, for example
                // "Box", which matches the keys added in InitializeComponents.
                m_environment_mapping_mode_dd.SelectedKey = ViewModel.EnvironmentMappingMode.ToString();
            }
            else
            {
                m_environment_mapping_mode_dd.SelectedIndex = -1;
            }

            RegisterControlEvents();
        }

        public override void CanVaries(bool can)
        {
        }

        /// <summary>
        /// Refresh sequence: the view model prepares its data, SetHidden decides visibility, then
        /// UpdateControls fills the controls. When the section is shown, SetHidden itself also
        /// calls ViewModel.DisplayData and UpdateControls, so in that case both run twice.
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
        /// Requires a non-null ViewModel: it reads it at the end without a check and relies on the
        /// checks in SetHidden and DisplayData. Projection mode is set first, and
        /// EnableDisableControls runs last, so captions and visibility follow the final mode.
        /// </summary>
        void UpdateControls()
        {
            SetProjectionMode();
            SetOffsetX();
            SetOffsetY();
            SetOffsetLocked();
            SetRepeatX();
            SetRepeatY();
            SetRepeatLocked();
            SetRotationZ();
            SetMappingChannel();
            SetRepeat();
            SetPreviewLocalMapping();
            SetEnvironmentMappingMode();

            if (ViewModel.ProjectionMode.HasValue)
                EnableDisableControls(ViewModel.ProjectionMode.Value);
        }

        /// <summary>
        /// Works in two passes. First, the projection mode chooses the axis and repeat captions and
        /// which of the channel stepper and environment drop-down is visible. Then each content in
        /// the view model's collection is scanned to decide which controls are enabled.
        /// </summary>
        private void EnableDisableControls(TextureProjectionMode mode)
        {
            if (null == ViewModel)
                return;

            var is_subtexture = false;
            if (ViewModel.IsSubTexture.HasValue)
            {
                is_subtexture = ViewModel.IsSubTexture.Value;
            }


            if (mode == TextureProjectionMode.MappingChannel)
            {
                m_x_label.Text = Rhino.UI.Localization.LocalizeString("U", 491);
                m_y_label.Text = Rhino.UI.Localization.LocalizeString("V", 492);
                m_repeat_label.Text = Rhino.UI.Localization.LocalizeString("Repeat", 493);

                m_mapping_channel_stepper.Visible = true;
                m_environment_mapping_mode_dd.Visible = false;
            }
            else if (mode == TextureProjectionMode.EnvironmentMap)
            {
                m_x_label.Text = Rhino.UI.Localization.LocalizeString("U", 494);
                m_y_label.Text = Rhino.UI.Localization.LocalizeString("V", 495);
                m_repeat_label.Text = Rhino.UI.Localization.LocalizeString("Repeat", 496);

                m_mapping_channel_stepper.Visible = false;
                m_environment_mapping_mode_dd.Visible = true;
            }
            else if (mode == TextureProjectionMode.Screen)
            {
                m_x_label.Text = Rhino.UI.Localization.LocalizeString("U", 497);
                m_y_label.Text = Rhino.UI.Localization.LocalizeString("V", 498);
                m_repeat_label.Text = Rhino.UI.Localization.LocalizeString("Repeat", 499);

                m_mapping_channel_stepper.Visible = false;
                m_environment_mapping_mode_dd.Visible = false;
            }
            else if (is_subtexture == false && (mode == TextureProjectionMode.Wcs || mode == TextureProjectionMode.WcsBox))
            {
                m_x_label.Text = Rhino.UI.Localization.LocalizeString("X", 500);
                m_y_label.Text = Rhino.UI.Localization.LocalizeString("Y", 501);
                m_repeat_label.Text = Rhino.UI.Localization.LocalizeString("Size", 502);

                m_mapping_channel_stepper.Visible = false;
                m_environment_mapping_mode_dd.Visible = false;
            }
            else 
            {
                // unknown mapping type
                m_x_label.Text = Rhino.UI.Localization.LocalizeString("U", 497);
                m_y_label.Text = Rhino.UI.Localization.LocalizeString("V", 498);
                m_repeat_label.Text = Rhino.UI.Localization.LocalizeString("Repeat", 499);

                m_mapping_channel_stepper.Visible = false;
                m_environment_mapping_mode_dd.Visible = false;
            }

            // The collection reader yields the contents being edited; the iterator is walked with
            // First and then Next until it returns null.
            var crc = ViewModel.RenderContentCollectionReader;
            
            var iter = crc.Iterator();

            var rc = iter.First();
            
            // Each flag starts true only if the collection has at least one content, and is then
            // ANDed per texture, so it stays true only when all textures agree. Contents that are
            // not RenderTexture leave the flags alone. is_child is ORed and becomes true if any
            // texture's parent is a texture. Example: one MappingChannel texture and one Wcs
            // texture disable the channel stepper.
            var enable_mapping = (rc != null);
            var enable_everything = enable_mapping;
            var enable_mapping_channel = enable_mapping;
            var enable_environment = enable_mapping;
            var enable_location = enable_mapping;
            var is_child = false;

            while (rc != null)
            {
                var tex = rc as RenderTexture;
                if (tex != null)
                {
                    enable_everything = enable_everything && tex.TopLevelParent is RenderMaterial;
                    enable_mapping_channel = enable_mapping_channel && (tex.GetProjectionMode() == TextureProjectionMode.MappingChannel);
                    enable_location = enable_location && IsInVisibleSlot(tex);
                    enable_environment = enable_environment && tex.GetProjectionMode() == TextureProjectionMode.EnvironmentMap;
                    is_child = is_child || tex.Parent is RenderTexture;
                }
                rc = iter.Next();

            }
            iter?.Dispose();
            
            // An empty collection leaves both flags false, which disables the stepper and the
            // environment drop-down, while the projection drop-down stays enabled because is_child
            // is false. A texture nested in another texture disables the channel stepper, the
            // projection drop-down and the preview toggle.
            m_mapping_channel_stepper.Enabled = enable_mapping_channel && !is_child;
            m_environment_mapping_mode_dd.Enabled = enable_environment;

            if (is_child)
            {
                m_projection_dd.Enabled = false;
            }
            else
            {
                m_projection_dd.Enabled = true;
            }

            m_radio_button_preview_local_mapping.Enabled = !is_child;
        }

        // This should really be part of the view model, but hard to get to from here.
        private bool IsInVisibleSlot(RenderTexture texture)
        {
            // Returns true only when the texture's direct parent is a material and its child slot
            // name equals that material's diffuse, transparency or bump texture slot name.
            // Textures under other parents or in other slots give false.
            var parent = texture.Parent as RenderMaterial;
            if (null != parent)
            {
                var slotname = texture.ChildSlotName;
                if (slotname.Equals(parent.TextureChildSlotName(RenderMaterial.StandardChildSlots.Diffuse)))
                    return true;
                if (slotname.Equals(parent.TextureChildSlotName(RenderMaterial.StandardChildSlots.Transparency)))
                    return true;
                if (slotname.Equals(parent.TextureChildSlotName(RenderMaterial.StandardChildSlots.Bump)))
                    return true;
            }
            return false;
        }
    }
}
