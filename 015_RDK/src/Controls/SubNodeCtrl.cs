/*
 * Shows one child slot of a render content as a single row: an optional title, a preview
 * thumbnail, a link naming the assigned content (or an add prompt when empty), and add, browse,
 * remove, on/off and optional alpha-transparency buttons, with an optional amount stepper and
 * slider on the right. A SubNodeCtrlViewModel holds the slot's data. User actions on the controls
 * are written into that view model, and its PropertyChanged events come back through
 * ViewModelChanged to refresh the controls. Construction loads icons, then builds the controls,
 * the layout and the control event hooks in that order. Callers then create the view model with
 * InitializeViewModel before HookListeners or DisplayData can do anything. Control handlers are
 * detached around every programmatic write so that a value pushed into a widget is not echoed back
 * into the view model. The row is also a drag source for the slot's contents and a drop target on
 * most of its parts.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.DocObjects.Custom;
using RDK.DataSources;
using RDK.Panels;
using Rhino.Render;
using RDK.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using System.Threading.Tasks;
using RDK.DragDrop;
using RDK.Controls;
using static RDK.Controls.SubNodeCtrl;
using System.ComponentModel;
using RDK.Controls.Definitions;
using Rhino.UI.Controls;
using Rhino.UI;
using Rhino.Render.UICommands;
using Rhino.FileIO;
using Rhino.Runtime;
using Rhino.Resources;
using Icons = Rhino.Resources.Assets.Rhino.Eto.Icons;

namespace RDK.Controls
{
    using RenderContent = Rhino.Render.RenderContent;
    #region SubNodeCtrl
    /// <summary>
    /// Encapsulates the user interface controls and bindings used by the child and 
    /// property controls.
    /// </summary>
    class SubNodeCtrl : Panel
    {
        #region Internal Variables

        #region Etc..
        /// <summary>
        /// Preview thumbnail of the assigned content. It shares the link's click handlers, starts
        /// drags on mouse move and is registered as a drop target.
        /// </summary>
        PreviewControl m_image;
        /// <summary>
        /// Browse-in-folder button. It is hidden for materials and whenever the slot holds content;
        /// otherwise EnableDisableControls shows it.
        /// </summary>
        Button m_button_mac;
        /// <summary>
        /// Shows the content's display name, the localized "varies", or the assign prompt from
        /// m_add_child_content_string, as chosen in SetHyperLinkAndSlider.
        /// </summary>
        SubnodeLabel m_hyperlink;
        /// <summary>
        /// Wrapper around the link. EnableDisableControls makes it the content of m_panel while the
        /// slot has content.
        /// </summary>
        TableLayout m_hyperlink_table;
        /// <summary>
        /// Child slot name. It is passed to the view model and the task origin factory, and it is
        /// also part of the slider's name.
        /// </summary>
        string m_subnode_name;
        Rhino.UI.Controls.NumericUpDownWithUnitParsing m_numericupdown;
        SubNodeCtrlViewModel m_view_model;
        /// <summary>
        /// Section that owns this row; it is only handed on to the view model.
        /// </summary>
        Rhino.UI.Controls.EtoCollapsibleSection m_parent_section;
        Guid m_content_type;
        /// <summary>
        /// Starts as Texture, so InitializeComponent builds texture texts first; the Kind setter
        /// rewrites the texts for any other kind.
        /// </summary>
        Rhino.Render.RenderContentKind m_content_kind = RenderContentKind.Texture;
        Label m_texture_text;
        string m_title;
        bool m_show_checkbox;
        bool m_show_numericupdown;
        /// <summary>
        /// True while the control handlers are attached. It makes RegisterControlEvents and
        /// UnRegisterControlEvents idempotent, so nested detach/attach pairs never add a handler
        /// twice.
        /// </summary>
        bool m_control_hook = false;
        bool m_can_varies;
        /// <summary>
        /// Pointer position at the last mouse down on the link or preview, reset on mouse up.
        /// StartDragAndDrop measures drag distance from this point.
        /// </summary>
        PointF m_startLocation = PointF.Empty;
        /// <summary>
        /// Factor between the view model's amount and the stepper's displayed value. The view model
        /// value is divided by it for display and the stepper value is multiplied by it on write.
        /// Example with 10: a stored 250 shows as 25, and typing 30 stores 300.
        /// </summary>
        int m_scale = 1;
        /// <summary>
        /// True while this control is subscribed to the view model's PropertyChanged, so
        /// HookListeners and UnHookListeners each act only once.
        /// </summary>
        bool m_viewmodel_hook;
        bool m_show_preview;
        TableLayout m_numeric_stepper_table;
        TableLayout m_slider_table;
        /// <summary>
        /// On/off toggle. Its ButtonEnabled holds true, false, or null for the mixed "varies" state
        /// that SetCheckBoxValue shows with its own icon.
        /// </summary>
        ButtonWithState m_on_off_button;
        /// <summary>
        /// Segmented button that holds the alpha item on Windows; on macOS m_alpha_transparency_btn
        /// is laid out instead.
        /// </summary>
        SegmentedButton m_buttons;
        Slider m_slider;
        Icon m_on_icon;
        Icon m_off_icon;
        Icon m_remove_icon;
        Icon m_folder_icon;
        Icon m_start_from_existing_icon;
        Icon m_add_texture_icon;
        Icon m_add_material_icon;
        Icon m_add_environment_icon;
        Icon m_on_off_varies_icon;
        /// <summary>
        /// Edge length for every icon and square button. MinimumWidth also adds it as the width of
        /// the alpha button.
        /// </summary>
        int m_on_off_button_size = 24;
        Button m_remove_button;
        Button m_add_button;
        TableLayout m_add_button_table;
        /// <summary>
        /// Stretching cell that holds m_empty_label. Its control receives the mouse-down that opens
        /// the add menu or the context menu.
        /// </summary>
        TableCell m_empty_space;
        SubnodeDrawableCtrl m_empty_label;
        /// <summary>
        /// Middle area of the row. Its content switches between the add-button table for an empty
        /// slot and the link table for a filled slot.
        /// </summary>
        Panel m_panel;
        TableLayout m_image_table;
        /// <summary>
        /// When set, the add button stays hidden and the add path goes straight to
        /// ChangeChildClick.
        /// </summary>
        bool m_PictureMaterial;
        /// <summary>
        /// Prompt shown in the link when the slot is empty. It starts as the texture text, and the
        /// Kind setter replaces it with the text for the new kind.
        /// </summary>
        string m_add_child_content_string = Localization.LocalizeString("(click to assign texture)", 577);
        bool m_show_slider;
        /// <summary>
        /// Set by SetHyperLinkAndSlider: true once the collection has content or the view model
        /// reports a varying name, and false when the collection is empty.
        /// </summary>
        bool m_has_content;
        /// <summary>
        /// Plain accessor. Assigning it neither hooks listeners nor updates the preview control;
        /// InitializeViewModel does the latter.
        /// </summary>
        public SubNodeCtrlViewModel ViewModel
        {
            get
            {
                return m_view_model;
            }
            set
            {
                m_view_model = value;
            }
        }
        /// <summary>
        /// Setting this rebuilds all controls, then the layout, then re-hooks events. A picture
        /// material also turns off the slider. The old controls' handlers are removed first.
        /// </summary>
        public bool PictureMaterial { set { m_PictureMaterial = value; if (m_PictureMaterial) { m_show_slider = false; } UnRegisterControlEvents(); InitializeComponent(); InitializeLayout(); RegisterControlEvents(); } }
        #endregion

        #region alpha_transparency
        /// <summary>
        /// macOS alpha toggle; on macOS its ButtonEnabled is flipped by hand on each click.
        /// </summary>
        ButtonWithState m_alpha_transparency_btn;
        /// <summary>
        /// Windows alpha toggle. Its Selected state is read in OnAlphaTransparencyClick and written
        /// in SetAlphaTransparency.
        /// </summary>
        ButtonSegmentedItem m_alpha_transparency_seg_win_btn;
        Icon m_alpha_transparency_icon;
        /// <summary>
        /// Only when this is set do the alpha buttons become visible, get enabled or get updated,
        /// and count toward the minimum width.
        /// </summary>
        bool m_has_alpha_transparency;
        #endregion

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the SubNodeCtrl object.
        /// Encapsulate all of the UI controls and bindings used for building sub node controls.
        /// </summary>
        public SubNodeCtrl(string title, Guid contentType, Rhino.UI.Controls.EtoCollapsibleSection parent_section, string subnodename, bool bShowCheckBox = true, bool bShowNumericUpDown = false, bool bShowSlider = false, bool bShowPreview = true, bool has_alpha_transparency = false,
          bool show_preview_checkbox = true, bool show_local_register_button = true, bool show_reset_button = true, bool show_community_integration_button = false, bool show_toggle_expanded_editor_button = true)
        {
            // A fresh identity per instance. The drop handler compares the drag source's ID with
            // this one to ignore drops of a row onto itself.
            ID = Guid.NewGuid().ToString();
            m_parent_section = parent_section;
            m_content_type = contentType;
            m_title = title;
            // The on/off button appears only when both the checkbox flag and the preview-checkbox
            // flag are true.
            m_show_checkbox = bShowCheckBox && show_preview_checkbox;
            m_show_numericupdown = bShowNumericUpDown;
            m_show_slider = bShowSlider;
            m_show_preview = bShowPreview;
            m_subnode_name = subnodename;

            m_has_alpha_transparency = has_alpha_transparency;

            // Create controls
            m_on_icon = Icons.TryGet(ResourceIds.Svg_ShowSvg, new Size(m_on_off_button_size, m_on_off_button_size));
            // Every icon is loaded at the same square size. The loading has to finish before
            // InitializeComponent, which assigns these icons to the buttons it creates.
            m_off_icon = Icons.TryGet(ResourceIds.Svg_HideOffSvg, new Size(m_on_off_button_size, m_on_off_button_size));
            m_on_off_varies_icon = Icons.TryGet(ResourceIds.Svg_HideShowVariesSvg, new Size(m_on_off_button_size, m_on_off_button_size));
            m_remove_icon = Icons.TryGet(ResourceIds.Svg_namedItemDeleteHotSvg, new Size(m_on_off_button_size, m_on_off_button_size));
            m_folder_icon = Icons.TryGet(ResourceIds.Svg_FileOpenSvg, new Size(m_on_off_button_size, m_on_off_button_size));
            m_start_from_existing_icon = Icons.TryGet(ResourceIds.Svg_MaterialPanelCreateFromExistingTextureMaterialSvg, new Size(m_on_off_button_size, m_on_off_button_size));
            m_add_texture_icon = Icons.TryGet(ResourceIds.Svg_MaterialPanelAddTextureSvg, new Size(m_on_off_button_size, m_on_off_button_size));
            m_add_material_icon = Icons.TryGet(ResourceIds.Svg_MaterialPanelAddMaterialSvg, new Size(m_on_off_button_size, m_on_off_button_size));
            m_add_environment_icon = Icons.TryGet(ResourceIds.Svg_MaterialPanelAddEnvironmentSvg, new Size(m_on_off_button_size, m_on_off_button_size));
            m_alpha_transparency_icon = Icons.TryGet(ResourceIds.Svg_MaterialPanelAlphaTransparencySvg, new Size(m_on_off_button_size, m_on_off_button_size));

            // This order is required: layout places controls that InitializeComponent creates, and
            // RegisterControlEvents attaches handlers to those same instances.
            InitializeComponent();
            InitializeLayout();
            RegisterControlEvents();            
        }

        /// <summary>
        /// Finalizer path: it runs the same disposal with isDisposing false.
        /// </summary>
        ~ SubNodeCtrl()
        {
            Dispose(false);
        }

        private bool _disposed = false;
        /// <summary>
        /// _disposed makes repeated calls harmless. The view model is disposed and its reference
        /// cleared, so later handlers that test ViewModel for null return early.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            if (_disposed) return;
            if (ViewModel != null)
            {
                ViewModel.Dispose();
            }
            ViewModel = null;
            _disposed = true;
            base.Dispose(isDisposing);
        }


        #endregion

        #region Even hooking
        /// <summary>
        /// Only forwards to the base class.
        /// </summary>
        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);
        }

        /// <summary>
        /// Subscribes to the view model's changes and starts its own listeners, once per
        /// hook/unhook cycle. It does nothing until InitializeViewModel has created a view model.
        /// </summary>
        public void HookListeners()
        {
            
            if (ViewModel == null)
            {
                return;
            }

            if (!m_viewmodel_hook)
            {
                ViewModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ViewModelChanged);
                ViewModel.HookListeners();
                m_viewmodel_hook = true;
            }
        }

        /// <summary>
        /// Reverses HookListeners. The removal works because delegates built for the same instance
        /// method compare equal.
        /// </summary>
        public void UnHookListeners()
        {
            if (ViewModel == null)
            {
                return;
            }

            if (m_viewmodel_hook)
            {

                ViewModel.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(ViewModelChanged);
                ViewModel.UnHookListeners();
                m_viewmodel_hook = false;
            }


        }
        #endregion

        #region Methods
        /// <summary>
        /// Creates the view model of this control and connects it to the preview.
        /// </summary>
        public void InitializeViewModel()
        {
            // Each call builds a new view model for this slot. It copies the alpha flag and the
            // current Kind into it and points the preview control at the same view model, so
            // thumbnail and row read the same data.
            ViewModel = new SubNodeCtrlViewModel(m_content_type, m_parent_section, m_subnode_name);
            ViewModel.HasAlphaTransparency = m_has_alpha_transparency;
            ViewModel.Kind = m_content_kind;
            m_image.ViewModel = ViewModel;
        }

        public void ConnectViewModel()
        {
        }
        /// <summary>
        /// Display View Model Data
        ///
        /// </summary>
        public void DisplayData()
        {

            // The view model loads and publishes its data first; the preview is refreshed
            // afterwards so it sees that data.
            if (ViewModel == null)
            {
                return;
            }
            ViewModel.DisplayData();
            //Update Preview in Button
            UpdatePreview();
        }


        /// <summary>
        /// Shows or hides the "click to add" label. The add button only gets the matching help text
        /// on Windows, but hiding clears its text on every platform. A kind other than texture,
        /// material or environment leaves the text unchanged when showing.
        /// </summary>
        public void DisplayEmptyLabel(bool show)
        {
            if (m_empty_label != null)
            {
                m_empty_label.Visible = show;
            }

            if (m_add_button != null)
            {
                if (show)
                {
                    if (Kind == RenderContentKind.Texture)
                    {
                        var help = Localization.LocalizeString("click to add texture", 313);
                        if (HostUtils.RunningOnWindows)
                        {
                            m_add_button.Text = help;
                        }
                    }

                    if (Kind == RenderContentKind.Material)
                    {
                        var help = Localization.LocalizeString("click to add material", 318);
                        if (HostUtils.RunningOnWindows)
                        {
                            m_add_button.Text = help;
                        }
                    }

                    if (Kind == RenderContentKind.Environment)
                    {
                        var help = Localization.LocalizeString("click to add environment", 1639);
                        if (HostUtils.RunningOnWindows)
                        {
                            m_add_button.Text = help;
                        }
                    }
                }
                else
                {
                    m_add_button.Text = "";
                }
            }
        }

        /// <summary>
        /// Called on the drag source by the target row's drop handler after a successful move, so
        /// the source's view model can react to the completed operation.
        /// </summary>
        public void NotifyDropCompleted(RDK.DragDrop.DragDrop.DragOperation operation)
        {
            if (ViewModel != null)
            {
                ViewModel.NotifyDropCompleted(operation);
            }
        }

        /// <summary>
        /// Raises OnChildSlotHandler with the given arguments, if anyone has subscribed.
        /// </summary>
        public void FlagPropertyChanged(ChildSlotEventArgs args)
        {
            ChildSlotHandlerChanged(args);
        }

        private void ChildSlotHandlerChanged(ChildSlotEventArgs args)
        {
            if (OnChildSlotHandler != null)
            {
                OnChildSlotHandler(this, args);
            }
        }

        /// <summary>
        /// Estimates the row's minimum width: the larger of the button group and the add group,
        /// plus the wider of slider and stepper with padding, plus textWidth. Example: remove 24 +
        /// preview 18 + on/off 24 + alpha 24 = 90 against add 24 + browse 24 = 48; then 90 + a
        /// 100-wide slider with 3 padding + textWidth 80 = 273.
        /// </summary>
        public int MinimumWidth(int textWidth)
        {
            int buttons_width = WidthOf(m_remove_button);
            if (m_show_preview)
            {
                buttons_width += WidthOf(m_image);
            }
            if (m_show_checkbox)
            {
                buttons_width += WidthOf(m_on_off_button);
            }
            if (m_has_alpha_transparency)
            {
                buttons_width += m_on_off_button_size;
            }

            int add_width = 0;
            if (!m_PictureMaterial)
            {
                add_width += WidthOf(m_add_button);
            }
            if (Kind != RenderContentKind.Material)
            {
                add_width += WidthOf(m_button_mac);
            }

            int amount_width = 0;
            if (m_show_slider)
            {
                amount_width = Math.Max(amount_width, WidthOf(m_slider) + m_slider_table.Padding.Horizontal);
            }
            if (m_show_numericupdown)
            {
                amount_width = Math.Max(amount_width, WidthOf(m_numericupdown) + m_numeric_stepper_table.Padding.Horizontal);
            }
            return Math.Max(buttons_width, add_width) + amount_width + textWidth;
        }

        /// <summary>
        /// Pixel width of the current add prompt, as measured by the label itself.
        /// </summary>
        public int AddContentTextWidth()
        {
            return m_empty_label.TextWidth();
        }

        /// <summary>
        /// Before layout a control's Width is not yet positive, so the preferred width is used
        /// instead, rounded up to whole pixels.
        /// </summary>
        private static int WidthOf(Control control)
        {
            if (control.Width <= 0)
            {
                return (int)Math.Ceiling(control.GetPreferredSize().Width);
            }
            return control.Width;
        }

        /// <summary>
        /// Stores the flag and then calls SetVaries.
        /// </summary>
        public bool CanVary
        {
            get
            {
                return m_can_varies;
            }
            set
            {
                m_can_varies = value;
                SetVaries();
            }
        }
        /// <summary>
        /// Requires InitializeComponent to have run, because it writes to the label and buttons
        /// directly. It pushes the kind into the view model when one exists and rebuilds the assign
        /// prompt, but the link text changes only on the next SetHyperLinkAndSlider.
        /// </summary>
        public RenderContentKind Kind
        {
            get
            {
                return m_content_kind;
            }

            set
            {
                m_content_kind = value;
                if (ViewModel != null)
                {
                    ViewModel.Kind = value;
                }
                m_add_child_content_string = GetAddContentChildSlotString();
                if (Kind == RenderContentKind.Texture)
                {
                    var help = Localization.LocalizeString("click to add texture", 313);
                    m_empty_label.Text = help;
                    m_add_button.Image = m_add_texture_icon;
                    m_add_button.Text = help;
                    m_add_button.ToolTip = Localization.LocalizeString("Add a new texture.", 310);
                }

                if (Kind == RenderContentKind.Material)
                {
                    var help = Localization.LocalizeString("click to add material", 318);
                    m_empty_label.Text = help;
                    m_add_button.Image = m_add_material_icon;
                    m_add_button.Text = help;
                    m_add_button.ToolTip = Localization.LocalizeString("Add a new material.", 311);
                }

                if (Kind == RenderContentKind.Environment)
                {
                    var help = Localization.LocalizeString("click to add environment", 1880);
                    m_empty_label.Text = help;
                    m_add_button.Image = m_add_environment_icon;
                    m_add_button.Text = help;
                    m_add_button.ToolTip = Localization.LocalizeString("Add a new environment.", 1910);
                }

                if (Kind == RenderContentKind.Texture)
                {
                    m_remove_button.ToolTip = Localization.LocalizeString("Remove texture", 320);
                }

                if (Kind == RenderContentKind.Material)
                {
                    m_remove_button.ToolTip = Localization.LocalizeString("Remove material", 321);
                }

                if (Kind == RenderContentKind.Environment)
                {
                    m_remove_button.ToolTip = Localization.LocalizeString("Remove environment", 1417);
                }

                if (Kind == RenderContentKind.Texture)
                {
                    m_on_off_button.ToolTip = Localization.LocalizeString("Turn texture on/off", 322);
                }

                if (Kind == RenderContentKind.Material)
                {
                    m_on_off_button.ToolTip = Localization.LocalizeString("Turn material on/off", 350);
                }

                if (Kind == RenderContentKind.Environment)
                {
                    m_on_off_button.ToolTip = Localization.LocalizeString("Turn environment on/off", 1609);
                }

                // Browse is hidden for materials only. Other kinds get it back from
                // EnableDisableControls when the slot is empty.
                if(Kind == RenderContentKind.Material)
                {
                    m_button_mac.Visible = false;
                }
            }
        }

        public string SubNodeName
        {
            get
            {
                return m_subnode_name;
            }

            set
            {
                m_subnode_name = value;
            }
        }
        public string NumericStepperSuffix
        {
            set
            {
                m_numericupdown.Suffix = value;
            }
        }
        /// <summary>
        /// The same bound goes to the stepper and the slider, in displayed units, that is, after
        /// division by the scale.
        /// </summary>
        public float MinValue
        {
            set
            {
                m_numericupdown.MinValue = value;
                m_slider.MinValue = value;
            }
        }

        public bool ShowStepper
        {
            set
            {
                m_numericupdown.ShowStepper = value; ;
            }
        }
        public float MaxValue
        {
            set
            {
                m_numericupdown.MaxValue = value;
                m_slider.MaxValue = value;
            }
        }
        public bool ShowSlider
        {
            get
            {
                return m_show_slider;
            }
        }
        public bool CheckBoxEnabled
        {
            set
            {
                m_on_off_button.Enabled = value;
            }
        }

        /// <summary>
        /// Changing this rebuilds the layout so the slider's new form is placed again.
        /// </summary>
        public bool AllowSliderToChange
        {
            get
            {
                return m_slider.AllowSliderToChange;
            }
            set
            {
                m_slider.AllowSliderToChange = value;
                InitializeLayout();
            }
        }
        /// <summary>
        /// Enables or disables both amount widgets together. EnableDisableControls overrides this
        /// from the content count on the next refresh.
        /// </summary>
        public bool AmountEnabled
        {
            set
            {
                m_numericupdown.Enabled = value;
                m_slider.Enabled = value;
            }
        }

        /// <summary>
        /// Set this before values are displayed. SetNumericUpDownValue and
        /// NumericUpDownValueChanged read it on every transfer.
        /// </summary>
        public int Scale
        {
            set
            {
                m_scale = value;
            }
        }

        /// <summary>
        /// The width given here is enlarged with the system font on Windows.
        /// </summary>
        public int NumericStepperWidth
        {
            set
            {
                if (m_numericupdown == null)
                {
                    return;
                }
                m_numericupdown.Width = ScaleToFont(value);
            }
        }


        /// <summary>
        /// Scales a pixel size with the Windows default font relative to 9 pt, never shrinking it.
        /// Example: a 12 pt font gives 12/9 ≈ 1.333, so 60 becomes ceil(80.0) = 80; an 8 pt font
        /// clamps to 1 and keeps 60. Other platforms return the size as is.
        /// </summary>
        private static int ScaleToFont(int size)
        {
            if (!HostUtils.RunningOnWindows)
                return size;
            var scale = Math.Max(1f, Eto.Drawing.SystemFonts.Default().Size / 9f);
            return (int)Math.Ceiling(size * scale);
        }

        public int DecimalPlaces
        {
            set
            {
                if (m_numericupdown == null)
                {
                    return;
                }
                m_numericupdown.DecimalPlaces = value;
            }
        }

        public double Increment
        {
            set
            {
                if (m_numericupdown == null)
                {
                    return;
                }
                m_numericupdown.Increment = value;
            }
        }

        /// <summary>
        /// Acts only when the slot already holds content; it then runs the same change action as
        /// clicking the link.
        /// </summary>
        public void AddTexture()
        {
            if (ViewModel != null && ViewModel.RenderContentCollection.Count() > 0)
            {
                ViewModel.ChangeChildClick();
            }
        }
        /// <summary>
        /// Hands the file name to the view model, which creates and assigns the texture.
        /// </summary>
        public void AddTextureFromFile(string filename)
        {
            if (ViewModel != null)
            {
                ViewModel.AddTextureFromFilename(filename);
            }
        }

        /// <summary>
        /// Runs the registered remove task for this slot. The task, the view model, the origin
        /// factory and an origin must all exist, and the factory's instance id array must hold
        /// exactly one id, so a slot that is empty or shows several contents is left alone.
        /// </summary>
        public void RemoveTexture()
        {
            DataSources.TaskManager taskManager = new DataSources.TaskManager();
            UICommand task = taskManager.Find(RdkUUIDs.uuidTaskSubNodeCtrlRemove); // Remove Subnode

            if (task == null)
                return;

            if (ViewModel == null)
            {
                return;
            }

            DataSources.MenuTaskOriginFactory factory = GetTaskOriginFactory();
            if (factory == null)
            {
                return;
            }

            if (factory.GetInstanceIdArray().Count() != 1)
            {
                return;
            }

            UICommandOrigin origin = factory.Origin();
            if (origin == null)
            {
                return;
            }
           

            // The origin is kept reachable until after the task has run with it.
            task.UserExecute(origin);
            GC.KeepAlive(origin);
        }

        #endregion

        #region UI Controls Events
        /// <summary>
        /// Raised after a view model "RenderContent" change has refreshed all controls.
        /// </summary>
        public delegate void RendercontentChanegedHandler(object sender, EventArgs e);
        public event RendercontentChanegedHandler OnRenderContentChanged;


        /// <summary>
        /// Raised by FlagPropertyChanged so owners can react to child-slot changes.
        /// </summary>
        public delegate void ChildSlotHandler(object sender, ChildSlotEventArgs e);
        public event ChildSlotHandler OnChildSlotHandler;

        #endregion


        #region Subroutines (Etos)


        /// <summary>
        /// Creates every child control anew from the current flags and Kind. It runs from the
        /// constructor and again from PictureMaterial, so lambdas attached here belong to the new
        /// instances while named handlers are re-attached by RegisterControlEvents. Each control's
        /// visibility follows its show flag. The link, preview, browse, remove and add controls,
        /// the add table and the slider are registered as drop targets, and the link and preview
        /// also start drags.
        /// </summary>
        void InitializeComponent()
        {
            // Set Control's Value



            m_image = new PreviewControl();

            m_image.Size = new Size(18, 18);

            m_panel = new Panel();
            m_add_button = new Button();
            m_add_button.Size = new Size(m_on_off_button_size, m_on_off_button_size);
            m_add_button.Style = "noborder";
            var add_button_table = new TableLayout
            {
                Rows =
                {
                    null as TableRow,
                    new TableRow(m_add_button) { ScaleHeight = false },
                    null as TableRow,
                }
            };
            m_empty_label = new SubnodeDrawableCtrl();
            m_empty_space = new TableCell(m_empty_label, true);
            m_empty_label.TextColor = RdkUtilities.TextColor_MacWin();
            if (Kind == RenderContentKind.Texture)
            {
                var help = Localization.LocalizeString("click to add texture", 319);
                m_empty_label.Text = help;
            }
            if (Kind == RenderContentKind.Material)
            {
                var help = Localization.LocalizeString("click to add material", 1036);
                m_empty_label.Text = help;
            }
            m_add_button_table = new TableLayout
            {
                Rows =
                {
                    null as TableRow,
                    new TableRow(new TableCell[]{m_empty_space, new TableCell(add_button_table, false) }){ ScaleHeight = false},
                    null as TableRow,
                }
            };

            if (Kind == RenderContentKind.Texture)
            {
                m_add_button.Image = m_add_texture_icon;
                m_add_button.ImagePosition = ButtonImagePosition.Right;
                m_add_button.ToolTip = Localization.LocalizeString("Add a new texture.", 314);
            }
            if (Kind == RenderContentKind.Material)
            {
                m_add_button.Image = m_add_material_icon;
                m_add_button.ImagePosition = ButtonImagePosition.Right;
                m_add_button.ToolTip = Localization.LocalizeString("Add a new material.", 315);
            }
            if (Kind == RenderContentKind.Environment)
            {
                m_add_button.Image = m_add_environment_icon;
                m_add_button.ImagePosition = ButtonImagePosition.Right;
                m_add_button.ToolTip = Localization.LocalizeString("Add a new environment.", 1911);
            }

            m_button_mac = new Button();
            m_button_mac.Size = new Size(m_on_off_button_size, m_on_off_button_size);
            m_button_mac.Image = m_folder_icon;
            m_button_mac.ToolTip = Localization.LocalizeString("Browse in folder.", 316);
            m_button_mac.Style = "noborder";

            //Alpha transparency button for Mac
            m_alpha_transparency_btn = new ButtonWithState();
            m_alpha_transparency_btn.Size = new Size(m_on_off_button_size, m_on_off_button_size);
            m_alpha_transparency_btn.Image = m_alpha_transparency_icon;
            m_alpha_transparency_btn.ToolTip = Localization.LocalizeString("Alpha transparency", 317);
            m_alpha_transparency_btn.Style = "noborder";

            //Alpha transparency button item for Win
            m_alpha_transparency_seg_win_btn = new ButtonSegmentedItem
            {
                ToolTip = Localization.LocalizeString("Alpha transparency", 317),
                Image = m_alpha_transparency_icon
            };

            //Segmented button for Win
            m_buttons = new SegmentedButton()
            {
                Style = "nofocusnoborder",
                SelectionMode = SegmentedSelectionMode.Multiple
            };
            m_buttons.Items.Add(m_alpha_transparency_seg_win_btn);

            m_numericupdown = new Rhino.UI.Controls.NumericUpDownWithUnitParsing(true)
            {
                HideAlternateTextWhenValueChanges = true,
                Height = ScaleToFont(20),
                DecimalPlaces = 1,
                Increment = 1,
                MinValue = 0,
                MaxValue = 100,
                TextAlignment = TextAlignment.Left,
                AlternateText = Localization.LocalizeString("Varies", 780),
                Width = ScaleToFont(60),
                ValueUpdateMode = Rhino.UI.Controls.NumericUpDownWithUnitParsingUpdateMode.SelectedValueChangedOrEnterKeyPressed,
                Suffix = "%",
                EscKeyDeletesValue = false,
            };
           
            if (HostUtils.RunningOnOSX)
            {
                var font = Eto.Drawing.SystemFonts.Default();
                m_numericupdown.Font = new Eto.Drawing.Font(font.Family, font.Size*0.8f, font.FontStyle, font.FontDecoration);
            }

            m_hyperlink = new SubnodeLabel
            {
                Text = m_add_child_content_string,
            };
            m_remove_button = new Button();
            m_remove_button.Size = new Size(m_on_off_button_size, m_on_off_button_size);
            m_remove_button.Image = m_remove_icon;
            m_remove_button.Style = "noborder";
            if (Kind == RenderContentKind.Texture)
            {
                m_remove_button.ToolTip = Localization.LocalizeString("Remove texture", 320);
            }
            if (Kind == RenderContentKind.Material)
            {
                m_remove_button.ToolTip = Localization.LocalizeString("Remove material", 321);
            }
            if (Kind == RenderContentKind.Environment)
            {
                m_remove_button.ToolTip = Localization.LocalizeString("Remove environment", 1670);
            }
            m_on_off_button = new ButtonWithState();
            m_on_off_button.Size = new Size(m_on_off_button_size, m_on_off_button_size);
            m_on_off_button.Image = m_on_icon;
            m_on_off_button.ButtonEnabled = true;
            if (Kind == RenderContentKind.Texture)
            {
                m_on_off_button.ToolTip = Localization.LocalizeString("Turn texture on/off", 322);
            }
            if (Kind == RenderContentKind.Material)
            {
                m_on_off_button.ToolTip = Localization.LocalizeString("Turn material on/off", 350);
            }
            if (Kind == RenderContentKind.Environment)
            {
                m_on_off_button.ToolTip = Localization.LocalizeString("Turn environment on/off", 1851);
            }
            m_on_off_button.Style = "noborder";
            m_texture_text = new Label
            {
                Text = m_title,
                TextAlignment = TextAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
            };
            m_slider = new Slider("SNC" + m_subnode_name);
            m_slider.Suffix = "%"; // 노드 Amount의 textbox같은 부분의 오른쪽에 표시되는 글자 

            if (m_title.Equals(string.Empty))
            {
                m_texture_text.Visible = false;
            }

            m_numeric_stepper_table = new TableLayout()
            {
                Padding = new Padding(3, 0, 0, 0),
                Rows =
                {
                    null as TableRow,
                    m_numericupdown,
                    null as TableRow
                }
            };

            m_slider_table = new TableLayout()
            {
                Padding = new Padding(3, 0, 0, 0),
                Rows =
                {
                    null as TableRow,
                    m_slider,
                    null as TableRow
                }
            };




            m_on_off_button.Visible = m_show_checkbox;
            m_numericupdown.Visible = m_show_numericupdown;
            m_numeric_stepper_table.Visible = m_show_numericupdown;
            m_image.Visible = m_show_preview;
            m_slider.Visible = m_show_slider;
            m_slider_table.Visible = m_show_slider;

            m_alpha_transparency_btn.Visible = m_has_alpha_transparency;
            m_buttons.Visible = m_has_alpha_transparency;

            if (m_PictureMaterial)
            {
                m_add_button.Visible = false;
            }

            // Hook Control's Event
            m_hyperlink.MouseDown += (sender, e) => m_startLocation = e.Location;
            m_hyperlink.MouseUp += (sender, e) => m_startLocation = PointF.Empty;
            m_image.MouseDown += (sender, e) => m_startLocation = e.Location;
            m_image.MouseUp += (sender, e) => m_startLocation = PointF.Empty;


            m_empty_label.MouseEnter += (sender, e) => Cursor = new Cursor(CursorType.Pointer);
            m_empty_label.MouseLeave += (sender, e) => Cursor = new Cursor(CursorType.Arrow);
            m_hyperlink.MouseMove += (sender, e) => StartDragAndDrop(e);
            m_image.MouseMove += (sender, e) => StartDragAndDrop(e); //이미지 위치에서 드래그 드랍 수행

            InitialieDragDrop(m_hyperlink);
            InitialieDragDrop(m_add_button_table);
            InitialieDragDrop(m_button_mac);
            InitialieDragDrop(m_remove_button);
            InitialieDragDrop(m_add_button);
            //Slider Will be DragDrop Destination.
            InitialieDragDrop(m_slider);

            InitialieDragDrop(m_image);

        }

        /// <summary>
        /// Starts a drag of the slot's contents once the pointer has moved far enough from where it
        /// was pressed. The primary button drags to another child slot, while the alternate button
        /// with Control drags to a parent. Both paths need a view model with a non-empty
        /// collection.
        /// </summary>
        private void StartDragAndDrop(MouseEventArgs e)
        {
            // Built lazily: it packs each drag-drop entry of the view model into one DataObject,
            // keyed by that entry's data id, and returns null for an empty or missing collection.
            Func<DataObject> data_object = () =>
            {
                var contents = ViewModel.RenderContentCollection;
                if (contents is null)
                {
                    return null;
                }

                if (contents.Count() == 0)
                {
                    return null;
                }

                DataObject data = new DataObject();
                var dragdropCollection = ViewModel.DragDropDataCollection;
                for (int i = 0; i < dragdropCollection.Count(); i++)
                {
                    var dragDropDataObject = dragdropCollection.At(i);
                    data.SetData(dragDropDataObject.Buffer(), dragDropDataObject.DataId());
                }
                return data;
            };
            // Example: pressed at (10,10) and now at (13,14) gives a distance of 5, which starts a
            // drag only if it reaches Drag.DragOffset.
            bool drag_exceed = m_startLocation.Distance(e.Location) >= Drag.DragOffset;
            //Drag and Drop from child to child
            if (e.Buttons == MouseButtons.Primary && drag_exceed)
            {
               
                if (ViewModel == null)
                {
                    return;
                }

                var contents = ViewModel.RenderContentCollection;
                if (contents is null)
                {
                    return;
                }

                if (contents.Count() == 0)
                {
                    return;
                }

                DoDragDrop(data_object(), DragEffects.All);
                // Marked handled so the move that started the drag is not processed further.
                e.Handled = true;
            }

            if ((e.Buttons == MouseButtons.Alternate && e.Modifiers.HasFlag(Keys.Control)) && drag_exceed)
            {
                //Drag and Drop from child to parent
               
                if (ViewModel == null)
                {
                    return;
                }

                var contents = ViewModel.RenderContentCollection;
                if (contents == null)
                {
                    return;
                }

                if (contents.Count() == 0)
                {
                    return;
                }

                DoDragDrop(data_object(), DragEffects.All);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Makes a control accept drops. Each drag event picks its effect from the modifiers: on
        /// Windows Control means Copy and Alt means Link, on macOS Alt (Option) means Copy and
        /// Control means Link, and no modifier means Move; any other combination leaves the effect
        /// as the event supplied it.
        /// </summary>
        private void InitialieDragDrop(Control con)
        {
            con.AllowDrop = true;

            con.DragEnter += (sender, e) =>
            {
                if (HostUtils.RunningOnWindows)
                {
                    //ctrl 누르고 있는 상태
                    if (e.Modifiers == Keys.Control)
                        e.Effects = DragEffects.Copy;

                    //opt 누르고 있는 상태
                    if (e.Modifiers == Keys.Alt)
                        e.Effects = DragEffects.Link;
                }

                if (HostUtils.RunningOnOSX)
                {
                    //opt 누르고 있는 상태
                    if (e.Modifiers == Keys.Alt)
                        e.Effects = DragEffects.Copy;

                    //ctrl 누르고 있는 상태
                    if (e.Modifiers == Keys.Control)
                        e.Effects = DragEffects.Link;
                }

                //modifier 없는 상태
                if (e.Modifiers == 0)
                    e.Effects = DragEffects.Move;
                // The link is highlighted while something is dragged over the row; Windows uses
                // the theme highlight instead of the system link colour.
                m_hyperlink.TextColor = SystemColors.LinkText; // label

                if (HostUtils.RunningOnWindows)
                {
                    m_hyperlink.TextColor = Rhino.UI.ThemeSettings.Content.Highlight;
                }
            };
            con.DragEnter += (sender, e) =>
            {
                if (HostUtils.RunningOnWindows)
                {
                    //ctrl 누르고 있는 상태
                    if (e.Modifiers == Keys.Control)
                        e.Effects = DragEffects.Copy;

                    //opt 누르고 있는 상태
                    if (e.Modifiers == Keys.Alt)
                        e.Effects = DragEffects.Link;
                }

                if (HostUtils.RunningOnOSX)
                {
                    //opt 누르고 있는 상태
                    if (e.Modifiers == Keys.Alt)
                        e.Effects = DragEffects.Copy;

                    //ctrl 누르고 있는 상태
                    if (e.Modifiers == Keys.Control)
                        e.Effects = DragEffects.Link;
                }

                //modifier 없는 상태
                if (e.Modifiers == 0)
                    e.Effects = DragEffects.Move;
                
                // Tells the view model's drag reader that a drag has entered, from a second
                // DragEnter handler on the same control.
                m_view_model.DragDropRead.DragEntered();
            };

            con.DragLeave += (sender, e) =>
            {
                if (HostUtils.RunningOnWindows)
                {
                    //ctrl 누르고 있는 상태
                    if (e.Modifiers == Keys.Control)
                        e.Effects = DragEffects.Copy;

                    //opt 누르고 있는 상태
                    if (e.Modifiers == Keys.Alt)
                        e.Effects = DragEffects.Link;
                }

                if (HostUtils.RunningOnOSX)
                {
                    //opt 누르고 있는 상태
                    if (e.Modifiers == Keys.Alt)
                        e.Effects = DragEffects.Copy;

                    //ctrl 누르고 있는 상태
                    if (e.Modifiers == Keys.Control)
                        e.Effects = DragEffects.Link;
                }

                //modifier 없는 상태
                if (e.Modifiers == 0)
                    e.Effects = DragEffects.Move;

                // Restores the link colour. The drag reader is told the drag has left only when
                // the primary button is reported.
                m_hyperlink.TextColor = RdkUtilities.TextColor_MacWin();

                if (e.Buttons == MouseButtons.Primary)
                {
                    m_view_model.DragDropRead.DragExited();
                }
            }; 

            // Keeps the effect updated while the modifiers change during the drag.
            con.DragOver += (sender, e) =>
            {
                if (HostUtils.RunningOnWindows)
                {
                    //ctrl 누르고 있는 상태
                    if (e.Modifiers == Keys.Control)
                        e.Effects = DragEffects.Copy;

                    //opt 누르고 있는 상태
                    if (e.Modifiers == Keys.Alt)
                        e.Effects = DragEffects.Link;
                }

                if (HostUtils.RunningOnOSX)
                {
                    //opt 누르고 있는 상태
                    if (e.Modifiers == Keys.Alt)
                        e.Effects = DragEffects.Copy;

                    //ctrl 누르고 있는 상태
                    if (e.Modifiers == Keys.Control)
                        e.Effects = DragEffects.Link;
                }

                //modifier 없는 상태
                if (e.Modifiers == 0)
                    e.Effects = DragEffects.Move;

            };

            // On drop, restores the link colour, gathers all payload formats, chooses Copy, Link
            // or Move from the modifiers the same way as the effects, and lets the view model
            // apply the drop inside one undo step.
            con.DragDrop += (sender, e) =>
            {
                m_hyperlink.TextColor = RdkUtilities.TextColor_MacWin();
                if (e.Data != null)
                {
                    // The drag source is either another row or a colour button; both casts give
                    // null for anything else.
                    var source = e.Source as SubNodeCtrl;
                    var sourceButton = e.Source as ColorButton;
                    RDK.DragDrop.DragDrop.DragOperation dragoperation = RDK.DragDrop.DragDrop.DragOperation.None;

                    //not allow drag itself on control
                    if (source != null && this.ID.Equals(source.ID))
                    {
                        return;
                    }

                    // Collect all the shareable mime items in the DataObject
                    DragDropDataCollection dragDropCollection = new DragDropDataCollection();
                    // A format whose data cannot be read is skipped by the empty catch, so one bad
                    // format does not stop the other formats from being collected.
                    foreach (var dataType in e.Data.Types)
                    {
                        try
                        {
                            var buffer = e.Data.GetData(dataType);
                            if (buffer != null)
                            {
                                DragDropData dragDropData = new DragDropData(dataType, buffer, buffer.Length);
                                dragDropCollection.Append(dragDropData);
                            }
                        }
                        catch { }
                    }

                    if (HostUtils.RunningOnWindows)
                    {
                        //ctrl 누르고 있는 상태
                        if (e.Modifiers == Keys.Control)
                            dragoperation = RDK.DragDrop.DragDrop.DragOperation.Copy;

                        //opt 누르고 있는 상태
                        if (e.Modifiers == Keys.Alt)
                            dragoperation = RDK.DragDrop.DragDrop.DragOperation.Link;
                    }

                    if (HostUtils.RunningOnOSX)
                    {
                        //opt 누르고 있는 상태
                        if (e.Modifiers == Keys.Alt)
                            dragoperation = RDK.DragDrop.DragDrop.DragOperation.Copy;

                        //ctrl 누르고 있는 상태
                        if (e.Modifiers == Keys.Control)
                            dragoperation = RDK.DragDrop.DragDrop.DragOperation.Link;
                    }

                    //modifier 없는 상태
                    if (e.Modifiers == 0)
                        dragoperation = RDK.DragDrop.DragDrop.DragOperation.Move;

                    // Take action
                    if(ViewModel == null)
                    {
                        return;
                    }

                   // Disposing the undo helper at the end of the block closes the record, so
                   // everything the drop changes undoes together.
                   using (ViewModel.NewUndoHelper(Localization.LocalizeString("Content dropped", 782)))
                    {
                        var issucess = ViewModel.DropContents(dragDropCollection, dragoperation);
                        // Only a successful move is reported back to the source, so the source can
                        // finish its side of the move.
                        if (issucess && dragoperation == RDK.DragDrop.DragDrop.DragOperation.Move)
                        {
                            if (!(source is null))
                            {
                                source.NotifyDropCompleted(dragoperation);
                            }
                            else if (!(sourceButton is null))
                            {
                                sourceButton.NotifyDropCompletedContent(dragoperation);
                            }
                        }
                    }
                }
            };
        }

        void SetVaries()
        {
        }

        #region HookEvent

        /// <summary>
        /// Flips the toggle and writes the new state into the view model with the control handlers
        /// detached, then re-evaluates which controls are enabled and visible.
        /// </summary>
        void OnCheckedChanged(object sender, EventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            UnRegisterControlEvents();

            m_on_off_button.ButtonEnabled = !m_on_off_button.ButtonEnabled;
            ViewModel.CheckBox = m_on_off_button.ButtonEnabled;
            RegisterControlEvents();
            EnableDisableControls();
        }

        /// <summary>
        /// Mouse-down on the empty area: the primary button opens the add menu, and the alternate
        /// button builds and shows the slot context menu with bOnItem false, the variant for when
        /// the click is not on an item. The event is always marked handled.
        /// </summary>
        void OnShowAddNewORContextMenu(object sender, MouseEventArgs e)
        {
            if (e.Buttons == MouseButtons.Primary)
            {
                AddButtonMenu();
            }
            if (e.Buttons == MouseButtons.Alternate)
            {
                SetContextMenu(false);
                if (ContextMenu != null)
                {
                    ContextMenu.Show();
                }
            }
            e.Handled = true;
        }

        void OnShowAddNew(object sender, EventArgs e)
        {
            AddButtonMenu();
        }
        /// <summary>
        /// Handlers stay detached while the view model removes the child, so the resulting
        /// refreshes do not re-enter control handlers.
        /// </summary>
        void OnRemove(object sender, EventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }
            UnRegisterControlEvents();
            ViewModel.RemoveChildContent();
            RegisterControlEvents();
        }
        /// <summary>
        /// Alternate-button presses on the link or preview are marked handled; the menu for them is
        /// built on the matching mouse up in OnHyperLinkClick.
        /// </summary>
        private void OnHyperlinkMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Buttons == MouseButtons.Alternate)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Primary click with exactly one content selects it when the view model has a name; when
        /// the name is null, or the slot is empty, it opens the change action instead. Several
        /// contents do nothing. Each action is posted with AsyncInvoke so it runs after the mouse
        /// event returns, and ViewModel is checked again at that point.
        /// </summary>
        private void OnHyperLinkClick(object sender, MouseEventArgs e)
        {
            if (e.Buttons == MouseButtons.Primary)
            {
                if (ViewModel == null)
                {
                    return;
                }

                RenderContentCollection collection = ViewModel.RenderContentCollection;
                if (collection == null)
                {
                    return;
                }
                int count = collection.Count();
                if (count == 1)
                {
                    if (ViewModel.Name != null)
                    {
                        Application.Instance.AsyncInvoke(() =>
                        {
                            if (ViewModel == null)
                            {
                                return;
                            }
                            ViewModel.SelectChildContent();

                        });
                    }
                    else
                    {
                        Application.Instance.AsyncInvoke(() =>
                        {
                            if (ViewModel == null)
                            {
                                return;
                            }
                            ViewModel.ChangeChildClick();

                        });
                    }
                }

                if (count == 0)
                {
                    Application.Instance.AsyncInvoke(() =>
                    {
                        if (ViewModel == null)
                        {
                            return;
                        }
                        ViewModel.ChangeChildClick();

                    });
                }
            }

            if (e.Buttons == MouseButtons.Alternate)
            {
                SetContextMenu(true);
                if (ContextMenu != null)
                {
                    ContextMenu.Show();
                }
            }
        }

        /// <summary>
        /// Show add slot menu
        /// From Addbutton 
        /// On(e.Buttons == MouseButtons.Primary)
        /// </summary>
        void AddButtonMenu()
        {
            // Picture materials skip the menu and go straight to the change action.
            if (m_PictureMaterial)
            {
                if (ViewModel != null)
                    ViewModel.ChangeChildClick();
                return;
            }

            //각 서브노드의 첫 번째 노드를 가져옴(이후 해당 노드에서는 연결된 체인을 타고 갈 수 있다.)
            RenderContent parent = ViewModel.FirstParent;

            // The menu is built from the first parent content; without one there is nothing to
            // attach to.
            if (parent is null)
            {

                return;
            }

            ContextMenu addMenu = new ContextMenu();

            UICommandOrigin uiCommandOrigin;
            bool allowNone = true;

            var factory = GetTaskOriginFactory();
            MenuTaskCollection menuTaskCollection = new MenuTaskCollection();
            var kind = RdkUtilities.GetKindFromContent(parent.TopLevelParent);
            // The origin describes a "new" button on this slot: the kind of the parent's top-level
            // content, the parent's native pointer and the slot name.
            uiCommandOrigin = factory.SubNodeNewButtonTaskOrigin(kind, parent.CppPointer, ViewModel.ChildSlotName);
            menuTaskCollection.Build(uiCommandOrigin, allowNone);


            // Only tasks outside submenus are added. Inserting at index 0 puts each item above the
            // previous ones, so the menu lists tasks in reverse collection order, with any
            // requested separators around each task.
            for (int i = 0; i < menuTaskCollection.Count(); i++)
            {
                UICommand task = menuTaskCollection.Task(i);
                UICommandSeparator taskMenuSeperator = task.MenuSeparators();
                UICommandSubMenus taskBelongsToSubMenu = task.SubMenu();
                if (taskBelongsToSubMenu == UICommandSubMenus.None)
                {
                    if (taskMenuSeperator == UICommandSeparator.Upper || taskMenuSeperator == UICommandSeparator.Both)
                        addMenu.Items.AddSeparator(0);
                    addMenu.Items.Add(new ContextMenuCommandAddButton(task, uiCommandOrigin, m_content_kind, allowNone, this, true), 0);
                    if (taskMenuSeperator == UICommandSeparator.Low || taskMenuSeperator == UICommandSeparator.Both)
                        addMenu.Items.AddSeparator(0);
                }
            }

            // The builder fills id_array with task ids for the addable types of this kind. Ids
            // that match a built task become menu items, and ids with no matching task become
            // separators, again inserted at the top.
            InstanceIdArray id_array = new InstanceIdArray();
            TaskTypeListBuilder taskTypeListBuilder = new TaskTypeListBuilder(id_array, this.m_content_kind);
            var addable = new RenderContentCollection();
            taskTypeListBuilder.Build(addable);


            var additems = new List<ContextMenuCommand>();
            var cnt = id_array.Count();

            addMenu.Items.AddSeparator(0);
            for (int i = 0; i < id_array.Count(); i++)
            {
                var task = menuTaskCollection.Find(id_array.At(i));
                if (task != null)
                {
                    addMenu.Items.Add(new ContextMenuCommandAddButton(task, uiCommandOrigin, m_content_kind, allowNone, this, true), 0);
                }
                else
                {
                    addMenu.Items.AddSeparator(0);
                }
            }

            UInt32 flags = 1;
            UnsafeNativeMethods.CRhRdkTask_RhRdkSetFlagsForMoreTypes(flags);
            GC.KeepAlive(uiCommandOrigin); //Must not be collected, because it was referenced in unsafe block.

            // The factory is disposed once the items hold their origin, before the menu is shown.
            factory.Dispose();

            addMenu.Show();
        }

        private void OnFolderClick(object sender, EventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }
            ViewModel.ChangeChildClick();
        }

        /// <summary>
        /// Prompt text for the current kind; any kind other than texture, material or environment
        /// gets the generic content text.
        /// </summary>
        private string GetAddContentChildSlotString()
        {
            if (m_content_kind == RenderContentKind.Texture)
            {
                return Localization.LocalizeString("(click to assign texture)", 1371);
            }
            else if (m_content_kind == RenderContentKind.Material)
            {
                return Localization.LocalizeString("(click to assign material)", 1372);
            }
            else if (m_content_kind == RenderContentKind.Environment)
            {
                return Localization.LocalizeString("(click to assign environment)", 1373);
            }
            else
            {
                return Localization.LocalizeString("(click to assign content)", 1374);
            }
        }

        #endregion

        /// <summary>
        /// Builds the row left to right: title, preview, stretching middle panel, alpha, remove,
        /// on/off and browse. The amount stepper and slider sit in a fixed-width column on the
        /// right. It runs from the constructor, PictureMaterial and AllowSliderToChange, and each
        /// run creates new wrapper tables.
        /// </summary>
        void InitializeLayout()
        {
            TableRow mainrow = new TableRow();

            if (!m_texture_text.Equals(string.Empty))
            {
                mainrow.Cells.Add(m_texture_text);
            }


            // Create table for ON/OFF button
            var on_off_button_table = new TableLayout
            {
                Padding = new Padding(0, 0, 0, 0),
                Rows =
                {
                    null as TableRow,
                    new TableRow(m_on_off_button),
                    null as TableRow,
                }
            };

            // Create table for alpha button
            var alpha_transparency_button_table = new TableLayout
            {
                Padding = new Padding(0, 0, 0, 0),
                Rows =
                {
                    null as TableRow,
                    new TableRow(m_alpha_transparency_btn),
                    null as TableRow,
                }
            };

            // On Windows the alpha button is a segmented button
            if (HostUtils.RunningOnWindows)
            {
                // Windows places the segmented alpha item instead of the stand-alone toggle
                // button.
                alpha_transparency_button_table = new TableLayout
                {
                    Padding = new Padding(0, 0, 0, 0),
                    Rows =
                    {
                        null as TableRow,
                        new TableRow(m_buttons),
                        null as TableRow,
                    }
                };
            }

            // Create table for remove button
            var remove_button_table = new TableLayout
            {
                Padding = new Padding(0, 0, 0, 0),
                Rows =
                {
                    null as TableRow,
                    new TableRow(m_remove_button),
                    null as TableRow,
                }
            };



            // The right padding of 2 keeps the thumbnail off the middle panel.
            m_image_table = new TableLayout
            {
                Padding = new Padding(0, 0, 2, 0),
                Rows =
                {
                    null as TableRow,
                    new TableRow(m_image),
                    null as TableRow,
                }
            };
            m_hyperlink_table = new TableLayout
            {
                Padding = new Padding(0, 0, 0, 0),
                Rows =
                {
                    null as TableRow,
                    new TableRow(m_hyperlink) { ScaleHeight = false },
                    null as TableRow,
                }
            };

            // The row starts in the empty state; EnableDisableControls swaps in the link table
            // once content exists.
            m_panel.Content = m_add_button_table;

            //ScaleHeight는 테이블을 Resize(드래그)할 때 늘어난 부분만큼 해당 셀도 늘릴 것인가:default = true
            mainrow.Cells.Add(new TableCell(m_image_table, false));
            // Only the middle panel stretches, so extra width goes to the name or prompt.
            mainrow.Cells.Add(new TableCell(m_panel, true));
         
            mainrow.Cells.Add(alpha_transparency_button_table);
            mainrow.Cells.Add(remove_button_table);
            mainrow.Cells.Add(on_off_button_table);
            mainrow.Cells.Add(new TableCell(m_button_mac, false));
            mainrow.ScaleHeight = false;
            // Hover colouring for the preview, link and prompt backgrounds. Windows picks theme
            // colours for dark mode and the application's mouse-over paint colour otherwise. macOS
            // uses the shared hot colour and, in light mode, also switches the prompt text colour.
            m_panel.MouseEnter += (sender, e) =>
            {
                if (HostUtils.RunningOnWindows)
                {
                    //dark mode
                    if (HostUtils.RunningInDarkMode)
                    {
                        m_image_table.BackgroundColor = Rhino.UI.ThemeSettings.Content.HighlightHover; //background  
                        m_hyperlink_table.BackgroundColor = Rhino.UI.ThemeSettings.Content.HighlightHover; //add Texture hyperlink background
                        m_empty_label.BackgroundColor = Rhino.UI.ThemeSettings.Content.HighlightHover; //click to add texture hyperlink background
                    }
                    else
                    {
                        m_image_table.BackgroundColor = (Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.MouseOverControlStart)).ToEto(); //background
                        m_hyperlink_table.BackgroundColor = (Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.MouseOverControlStart)).ToEto(); //add Texture hyperlink background
                        m_empty_label.BackgroundColor = Eto.Drawing.SystemColors.ControlBackground; //click to add texture hyperlink background
                    }
                    m_empty_label.TextColor = RdkUtilities.TextColor_MacWin();
                }

                if (HostUtils.RunningOnOSX)
                {
                    if (!(HostUtils.RunningInDarkMode))
                    {
                        m_empty_label.TextColor = Eto.Drawing.SystemColors.ControlBackground;
                    }
                    m_image_table.BackgroundColor = RdkUtilities.HotBackgroundColor_MacWin(); //background
                    m_hyperlink_table.BackgroundColor = RdkUtilities.HotBackgroundColor_MacWin(); //add Texture hyperlink background
                    m_empty_label.BackgroundColor = RdkUtilities.HotBackgroundColor_MacWin(); //click to add texture hyperlink background
                }
            };
            // Leaving the panel clears all hover backgrounds and restores the prompt's text colour
            // for the platform.
            m_panel.MouseLeave += (sender, e) =>
            {
                m_image_table.BackgroundColor = Eto.Drawing.Colors.Transparent;
                m_hyperlink_table.BackgroundColor = Eto.Drawing.Colors.Transparent;
                m_empty_label.BackgroundColor = Eto.Drawing.Colors.Transparent;
                m_empty_label.TextColor = Eto.Drawing.SystemColors.ControlText;

                if (HostUtils.RunningOnWindows)
                {
                    m_empty_label.TextColor = RdkUtilities.TextColor_MacWin();
                }
            };

            var numeric_and_slider_table = new TableLayout
            {
                Rows =
                {
                    null as TableRow,
                    new TableRow
                    {
                        Cells =
                        {
                            new TableCell(m_numeric_stepper_table,false),
                            new TableCell(m_slider_table,false),
                        },
                    },
                    null as TableRow,
                }
            };

            // The left cell with the main row scales horizontally; the amount column keeps its own
            // width.
            var left_right_table = new TableLayout
            {
                Rows =
                {
                    new TableRow
                    {
                        Cells =
                        {
                            new TableCell(new TableLayout
                            {
                                Rows =
                                {
                                    null as TableRow,
                                    mainrow,
                                    null as TableRow,
                                }
                            }, true),
                            new TableCell(numeric_and_slider_table, false)
                        },
                        ScaleHeight = false,
                    },
                    null as TableRow,
                }
            };

            // Replaces the panel's whole content, so a rebuild discards the previous tables.
            Content = left_right_table;
        }


        private void OnLoadComplete(object sender, EventArgs e)
        {
        }

        private void OnUnLoad(object sender, EventArgs e)
        {
        }



        /// <summary>
        /// Attaches every named control handler once. Code that writes to controls calls
        /// UnRegisterControlEvents first and this afterwards, so the writes do not loop back into
        /// the view model.
        /// </summary>
        private void RegisterControlEvents()
        {
            if (!m_control_hook)
            {
                m_numericupdown.ValueChanged += NumericUpDownValueChanged;
                m_slider.PropertyChanged += SliderValueChanged;
                m_button_mac.Click += OnFolderClick;
                m_hyperlink.MouseUp += OnHyperLinkClick;
                m_hyperlink.MouseDown += OnHyperlinkMouseDown;
                m_image.MouseUp += OnHyperLinkClick;
                m_image.MouseDown += OnHyperlinkMouseDown;

                m_on_off_button.Click += OnCheckedChanged;
                m_remove_button.Click += OnRemove;
                m_empty_space.Control.MouseDown += OnShowAddNewORContextMenu;
                m_add_button.Click += OnShowAddNew;

                m_alpha_transparency_btn.Click += OnAlphaTransparencyClick;
                m_alpha_transparency_seg_win_btn.SelectedChanged += OnAlphaTransparencyClick;
                m_control_hook = true;
            }
        }

        /// <summary>
        /// Detaches exactly the set attached above; it does nothing when already detached.
        /// </summary>
        private void UnRegisterControlEvents()
        {
            if (m_control_hook)
            {
                m_numericupdown.ValueChanged -= NumericUpDownValueChanged;
                m_slider.PropertyChanged -= SliderValueChanged;
                m_button_mac.Click -= OnFolderClick;

                m_hyperlink.MouseUp -= OnHyperLinkClick;
                m_hyperlink.MouseDown -= OnHyperlinkMouseDown;

                m_image.MouseUp -= OnHyperLinkClick;
                m_image.MouseDown -= OnHyperlinkMouseDown;

                m_on_off_button.Click -= OnCheckedChanged;
                m_remove_button.Click -= OnRemove;
                m_empty_space.Control.MouseDown -= OnShowAddNewORContextMenu;
                m_add_button.Click -= OnShowAddNew;

                m_alpha_transparency_btn.Click -= OnAlphaTransparencyClick;
                m_alpha_transparency_seg_win_btn.SelectedChanged -= OnAlphaTransparencyClick;

                m_control_hook = false;
            }
        }
    
        /// <summary>
        /// Viewport update object that exists only between a slider's begin-change and end-change
        /// notifications.
        /// </summary>
        RDK.Utilities.RdkViewportUpdate m_viewportUpdate = null;
        /// <summary>
        /// Follows the slider's change phases: begin creates the viewport update, each intermediate
        /// change restarts the native timer, and end disposes the update.
        /// </summary>
        void ViewPortUpdate(System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("OnBeginChange"))
            {
                m_viewportUpdate = new RdkViewportUpdate();

            }
            if (e.PropertyName.Equals("OnChanging"))
            {
                UnsafeNativeMethods.RdkViewportUpdate_ResetTimer(350);
            }
            if (e.PropertyName.Equals("OnEndChanged"))
            {
                if (m_viewportUpdate != null)
                {
                    m_viewportUpdate.Dispose();
                    m_viewportUpdate = null;
                }

            }
        }
        /// <summary>
        /// Undo record held open for the whole slider drag, so a drag undoes as one step.
        /// </summary>
        private GenericController.NewUndoRecord m_slider_undo = null;

        /// <summary>
        /// Opens an undo record at the start of a slider drag, dropping any record left over, and
        /// closes it at the end. Each "Value" change is copied into the view model while this
        /// control is detached from both the widgets and the view model's change event, so the
        /// write does not bounce back.
        /// </summary>
        void SliderValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(ViewModel == null || m_slider==null)
            {
                return;
            }

            if (e.PropertyName.Equals("OnBeginChange"))
            {
                if(m_slider_undo != null)
                {
                    m_slider_undo.Dispose();
                    m_slider_undo = null;
                }
                m_slider_undo = m_view_model.NewUndoHelper(Localization.LocalizeString("Amount changed", 2));//"Undo: Amount changed"
            }
            if (e.PropertyName.Equals("OnEndChanged"))
            {
                if (m_slider_undo != null)
                {
                    m_slider_undo.Dispose();
                    m_slider_undo = null;
                }
            }
            ViewPortUpdate(e);

            if (e.PropertyName.CompareTo("Value") == 0)
            {
                try
                {
                    UnRegisterControlEvents();
                    if (ViewModel != null)
                    {
                        ViewModel.PropertyChanged -= ViewModelChanged;
                        // Writes are made at UI priority, and the previous priority that is
                        // returned is restored right after.
                        var eventpriority = ViewModel.SetEventPriority(Rhino.UI.Controls.InternalRdkViewModel.EventPriority.UI);
                        ViewModel.NumericUpDownValue = m_slider.Value;
                        ViewModel.SetEventPriority(eventpriority);
                        ViewModel.PropertyChanged += ViewModelChanged;
                    }
                    RegisterControlEvents();
                }
                catch
                {
                    if (m_slider_undo != null)
                    {
                        m_slider_undo.Dispose();
                        m_slider_undo = null;
                    }
                    RegisterControlEvents();
                }
            } // PropertyChange.Value
        }

        /// <summary>
        /// A null amount shows the "Varies" alternate text. Otherwise the value is divided by the
        /// scale and capped only at the maximum of each visible widget. Example: scale 1 and max
        /// 100 turn a stored 150 into 100, while values below the minimum pass through.
        /// </summary>
        private void SetNumericUpDownValue()
        {
            if (ViewModel == null)
            {
                return;
            }
            double? newvalue = ViewModel.NumericUpDownValue;
            if (newvalue == null)
            {
                m_numericupdown.IsAlternateTextVisible = true;
            }
            else
            {
                m_numericupdown.IsAlternateTextVisible = false;
                var value = (double)ViewModel.NumericUpDownValue / m_scale;
                if (m_show_numericupdown)
                {
                    if (value.CompareTo(m_numericupdown.MaxValue) > 0)
                    {
                        m_numericupdown.Value = m_numericupdown.MaxValue;
                    }
                    else
                    {
                        m_numericupdown.Value = value;
                    }
                }
                if (m_show_slider)
                {
                    if (value.CompareTo(m_slider.MaxValue) > 0)
                    {
                        m_slider.Value = m_slider.MaxValue;
                    }
                    else
                    {
                        m_slider.Value = (float)value;
                    }
                }
            }
        }
        /// <summary>
        /// Shows the on/off state of the view model on the on/off button.
        /// </summary>
        public void SetCheckBoxValue()
        {
            if (ViewModel == null)
            {
                return;
            }

            // The button's image and state are set with handlers detached.
            UnRegisterControlEvents();
            if (ViewModel.CheckBox != null)
            {
                if ((bool)ViewModel.CheckBox)
                {
                    m_on_off_button.Image = m_on_icon;
                    m_on_off_button.ButtonEnabled = true;
                }
                else
                {
                    m_on_off_button.Image = m_off_icon;
                    m_on_off_button.ButtonEnabled = false;
                }
            }
            else
            {
                // Null means the selected contents disagree, shown with the mixed icon and a null
                // button state.
                m_on_off_button.Image = m_on_off_varies_icon;
                m_on_off_button.ButtonEnabled = null;
            }
            RegisterControlEvents();
            EnableDisableControls();
        }



        /// <summary>
        /// Reflects the last SetHyperLinkAndSlider run.
        /// </summary>
        public bool HasContent => m_has_content;
        /// <summary>
        /// Switches the row between two states by content count. With content it enables the amount
        /// widgets, shows the preview, remove and on/off buttons, decides the alpha buttons and
        /// shows the link. When empty it disables and hides them, shows browse for non-materials
        /// and shows the add table.
        /// </summary>
        void EnableDisableControls()
        {
            if (ViewModel == null)
            {
                return;
            }

            RenderContentCollection contents = ViewModel.RenderContentCollection;
            
            if(contents != null && contents.Count() > 0)
            {

                m_numericupdown.Enabled = true;
                m_slider.Enabled = true;
                m_image.Enabled = true;

                if (m_has_alpha_transparency)
                {
                    var should_show = ShouldShowAlphaTransparency();
                    m_alpha_transparency_btn.Visible = should_show;
                    m_alpha_transparency_btn.Enabled = should_show;
                    m_buttons.Visible = should_show;
                    m_buttons.Enabled = should_show;
                }

                m_button_mac.Visible = false;
                m_remove_button.Visible = true;
                if (m_show_preview)
                {
                    m_image_table.Visible = true;
                }
                if (m_show_checkbox)
                {
                    m_on_off_button.Visible = true;
                }
                m_panel.Content = m_hyperlink_table;
            }
            else
            {

                m_numericupdown.Enabled = false;
                m_slider.Enabled = false;
                m_image.Enabled = false;
           
                m_remove_button.Visible = false;
                m_image_table.Visible = false;
                if (Kind != RenderContentKind.Material)
                {
                    m_button_mac.Visible = true;
                }

                if (m_show_checkbox)
                {
                    m_on_off_button.Visible = false;
                }
                m_panel.Content = m_add_button_table;

                if (m_has_alpha_transparency)
                {
                    m_alpha_transparency_btn.Visible = false;
                    m_alpha_transparency_btn.Enabled = false;
                    m_buttons.Visible = false;
                    m_buttons.Enabled = false;
                }

            }

            // Picture materials never show the add button, whatever the content state.
            if (m_PictureMaterial)
            {
                m_add_button.Visible = false;
            }
        }
        /// <summary>
        /// Decides whether the AlphaTransparency button is shown and enabled.
        /// </summary>
        /// <returns></returns>
        private bool ShouldShowAlphaTransparency()
        {
            // Returns true as soon as one non-null content is not an image texture whose file
            // format ImageFile reports as lacking alpha. Example: an image texture in such a file
            // followed by a procedural texture gives true because of the procedural one. An empty
            // collection, or one holding only null entries or only such image textures, gives
            // false.
            if (ViewModel == null) return false;
            RenderContentCollection contents = ViewModel.RenderContentCollection;
            if (contents == null || contents.Count() == 0) return false;
            for (int i = 0; i < contents.Count(); i++)
            {
                RenderContent rc = contents.ContentAt(i);
                if (rc != null)
                {
                    RenderTexture tx = rc as RenderTexture;
                    bool notalpha = tx != null && tx.IsImageBased() && !string.IsNullOrEmpty(rc.Filename) && !ImageFile.SupportsAlphaChannel(rc.Filename);
                    if (!notalpha) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the link text: one content shows its display name, several show "varies", and none
        /// shows the assign prompt with m_has_content false. A null view model name with content
        /// also forces "varies", and the slider's mixed state follows that same condition.
        /// </summary>
        void SetHyperLinkAndSlider()
        {
            if (ViewModel == null) return;
            RenderContentCollection collection = ViewModel.RenderContentCollection;
            if (collection != null)
            {
                string strvaries = Localization.LocalizeString("varies", 1375);
                if (collection.Count() > 0)
                {
                    RenderContent renderContent = collection.ContentAt(0);
                    if (renderContent != null)
                    {
                        m_has_content = true;
                        if (collection.Count() == 1)
                        {
                            m_hyperlink.Text = renderContent.DisplayName;
                        }
                        else
                        {
                            m_hyperlink.Text = strvaries;  //"varies";
                        }
                    }

                }
                else
                {
                    m_hyperlink.Text = m_add_child_content_string;
                    m_has_content = false;
                }
                if (ViewModel.Name == null && collection.Count() > 0)
                {
                    m_hyperlink.Text = strvaries; // "varies";
                    m_has_content = true;
                }
                if (m_show_slider)
                {
                    if (ViewModel.Name == null && collection.Count() > 0)
                    {
                        m_slider.Varies = true;
                        m_slider.Invalidate();
                    }
                    else
                    {
                        m_slider.Varies = false;
                        m_slider.Invalidate();
                    }
                }
            }

        }



        /// <summary>
        /// A "RenderContent" change refreshes everything in a fixed order (amount, on/off, alpha,
        /// link and slider, enable state) and then raises OnRenderContentChanged. The other
        /// property names each refresh a single part.
        /// </summary>
        private void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.CompareTo("RenderContent") == 0)
            {
                SetNumericUpDownValue(); // Amount 슬라이더
                SetCheckBoxValue(); // On/off 버튼
                SetAlphaTransparency();
                SetHyperLinkAndSlider();
                EnableDisableControls();
                if (OnRenderContentChanged != null)
                {
                    OnRenderContentChanged(this, new System.EventArgs());
                }
            }

            if (e.PropertyName.CompareTo("UpdatePreview") == 0)
            {
                UpdatePreview();
            }
            if (e.PropertyName.CompareTo("CheckBox") == 0)
            {
                SetCheckBoxValue();
            }
            if (e.PropertyName.CompareTo("NumericUpDownValue") == 0)
            {
                SetNumericUpDownValue();
            }
            if (e.PropertyName.CompareTo("AlphaTransparency") == 0)
            {
                SetAlphaTransparency();
            }
        }

        /// <summary>
        /// Fetches a new thumbnail only when the view model has content and the preview is shown.
        /// </summary>
        void UpdatePreview()
        {
            if (ViewModel == null)
            {
                return;
            }
            if (ViewModel.HasContent && m_show_preview)
            {
                m_image.GetPreviewImage();
            }
        }

        private Rhino.Render.UICommands.RenderUICommandContext GetUserControl()
        {
            return RenderUICommandContext.SubNodeControl;
        }

        /// <summary>
        /// Get TaskOriginFactories
        /// User always want Tasks for m_slot_name (child content)
        /// </summary>
        /// <returns></returns>
        public RDK.DataSources.MenuTaskOriginFactory GetTaskOriginFactory()
        {
            // Callers test for null here, because without a view model no factory is built.
            if (ViewModel == null)
            {
                return null;
            }
            RDK.DataSources.MenuTaskOriginFactory factory = new RDK.DataSources.MenuTaskOriginFactory();

            factory.UserControl = GetUserControl();


            // The ids of all contents in the slot form the factory's selection; RemoveTexture
            // relies on its count.
            DataSources.InstanceIdArray idArray = new DataSources.InstanceIdArray();
            RenderContentCollection collection = ViewModel.RenderContentCollection;
            if (collection != null)
            {
                foreach (RenderContent renderContent in collection)
                {
                    idArray.Append(renderContent.Id);
                }
            }

            // Tasks are scoped to this child slot and to the view model's native controller.
            factory.ChildSlotName = m_subnode_name;
            factory.SetInstanceIdArray(idArray);
            factory.SetController(ViewModel.CppPointer);
            return factory;
        }

        /// <summary>
        /// Rebuilds the context menu from the slot's tasks and assigns it before it is shown. Items
        /// are inserted at the top, so they appear in reverse task order. The close task is held
        /// back and finally placed first, above a separator.
        /// </summary>
        void SetContextMenu(bool bOnItem = true)
        {
            if (ViewModel == null)
            {
                return;
            }
            Eto.Forms.ContextMenu menu = new ContextMenu();
            SubNodeContextMenuCommand subnode_move_up_item = null;
            RenderContentKind renderContentKind = m_content_kind;

            ContextMenu = menu;

            DataSources.MenuTaskOriginFactory factory = GetTaskOriginFactory();
            if (factory == null)
            {
                return;
            }

            DataSources.MenuTaskCollection menuTaskCollection = new DataSources.MenuTaskCollection();
            UICommandOrigin origin = factory.Origin();

            menuTaskCollection.Build(origin , bOnItem );

            for (int i = 0; i < menuTaskCollection.Count(); i++)
            {

                UICommand task = menuTaskCollection.Task(i);
                UICommandSeparator taskMenuSeperator = task.MenuSeparators();
                UICommandSubMenus taskBelongsToSubMenu = task.SubMenu();
                if (taskBelongsToSubMenu == UICommandSubMenus.None)
                {
                    // The close task is kept aside so it can be placed at the very top after the
                    // loop.
                    if(task.Id() == RdkUUIDs.uuidTaskClose)
                    {
                        subnode_move_up_item = new SubNodeContextMenuCommand(task, origin , renderContentKind, this);
                    }
                    else if (taskBelongsToSubMenu == UICommandSubMenus.None)
                    {
                        if (taskMenuSeperator == UICommandSeparator.Upper || taskMenuSeperator == UICommandSeparator.Both)
                        {
                            menu.Items.AddSeparator(0);
                        }

                        menu.Items.Add(new SubNodeContextMenuCommand(task, origin, renderContentKind, this), 0);

                        if (taskMenuSeperator == UICommandSeparator.Low || taskMenuSeperator == UICommandSeparator.Both)
                        {
                            menu.Items.AddSeparator(0);
                        }
                    }
                }
            }

            if (subnode_move_up_item != null)
            {
                menu.Items.AddSeparator(0);
                menu.Items.Add(subnode_move_up_item,0);
            }
            
            // The origin stays reachable until all menu items referencing it exist; the factory is
            // released afterwards.
            GC.KeepAlive(origin);
            factory.Dispose(); 

            // The menu is released when it closes, in OnContextMenuClosed.
            ContextMenu.Closed += OnContextMenuClosed;

        }

        //! <summary>
        //! This function is called every time the context menu is closed.
        //! Right now it's only to dispose of the current context menu.
        //! </summary>
        public void OnContextMenuClosed(object sender, EventArgs e)
        {
            // The handler is removed first. Windows then only drops the reference, while other
            // platforms dispose the menu before clearing it.
            if (!(ContextMenu is null))
            {
                ContextMenu.Closed -= OnContextMenuClosed;

                if (HostUtils.RunningOnWindows)
                {
                    ContextMenu = null;
                }
                else
                {
                    ContextMenu.Dispose();
                    ContextMenu = null;
                }
            }
        }

        #region alpha_transparency

        /// <summary>
        /// Shared by the macOS button's Click and the Windows item's SelectedChanged. macOS flips
        /// the button state itself and writes it, while Windows reads the Selected state the
        /// segmented control has already toggled. Handlers stay detached during the write.
        /// </summary>
        private void OnAlphaTransparencyClick(object sender, EventArgs e)
        {
            UnRegisterControlEvents();

            if (ViewModel != null)
            {
                if (HostUtils.RunningOnOSX)
                {
                    m_alpha_transparency_btn.ButtonEnabled = !m_alpha_transparency_btn.ButtonEnabled;
                    ViewModel.AlphaTransparency = m_alpha_transparency_btn.ButtonEnabled; //ViewModel.AlphaTransparency := bool
                }
                else if (HostUtils.RunningOnWindows)
                {
                    ViewModel.AlphaTransparency = m_alpha_transparency_seg_win_btn.Selected;
                }
            }

            RegisterControlEvents();
        }

        /// <summary>
        /// Get Data (Number) to ViewModel -> from the widget (for numeric up down)
        /// </summary>
        void NumericUpDownValueChanged(object sender, EventArgs e)
        {
            // Detached so that updates coming back from the view model do not re-enter this
            // handler.
            UnRegisterControlEvents();
            if (ViewModel != null)
            {
                // Each committed stepper change is its own undo step, unlike the slider, which
                // keeps one record open for a whole drag.
                using (ViewModel.NewUndoHelper(Localization.LocalizeString("Amount changed", 506) /* "Undo: Amount changed"*/))
                {
                    ViewModel.NumericUpDownValue = m_numericupdown.Value * m_scale; //if values has not scale factor, m_scale is 1
                }
            }
            RegisterControlEvents();
        }

        /// <summary>
        /// Set alpha transparency ViewModel value 
        /// Bool setting for alpha transparency
        /// </summary>
        private void SetAlphaTransparency()
        {
            // Applies only when the slot has alpha transparency. A null view model value leaves
            // the buttons as they are. macOS shows the on state with a highlight background, and
            // Windows sets the segmented item's selection.
            if (m_has_alpha_transparency)
            {
                if (ViewModel == null)
                {
                    return;
                }

                if (ViewModel.AlphaTransparency != null)
                {
                    if (HostUtils.RunningOnOSX)
                    {
                        if ((bool)ViewModel.AlphaTransparency)
                        {
                            m_alpha_transparency_btn.BackgroundColor = Eto.Drawing.SystemColors.Highlight;
                            m_alpha_transparency_btn.ButtonEnabled = true;
                        }
                        else
                        {
                            m_alpha_transparency_btn.BackgroundColor = Eto.Drawing.SystemColors.ControlBackground;
                            m_alpha_transparency_btn.ButtonEnabled = false;
                        }
                    }
                    else if (HostUtils.RunningOnWindows)
                    {
                        m_alpha_transparency_seg_win_btn.Selected = (bool)ViewModel.AlphaTransparency;
                    }
                }
            }
        }
        #endregion

        #endregion

    }
    #endregion
}
