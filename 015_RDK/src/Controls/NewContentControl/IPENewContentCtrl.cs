using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Geometry;
using Rhino.Render;
using RDK.Controls.NewContentControlUI;
using RDK.Controls.Thumbnaillist;
using RDK.Controls.NewContentControl;
using RDK.DataSources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Rhino.UI.Controls;


namespace RDK.Controls.NewContentControl
{
    /// <summary>
    /// Base panel that displays the thumbnails of the render contents held by its view model.
    /// Dragging on a thumbnail rotates its preview; the new orientation is saved and the
    /// preview image is regenerated when the mouse is released.
    /// </summary>
    internal abstract class IPENewContentCtrl : Panel, INewContentCtrl, IWindow, IHasCppImplementation
    {
        private NewContentCtrlImpl m_impl; // C++ IRhRdkNewContentCtrl::CImplementation class instance.
        private readonly System.Guid m_uuid;
        private readonly List<RDK.Controls.ThumbnailUI.Thumbnail> m_thumbs;
        private readonly NewContentControlView m_thumbview;


        private Size m_single_content_thumbsize;
        private PointF m_ptMouse;
        private bool m_reset_preview_request; // this is to reset the preview request from OneUI (override the preview appearance requests)

        private int m_border_heigth = 3;
        public IPENewContentCtrl()
        {
            m_impl = new NewContentCtrlImpl(this);
            m_uuid = System.Guid.NewGuid();
            m_thumbs = new List<RDK.Controls.ThumbnailUI.Thumbnail>();
            m_single_content_thumbsize = new Size(0, 0);

            // ViewModel reads m_impl, so m_impl must be created before the view is built.
            m_thumbview = new NewContentControlView(ViewModel);
            m_thumbview.OnControlClick += ControlClick;
            m_thumbview.OnItemImageDrag += ItemImageDrag;
            this.Content = m_thumbview;
        }


        /// <summary>
        /// m_impl is set to null before it is disposed, so a second call to Dispose does not dispose
        /// it again; the base panel is disposed then.
        /// After this, ViewModel and CppPointer can no longer be read through m_impl.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_impl != null)
            {
                var impl = m_impl;
                m_impl = null;
                impl.Dispose();
            }
            base.Dispose(disposing);
        }

        public RdkNewContentCtrlViewModel ViewModel
        {
            get
            {
                return m_impl.ViewModel;
            }
        }

        private void ControlClick(object sender, ControlClickEventArgs e)
        {
            var vm = ViewModel;

            if (vm == null)
                return;


            var content = e.OnItem as RDK.Controls.ThumbnailUI.InternalThumbData;
        }


        private void ItemImageDrag(object sender, ItemDragEventArgs e)
        {
            if (e.Type == ItemDragType.Down)
            {
                m_ptMouse = e.Point;
                m_reset_preview_request = true;
            }

            // Down records the start point and arms a one-shot reset, so the first Drag event
            // after a press clears any preview appearance request set elsewhere before rotating.
            if (e.Type == ItemDragType.Drag)
            {
                var rgbContent = e.Item.InternalThumbData.Content;
                var pa = e.Item.InternalThumbData.PreviewAppearance;

                // The reset runs once per press, not on every Drag event; it is cleared here and
                // only set again on the next Down.
                if (m_reset_preview_request == true)
                {
                    m_reset_preview_request = false;
                    ViewModel.ResetPreviewRequest(e.Item.InternalThumbData);
                }

                // input event x and y are in device units. They are scaled down to soften the camera motion.
                var ax = pa.RotationX() + (e.Point.X - m_ptMouse.X) * 0.05;
                // Screen Y changes the Y rotation. At a scale of 0.05, a 20-unit move adds 1.0
                // radian to the angle.
                var ay = pa.RotationY() + (e.Point.Y - m_ptMouse.Y) * 0.05;


                // ClampAngle keeps the stored rotation within 0 to 2π. For example, 7.0 becomes
                // about 0.717 and -1.0 becomes about 5.283.
                pa.SetRotationX(ClampAngle(ax));
                pa.SetRotationY(ClampAngle(ay));
                // gen is passed by ref and starts at 0. The thumbnail image is only replaced when
                // the call sets it to 1; otherwise the old image stays on screen.
                uint gen = 0;
                // This quick preview is drawn at the view model's thumb size, so it matches the
                // thumbnail it replaces during the drag.
                var bmp = Rhino.UI.EtoExtensions.ToEto(ViewModel.GenerateQuickContentPreview(rgbContent, true, pa, default(SceneServerDataUsage), 1, ref gen, ViewModel.ThumbWidth, ViewModel.ThumbHeigth));
                if (gen == 1)
                {
                    e.Item.IconImage.Image = bmp;
                    e.Item.Invalidate();
                }

                // The reference point moves with every Drag event, so each step adds only the
                // change since the last event, not since the press.
                m_ptMouse = e.Point;
            }

            // The new orientation is saved and a full preview image is created only on release.
            // During the drag only the quick preview is used.
            if (e.Type == ItemDragType.Up)
            {
                ViewModel.SaveMetaData(e.Item.InternalThumbData);
                ViewModel.CreatePreviewImage(e.Item.InternalThumbData);
            }

        }

        /// <summary>
        /// This wraps the angle into the range 0 to 2π by whole turns. Both ends are kept: 0 and
        /// exactly 2π are returned as they are.
        /// </summary>
        private double ClampAngle(double dAngle)
        {
            var d2pi = 2.0 * System.Math.PI;

            while (dAngle < 0.0)
                dAngle += d2pi;

            while (dAngle > d2pi)
                dAngle -= d2pi;

            return dAngle;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
        }

        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);
            Invalidate();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            if (ViewModel != null)
            {
                SetThumbSize();
            }
        }

        /// <summary>
        /// Thumbnails are square, with their side equal to the panel height minus a border at the
        /// top and bottom. With a height of 100 and a border of 3, they are 94 by 94. The view
        /// model only redraws when the height actually changes. A panel shorter than 6 gives a
        /// negative size.
        /// </summary>
        private void SetThumbSize()
        {
            var thumbHeigth = Height - (2 * m_border_heigth);
            if (thumbHeigth != m_single_content_thumbsize.Height)
            {
                m_single_content_thumbsize.Height = thumbHeigth;
                m_single_content_thumbsize.Width = thumbHeigth;

                ViewModel.ThumbHeigth = thumbHeigth;
                ViewModel.ThumbWidth = thumbHeigth;
                ViewModel.DisplayData();
            }
            
        }

        public bool SetSelection(Rhino.Render.RenderContentCollection content_array)
        {
            ViewModel.SelectContents(content_array);
            return true;
        }

        /// <summary>
        /// The thumb size copied here comes from the last SetThumbSize call. It stays 0 by 0 until
        /// the first size change with a view model present.
        /// </summary>
        private void SetSingleContentPreviewSettings()
        {
            var settings = new ContentSettings()
            {
                Mode            = ViewModel.Mode,
                Size = ViewModel.Size,
                ThumbSize       = new Size(m_single_content_thumbsize.Width, m_single_content_thumbsize.Height),
                ShowLabels      = ViewModel.ShowLabels,  
                ShowUnits       = ViewModel.ShowUnits
            };
            
            m_thumbview.SetPreviewSettings(settings);
        }

        public virtual void Move(System.Drawing.Rectangle rect, bool bRepaint, bool bRepaintNC)
        {
            
        }

        /// <summary>
        /// Nothing happens until a view model exists. The handler is added on every call, so
        /// calling this more than once adds duplicate handlers.
        /// </summary>
        public void ViewModelActivated()
        {
            if (ViewModel == null)
                return;

            m_thumbview.ViewModel = ViewModel;
            ViewModel.PropertyChanged += ViewModelChanged;
        }

        /// <summary>
        /// A change to either the collection or the selection reapplies the settings and then the
        /// collection, in that order, so the view gets the current thumb size before it rebuilds.
        /// </summary>
        private void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Collection"))
            {
                SetSingleContentPreviewSettings();
                SetCollection(ViewModel.Collection);
            }

            if (e.PropertyName.Equals("Selection"))
            {
                SetSingleContentPreviewSettings();
                SetCollection(ViewModel.Collection);
            }

            if (e.PropertyName.Equals("PreviewInternalThumbData"))
            {
                m_thumbview.UpdatePreview(ViewModel.PreviewInternalThumbData);
            }
        }

        private void SetCollection(ObservableCollection<RDK.Controls.ThumbnailUI.InternalThumbData> collection)
        {
            m_thumbview.Collection = collection;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Buttons == MouseButtons.Alternate) // Occurs when the user right clicks.
            {
                // Menus are not handled. Do nothing.
            }
        }

        public virtual bool Shown
        {
            get
            {
                return base.Visible;
            }

            set
            {
                base.Visible = value;
            }
        }

        public virtual bool Enabled
        {
            get
            {
                return base.Enabled;
            }

            set
            {
                base.Enabled = value;
            }
        }

        public virtual bool Created
        {
            get
            {
                return true;
            }
        }

        public virtual bool Hidden
        {
            get
            {
                return !base.Visible;
            }

            set
            {
                base.Visible = !value;
            }
        }

        /// <summary>
        /// Set the location of the control in the document's data source settings section in
        /// case we need to search for the control. These settings will be ignored unless there
        /// is more than one of these "UI" types of classes and we need to know which one we want by identifying a
        /// particular path. If there is just one you do not need to bother with this function.
        /// </summary>
        /// <param name="w">The settings path</param>
        public virtual void SetSettingsPath(string w)
        {
        }

        /// <summary>
        /// Set the "search" string used that should be looked for in the document's data source. The search should use a regular
        /// expression type search.
        /// </summary>
        /// <param name="w">The regular expression search pattern to use</param>
        public virtual void SetSearchPattern(string w)
        {
        }

        public virtual void SaveMetaDataToDocument()
        {
        }

        void Rhino.UI.Controls.IWindow.Move(System.Drawing.Rectangle rect, bool bRepaint, bool bRepaintNC)
        {
            Move(rect, bRepaint, bRepaintNC);
        }

        Rhino.UI.LocalizeStringPair Rhino.UI.Controls.IWindow.Caption => new Rhino.UI.LocalizeStringPair("BreadCrumb", "BreadCrumb");


        nint Rhino.UI.Controls.IWindow.Parent
        {
            get
            {
                return HolderParent;
            }

            set
            {
                HolderParent = value;
            }
        }

        nint Rhino.UI.Controls.IWindow.Window => HolderParent;

        bool Rhino.UI.Controls.IWindow.Shown
        {
            get
            {
                return Shown;
            }

            set
            {
                Shown = value;
            }
        }

        bool Rhino.UI.Controls.IWindow.Enabled
        {
            get
            {
                return Enabled;
            }

            set
            {
                Enabled = value;
            }
        }

        bool Rhino.UI.Controls.IWindow.Created => Created;

        public virtual IntPtr HolderParent
        {
            get
            {
                return IntPtr.Zero;
            }

            set
            {
            }
        }

        nint Rhino.UI.Controls.IHasCppImplementation.CppPointer => m_impl.CppPointer;

        RdkNewContentCtrlViewModel INewContentCtrl.ViewModel => m_impl.ViewModel;
    }
}
