/*
 * Draws a one-line caption strip for a thumbnail: a background fill, an optional black top border,
 * and text placed by TextAlignment. When tags are enabled and DrawNote is set, a tag icon is added
 * at the right edge. A mouse release over the rightmost icon-wide strip raises NoteImageClicked
 * with NoteImageClick as the property name. Colour, text and note changes repaint at once, while
 * font, alignment and border settings wait for the next paint. The tag image is loaded lazily from
 * embedded resources and cached in a static field shared by all instances.
 */
using System;
using System.IO;

using Eto.Drawing;
using Eto.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RDK.Utilities;

namespace RDK.Controls.Thumbnaillist
{
    internal class NameLabel : Drawable
    {
        #region Event stuff
        public event PropertyChangedEventHandler NoteImageClicked;
        #endregion

        #region Public Methods
        public NameLabel()
        {
            // Fixed at 16 pixels; text is always drawn at y 0.
            this.Height = 16;
            // These go through the properties declared below, which store into m_back_color and
            // m_text_color for painting.
            this.BackgroundColor = SystemColors.ControlBackground;
            this.TextColor = SystemColors.ControlText;
            this.m_font = Rhino.Resources.EtoFonts.NormalFont;
            this.m_tags_enabled = true;
            this.m_top_border = false;

            InitializeControls();
        }
        #endregion

        /// <summary>
        /// ImageMac and ImageWin share s_image, so whichever runs first fixes the cached bitmap for
        /// every NameLabel.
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

        private void InitializeControls()
        {
        }

        #region Properties

        /// <summary>
        /// Icon edge in pixels, matching the 14-pixel inset used when the icon is drawn.
        /// </summary>
        static int s_image_size = 14;

        string m_text;
        bool m_draw_note;
        TextAlignment m_text_alignment;
        VerticalAlignment m_vertical_alignment;
        Eto.Drawing.Color m_back_color;
        Eto.Drawing.Color m_text_color;
        Font m_font;
        WrapMode m_wrap;
        bool m_tags_enabled;
        bool m_top_border;
        static Image s_image;

        public VerticalAlignment VerticalAlignment
        {
            set
            {
                if (value != m_vertical_alignment)
                {
                    m_vertical_alignment = value;
                }
            }

            get
            {
                return m_vertical_alignment;
            }
        }

        public TextAlignment TextAlignment
        {
            get { return m_text_alignment; }
            set
            {
                if (value != m_text_alignment)
                {
                    m_text_alignment = value;
                }
            }
        }

        /// <summary>
        /// Both are write-only; they are read during painting but do not repaint by themselves.
        /// </summary>
        public bool TopBorder { set { m_top_border = value; } }
        public bool EnableTags { set { m_tags_enabled = value; } }

        public Font Font
        {
            set
            {
                m_font = value;
            }
            get { return m_font; }
        }

        public Eto.Drawing.Color TextColor {
            set
            {
                m_text_color = value;
                this.Invalidate();
            }

            get { return m_text_color; }
        }

        public Eto.Drawing.Color BackgroundColor {
            set
            {
                m_back_color = value;
                this.Invalidate();
            }

            get { return m_back_color; }
        }

        public bool DrawNote
        {
            set
            {
                if (value != m_draw_note)
                {
                    m_draw_note = value;
                    this.Invalidate();
                }
            }
            get { return m_draw_note; }
        }

        public string Text
        {
            set
            {
                m_text = value;
                this.Invalidate();
            }

            get { return m_text; }
        }

        public WrapMode Wrap
        {
            set
            {
                m_wrap = value;
            }

            get { return m_wrap; }
        }
        #endregion

#region Drawing & Math
        public static Stream ToStream(System.Drawing.Image image, System.Drawing.Imaging.ImageFormat format)
        {
            MemoryStream ms = new MemoryStream();
            image.Save(ms, format);
            ms.Position = 0;
            return ms;
        }

        Rectangle RectViewport()
        {
            return new Rectangle(ClientSize);

        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawControl(e.Graphics);
        }

        void DrawControl(Graphics g)
        {

            // If the platform's tag image cannot be loaded, the label draws nothing, text
            // included.
            if (Rhino.Runtime.HostUtils.RunningOnOSX && (ImageMac == null)) return;
            if (Rhino.Runtime.HostUtils.RunningOnWindows && (ImageWin == null)) return;

            RectangleF rect = new RectangleF(ClientSize);

            g.FillRectangle(m_back_color, rect);

            if (m_top_border)
            {
                g.DrawLine(Colors.Black, 0, 0, this.Width, 0);
            }

            // The width comes from RdkUtilities.MeasureString with the same font used for drawing.
            int text_width = (int)RdkUtilities.MeasureString(m_text, this.Font).Width; ;
            if (this.TextAlignment == TextAlignment.Left)
            {
                // Left alignment starts one pixel in.
                g.DrawText(m_font, m_text_color, 1, 0, m_text);
            }

            else if (this.TextAlignment == TextAlignment.Center)
            {

                // Text wider than the control falls back to the left position instead of getting a
                // negative offset. Otherwise, for a 100-pixel label and 60-pixel text, xoffset is
                // 20. Alignments other than Left and Center draw no text.
                if (text_width > this.Width)
                {
                    g.DrawText(m_font, m_text_color, 1, 0, m_text);
                }

                else
                {
                    int xoffset = (this.Width - text_width) / 2;
                    g.DrawText(m_font, m_text_color, xoffset, 0, m_text);
                }
            }

            // The icon needs both EnableTags and DrawNote.
            if (m_tags_enabled && DrawNote)
            {
                int x_offset = 0;
                int y_offset = 0;

                if (Rhino.Runtime.HostUtils.RunningOnOSX)
                {
                    if (this.ClientSize.Width > ImageMac.Width)
                    {
                        x_offset = (this.ClientSize.Width - ImageMac.Width) / 2;
                    }

                    if (this.ClientSize.Height > ImageMac.Height)
                    {
                        y_offset = (this.ClientSize.Height - ImageMac.Height) / 2;
                    }
                }else if(Rhino.Runtime.HostUtils.RunningOnWindows)
                {
                    if (this.ClientSize.Width > ImageWin.Width)
                    {
                        x_offset = (this.ClientSize.Width - ImageWin.Width) / 2;
                    }

                    if (this.ClientSize.Height > ImageWin.Height)
                    {
                        y_offset = (this.ClientSize.Height - ImageWin.Height) / 2;
                    }
                }

                if (Rhino.Runtime.HostUtils.RunningOnOSX)
                {
                    // The icon goes 14 pixels in from the right edge and 1 pixel down, on an
                    // AliceBlue patch of its own size, and covers any text that reaches that far.
                    g.FillRectangle(Colors.AliceBlue, rect.Right - 14, 1, ImageMac.Width, ImageMac.Height);
                    g.DrawImage(ImageMac, rect.Right - 14, 1);
                }
                if (Rhino.Runtime.HostUtils.RunningOnWindows)
                {
                    g.FillRectangle(Colors.AliceBlue, rect.Right - 14, 1, ImageWin.Width, ImageWin.Height);
                    g.DrawImage(ImageWin, rect.Right - 14, 1);
                }
            }
        }
#endregion

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // The hit test spans the full height. For a 120-pixel label with a 14-pixel icon, a
            // release at any X above 106 raises NoteImageClick, whatever the button.
            if (DrawNote)
            {
                PointF pt = e.Location;
                if (Rhino.Runtime.HostUtils.RunningOnOSX){
                if (((this.Width - ImageMac.Width) < pt.X) ){
                        OnNoteImageCliked("NoteImageClick");
                    
                }} 

                if (Rhino.Runtime.HostUtils.RunningOnWindows){
                if (((this.Width - ImageWin.Width) < pt.X) ){
                    OnNoteImageCliked("NoteImageClick");
                }}

                
            }
        }

#region Event stuff

        /// <summary>
        /// The string argument always overrides the caller name; nothing is raised without
        /// subscribers.
        /// </summary>
        void OnNoteImageCliked([CallerMemberName] string memberName = null)
        {
            if (NoteImageClicked != null)
                NoteImageClicked(this, new PropertyChangedEventArgs(memberName));
        }
#endregion
    }
}
