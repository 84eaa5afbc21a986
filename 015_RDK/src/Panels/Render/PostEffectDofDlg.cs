#pragma warning disable 1591

#if RHINO_SDK

namespace RDK.Panels.Render
{
    using System.ComponentModel;
    using System;

    using Eto.Drawing;
    using Eto.Forms;

    using Rhino;
    using Rhino.Render;
    using Rhino.UI;

    /// <summary>
    /// A dialog that displays and controls depth of field parameters.
    /// </summary>
    public class PostEffectDofDlg : PostEffectBaseDlg
    {
#region private stuff

        /// <summary>
        /// A group property panel for visual properties.
        /// </summary>
        private GroupBox m_group_props;

        /// <summary>
        /// A parameter indicates the blurring strength.
        /// </summary>
        private NumericStepper m_editBlurStrength;

        /// <summary>
        /// A parameter that indicates the max blur.
        /// </summary>
        private NumericStepper m_editMaxBlurring;

        /// <summary>
        /// A panel for area of effect.
        /// </summary>
        private GroupBox m_group_area_of_effect;

        /// <summary>
        /// The focal distance.
        /// </summary>
        private NumericStepper m_editFocalDistance;

        /// <summary>
        /// A button to pick focal distance from a point from the frame buffer.
        /// </summary>
        private Button m_buttonPickFocalDistance;

        /// <summary>
        /// A parameter indicates whether to blur the background or not.
        /// </summary>
        private CheckBox m_checkBlurBackground;

        /// <summary>
        /// The show preview button.
        /// </summary>
        private Button m_btPreview;

        /// <summary>
        /// The help button.
        /// </summary>
        private Button m_btHelp;

        /// <summary>
        /// The view model for the data passed into the dialog box.
        /// </summary>
        private DofPostEffectViewModel m_view_model;
#endregion

#region ctor

        /// <summary>
        /// A dialog to control depth of field parameters.
        /// </summary>
        /// <param name="pep">The PostEffect pointer for the dof post effect.</param>
        public PostEffectDofDlg(IntPtr pep)
        {
            m_view_model = new DofPostEffectViewModel();
            m_view_model.SetController(pep);
            InitializeComponents();
            InitializeLayout();
            LoadComplete += OnLoadComplete;
            UnLoad += OnUnLoad;
        }
#endregion

#region protected methods

#region ui initialization

        /// <summary>
        /// Initializes the UI components.
        /// </summary>
        private void InitializeComponents()
        {
            WindowState = WindowState.Normal;
            Title = Localization.LocalizeString("Depth of Field Properties", 1395);
            Resizable = false;
            Result = false;
            DefaultButton = new Button { Text = Localization.LocalizeString("OK", 1396) };
            AbortButton = new Button { Text = Localization.LocalizeString("Cancel", 1397) };
            m_btHelp = new Button { Text = Localization.LocalizeString("Help", 1398) };
            m_group_props = new GroupBox { Text = Localization.LocalizeString("Visual properties", 1399) };
            m_editBlurStrength = new NumericStepper { DecimalPlaces = 3 };
            m_editMaxBlurring = new NumericStepper();
            m_group_area_of_effect = new GroupBox { Text = Localization.LocalizeString("Area of effect", 1400) };
            m_editFocalDistance = new NumericStepper();
            m_buttonPickFocalDistance = new Button { Text = Localization.LocalizeString("Pick>", 1401) };
            m_checkBlurBackground = new CheckBox { Text = Localization.LocalizeString("Blur background", 1402) };
            m_btPreview = new Button { Text = Localization.LocalizeString("Preview", 1403) };
        }

        /// <summary>
        /// Initializes the UI layout.
        /// </summary>
        private void InitializeLayout()
        {
            {
                var layout = new TableLayout
                {
                    Padding = new Padding(10),
                    Spacing = new Size(5, 5),
                    Rows =
                    {
                        new TableRow(new TableCell(new Label { Text = Localization.LocalizeString("Blurring strength:", 1404)}, false), m_editBlurStrength),
                        new TableRow(new TableCell(new Label { Text = Localization.LocalizeString("Max blurring:", 1405)}, false), m_editMaxBlurring),
                        null
                    }
                };

                m_group_props.Content = layout;
            }

            {
                var layout = new TableLayout
                {
                    Padding = new Padding(10),
                    Spacing = new Size(5, 5),
                    Rows =
                    {
                        new TableRow(new TableCell(new Label {Text = Localization.LocalizeString("Focal distance:", 1406)}, false) , new TableCell(m_editFocalDistance, true), m_buttonPickFocalDistance),
                        new TableRow(new TableCell(m_checkBlurBackground)),
                        null
                    }
                };

                m_group_area_of_effect.Content = layout;
            }

            var bottomLayout = new TableLayout
            {
                Padding = new Padding(10),
                Spacing = new Size(5, 5),
                Rows = 
                {
                    new TableRow(new TableCell(null, true), m_btPreview, DefaultButton, AbortButton, m_btHelp)
                }
            };

            Content = new TableLayout
            {
                Padding = new Padding(10),
                Spacing = new Size(5, 5),
                Rows =
                {
                    m_group_props,
                    m_group_area_of_effect,
                    bottomLayout,
                    null
                }
            };
        }
#endregion

#region dialog box lifetime events
        /// <summary>
        /// Called when this dialog box is displayed.
        /// </summary>
        void OnLoadComplete(object sender, EventArgs e)
        {
            RegisterControlEvents();
            DisplayData();
            EnableDisableControls();
        }

        /// <summary>
        /// Called when this dialog box is unloaded.
        /// </summary>
        void OnUnLoad(object sender, EventArgs e)
        {
            UnRegisterControlEvents();

            if (m_view_model != null)
            {
                m_view_model.Dispose();
                m_view_model = null;
            }
        }

        private void RegisterControlEvents()
        {
            if (m_view_model != null)
            {
                m_view_model.RegisterControlEvents();
                m_view_model.PropertyChanged += ViewModelChanged;
            }

            AbortButton.Click += OnCancelClick;
            DefaultButton.Click += OnOkClick;

            m_btPreview.Click += OnPreviewClick;
            m_btHelp.Click += OnHelpClick;

            m_buttonPickFocalDistance.Click += OnBnClickedPickFocalDistance;

            m_editBlurStrength.ValueChanged += OnChangeAnything;
            m_editFocalDistance.ValueChanged += OnChangeAnything;
            m_editMaxBlurring.ValueChanged += OnChangeAnything;

            m_checkBlurBackground.CheckedChanged += OnChangeAnything;

            KeyDown += OnKeyDown;
        }

        private void UnRegisterControlEvents()
        {
            if (m_view_model != null)
            {
                m_view_model.UnRegisterControlEvents();
                m_view_model.PropertyChanged -= ViewModelChanged;
            }

            AbortButton.Click -= OnCancelClick;
            DefaultButton.Click -= OnOkClick;

            m_btPreview.Click -= OnPreviewClick;
            m_btHelp.Click -= OnHelpClick;

            m_buttonPickFocalDistance.Click -= OnBnClickedPickFocalDistance;

            m_editBlurStrength.ValueChanged -= OnChangeAnything;
            m_editFocalDistance.ValueChanged -= OnChangeAnything;
            m_editMaxBlurring.ValueChanged -= OnChangeAnything;

            m_checkBlurBackground.CheckedChanged -= OnChangeAnything;

            KeyDown -= OnKeyDown;
        }

        private void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            DisplayData();
            EnableDisableControls();
            UpdatePreview();
        }

        private void OnChangeAnything(object sender, EventArgs e)
        {
            ApplyDataChange();
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            Close(true);
        }

        private void OnCancelClick(object sender, EventArgs e)
        {
            Close(false);
        }

        private void OnPreviewClick(object sender, EventArgs e)
        {
            var reader = m_view_model.Reader;
            if (reader == null)
                return;

            reader.DisplayPreview();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (Keys.F1 == e.Key)
            {
                OnHelpClick(sender, e);
            }
        }

        private void OnHelpClick(object sender, EventArgs e)
        {
            var reader = m_view_model.Reader;
            if (reader == null)
                return;
            reader.DisplayHelp("depth_of_field");
        }

        private void OnBnClickedPickFocalDistance(object sender, EventArgs e)
        {
            var writer = m_view_model.Writer;
            if (writer == null)
                return;

            bool changed = false;

            if (writer.IsPickPointOnImageImplemented)
            {
                PepBeginEditorCommand();

                var x = 0;
                var y = 0;
                var h_picked = writer.PickPointOnImage(ref x, ref y);

                PepEndEditorCommand();

                if (h_picked)
                {
                    var sample = 0.0f;
                    var zChannel = RenderWindow.ChannelId(RenderWindow.StandardChannels.DistanceFromCamera);
                    var h_got_data = writer.GetChannelValue(zChannel, x, y, ref sample);

                    if (h_got_data)
                    {
                        if (sample >= 0.0f)
                        {
                            writer.FocalDistance = sample;

                            m_view_model.Commit(m_view_model.EffectId());

                            changed = true;
                        }
                        else
                        {
                            var message = Localization.LocalizeString("The chosen distance is invalid or too far away", 1407);

                            MessageBox.Show(this, message, Localization.LocalizeString("Focal distance", 1408), MessageBoxType.Error);
                        }
                    }
                }
            }

            if (!changed)
            {
                m_view_model.Discard(m_view_model.EffectId());
            }
        }

        private void DisplayData()
        {
            var reader = m_view_model.Reader;
            if (reader == null)
                return;

            UnRegisterControlEvents();

            m_editBlurStrength.Value = reader.BlurStrength;
            m_editFocalDistance.Value = reader.FocalDistance;
            m_editMaxBlurring.Value = reader.MaxBlurring;
            m_checkBlurBackground.Checked = reader.BlurBackground;

            RegisterControlEvents();
        }

        private void EnableDisableControls()
        {
            m_buttonPickFocalDistance.Enabled = false;

            var reader = m_view_model.Reader;
            if (reader == null)
                return;

            m_buttonPickFocalDistance.Enabled = reader.IsPickPointOnImageImplemented;

            m_btPreview.Enabled = reader.WorksWithCurrentImage;
        }

        /// <summary>
        /// Applies the data to the property values.
        /// </summary>
        private void ApplyDataChange()
        {
            var writer = m_view_model.Writer;
            if (writer == null)
                return;

            writer.BlurStrength = (float)m_editBlurStrength.Value;
            writer.FocalDistance = (float)m_editFocalDistance.Value;
            writer.MaxBlurring = (int)m_editMaxBlurring.Value;
            writer.BlurBackground = (bool)m_checkBlurBackground.Checked;

            m_view_model.Commit(m_view_model.EffectId());
        }

        private void UpdatePreview()
        {
            var reader = m_view_model.Reader;
            if (reader == null)
                return;

            if (!reader.PreviewOn)
                return;

            reader.DisplayPreview();
        }
#endregion
#endregion
    }
}

#endif // RHINO_SDK

#pragma warning restore 1591
