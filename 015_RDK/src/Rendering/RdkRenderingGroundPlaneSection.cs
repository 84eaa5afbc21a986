/*
 * Shows and edits the ground plane part of render settings: an on/off switch, a choice between
 * shadows only and a material, a material picker and a button that opens a modal dialog with more
 * settings. Control handlers write user changes into the shared rendering view model, and
 * ViewModelChanged pushes view model changes back into the controls. Every programmatic update to
 * a control is wrapped in UnRegisterControlEvents and RegisterControlEvents, so it does not loop
 * back into the view model. The material picker exists only after OnViewModelActivated, so
 * HookListeners and EnableDisableControls need that call to have run first.
 */
using Rhino.Render.Controls.Definitions;
namespace RDK.Rendering
{
    using System;
    using Rhino.UI.Controls;
    using Rhino.UI;
    using Eto.Forms;
    using Eto.Drawing;
    using RDK.Controls.NewContentControl;
    using Rhino;
    using Rhino.Render;
    using Rhino.Runtime;
    using System.Runtime.InteropServices;
    using RDK.Controls.Thumbnaillist;
    using System.Collections.ObjectModel;
    using RDK.Controls.ThumbnailUI;
    using System.ComponentModel;
    using Rhino.Render.DataSources;
    using RDK.Panels.GroundPlane;

    [Guid("8C9AC373-ACD2-467F-ADF6-0A8A225FA3A4")]
    class RdkRenderingGroundPlaneSection : RenderSection
    {
        /// <summary>
        /// True while RegisterControlEvents has subscribed the control handlers; it makes register
        /// and unregister safe to call repeatedly.
        /// </summary>
        bool m_control_hook = false;
        /// <summary>
        /// True between HookListeners and UnHookListeners; it keeps either one from running twice
        /// in a row.
        /// </summary>
        bool m_viewmodel_hook = false;
        readonly uint m_doc_serial_number;
        /// <summary>
        /// Despite its name, this flag is true while ViewModelChanged is subscribed to the view
        /// model.
        /// </summary>
        bool m_stop_listening_to_viewmodel_hook = false;
        Rhino.UI.Controls.ToggleSwitch m_ground_plane_cb;
        Label m_ground_plane_lb;
        RadioButton m_effect_shadow_rb;
        RadioButton m_effect_material_rb;
        NewContentCtrl m_ncc;
        TableLayout effect_table;
        TableLayout ncc_table;
        Button m_ground_plane_button;
        /// <summary>
        /// Snapshot of the ground plane taken before the modal dialog opens, written back if the
        /// dialog is cancelled.
        /// </summary>
        GroundPlaneData m_gp_data;
        public bool IsPresetSection = false;
        public RhRdkUiModalities Modality;

        /// <summary>
        /// Last hidden value seen by the Hidden getter. HookListeners reads it, and only that
        /// getter updates it.
        /// </summary>
        bool m_internal_hidden = false;
        public override Rhino.UI.LocalizeStringPair Caption => new LocalizeStringPair("Ground Plane", Localization.LocalizeString("Ground Plane", 761));
        public override Rhino.UI.LocalizeStringPair CommandOptionName => new LocalizeStringPair("GroundPlane", Localization.LocalizeString("GroundPlane", 1820));

        /// <summary>
        /// Height comes from the laid-out content, so it changes with the visibility rules in
        /// EnableDisableControls.
        /// </summary>
        public override int SectionHeight => Content.Height; 

        /// <summary>
        /// Hidden if either the base class or the view model flag copied into m_hidden says so. The
        /// getter has a side effect: when the result differs from m_internal_hidden, it stops
        /// listening to the view model on hiding. On showing, it resumes listening and refreshes
        /// the controls. For example, base false and m_hidden true gives true, and if the last
        /// value was false, listening stops.
        /// </summary>
        public override bool Hidden
        {
            get
            {
                bool hidden = base.Hidden;
                if (!hidden)
                    hidden = m_hidden;

                if (m_internal_hidden != hidden)
                {
                    m_internal_hidden = hidden;
                    if (hidden)
                        StopListeningToViewModel();
                    else
                    {
                        StartListeningToViewModel();
                        DisplayData();
                    }
                }

                return hidden;
            }
        }

        /// <summary>
        /// A serial of 0 is stored as given. The material picker is still null here, so the layout
        /// is built again in OnViewModelActivated.
        /// </summary>
        public RdkRenderingGroundPlaneSection(uint doc_serial = 0)
        {
            InitializeComponents();
            InitializeLayout();
            m_doc_serial_number = doc_serial;
            LoadComplete += OnLoadComplete;
            UnLoad += OnUnLoad;
            m_gp_data = new GroundPlaneData();
        }
        bool bDisposed = false;

        /// <summary>
        /// The flag makes a second Dispose a no-op, so the material picker is released at most
        /// once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (bDisposed)
                return;
            bDisposed = true;
            base.Dispose(disposing);
            DisposeNewContentCtrl();
        }

        private void DisposeNewContentCtrl()
        {
            if (m_ncc == null)
                return;
            // Detach the handler before disposing, so a late notification cannot reach this
            // section.
            m_ncc.PropertyChanged -= ContentChanged;
            m_ncc.Dispose();
            m_ncc = null;
        }
        public override Guid ViewModelId => typeof(RdkRenderingViewModel).GUID;

        private void InitializeComponents()
        {
            m_ground_plane_cb = new Rhino.UI.Controls.ToggleSwitch();
            m_ground_plane_lb = new Label { Text = Localization.LocalizeString("On", 762), VerticalAlignment = VerticalAlignment.Center };
            m_effect_shadow_rb = new RadioButton { Text = Localization.LocalizeString("Show shadows only", 241) };
            m_effect_material_rb = new RadioButton { Text = Localization.LocalizeString("Use a material", 242) };
            m_ground_plane_button = new Button() { Text = Localization.LocalizeString("More settings...", 1996) };
        }

        private void InitializeLayout()
        {
            var size = RhinoLayout.Spacing(RhinoLayout.SpacingType.Small);
            // Each radio button gets a null second cell, so the row has an empty cell beside the
            // button.
            effect_table = new TableLayout() { Spacing = size , Rows = { new TableRow(m_effect_shadow_rb, null), new TableRow(m_effect_material_rb, null) } };
            ncc_table = new TableLayout() { Spacing = size, Rows = { new TableRow(m_ncc) } };
            // The empty cell is the only one set to scale, so it takes the spare width and pushes
            // the button to the right edge.
            var top_table = new TableLayout { Spacing = size, Rows = { new TableRow(new TableCell(m_ground_plane_cb, false), new TableCell(m_ground_plane_lb, false), new TableCell("", true), new TableCell(m_ground_plane_button, false)) } };
            Content = new TableLayout { Spacing = size, Rows = { new TableRow(top_table), new TableRow(effect_table), new TableRow(ncc_table) } };
        }

        private void OnLoadComplete(object sender, EventArgs e)
        {
          
        }

        private void OnUnLoad(object sender, EventArgs e)
        {
    
        }

        /// <summary>
        /// The material picker's handlers are attached only when it exists; the other controls are
        /// always present.
        /// </summary>
        private void RegisterControlEvents()
        {
            if (!m_control_hook)
            {
                if (m_ncc != null)
                {
                    m_ncc.PropertyChanged += ContentChanged;
                    m_ncc.OnDropDownShown += DropDownShown;
                }
                m_ground_plane_cb.PropertyChanged += OnGroundPlaneChanged;
                m_effect_shadow_rb.CheckedChanged += OnEffectShadowChanged;
                m_effect_material_rb.CheckedChanged += OnEffectMaterialChanged;
                m_ground_plane_button.Click += OnGroundPlaneClick;
                m_control_hook = true;
            }
        }

        private void UnRegisterControlEvents()
        {
            if (m_control_hook)
            {
                if (m_ncc != null)
                {
                    m_ncc.PropertyChanged -= ContentChanged;
                    m_ncc.OnDropDownShown -= DropDownShown;
                }
                m_ground_plane_cb.PropertyChanged -= OnGroundPlaneChanged;
                m_effect_shadow_rb.CheckedChanged -= OnEffectShadowChanged;
                m_effect_material_rb.CheckedChanged -= OnEffectMaterialChanged;
                m_ground_plane_button.Click -= OnGroundPlaneClick;
                m_control_hook = false;
            }
        }

        /// <summary>
        /// The current ground plane is copied into m_gp_data before the dialog opens. A cancelled
        /// dialog (ShowModal returning false) writes that copy back to the view model, undoing any
        /// live edits. OK only refreshes the controls from the view model.
        /// </summary>
        private void OnGroundPlaneClick(object sender, EventArgs e)
        {
            var gp = ViewModel.GroundPlaneReader;
            CopyGroundPlaneData(gp);

            // On macOS the section's document serial is always passed. On Windows it is passed
            // only when Modality has its default value; otherwise the dialog gets 0.
            uint doc_serial_num = 0;
            if (HostUtils.RunningOnOSX ||
                (HostUtils.RunningOnWindows && Modality == default(RhRdkUiModalities)))
                doc_serial_num = m_doc_serial_number;

            var gp_dlg = new GroundPlaneModalDlg(doc_serial_num);
            gp_dlg.RenderSettingsBackEnd = BackEnd;
            gp_dlg.InitializeDialog(); // Must call this after setting the BackEnd.
            gp_dlg.RestorePosition();
            var bOk = gp_dlg.ShowModal(RhinoEtoApp.MainWindow);
            if (!bOk)
                ViewModel.WriteGroundPlaneData(m_gp_data);
            else
                DisplayData();
        }

        private void CopyGroundPlaneData(GroundPlane gp)
        {
            m_gp_data.On             = gp.Enabled;
            m_gp_data.ShowUnderside  = gp.ShowUnderside;
            m_gp_data.Altitude       = gp.Altitude;
            m_gp_data.UuidInstance   = gp.MaterialInstanceId;
            m_gp_data.VecTextureOffset = gp.TextureOffset;
            m_gp_data.VecTextureSize = gp.TextureSize;
            m_gp_data.TextureRotation = gp.TextureRotation;
            m_gp_data.OffsetLocked   = gp.TextureOffsetLocked;
            m_gp_data.RepeatLocked   = gp.TextureSizeLocked;
            m_gp_data.AutoAltitude   = gp.AutoAltitude;
            m_gp_data.ShadowOnly     = gp.ShadowOnly;
        }

        /// <summary>
        /// The switch raises PropertyChanged for every property, so only "IsOn" changes reach the
        /// view model.
        /// </summary>
        private void OnGroundPlaneChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsOn") return;

            ViewModel.GroundPlaneOn = m_ground_plane_cb.IsOn;
        }

        /// <summary>
        /// Switching effects fires both radio handlers, and both agree. Checking "shadows only"
        /// gives shadow true, and material unchecked gives !false, also true.
        /// </summary>
        private void OnEffectShadowChanged(object sender, EventArgs e)
        {
            ViewModel.ShadowOnly = m_effect_shadow_rb.Checked;
        }

        private void OnEffectMaterialChanged(object sender, EventArgs e)
        {
            ViewModel.ShadowOnly = !(m_effect_material_rb.Checked);
        }
        
        /// <summary>
        /// Records whether the picker's drop-down is open, which UnHookListeners checks.
        /// </summary>
        bool dropDownShown = false;
        private void DropDownShown(object sender, DropDownEventArgs e)
        {
            dropDownShown = e.Shown;
        }


        private void ContentChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("ContentChanged"))
                OnMaterialChanged();
        }

        /// <summary>
        /// Only the first thumbnail in the picker's collection is used. An empty collection or a
        /// missing content changes nothing. Control events are off while the material is written,
        /// so the view model's answer does not re-enter the handlers.
        /// </summary>
        private void OnMaterialChanged()
        {
            if (m_ncc == null)
                return;

            ObservableCollection<InternalThumbData> coll = m_ncc.Collection;
            if (coll != null && coll.Count > 0)
            {
                InternalThumbData thumb_data = coll[0];
                RenderContent rc = thumb_data.Content;
                if (rc != null)
                {
                    UnRegisterControlEvents();
                    ViewModel.SetGroundPlaneMaterial(rc);
                    RegisterControlEvents();
                }
            }
        }
        private void StartListeningToViewModel()
        {
            if (!m_stop_listening_to_viewmodel_hook)
            {
                ViewModel.PropertyChanged += ViewModelChanged;
                m_stop_listening_to_viewmodel_hook = true;
            }
        }

        private void StopListeningToViewModel()
        {
            if (m_stop_listening_to_viewmodel_hook)
            {
                ViewModel.PropertyChanged -= ViewModelChanged;
                m_stop_listening_to_viewmodel_hook = false;
            }
        }

        /// <summary>
        /// Runs only when the section is not hidden (as last seen by the Hidden getter) and not
        /// already hooked. m_ncc must exist, so OnViewModelActivated has to come first.
        /// </summary>
        public void HookListeners()
        {
            if (!m_internal_hidden && !m_viewmodel_hook)
            {
                StartListeningToViewModel();
                m_ncc.HookViewModel();
                RegisterControlEvents();
                ViewModel.HookListeners();
                m_viewmodel_hook = true;
            }
        }

        public void UnHookListeners()
        {
            if (m_viewmodel_hook)
            {
                StopListeningToViewModel();
                //The control stops the picture selection if the modal is up
                if (!dropDownShown)
                    m_ncc.UnHookViewModel();
                UnRegisterControlEvents();
                ViewModel.UnHookListeners();
                m_viewmodel_hook = false;
            }
        }

        /// <summary>
        /// Runs each time a view model is activated. Any earlier picker is disposed and replaced
        /// with a material picker for the document found by the stored serial. The picker starts
        /// hidden until EnableDisableControls shows it. Components and layout are rebuilt so
        /// ncc_table holds this new picker rather than the null one from the constructor.
        /// HiddenChanged is subscribed here with no matching unsubscribe.
        /// </summary>
        public override void OnViewModelActivated(object sender, EventArgs e)
        {
            base.OnViewModelActivated(sender, e);
            ViewModel.HiddenChanged += HiddenChanged;
            DisposeNewContentCtrl();
            m_ncc = new NewContentCtrl(RenderContentKind.Material, RhinoDoc.FromRuntimeSerialNumber(m_doc_serial_number), 30, 30, false);
            m_ncc.ShowEditButton = true; // Show edit button, pops up modal material editing dialog.
            m_ncc.PropertyChanged += ContentChanged;
            m_ncc.Visible = false;
            m_ncc.SetAssignBy(AssignBys.ContentTreeNode);
            InitializeComponents();
            InitializeLayout();
            SetGroundPlaneMaterialToNewContentControl();

            if (IsPresetSection)
                m_hidden = ViewModel.GroundPlanePresetsSectionHidden;
            else
                m_hidden = ViewModel.GroundPlaneSectionHidden;
        }

        /// <summary>
        /// Selects in the picker the material whose instance id the data source holds. If the
        /// lookup source is missing or no content matches, the picker keeps its current selection.
        /// Control events stay off throughout, so ContentChanged does not write the same material
        /// back.
        /// </summary>
        private void SetGroundPlaneMaterialToNewContentControl()
        {
            UnRegisterControlEvents();
            if (m_ncc != null)
            {
                var data_source = ViewModel.GetData(DataSource.ProviderIds.ContentLookup, false, false);
                var content_lookup = data_source as RdkContentLookup;
                if (content_lookup != null)
                {
                    var instance_id = ViewModel.MaterialInstanceIdDirectlyFromDatasource(); 
                    var content = content_lookup.LookUpContent(instance_id);

                    if (content != null)
                    {
                        var col = new RenderContentCollection();
                        col.Append(content);
                        m_ncc.SelectContents(col);
                    }
                }
            }
            RegisterControlEvents();
        }

        /// <summary>
        /// The preset copy of this section and the normal one follow separate hidden flags in the
        /// view model.
        /// </summary>
        private void HiddenChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsPresetSection)
                m_hidden = ViewModel.GroundPlanePresetsSectionHidden;
            else
                m_hidden = ViewModel.GroundPlaneSectionHidden;
        }

        /// <summary>
        /// Full refresh. The view model reloads first, then each control is set from it, then
        /// visibility is applied. EnableDisableControls runs last so it sees the final switch and
        /// radio states.
        /// </summary>
        public void DisplayData()
        {
            ViewModel.DisplayData();
            SetGroundPlane();
            SetEffects();
            SetGroundPlaneMaterialToNewContentControl();

            if (IsPresetSection)
                m_hidden = ViewModel.GroundPlanePresetsSectionHidden;
            else
                m_hidden = ViewModel.GroundPlaneSectionHidden;

            EnableDisableControls();
        }

        /// <summary>
        /// Only the affected control is updated. Visibility is reapplied for every property name,
        /// including ones not handled here.
        /// </summary>
        private void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("GroundPlaneOn"))
                SetGroundPlane();
            else if (e.PropertyName.Equals("MaterialInstanceId"))
                SetGroundPlaneMaterialToNewContentControl();
            else if (e.PropertyName.Equals("ShadowOnly"))
                SetEffects();

            EnableDisableControls();
        }

        /// <summary>
        /// Each radio button is written only when it differs from the view model, which avoids
        /// extra CheckedChanged events.
        /// </summary>
        private void SetEffects()
        {
            UnRegisterControlEvents();
            if (m_effect_shadow_rb.Checked != ViewModel.ShadowOnly)
                m_effect_shadow_rb.Checked = ViewModel.ShadowOnly;

            if (m_effect_material_rb.Checked != !(ViewModel.ShadowOnly))
                m_effect_material_rb.Checked = !(ViewModel.ShadowOnly);
            EnableDisableControls();
            RegisterControlEvents();
        }

        private void SetGroundPlane()
        {
            // Without unregistering, setting IsOn would raise PropertyChanged and write the same
            // value back to the view model.
            UnRegisterControlEvents();
            m_ground_plane_cb.IsOn = ViewModel.GroundPlaneOn;
            RegisterControlEvents();
        }

        /// <summary>
        /// With the switch off, the effect choices and the picker are all hidden. With it on, both
        /// tables show, and the picker is visible only when "Use a material" is checked.
        /// </summary>
        public override void EnableDisableControls()
        {
            if (m_ground_plane_cb.IsOn)
            {
                effect_table.Visible = true;
                ncc_table.Visible = true;
                m_ncc.Visible = true;
                m_effect_shadow_rb.Visible = true;
                m_effect_material_rb.Visible = true;

                if (m_effect_material_rb.Checked)
                    m_ncc.Visible = true;
                else
                    m_ncc.Visible = false;
            }
            else
            {
                effect_table.Visible = false;
                ncc_table.Visible = false;
                m_effect_shadow_rb.Visible = false;
                m_effect_material_rb.Visible = false;
                m_ncc.Visible = false;
            }
        }
    }
}
