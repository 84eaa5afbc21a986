/*
 * Draws a row with an optional label on the left and a trash-bin icon on the right edge, and
 * raises OnTrashBinClickEvent when a mouse release lands over the icon. Id, UserData and Label are
 * values held for the caller. Mouse enter and leave toggle a hover flag and force a repaint, and
 * OnPaint then tints the background. The icon's position in OnPaint and the click test in
 * OnMouseUp use the same x offset, so the clickable area lines up with the drawn icon.
 */
using Eto.Drawing;
using Eto.Forms;
using RDK.Panels.Snapshots;
using RDK.Utilities;
using static Rhino.Resources.Assets.Rhino.Eto;
using Rhino.Resources;
using Rhino.Runtime;
using System;

namespace RDK.Panels.Snapshots
{
    public class TrashBinButton : Drawable
    {
        public delegate void TrashBinClickEventHandler(object sender, EventArgs e);
        public event TrashBinClickEventHandler OnTrashBinClickEvent;

        #region Fields

        private Guid m_id = Guid.Empty;
        private bool m_mouse_hover = false;
        private Image m_trashbin_image=null;
        private string m_label = null;
        private string m_user_data = null;

        /// <summary>
        /// Shifts the icon 2 pixels right of flush with the right edge; the paint code and the
        /// click test both use it.
        /// </summary>
        private static readonly int image_bounds = 2;
        #endregion
        #region Public Properties
        public Guid Id { get => m_id; set => m_id = value; }
        public string UserData { get => m_user_data; set => m_user_data = value; }
        public string Label { get => this.m_label; set => m_label = value; }
        #endregion
        #region Constructors

        public TrashBinButton()
        {
            InitializeControls();
        }

        #endregion

        #region Private Methods
        private void InitializeControls()
        {
            // The icon is requested at 16×16, and the control is never smaller than the icon.
            this.m_trashbin_image = Icons.TryGet(ResourceIds.Svg_TrashBinSvg, new Size(16, 16));
            var size = m_trashbin_image.Size;
            MinimumSize = size;
        }
        #endregion
        #region Overriden_Methods
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (m_trashbin_image != null)
            {
                Size image_size = m_trashbin_image.Size;

                if (!image_size.IsEmpty && !image_size.IsZero)
                {
                    var current_size = this.Size;
                    // Only the x position is tested, so any height inside the control counts.
                    // Example: width 200 with a 16-pixel icon gives a threshold of 200 − 16 + 2 =
                    // 186; a release at x = 190 raises the event.
                    if (e.Location.X > current_size.Width - image_size.Width + image_bounds)
                    {
                        if(OnTrashBinClickEvent!=null)
                            OnTrashBinClickEvent(this, e);
                    }
                }
            }


            // The base handler runs whether or not the icon was hit, so ordinary MouseUp
            // subscribers still see every release.
            base.OnMouseUp(e);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            m_mouse_hover = true;
            Invalidate();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            m_mouse_hover = false;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            var size = this.Size;

            if (m_mouse_hover)
            {
                // Highlight color at 20% alpha, painted over the clip rectangle only while the
                // pointer is inside.
                var hover_color = new Eto.Drawing.Color(Eto.Drawing.SystemColors.Highlight, 0.2f);
                using (var brush = new Eto.Drawing.SolidBrush(hover_color))
                {
                    e.Graphics.FillRectangle(brush, e.ClipRectangle);
                }
            }

            if (!string.IsNullOrEmpty(m_label))
            {
                var font = Eto.Drawing.SystemFonts.Default();
                var text_size = e.Graphics.MeasureString(font, m_label);
                // Centers the text vertically; for example, a control 24 high with text 14 high
                // draws at y = 5.
                var y = (size.Height - text_size.Height) / 2;

                var textColor = HostUtils.RunningOnWindows ? RdkUtilities.TextColor() : SystemColors.ControlText;
                e.Graphics.DrawText(Eto.Drawing.SystemFonts.Default(),
                     textColor,
                     0, y, m_label);
            }

            if (m_trashbin_image != null)
            {
                Size image_size = m_trashbin_image.Size;

                if (!image_size.IsEmpty && !image_size.IsZero)
                {
                    // Drawn at y = 0 and at the icon's own size, so it is not scaled to the
                    // control's height.
                    e.Graphics.DrawImage(m_trashbin_image,
                        size.Width - image_size.Width + image_bounds, 0, image_size.Width, image_size.Height);
                }
            }
        }

        #endregion
    }
}
