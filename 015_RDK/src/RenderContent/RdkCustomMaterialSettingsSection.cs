/*
 * Builds an Eto panel for a custom material's settings: gloss, reflectivity and transparency
 * sliders, each paired with a color button, plus a diffuse color button and an index-of-refraction
 * box with a preset menu. Values flow from the view model into the controls through
 * ViewModelChanged and DisplayData, which call the Set* helpers. Each helper detaches the control
 * handlers while it writes, so the write does not come back as an edit. User edits flow the other
 * way: the slider PropertyChanged handlers and the IOR stepper write the matching view model
 * property. The color buttons get their bindings in OnViewModelActivated and their listeners in
 * HookViewModel, and the IOR row is hidden whenever transparency compares equal to zero.
 */
#pragma warning disable 1591 // Missing XML comment for publicly visible type or member

using System;
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Controls;
using System.Runtime.InteropServices;
using Container = Eto.Forms.Container;

namespace RDK.RenderContent
{
    /// <summary>
    /// The fixed GUID is what typeof(RdkCustomMaterialSettingsSection).GUID returns, so this
    /// section class has an identifier that does not depend on its name.
    /// </summary>
    [Guid("A61A8653-09F7-4E53-96AD-BC393328980C")]
    class RdkCustomMaterialSettingsSection : CustomMaterialSettingsSection
    {
        // Stores the shine slider. If this is nullptr, then the values should be taken from the child document.
        private Rhino.UI.Controls.Slider m_shine_slider;

        // Stores the specular color picker. If this is null, then the values should be taken from the child document.
        private Controls.ColorButton m_specular_picker;

        // Stores the diffuse color picker. If this is null, then the values should be taken from the child document.
        private Controls.ColorButton m_diffuse_picker;

        // Stores the reflectivity slider. If this is null, then the values should be taken from the child document.
        private Rhino.UI.Controls.Slider m_reflectivity_slider;

        // Stores the reflectivity color picker. If this is null, then the values should be taken from the child document.
        private Controls.ColorButton m_reflectivity_picker;

        // Stores the transparency slider. If this is null, then the values should be taken from the child document.
        private Rhino.UI.Controls.Slider m_transparency_slider;

        // Stores the transparency color picker. If this is null, then the values should be taken from the child document.
        private Controls.ColorButton m_transparency_picker;

        // Stores the IOR value controller. If this is null, then the values should be taken from the child document.
        private Rhino.UI.Controls.NumericUpDownWithUnitParsing m_ior_stepper;

        // Used to lay out the IOR controls.
        private Label m_ior_label;

        // Provides the IOR menu.
        private Controls.IORButton m_ior_menu_button;

        /// <summary>
        /// Holds the menu taken from ViewModel.Menu when the IOR button is clicked, so
        /// OnContextMenuClosed can read the chosen command after the menu goes away.
        /// </summary>
        private RDK.Controls.Menu m_menu;

        // Provides the color edit control label.
        private Label m_color_label;

        /// <summary>
        /// Spacer labels holding a single space; one sits in the IOR row and one in the cell to its
        /// left, and EnableDisableControls hides and shows them together with the IOR controls.
        /// </summary>
        private Label m_ior_empty_label1;
        private Label m_ior_empty_label2;

        /// <summary>
        /// Returns an English and localized string pair built from the same text, with no caching
        /// between calls.
        /// </summary>
        public override Rhino.UI.LocalizeStringPair Caption
        {
            get
            {
                //use custom because would not get Render emitters section string
                return new Rhino.UI.LocalizeStringPair("Custom Settings",
                                              Rhino.UI.Localization.LocalizeString("Custom Settings", 353));
            }
        }

        /// <summary>
        /// A fixed section height of 70 reported to the host, independent of the controls' measured
        /// size.
        /// </summary>
        public override int SectionHeight => 70;

        /// <summary>
        /// Identifies the view model this section expects by the Type.GUID of
        /// RdkCustomMaterialViewModel.
        /// </summary>
        public override Guid ViewModelId => typeof(RdkCustomMaterialViewModel).GUID;

        #region Constructor and Destructor
        /// <summary>
        /// InitializeLayout places the fields that InitializeComponents creates, so it must run
        /// second; in the other order, the table cells would receive null controls.
        /// </summary>
        public RdkCustomMaterialSettingsSection()
        {
            InitializeComponents();
            InitializeLayout();

            LoadComplete += OnLoadComplete;
            UnLoad += OnUnLoad;
        }

        private bool bDisposed = false;
        protected override void Dispose(bool disposing)
        {
            // The bDisposed flag makes repeated Dispose calls no-ops. It is set before
            // base.Dispose, so a re-entrant call during base disposal also returns early.
            if (bDisposed)
                return;

            bDisposed = true;

            base.Dispose(disposing);

            // Only the four color buttons are disposed and nulled here; once they are null, the ?.
            // calls in HookViewModel and UnHookViewModel skip them.
            if (m_specular_picker != null)
            {
                m_specular_picker.Dispose();
                m_specular_picker = null;
            }

            if (m_diffuse_picker != null)
            {
                m_diffuse_picker.Dispose();
                m_diffuse_picker = null;
            }

            if (m_reflectivity_picker != null)
            {
                m_reflectivity_picker.Dispose();
                m_reflectivity_picker = null;
            }

            if (m_transparency_picker != null)
            {
                m_transparency_picker.Dispose();
                m_transparency_picker = null;
            }
        }

        #endregion // Constructor and Destructor

        private void InitializeComponents()
        {
            // One font is shared as TitleFont by all three sliders. On macOS it is rebuilt at 85%
            // of the default size, so a 13-point default becomes 11.05 points, with the same
            // family, style and decoration.
            var f = SystemFonts.Default();

            if (Rhino.Runtime.HostUtils.RunningOnOSX)
            {
                // the default system font on OS X looks too big
                f = new Eto.Drawing.Font(
                  f.Family,
                  f.Size * 0.85f,
                  f.FontStyle,
                  f.FontDecoration
                );
            }

            // All four color buttons are 35 by 25 and accept drops.
            m_specular_picker = new Controls.ColorButton
            {
                AllowDrop = true,
                Height = 25,
                Width = 35,
            };

            m_diffuse_picker = new Controls.ColorButton
            {
                AllowDrop = true,
                Height = 25,
                Width = 35,
            };

            m_shine_slider = new Rhino.UI.Controls.Slider("CustomMaterialSettingShineSlider")
            {
                DrawTextOnTop = true,
                Title = Rhino.UI.Localization.LocalizeString("Gloss finish", 1854),
                TitleFont = f,
                NewUIStyle = true
            };

            m_reflectivity_slider = new Rhino.UI.Controls.Slider("CustomMaterialSettingReflectivitySlider")
            {
                DrawTextOnTop = true,
                Title = Rhino.UI.Localization.LocalizeString("Reflectivity", 1855),
                TitleFont = f,
                NewUIStyle = true
            };

            m_reflectivity_picker = new Controls.ColorButton
            {
                AllowDrop = true,
                Height = 25,
                Width = 35,
            };

            m_transparency_slider = new Rhino.UI.Controls.Slider("CustomMaterialSettingransparencySlider")
            {
                DrawTextOnTop = true,
                Title = Rhino.UI.Localization.LocalizeString("Transparency", 1856),
                TitleFont = f,
                NewUIStyle = true
            };

            m_transparency_picker = new Controls.ColorButton
            {
                AllowDrop = true,
                Height = 25,
                Width = 35,
            };


            // IOR entry limited to 0 to 100 with two decimals and a 0.01 step. When the view model
            // has no single IOR value, SetIOR shows the localized Varies text instead, and Esc
            // does not clear the value.
            m_ior_stepper = new
              Rhino.UI.Controls.NumericUpDownWithUnitParsing(true /*should use the local ios setting*/)
              {
                  HideAlternateTextWhenValueChanges = true,
                  DecimalPlaces = 2,
                  Increment = 0.01f,
                  MinValue = 0.0,
                  MaxValue = 100.0,
                  AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 354),
                  Size = new Size(60, 20),
                  ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.FinishEditingOrAfterDelay,
                  TextAlignment = TextAlignment.Left,
                  EscKeyDeletesValue = false
              };

            // The width drops from 60 to 45 on Windows; the height stays at 20.
            if (Rhino.Runtime.HostUtils.RunningOnWindows)
            {
                //  If this numeric box is too wide, then when model values are polled at a
                // faster rate than the user changes they'll see a white rectangle cursor
                // on Windows.
                m_ior_stepper.Size = new Size(45, 20);
            }

            // Narrow button beside the stepper; its MouseUp handler opens the IOR preset menu.
            m_ior_menu_button = new Controls.IORButton { Width = 16, Height = 22 };
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        #region Layout

        /// <summary>
        /// This uses a lot of table layouts to make things look right and line up.
        /// In particular, we need to put some labels between 2 controls, so that
        /// we can line 2 controls to be centered relative to a larger control, and
        /// we can't use nested table layouts because of the bug with table layouts
        /// reporting incorrect sizes on some platforms.
        /// </summary>
        private void InitializeLayout()
        {
            // Right column for the gloss slider: the null first row takes the spare height and
            // pushes the non-scaling picker row to the bottom of the cell.
            var specular_color_and_shine_right = new TableLayout
            {
                Rows =
          {
            // This empty row pushes the slider down.
            null,

            new TableRow(m_specular_picker)
            {
              ScaleHeight = false
            }
          }
            };

            // The slider cell scales horizontally and the picker cell does not, so extra width
            // goes to the slider; the reflectivity and transparency blocks below repeat this
            // pattern.
            var specular_control = new TableLayout
            {
                Spacing = new Size(2, 2),
                Rows =
          {
            new TableRow(new TableCell(m_shine_slider, true), new TableCell(specular_color_and_shine_right, false))
          }
            };

            var reflectivity_color_and_shine_right = new TableLayout
            {
                Rows =
          {
            // This empty row pushes the slider down.
            null,

            new TableRow(m_reflectivity_picker)
            {
              ScaleHeight = false
            }
          }
            };

            var reflectivity_control = new TableLayout
            {
                Spacing = new Size(2, 2),
                Rows =
          {
            new TableRow(new TableCell(m_reflectivity_slider, true), new TableCell(reflectivity_color_and_shine_right, false))
          }
            };

            var transparency_color_and_shine_right = new TableLayout
            {
                Rows =
          {
            // This empty row pushes the slider down.
            null,

            new TableRow(m_transparency_picker)
            {
              ScaleHeight = false
            }
          }
            };

            var transparency_control = new TableLayout
            {
                Spacing = new Size(2, 2),
                Rows =
          {
            new TableRow(new TableCell(m_transparency_slider, true), new TableCell(transparency_color_and_shine_right, false))
          }
            };

            m_ior_label = new Label { Text = Rhino.UI.Localization.LocalizeString("IOR:", 1547), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            m_ior_empty_label1 = new Label { Text = " ", TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };

            // The scaling spacer label in the first cell absorbs the spare width, so the IOR
            // label, stepper and menu button stay grouped at the right edge.
            var ior_control = new TableLayout
            {
                Spacing = new Size(5, 0),
                Rows =
          {
            new TableRow(
              new TableCell(m_ior_empty_label1, true),
              new TableCell(m_ior_label, false),
              new TableCell(m_ior_stepper, false),
              new TableCell(m_ior_menu_button, false)
            )
          }
            };

            m_color_label = new Label { Text = Rhino.UI.Localization.LocalizeString("Color:", 355) };

            m_ior_empty_label2 = new Label { Text = " ", TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            // The null rows above and below share the spare height, which centers the diffuse
            // picker vertically in its cell.
            var ior_label_center = new TableLayout 
            { 
                Rows =
                { 
                    null,
                    m_diffuse_picker,
                    null 
                } 
            };
            // The null first row pushes the non-scaling row holding the Color label and the
            // centered diffuse picker down to the bottom of the top-left cell.
            var label_center = new TableLayout
            {
                Spacing = new Size(1, 0),
                Rows =
                {
                  null,
                  new TableRow (m_color_label, ior_label_center)
                  {
                    ScaleHeight = false
                  }
                }
            };

            // Two-column grid: diffuse color next to gloss, then reflectivity next to
            // transparency, then a spacer under the left column with the IOR row on the right. The
            // trailing null row takes any extra height, so the rows stay packed at the top.
            var layout = new TableLayout
            {
                Spacing = new Size(5, 2),
                Rows =
          {
            new TableRow(
              new TableCell (label_center, true),
              new TableCell (specular_control, true)),
            new TableRow(
              new TableCell (reflectivity_control, true),
              new TableCell (transparency_control, true)),
            new TableRow(
              new TableCell (m_ior_empty_label2, false),
              new TableCell (ior_control, true)),
            null
          }
            };

            Content = layout;
        }
        #endregion

        #region Event Handlers

        private void OnLoadComplete(object sender, EventArgs e)
        {
        }

        private void OnUnLoad(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// The color buttons manage their own view model listeners, so the base hook is followed by
        /// one call per button; UnHookViewModel mirrors this in the same order.
        /// </summary>
        public override void HookViewModel()
        {
            base.HookViewModel();
            m_diffuse_picker?.HookListeners();
            m_specular_picker?.HookListeners();
            m_transparency_picker?.HookListeners();
            m_reflectivity_picker?.HookListeners();
        }


        public override void UnHookViewModel()
        {
            base.UnHookViewModel();
            m_diffuse_picker?.UnHookListeners();
            m_specular_picker?.UnHookListeners();
            m_transparency_picker?.UnHookListeners();
            m_reflectivity_picker?.UnHookListeners();
        }

        public override void RegisterControlEvents()
        {
            // m_control_hook keeps the subscriptions single: a second call while hooked does
            // nothing, so each handler fires once per event. Every Set* helper pairs it with
            // UnRegisterControlEvents.
            if (!m_control_hook)
            {
                m_ior_menu_button.MouseUp += m_ior_menu_button_clicked;
                m_ior_stepper.ValueChanged += m_ior_stepper_ValueChanged;
                m_shine_slider.PropertyChanged += ShineValueChanged;
                m_transparency_slider.PropertyChanged += TransparencyValueChanged;
                m_reflectivity_slider.PropertyChanged += ReflectivityValueChanged;
                m_control_hook = true;
            }
        }

        public override void UnRegisterControlEvents()
        {
            // Detaches only when attached, so a second call in a row changes nothing.
            if (m_control_hook)
            {
                m_ior_menu_button.MouseUp -= m_ior_menu_button_clicked;
                m_ior_stepper.ValueChanged -= m_ior_stepper_ValueChanged;
                m_shine_slider.PropertyChanged -= ShineValueChanged;
                m_transparency_slider.PropertyChanged -= TransparencyValueChanged;
                m_reflectivity_slider.PropertyChanged -= ReflectivityValueChanged;
                m_control_hook = false;
            }
        }

        private void m_ior_menu_button_clicked(object sender, EventArgs e)
        {
            // The menu is fetched from the view model on each click and kept in m_menu for
            // OnContextMenuClosed; when it is null, no menu is shown.
            m_menu = ViewModel.Menu;
            if (m_menu != null)
            {
                ContextMenu = m_menu.ContextMenu;
                // Closed is subscribed before Show, and OnContextMenuClosed removes the
                // subscription again, so each click leaves at most one handler attached.
                ContextMenu.Closed += OnContextMenuClosed;
                ContextMenu.Show();
            }
        }

        public void OnContextMenuClosed(object sender, EventArgs e)
        {
            if (ContextMenu != null)
            {
                ContextMenu.Closed -= OnContextMenuClosed;
                // When Cmd has no value, the stepper is left as it is.
                if (m_menu.Cmd.HasValue)
                {
                    ushort cmd = m_menu.Cmd.Value;
                    // ior starts at 0.0 and is filled through the ref argument by ViewModel.GetIOR
                    // from the command id.
                    double ior = 0.0;
                    ViewModel.GetIOR(cmd, ref ior);
                    m_ior_stepper.Value = ior; // Sets the bitmap shown in the button.
                }
                // Clearing ContextMenu makes any later call skip this block.
                ContextMenu = null;
            }
        }

        private void m_ior_stepper_ValueChanged(object sender, EventArgs e)
        {
            // Stepper edits made while no view model is attached are dropped.
            if (ViewModel == null)
            {
                return;
            }

            ViewModel.IOR = m_ior_stepper.Value;
        }

        public override void OnViewModelActivated(object sender, EventArgs e)
        {
            // Each color button is bound to this section and a view model property name; only the
            // diffuse one gets bitmap-texture as its second argument. These bindings are in place
            // before base activation and before DisplayData calls each button's DisplayData.
            m_diffuse_picker.SetController(this, "bitmap-texture", "diffuse", false);
            m_specular_picker.SetController(this, "", "specular", false);
            m_reflectivity_picker.SetController(this, "", "reflectivity-color", false);
            m_transparency_picker.SetController(this, "", "transparency-color", false);
            
            base.OnViewModelActivated(sender, e);

            // Marks the view model as serving the settings section before the controls are filled
            // from it.
            ViewModel.SectionType = "settings";

            DisplayData();
        }

        #region set property

        private void SetSpecular()
        {
            UnRegisterControlEvents();

            RegisterControlEvents();
        }

        private void SetDiffuse()
        {
            UnRegisterControlEvents();

            RegisterControlEvents();
        }

        private void SetTransparencyColor()
        {
            UnRegisterControlEvents();

            RegisterControlEvents();
        }

        private void SetReflectivityColor()
        {
            UnRegisterControlEvents();


            RegisterControlEvents();
        }

        /// <summary>
        /// Pattern for every Set* helper: detach the control handlers, copy the view model value
        /// into the control, then reattach. Writing Value1 therefore does not run ShineValueChanged
        /// and push the same value back, and the handlers end up attached even if they were
        /// detached before the call.
        /// </summary>
        private void SetShine()
        {
            UnRegisterControlEvents();

            m_shine_slider.Value1 = ViewModel.Shine;

            RegisterControlEvents();
        }

        private void SetReflectivity()
        {
            UnRegisterControlEvents();

            m_reflectivity_slider.Value1 = ViewModel.Reflectivity;

            RegisterControlEvents();
        }


        private void SetTransparency()
        {
            UnRegisterControlEvents();

            m_transparency_slider.Value1 = ViewModel.Transparency;

            RegisterControlEvents();
        }

        private void SetIOR()
        {
            UnRegisterControlEvents();

            // A null IOR shows the Varies alternate text; the stepper's previous number is left
            // unchanged underneath it.
            if (ViewModel.IOR.HasValue)
            {
                m_ior_stepper.Value = ViewModel.IOR.Value;
                m_ior_stepper.IsAlternateTextVisible = false;
            }
            else
            {
                m_ior_stepper.IsAlternateTextVisible = true;
            }

            RegisterControlEvents();
        }

        private void SetDiffuseEnabled()
        {
            UnRegisterControlEvents();

            // The Color label is enabled and disabled together with the diffuse picker.
            m_diffuse_picker.Enabled = ViewModel.DiffuseEnabled;
            m_color_label.Enabled = ViewModel.DiffuseEnabled;

            RegisterControlEvents();
        }

        private void SetTransparencyEnabled()
        {
            UnRegisterControlEvents();

            m_transparency_picker.Enabled = ViewModel.TransparencyEnabled;
            m_transparency_slider.Enabled = ViewModel.TransparencyEnabled;

            RegisterControlEvents();
        }

        private void SetReflectivityEnabled()
        {
            UnRegisterControlEvents();

            m_reflectivity_picker.Enabled = ViewModel.ReflectivityEnabled;
            m_reflectivity_slider.Enabled = ViewModel.ReflectivityEnabled;

            RegisterControlEvents();
        }

        /// <summary>
        /// Undo record for a gloss drag; it is created on the slider's OnBeginChange and disposed
        /// on OnEndChanged, so it spans the edits between them.
        /// </summary>
        private InternalRdkViewModel.NewUndoRecord m_shine_undo = null;
        private void ShineValueChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel == null)
                return;

            // ViewPortUpdate receives every slider notification, not only value changes, and runs
            // before the view model is written.
            ViewPortUpdate(e);

            if (e.PropertyName.CompareTo("Value1") == 0)
            {
                // Raises the view model's event priority to HIGH for this write only;
                // SetEventPriority returns the previous level, which is passed back afterwards.
                var priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.HIGH);
                ViewModel.Shine = (m_shine_slider.Value1);

                ViewModel.SetEventPriority(priority);
            }

            // Special hook for undo
            if (e.PropertyName.Equals("OnBeginChange"))
            {
                m_shine_undo = new InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Gloss finish changed", 365), ViewModel);
            }

            if (e.PropertyName.Equals("OnEndChanged"))
            {
                // Special hook for undo
                if (m_shine_undo != null)
                    m_shine_undo.Dispose();
            }
        }

        private InternalRdkViewModel.NewUndoRecord m_transparency_undo = null;
        private void TransparencyValueChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel == null)
                return;

            ViewPortUpdate(e);

            if (e.PropertyName.CompareTo("Value1") == 0)
            {
                var priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.HIGH);

                ViewModel.Transparency = (m_transparency_slider.Value1);
                ViewModel.SetEventPriority(priority);
            }

            // Special hook for undo
            if (e.PropertyName.Equals("OnBeginChange"))
            {
                m_transparency_undo = new InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Transparency changed", 366), ViewModel);
            }

            if (e.PropertyName.Equals("OnEndChanged"))
            {
                // Special hook for undo
                if (m_transparency_undo != null)
                    m_transparency_undo.Dispose();
            }

            // Only this handler re-evaluates visibility, because EnableDisableControls reads
            // Transparency; dragging transparency to 0 hides the IOR row immediately.
            EnableDisableControls();
        }

        private InternalRdkViewModel.NewUndoRecord m_reflectivity_undo = null;
        private void ReflectivityValueChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel == null)
                return;

            ViewPortUpdate(e);

            if (e.PropertyName.CompareTo("Value1") == 0)
            {
                var priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.HIGH);

                ViewModel.Reflectivity = (m_reflectivity_slider.Value1);
                ViewModel.SetEventPriority(priority);
            }

            // Special hook for undo
            if (e.PropertyName.Equals("OnBeginChange"))
            {
                m_reflectivity_undo = new InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Reflectivity changed", 367), ViewModel);
            }

            if (e.PropertyName.Equals("OnEndChanged"))
            {
                // Special hook for undo
                if (m_reflectivity_undo != null)
                    m_reflectivity_undo.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// The property names are distinct, so one notification runs at most one Set* helper, while
        /// EnableDisableControls runs after every notification whatever its name.
        /// </summary>
        public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ViewModelChanged(sender, e);

            if (e.PropertyName.CompareTo("Shine") == 0)
                SetShine();

            if (e.PropertyName.CompareTo("Specular") == 0)
                SetSpecular();

            if (e.PropertyName.CompareTo("Diffuse") == 0)
                SetDiffuse();

            if (e.PropertyName.CompareTo("TransparencyColor") == 0)
                SetTransparencyColor();

            if (e.PropertyName.CompareTo("ReflectivityColor") == 0)
                SetReflectivityColor();

            if (e.PropertyName.CompareTo("Transparency") == 0)
                SetTransparency();

            if (e.PropertyName.CompareTo("Reflectivity") == 0)
                SetReflectivity();

            if (e.PropertyName.CompareTo("IOR") == 0)
                SetIOR();

            if (e.PropertyName.CompareTo("DiffuseEnabled") == 0)
                SetDiffuseEnabled();

            if (e.PropertyName.CompareTo("ReflectivityEnabled") == 0)
                SetReflectivityEnabled();

            if (e.PropertyName.CompareTo("TransparencyEnabled") == 0)
                SetTransparencyEnabled();

            EnableDisableControls();
        }

        public override void CanVaries(bool can)
        {
        }


        #endregion

        #region public methods

        /// <summary>
        /// Displays the data of the editted material/texture.
        /// This will in turn all DisplayData() methods of each of the child controls.
        /// </summary>
        public override void DisplayData()
        {
            // The view model refreshes first and each control is then filled from it; the
            // enabled-state setters and EnableDisableControls run last, so enablement and
            // visibility use the freshly read values.
            ViewModel.DisplayData();

            SetShine();

            m_specular_picker.DisplayData();
            m_diffuse_picker.DisplayData();

            m_transparency_picker.DisplayData();
            m_reflectivity_picker.DisplayData();

            SetTransparency();
            SetReflectivity();
            SetIOR();

            SetDiffuseEnabled();
            SetReflectivityEnabled();
            SetTransparencyEnabled();

            EnableDisableControls();
        }

        public override void EnableDisableControls()
        {
            if (ViewModel == null)
                return;

            // When Transparency has no value, the IOR row keeps whatever visibility it had.
            // Otherwise all five IOR items are hidden when Transparency equals 0 at one-digit
            // precision, and shown in every other case.
            if (ViewModel.Transparency.HasValue)
            {
                if (RDK.Utilities.RdkUtilities.Equals1DigitPrecision(ViewModel.Transparency.Value, 0))
                {
                    m_ior_empty_label1.Visible = false;
                    m_ior_empty_label2.Visible = false;
                    m_ior_label.Visible = false;
                    m_ior_menu_button.Visible = false;
                    m_ior_stepper.Visible = false;
                }
                else
                {
                    m_ior_empty_label1.Visible = true;
                    m_ior_empty_label2.Visible = true;
                    m_ior_label.Visible = true;
                    m_ior_menu_button.Visible = true;
                    m_ior_stepper.Visible = true;
                }
            }
        }
        #endregion // public methods
    }
}
