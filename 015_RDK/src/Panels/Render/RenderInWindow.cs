/*
 * Borderless form that shows a render in progress over a given screen rectangle and closes itself
 * when the render finishes. The constructor creates a RenderViewModel, binds the document's
 * rendering back end to it, and then builds an image view above a progress label. Timers refresh
 * the bitmap every 0.5 s and the progress text every 0.1 s, and the view model's PropertyChanged
 * notifications do the same. Once the session reports the done state, a close timer closes the
 * form 0.1 s later. Closing runs Destroy, which stops a render still in progress, disposes the
 * view model and deletes the back end.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Render;
using Rhino.UI;
using System;
using System.ComponentModel;
using System.Drawing;

#pragma warning disable CA1416 // cross-platform warning
namespace RDK.Panels.Render
{
    /// <summary>
    /// A modal dialog panel with image render window.
    /// </summary>
    internal class RenderInWindow : Form
    {
        /// <summary>
        /// Native back end handle owned by this form and deleted in Destroy.
        /// </summary>
        private IntPtr m_back_end;
        /// <summary>
        /// Used to find the RenderWindow whose bitmap is shown.
        /// </summary>
        private Guid m_session_id;
        private readonly uint m_doc_serial;
        private Eto.Drawing.Rectangle m_drawing_rect;
        private RenderViewModel m_view_model;
        private ImageView m_image_view;
        private Label m_label_progress;
        private UITimer m_close_timer;
        private UITimer m_image_timer;
        private UITimer m_progress_timer;
        /// <summary>
        /// Last bitmap fetched from the render window, kept so it can be disposed when the next one
        /// replaces it.
        /// </summary>
        private System.Drawing.Bitmap m_rendering_bmp;
        private bool m_closed; // make sure we open only once

        public RenderInWindow(IntPtr pBackEnd, Guid session_id, uint doc_serial, System.Drawing.Rectangle rect)
        {
            m_back_end = pBackEnd;
            m_session_id = session_id;
            m_doc_serial = doc_serial;
            m_drawing_rect = new Eto.Drawing.Rectangle(rect.X, rect.Y, rect.Width, rect.Height);

            m_view_model = new RenderViewModel();

            // Binds the back end to the new view model for this document before any component
            // reads from the view model.
            UnsafeNativeMethods.RdkInitializeRenderingBackEnd(m_doc_serial, m_back_end, m_view_model.CppPointer);

            InitializeComponents();
            InitializeLayout();

            this.LoadComplete += OnLoadComplete;
            this.UnLoad += OnUnLoad;
            this.Shown += RenderInWindow_Shown;
        }

        private void RenderInWindow_Shown(object sender, EventArgs e)
        {
            // After the form has closed, a late Shown event does not make it visible again.
            if (!m_closed)
            {
                Visible = true;
            }
        }

        private void InitializeComponents()
        {
            this.Owner = RhinoEtoApp.MainWindow;
            this.ShowInTaskbar = false;

            this.WindowStyle = WindowStyle.None;

            this.Resizable = false;

            // find current main winow scale
            var scale = RhinoEtoApp.MainWindow?.LogicalPixelSize ?? 1;

            // The rectangle is divided by the main window's logical pixel size, or by 1 without a
            // main window. A 1200 by 800 rectangle at scale 2 gives a 600 by 400 image, and the
            // location is halved the same way.
            var drawingWidth = (int) (m_drawing_rect.Width / scale);
            var drawingHeight = (int) (m_drawing_rect.Height / scale);

            var sizeDrawing = new Eto.Drawing.Size(drawingWidth, drawingHeight);
            this.Location = new Eto.Drawing.Point((int) (m_drawing_rect.X / scale), (int) (m_drawing_rect.Y / scale));

            m_label_progress = new Label
            {
                Wrap = WrapMode.Word,
                TextAlignment = TextAlignment.Center,
            };

            m_image_view = new ImageView
            {
                // Set transparent background in case render mesh has holes in it.
                BackgroundColor = Eto.Drawing.Colors.Transparent
            };

            var rendering = m_view_model.RenderingReader;

            if (null != rendering)
            {
                m_image_view.Size = sizeDrawing;
                // The label is one text line high, measured from a single character in its font,
                // and the form is that much taller than the image.
                var tb_height = (int) m_label_progress.Font.MeasureString("X").Height;
                m_label_progress.Size = new Eto.Drawing.Size(drawingWidth, tb_height);
                Size = new Eto.Drawing.Size(drawingWidth, drawingHeight + m_label_progress.Height);
            }

            UpdateStatusBar();

            // The image poll runs every half second and the progress poll every tenth of a second,
            // both started at once.
            m_image_timer = new UITimer {Interval = 0.5};
            m_image_timer.Elapsed += OnImageTimer;
            m_image_timer.Start();

            m_progress_timer = new UITimer {Interval = 0.1};
            m_progress_timer.Elapsed += OnProgressTimer;
            m_progress_timer.Start();

            // Not started here; OnRenderingChanged starts it once the session is done.
            m_close_timer = new UITimer {Interval = 0.1};
            m_close_timer.Elapsed += OnDelayedClose;
        }

        private void InitializeLayout()
        {
            var layout = new PixelLayout();
            layout.Add(m_image_view, 0, 0);
            // The label sits directly below the image, whose size was set in InitializeComponents.
            layout.Add(m_label_progress, 0, m_image_view.Bounds.Bottom);

            Content = layout;
        }

        private void OnLoadComplete(object sender, EventArgs e)
        {
            if (null != m_view_model)
                m_view_model.RegisterControlEvents();

            RegisterControlEvents();
        }

        private void OnUnLoad(object sender, EventArgs e)
        {
            // Timers are stopped and unhooked so that no tick runs after unload.
            m_image_timer.Stop();
            m_image_timer.Elapsed -= OnImageTimer;
            m_progress_timer.Stop();
            m_progress_timer.Elapsed -= OnProgressTimer;

            if (null != m_view_model)
                m_view_model.UnRegisterControlEvents();

            UnRegisterControlEvents();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Set first so that a later Shown event leaves the form hidden.
            m_closed = true;

            base.OnClosed(e);
            Destroy();
        }

        public void Destroy()
        {
            // Must run while m_view_model is still alive, because CloseRendering reads its
            // rendering.
            CloseRendering();

            if (null != m_view_model)
            {
                m_view_model.Dispose();
                m_view_model = null;
            }

            // Zeroing the handle keeps a second Destroy from deleting the back end again.
            if (IntPtr.Zero != m_back_end)
            {
                UnsafeNativeMethods.IRhRdkBackEnd_Delete(m_back_end);
                m_back_end = IntPtr.Zero;
            }
        }

        private void OnDelayedClose(object sender, EventArgs e)
        {
            // Stopped first so that the close happens once.
            m_close_timer.Stop();
            Close();
        }

        private void OnImageTimer(object sender, EventArgs e)
        {
            UpdateRendering();
        }

        private void OnProgressTimer(object sender, EventArgs e)
        {
            UpdateStatusBar();
        }

        private void RegisterControlEvents()
        {
            if (null != m_view_model)
            {
                m_view_model.RegisterControlEvents();
                m_view_model.PropertyChanged += OnRenderingChanged;
            }
        }

        private void UnRegisterControlEvents()
        {
            if (null != m_view_model)
            {
                m_view_model.UnRegisterControlEvents();
                m_view_model.PropertyChanged -= OnRenderingChanged;
            }
        }

        private void UpdateStatusBar()
        {
            RenderingProgress progress = m_view_model.ProgressReader;

            if (null != progress)
                m_label_progress.Text = progress.Text();
        }

        private void OnRenderingChanged(object sender, PropertyChangedEventArgs e)
        {
            var rendering = m_view_model.RenderingReader;

            if (null == rendering)
                return;

            var pSession = rendering.Session();
            var status = UnsafeNativeMethods.RdkRenderSession_GetState(pSession);
            if (status == UnsafeNativeMethods.RdkRenderSession_Status.kRdkRenderStateDone)
            {
                // The Started check keeps repeated notifications after completion from restarting
                // the 0.1 s delay.
                if (!m_close_timer.Started)
                {
                    m_close_timer.Start();
                }
            }

            UpdateRendering();
            UpdateStatusBar();
        }

        private void UpdateRendering()
        {
            // Leaves the current image in place while no render window exists for the session.
            var window = Rhino.Render.RenderWindow.FromSessionId(m_session_id);
            if (null == window)
                return;

            var bm = window.GetBitmap();

            if (null != bm)
            {
                var bmp = bm.ToEto();
                m_image_view.Image = bmp;
                m_image_view.Invalidate();

                // The previous bitmap is disposed only after the view has been given the new
                // image.
                if (null != m_rendering_bmp)
                {
                    m_rendering_bmp.Dispose();
                    m_rendering_bmp = null;
                }

                m_rendering_bmp = bm;
            }
        }

        private void CloseRendering()
        {
            var rendering = m_view_model.RenderingReader;

            // Only a render still in progress is stopped.
            if (null != rendering && rendering.IsRendering())
            {
                rendering.StopRendering();
            }
        }
    }
}
#pragma warning restore CA1416
