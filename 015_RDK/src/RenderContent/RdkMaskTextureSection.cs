/*
 * Shows a mask texture's settings: a sub-node control for its source texture and a drop-down for
 * the mask type. Picking an item writes that item's key into the view model's MaskType. When
 * MaskType changes in the view model, ViewModelChanged calls SetGradientType, which selects the
 * matching item with the drop-down handler detached, so the update is not written back.
 * DisplayData reloads the view model first, then the drop-down, then the sub-node. The sub-node's
 * listeners follow HookViewModel and UnHookViewModel, and the control is disposed once in Dispose.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using Eto.Forms;
using Eto.Drawing;

using Rhino;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Commands;
using Rhino.Collections;

using RDK.Controls;
using RDK.Utilities;

namespace RDK.RenderContent
{
    [Guid("7F826AE3-B87A-4F39-AE26-19EC9A0FC43F")]
    internal class RdkMaskTextureSection : MaskTextureSection
    {

        #region Private Variables

        private Label m_source_texture_text;
        /// <summary>
        /// Owned by this section. It is disposed and set to null in Dispose.
        /// </summary>
        private SubNodeCtrl m_subnode;

        private Label m_mask_type_text;
        private DropDown m_mask_type_text_dd;

        /// <summary>
        /// Makes Dispose run its cleanup and the base call at most once.
        /// </summary>
        private bool bDisposed = false;
        #endregion

        #region Overriding Basic Properties

        public override LocalizeStringPair Caption
        {
            get { return new LocalizeStringPair("Mask Texture Settings", Localization.LocalizeString("Mask Texture Settings", 99)); }
        }

        public override Guid ViewModelId
        {
            get { return typeof(RdkMaskTextureViewModel).GUID; }
        }

        public override int SectionHeight
        {
            // Returns a fixed height rather than one measured from the layout.
            get { return 65; }
        }
        #endregion

        #region Construction
        public RdkMaskTextureSection()
            : base()
        {
            InitializeComponents();

            InitializeLayout();

            // Both handlers are currently empty.
            LoadComplete += new EventHandler<EventArgs>(OnLoadComplete);
            UnLoad += new EventHandler<EventArgs>(OnUnLoad);
        }
        protected override void Dispose(bool disposing)
        {
            // A second call returns here, so base.Dispose is not called twice.
            if (bDisposed)
                return;

            if (m_subnode != null)
            {
                m_subnode.Dispose();
                m_subnode = null;
            }
            bDisposed = true;

            base.Dispose(disposing);
        }

        #endregion

        #region  Layout

        private void InitializeComponents()
        {

            m_source_texture_text = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Source texture:",100));
            m_mask_type_text = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Mask type:",1430));

            // Item order sets the indexes that GetTypeIndex returns: luminance 0, red 1, green 2,
            // blue 3, alpha 4.
            m_mask_type_text_dd = new DropDown();

            // Each item's key is its lowercase English name. GetTypeIndex matches MaskType
            // against these keys, so the stored value must equal a key exactly.
            m_mask_type_text_dd.Items.Add(Localization.LocalizeString("Luminance",102), "luminance");

            m_mask_type_text_dd.Items.Add(Localization.LocalizeString("Red",104), "red");
            m_mask_type_text_dd.Items.Add(Localization.LocalizeString("Green",106), "green");
            m_mask_type_text_dd.Items.Add(Localization.LocalizeString("Blue",108), "blue");
            m_mask_type_text_dd.Items.Add(Localization.LocalizeString("Alpha",110), "alpha");

            // Built with the mask texture type id and the "source-texture" name, matching the
            // "Source texture" label above it.
            m_subnode = new SubNodeCtrl("", ContentUuids.MaskTextureType, this,
               "source-texture", false, false, false, true, false);

        }

        private void InitializeLayout()
        {
            // The trailing null row in each layout takes up the spare height, so the rows above
            // keep their natural size.
            TableLayout subnode_layout = new TableLayout()
            {
                Spacing = new Size(10, 10),
                Rows =
                {
                    new TableRow(new TableCell(m_source_texture_text,false)),
                    new TableRow(m_subnode),
                    null,
                }
            };

            TableLayout group1 = new TableLayout()
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                     new TableRow(m_mask_type_text, m_mask_type_text_dd),
                     null,
                }
            };

            TableLayout all = new TableLayout()
            {
                Padding = m_table_padding,
                Spacing = new Size(5, 5),
                Rows =
                {
                    subnode_layout,
                    group1,
                    null,
                }
            };

            this.Content = all;
        }

        #endregion

        #region LoadComplete and Unload Event

        private void OnLoadComplete(object sender, EventArgs e)
        {
        }

        private void OnUnLoad(object sender, EventArgs e)
        {

        }
        #endregion

        #region Overriding Event Register and UnRegister

        public override void RegisterControlEvents()
        {
            // m_control_hook stops a second subscription. Delegates to the same target and method
            // compare equal, so the -= in UnRegisterControlEvents removes this handler even though
            // it is a new delegate.
            if (!m_control_hook)
            {
                m_mask_type_text_dd.SelectedIndexChanged += new EventHandler<EventArgs>(OnGradientTypeSelectedIndexChanged);

                m_control_hook = true;
            }
        }
        public override void UnRegisterControlEvents()
        {
            if (m_control_hook)
            {
                m_mask_type_text_dd.SelectedIndexChanged -= new EventHandler<EventArgs>(OnGradientTypeSelectedIndexChanged);

                m_control_hook = false;
            }
        }

        /// <summary>
        /// The base hooks run first, then the sub-node starts listening. UnHookViewModel mirrors
        /// this order.
        /// </summary>
        public override void HookViewModel()
        {
            base.HookViewModel();
            if (m_subnode != null)
                m_subnode.HookListeners();
        }
        public override void UnHookViewModel()
        {
            base.UnHookViewModel();
            if (m_subnode != null)
                m_subnode.UnHookListeners();
        }

        /// <summary>
        /// The sub-node's view model is set up before base activation and before DisplayData, which
        /// calls m_subnode.DisplayData.
        /// </summary>
        public override void OnViewModelActivated(object sender, EventArgs e)
        {

            m_subnode.InitializeViewModel();
            base.OnViewModelActivated(sender, e);
            DisplayData();
        }

        #endregion

        #region Private Function

        //Get the index of the mask type
        private int GetTypeIndex(string value)
        {
            // Walks the items in order and returns the first index whose key equals value. The
            // comparison is exact and case-sensitive, so "green" gives 2 and "Green" gives -1.
            for (int i = 0; i < m_mask_type_text_dd.Items.Count; i++)
            {
                IListItem item = m_mask_type_text_dd.Items[i];

                if (item.Key.Equals(value))
                {
                    return i;
                }
            }

            return -1;
        }


        private void OnGradientTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs only while events are registered, so programmatic selection in SetGradientType
            // does not reach this line.
            ViewModel.MaskType = m_mask_type_text_dd.SelectedKey;
        }
        private void SetGradientType()
        {
            // The handler is detached so that setting SelectedIndex here does not fire
            // OnGradientTypeSelectedIndexChanged and write MaskType back.
            UnRegisterControlEvents();

            // A null MaskType clears the selection. An unknown key also ends up at -1 through
            // GetTypeIndex.
            if (ViewModel.MaskType == null)
            {
                m_mask_type_text_dd.SelectedIndex = -1;
            }
            else m_mask_type_text_dd.SelectedIndex = GetTypeIndex(ViewModel.MaskType);

            RegisterControlEvents();
        }

        #endregion

        #region Overriding ViewModel Chaned

        public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {


            base.ViewModelChanged(sender, e);

            // Only MaskType changes touch the drop-down. Other property changes are left to the
            // base handling.
            if (e.PropertyName.CompareTo("MaskType") == 0)
            {
                SetGradientType();
            }
          
        }
        #endregion

        public override void CanVaries(bool can)
        {

        }

        public override void DisplayData()
        {
            // The view model is refreshed before SetGradientType reads MaskType from it.
            ViewModel.DisplayData();
            SetGradientType();
            m_subnode.DisplayData();
        }

        
    }
}
