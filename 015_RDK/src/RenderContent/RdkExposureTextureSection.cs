/*
 * Builds an Eto panel for editing an exposure texture's input texture, exposure and multiplier,
 * and keeps it in two-way sync with an RdkExposureTextureViewModel. Reading starts in the view
 * model: its DisplayData pulls the "exposure" and "multiplier" parameters into nullable
 * properties, and the section then copies them into the numeric controls, showing the "Varies"
 * text when a value is null. Writing goes the other way: a control's ValueChanged sets the
 * matching property, and the view model's UpdateDataSource writes that value into every selected
 * content of the exposure texture type under one undo scope. Control handlers are detached around
 * each programmatic update, so display refreshes do not come back as edits.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using DocumentChangedEventArgs = Rhino.UI.Controls.DataSource.DocumentChangedEventArgs;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.Controls;
using RDK.Utilities;
using BindableAttribute = Rhino.UI.Controls.DataSource.BindableAttribute;

namespace RDK.RenderContent
{
    /// <summary>
    /// The section and its view model each carry a fixed Guid, and ViewModelId below reports the
    /// view model type's Guid.
    /// </summary>
    [Guid("6C72BA4D-AA1F-4397-9B78-29F23F4C39C4")]
    class RdkExposureTextureSection : ExposureTextureSection
    {
        private SubNodeCtrl m_input_texture_subnode;
        private NumericUpDownWithUnitParsing m_exposure_ud;
        private Label m_exposure_lb;
        private NumericUpDownWithUnitParsing m_multiplier_ud;
        private Label m_multiplier_lb;
        private TableLayout m_table;

        /// <summary>
        /// Set once Dispose has run, so later Dispose calls return immediately.
        /// </summary>
        private bool bDisposed = false;

        public override LocalizeStringPair Caption => new LocalizeStringPair("Exposure Texture", Localization.LocalizeString("Exposure Texture", 1774));
        /// <summary>
        /// The height is the table's height plus padding on both sides. On Windows it is also
        /// scaled by the parent window's logical pixel size, or by 1.0 with no parent window. For
        /// example, a table 120 high with padding 10 and a pixel size of 1.25 gives (120 + 20) *
        /// 1.25 = 175.
        /// </summary>
        public override int SectionHeight
        {
            get
            {
                if (HostUtils.RunningOnWindows)
                {
                    float lps = ParentWindow != null ? ParentWindow.LogicalPixelSize : 1.0f;
                    return (int)((m_table.Height + 2 * m_table_padding_int_value) * lps);
                }
                else
                    return m_table.Height + 2 * m_table_padding_int_value;
            }
        }
        public override Guid ViewModelId => typeof(RdkExposureTextureViewModel).GUID;

        /// <summary>
        /// Controls must exist before InitializeLayout places them. Control events are attached
        /// here, and HolderVisible later detaches and reattaches them as the section is hidden and
        /// shown.
        /// </summary>
        public RdkExposureTextureSection()
            : base()
        {
            InitializeComponents();
            InitializeLayout();
            LoadComplete += OnLoadComplete;
            UnLoad += OnUnLoad;

            RegisterControlEvents();

        }

        /// <summary>
        /// Disposes the input sub-node once and clears the reference before handing off to the base
        /// class. The null-conditional calls in HookViewModel and UnHookViewModel allow for the
        /// cleared field.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (bDisposed)
                return;

            if (m_input_texture_subnode != null)
            {
                m_input_texture_subnode.Dispose();
                m_input_texture_subnode = null;
            }

            bDisposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Showing the section hooks the view model and registers the control handlers, and hiding
        /// it calls the matching unhook and unregister methods. The register methods are guarded by
        /// m_control_hook, so repeated calls with the same visibility never attach a handler twice.
        /// </summary>
        public override void HolderVisible(bool visible)
        {
            base.HolderVisible(visible);
            if (visible)
            {
                HookViewModel();
                RegisterControlEvents();
            }
            else
            {
                UnHookViewModel();
                UnRegisterControlEvents();
            }
        }

        private void InitializeComponents()
        {

            // The sub-node edits the "input-texture" child slot and offers only textures of
            // ContentUuids.PerturbingTextureType.
            m_input_texture_subnode = new SubNodeCtrl(string.Empty, ContentUuids.PerturbingTextureType, this, "input-texture", false, false, false, true, false);

            m_exposure_lb = new Label
            {
                Text = Localization.LocalizeString("Exposure:", 1775),
                TextAlignment = Eto.Forms.TextAlignment.Left,
                VerticalAlignment = Eto.Forms.VerticalAlignment.Top
            };
            // Unlike the multiplier, exposure has no MinValue or MaxValue set. AlternateText is
            // shown in place of the number when SetExposure finds Exposure null.
            m_exposure_ud = new NumericUpDownWithUnitParsing(allow_unitless:true)
            {
                DecimalPlaces = 2,
                Increment = .01,
                AlternateText = Localization.LocalizeString("Varies", 1794),
                TextAlignment = TextAlignment.Left,
                EscKeyDeletesValue = false
            };

            m_multiplier_lb = new Label()
            {
                Text = Localization.LocalizeString("Multiplier:", 1795),
                TextAlignment = Eto.Forms.TextAlignment.Left,
                VerticalAlignment = Eto.Forms.VerticalAlignment.Top
            };
            // The multiplier is bounded to 0.01..10, so ViewModel.Multiplier receives only values
            // in that range from this control.
            m_multiplier_ud = new NumericUpDownWithUnitParsing(allow_unitless: true)
            {
                DecimalPlaces = 2,
                MinValue = .01,
                MaxValue = 10,
                Increment = .01,
                AlternateText = Localization.LocalizeString("Varies", 1796),
                TextAlignment = TextAlignment.Left,
                EscKeyDeletesValue = false
            };

        }

        private void InitializeLayout()
        {
            Label input_separator = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Input:", 1797));

            // All four cells scale in width, so the two label and control pairs share the row
            // evenly. The null row takes the spare height.
            TableLayout value_panel = new TableLayout
            {
                Spacing = new Size(5, 0),
                Rows = {
                   new TableRow(new TableCell(m_exposure_lb, true), new TableCell(m_exposure_ud, true), new TableCell(m_multiplier_lb, true), new TableCell(m_multiplier_ud, true)),
                   null
                }
            };

            // Three stacked rows: a labelled separator, the input sub-node, and the value row. The
            // trailing null row takes spare height, which keeps these rows at the top.
            m_table = new TableLayout
            {
                Padding = m_table_padding,
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(input_separator),
                    new TableRow(m_input_texture_subnode),
                    new TableRow(value_panel),
                    null

                }
            };

            // SectionHeight measures m_table, so m_table has to stay the section's content.
            Content = m_table;
        }

        /// <summary>
        /// Both load handlers are empty, because control events are managed from the constructor
        /// and HolderVisible.
        /// </summary>
        private void OnLoadComplete(object sender, EventArgs e)
        {

        }

        private void OnUnLoad(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Sub-node listeners follow the section's view model hooks, so both start and stop
        /// together.
        /// </summary>
        public override void HookViewModel()
        {
            base.HookViewModel();
            m_input_texture_subnode?.HookListeners();
        }

        public override void UnHookViewModel()
        {
            base.UnHookViewModel();
            m_input_texture_subnode?.UnHookListeners();
        }

        /// <summary>
        /// A second call while hooked adds nothing, so each handler is attached at most once
        /// through these methods.
        /// </summary>
        public override void RegisterControlEvents()
        {
            if (!m_control_hook)
            {
                m_exposure_ud.ValueChanged += ExposureValueChanged;
                m_multiplier_ud.ValueChanged += MultiplierValueChanged;

                m_control_hook = true;
            }
        }
        public override void UnRegisterControlEvents()
        {
            if (m_control_hook)
            {
                m_exposure_ud.ValueChanged -= ExposureValueChanged;
                m_multiplier_ud.ValueChanged -= MultiplierValueChanged;

                m_control_hook = false;
            }
        }
        /// <summary>
        /// Copies this section's CanVary property onto the input sub-node.
        /// </summary>
        public override void CanVaries(bool can)
        {

            m_input_texture_subnode.CanVary = CanVary;
        }
        /// <summary>
        /// Order matters here. The view model first reloads Exposure and Multiplier from the
        /// content parameters, then the sub-node refreshes itself, and only then are the controls
        /// set from the fresh values.
        /// </summary>
        public override void DisplayData()
        {
            ViewModel.DisplayData();

            m_input_texture_subnode.DisplayData();

            SetExposure();
            SetMultiplier();
        }
        /// <summary>
        /// The sub-node's own view model is initialized before the base activation runs, and
        /// DisplayData then fills this section's controls.
        /// </summary>
        public override void OnViewModelActivated(object sender, EventArgs e)
        {
            m_input_texture_subnode.InitializeViewModel();

            base.OnViewModelActivated(sender, e); // Displays the data

            DisplayData();
        }

        // Private, for display. Watch for, and prevent, threading hazards.
        private void SetExposure()
        {
            // Handlers are detached while the control is updated, so setting Value does not raise
            // ExposureValueChanged and write the displayed value back into the view model. A null
            // Exposure shows the alternate text instead of a number.
            UnRegisterControlEvents();
            if (ViewModel.Exposure is null)
                m_exposure_ud.IsAlternateTextVisible = true;
            else
            {
                m_exposure_ud.IsAlternateTextVisible = false;
                m_exposure_ud.Value = (double)ViewModel.Exposure;
            }
            RegisterControlEvents();
        }
        private void SetMultiplier()
        {
            // Follows the same pattern as SetExposure: detach, show the alternate text for null or
            // the number otherwise, then reattach.
            UnRegisterControlEvents();
            if (ViewModel.Multiplier is null)
                m_multiplier_ud.IsAlternateTextVisible = true;
            else
            {
                m_multiplier_ud.IsAlternateTextVisible = false;
                m_multiplier_ud.Value = (double)ViewModel.Multiplier;
            }
            RegisterControlEvents();
        }

        /// <summary>
        /// Pushes the user's value into the view model, whose setter raises a change only if the
        /// value differs from the stored one.
        /// </summary>
        private void ExposureValueChanged(object sender, EventArgs e)
        {
            ViewModel.Exposure = m_exposure_ud.Value;
        }
        private void MultiplierValueChanged(object sender, EventArgs e)
        {
            ViewModel.Multiplier = m_multiplier_ud.Value;
        }

        /// <summary>
        /// Routes each view model property change to the refresh for its one control. Names other
        /// than Exposure and Multiplier reach only the base handler.
        /// </summary>
        public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ViewModelChanged(sender, e);

            if ((e.PropertyName.CompareTo(nameof(RdkExposureTextureViewModel.Exposure)) == 0))
            {
                SetExposure();
            }
            if ((e.PropertyName.CompareTo(nameof(RdkExposureTextureViewModel.Multiplier)) == 0))
            {
                SetMultiplier();
            }
        }
    }

    /// <summary>
    /// Holds the section's exposure and multiplier as nullable doubles, with null shown as Varies
    /// by the section, and writes edits back to the selected contents.
    /// </summary>
    [Guid("DDB0B459-A5E6-401F-9C76-CA6C229A8EAF")]
    class RdkExposureTextureViewModel : RdkSectionViewModel
    {
        private double? m_exposure;
        private double? m_multiplier;
        public double? Exposure
        {
            get => m_exposure;
            set
            {
                // When either side is null, plain nullable inequality decides: null to 1.5 and 1.5
                // to null both store and raise a change, while null to null does nothing. When
                // both hold numbers, RdkUtilities.Equals4DigitPrecision decides, and a value it
                // judges equal to the stored one is dropped without storing or raising.
                if (value is null || !m_exposure.HasValue)
                {
                    if (m_exposure != value)
                    {
                        m_exposure = value;
                        OnPropertyChanged(nameof(Exposure));
                    }
                } 
                else
                {
                    if (!RdkUtilities.Equals4DigitPrecision((double)value, (double)m_exposure))
                    {
                        m_exposure = value;
                        OnPropertyChanged(nameof(Exposure));
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same change test as Exposure.
        /// </summary>
        public double? Multiplier
        {
            get => m_multiplier;
            set
            {
                if (value is null || !m_multiplier.HasValue)
                {
                    if (m_multiplier != value)
                    {
                        m_multiplier = value;
                        OnPropertyChanged(nameof(Multiplier));
                    }
                }
                else
                {
                    if (!RdkUtilities.Equals4DigitPrecision((double)value, (double)m_multiplier))
                    {
                        m_multiplier = value;
                        OnPropertyChanged(nameof(Multiplier));
                    }
                }
            }
        }

        /// <summary>
        /// m_type_id marks which contents in a selection are exposure textures, and
        /// UpdateDataSource writes only to those.
        /// </summary>
        public RdkExposureTextureViewModel() : base() { m_type_id = ContentUuids.ExposureTextureType; }

        /// <summary>
        /// Reads both parameters into the properties while the view model's event registration is
        /// off. Any exception is swallowed, so properties set before it keep their new values and
        /// later ones keep their old ones. The finally block always restores registration.
        /// </summary>
        public override void DisplayData()
        {
            UnRegisterControlEvents();
            try
            {
                Exposure = GetValue<double>("exposure");
                Multiplier = GetValue<double>("multiplier");
            }
            catch
            {
                ;
            }
            finally
            {
                RegisterControlEvents();
            }
        }

        /// <summary>
        /// Called with the name of the changed property. Both branches share one iterator, and
        /// because the names differ at most one branch runs. That branch walks from First until
        /// Next returns null, sets the parameter only on contents whose TypeId equals m_type_id,
        /// and commits inside one NewUndoHelper scope, so the whole selection changes in a single
        /// undoable step.
        /// </summary>
        protected override void UpdateDataSource(string memberName)
        {
            RenderContentCollection source = ContentSelectionForSetParamsWriter;
            ContentCollectionIterator sourceIt = source.Iterator();
            if (memberName.ToString().Equals(nameof(Exposure)))
            {
                Rhino.Render.RenderContent sa = sourceIt.First();

                using (NewUndoHelper(Localization.LocalizeString("Exposure texture exposure changed", 2092)))
                {
                    while (sa is not null)
                    {
                        if (sa.TypeId.Equals(m_type_id))
                        {
                            sa.SetParameter("exposure", (double)Exposure);
                        }
                        sa = sourceIt.Next();
                    }
                    Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
                }
                sourceIt?.Dispose();
            }
            if (memberName.ToString().Equals(nameof(Multiplier)))
            {
                Rhino.Render.RenderContent sa = sourceIt.First();

                using (NewUndoHelper(Localization.LocalizeString("Exposure texture multiplier changed", 2093)))
                {
                    while (sa is not null)
                    {
                        if (sa.TypeId.Equals(m_type_id))
                        {
                            sa.SetParameter("multiplier", (double)Multiplier);
                        }
                        sa = sourceIt.Next();
                    }
                    Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
                }
                sourceIt?.Dispose();
            }
        }

    }
}
