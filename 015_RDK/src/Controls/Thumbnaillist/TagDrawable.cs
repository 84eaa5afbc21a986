/*
 * Paints only the content-tags icon on an AliceBlue backing in the control's top-left corner while
 * DrawNote is set, and nothing otherwise. The icon lives in one static field shared by every
 * TagDrawable. The getters load it lazily at 14x14, and setting ImageSize reloads it at the
 * requested size for all instances.
 */
using Eto.Drawing;
using Eto.Forms;
using System.Runtime.CompilerServices;
using RDK.Utilities;

namespace RDK.Controls.Thumbnaillist
{
    internal class TagDrawable : Drawable
    {
        bool m_draw_note = false;
        static int s_image_size = 14;
        static Image s_image;

        public TagDrawable()
        {
        }

        #region Properties
        public bool DrawNote
        {
            set
            {
                if (value != m_draw_note)
                {
                    m_draw_note = value;
                    // Toggling repaints at once; setting the same value does nothing.
                    this.Invalidate();
                }
            }
            get { return m_draw_note; }
        }

        /// <summary>
        /// Write-only. Setting it replaces the shared image for every instance without repainting
        /// any of them, so each shows the new size on its next paint; a value of 20 reloads the
        /// platform's resource at 20x20.
        /// </summary>
        public int ImageSize
        {
            set
            {
                if (Rhino.Runtime.HostUtils.RunningOnOSX)
                {
                    s_image = Bitmap.FromResource("RDK.Resources.material_tag_icon.png").WithSize(value, value);
                }

                if (Rhino.Runtime.HostUtils.RunningOnWindows)
                {
                    s_image = Eto.Drawing.Bitmap.FromResource("RDK.Resources.content_tags.ico").WithSize(value, value);
                }
            }
        }
        #endregion

        /// <summary>
        /// The 14x14 default loads only when nothing is cached yet, so an image already sized
        /// through ImageSize is kept.
        /// </summary>
        private static Image ImageMac
        {
            get
            {
                return s_image ?? (s_image = Bitmap.FromResource("RDK.Resources.material_tag_icon.png").WithSize(s_image_size, s_image_size));
            }
        }

        private static Image ImageWin
        {
            get
            {
                return s_image ?? (s_image = Eto.Drawing.Bitmap.FromResource("RDK.Resources.content_tags.ico").WithSize(s_image_size, s_image_size));
            }
        }

        #region Draw
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawControl(e.Graphics);
        }

        void DrawControl(Graphics g)
        {
            // With no image for the current platform, nothing is painted.
            if (Rhino.Runtime.HostUtils.RunningOnOSX && (ImageMac == null)) return;
            if (Rhino.Runtime.HostUtils.RunningOnWindows && (ImageWin == null)) return;

            RectangleF rect = new RectangleF(ClientSize);

            if (DrawNote)
            {
                if (Rhino.Runtime.HostUtils.RunningOnOSX)
                {
                    // The backing patch is the image's own size, so transparent parts of the icon
                    // show AliceBlue.
                    g.FillRectangle(Colors.AliceBlue, 0, 0, ImageMac.Width, ImageMac.Height);
                    g.DrawImage(ImageMac, 0, 0);
                }

                if (Rhino.Runtime.HostUtils.RunningOnWindows)
                {
                    g.FillRectangle(Colors.AliceBlue, 0, 0, ImageWin.Width, ImageWin.Height);
                    g.DrawImage(ImageWin, 0, 0);
                }
            }
        }
        #endregion
    }
}
