/*
 * Paints a material or texture thumbnail with its overlays and turns mouse activity on it into
 * named events. The bitmap is stretched over the whole client area. When InUse is set, coloured
 * corner triangles taken from InUseColor are laid on top; in mode 0 a content-tags icon can be
 * added, and DrawUnits adds a unit caption. The mouse down, move and up handlers share m_dragging
 * and m_allow_drag to tell right-button drags from clicks. Every outcome is reported through
 * NoteImageClicked, with a PropertyName that names the action.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Eto.Drawing;
using Eto.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RDK.Controls.Thumbnaillist
{
    internal class IconImage : Drawable
    {

        Bitmap m_image;
        bool m_draw_units;
        bool m_draw_note;
        string m_unit_text;
        Image m_note_image;
        bool m_in_use;
        ThumbnailUI.IRhRdkThumbnailList_Modes m_mode;
        bool m_allow_drag;
        /// <summary>
        /// Corner colours read by index: 0 top-left and 3 bottom-left, plus 1 top-right and 2
        /// bottom-right in mode 0. The list must hold those entries whenever InUse is true, or
        /// indexing it in DrawControl throws.
        /// </summary>
        List<Rhino.Display.Color4f> m_inusecolors;

        #region Event stuff
        /// <summary>
        /// Set by a right-button move while dragging is allowed, and cleared on every mouse down
        /// and on every mouse up.
        /// </summary>
        bool m_dragging;
        public event PropertyChangedEventHandler NoteImageClicked;
        #endregion

        #region Properties
        public List<Rhino.Display.Color4f> InUseColor
        {
            get { return m_inusecolors; }
            set { m_inusecolors = value; }
        }

        /// <summary>
        /// Requests no repaint; a change shows on the next paint.
        /// </summary>
        public bool InUse
        {
            get { return m_in_use; }
            set
            {
                if (value != m_in_use)
                {
                    m_in_use = value;
                }
            }
        }

        public string UnitText
        {
            get { return m_unit_text; }
            // value must not be null, because CompareTo is called on it. No repaint is requested.
            set
            {
                if (value.CompareTo(m_unit_text) != 0)
                {
                    m_unit_text = value;
                }
            }
        }

        public bool DrawNote
        {
            set
            {
                if (value != m_draw_note)
                {
                    m_draw_note = value;
                    // Unlike InUse and DrawUnits, a change here repaints at once.
                    this.Invalidate();
                }
            }
            get { return m_draw_note; }
        }

        public bool DrawUnits
        {
            set
            {
                if (value != m_draw_units)
                {
                    m_draw_units = value;
                }
            }
            get { return m_draw_units; }
        }

        public Bitmap Image
        {
            set
            {
                // Null and the same reference are both ignored, so an existing bitmap cannot be
                // cleared through this setter; no repaint is requested.
                if (value != m_image && value != null)
                {
                    m_image = value;
                }
            }
            get { return m_image; }
        }

        #endregion
        #region Constructor

        /// <summary>
        /// Constructor For IconImage. Used to paint texture/material icons.
        /// </summary>
        /// <param name="mode">The mode the the Thumbnail List is currently in. This changes if we should draw in-use and note icons.</param>
        public IconImage(ThumbnailUI.IRhRdkThumbnailList_Modes mode)
        {
            // This overload leaves m_image null and m_allow_drag false, so nothing paints until
            // Image is set, and right-button drags wait for a right-button press.
            m_mode = mode;
            InitializeControls();
        }

        /// <summary>
        /// Constructor for IconImage. Used to paint texture/material icons.
        /// </summary>
        /// <param name="image">The image we want to display as an icon</param>
        /// <param name="mode">The mode the the Thumbnail List is currently in. This changes if we should draw in-use and note icons.</param>
        public IconImage(Bitmap image, ThumbnailUI.IRhRdkThumbnailList_Modes mode)
        {
            m_image = image;
            m_mode = mode;
            // Dragging starts enabled here. OnMouseUp turns it off after a right-button release,
            // and a right-button press in OnMouseDown turns it back on.
            m_allow_drag = true;
            InitializeControls();
        }
        #endregion

        /// <summary>
        /// Shared by both getters below and by every instance. Whichever getter runs first loads
        /// its resource at 14x14 and caches it, and every later call returns that cached icon.
        /// </summary>
        static Eto.Drawing.Icon s_contentTagsIcon;
        private static Eto.Drawing.Icon ContentTagsIconMac
        {
            get
            {
                return s_contentTagsIcon ?? (s_contentTagsIcon = Eto.Drawing.Icon.FromResource("RDK.Resources.material_tag_icon.png").WithSize(14, 14));
            }
        }

        private static Eto.Drawing.Icon ContentTagsIconWin
        {
            get
            {
                return s_contentTagsIcon ?? (s_contentTagsIcon = Eto.Drawing.Icon.FromResource("RDK.Resources.content_tags.ico").WithSize(14, 14));
            }
        }

        /// <summary>
        /// Picks the tag icon for the current platform; on any other platform m_note_image stays
        /// null.
        /// </summary>
        private void InitializeControls()
        {
            if (Rhino.Runtime.HostUtils.RunningOnOSX)
            {
                m_note_image = ContentTagsIconMac;
            }
            if (Rhino.Runtime.HostUtils.RunningOnWindows)
            {
                m_note_image = ContentTagsIconWin;
            }
        }

        #region Drawing and Math
        /// <summary>
        /// Saves a System.Drawing image into a new memory stream and rewinds it to position 0, so a
        /// reader starts at the beginning of the encoded data; the caller owns the returned stream.
        /// </summary>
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
            // Without a bitmap nothing is drawn, overlays included.
            if (m_image == null) return;

            RectangleF rect = new RectangleF(ClientSize);


            // The bitmap is scaled to fill the client area. The overlays below use client size,
            // while the note hit test in OnMouseUp uses bitmap size.
            g.DrawImage(m_image, 0, 0, ClientSize.Width, ClientSize.Height);

            if (InUse)
            {
                Eto.Drawing.Color col;
                bool draw_extra = false;
                // Non-square bitmaps get narrower triangles: w is a twelfth of the client width
                // instead of a quarter, while h stays a quarter of the height. For a 120x80
                // client, w is 10 and h is 20 with a non-square bitmap, or 30 and 20 with a square
                // one.
                if (m_image.Height != m_image.Width)
                {
                    draw_extra = true;
                }

                int div = 4;
                if (draw_extra) div = 12;

                int w = (int)rect.Width / div;
                int h = (int)rect.Height / 4;

                // Top-left triangle, with its right angle in the corner and a black line along its
                // hypotenuse.
                PointF pt1 = new PointF(0, 0);
                PointF pt2 = new PointF(w, 0);
                PointF pt3 = new PointF(0, h);
                PointF[] pts1 = new PointF[] { pt1, pt2, pt3 };
                // The Color4f channels are passed in R, G, B, A order to the Eto colour.
                col = new Eto.Drawing.Color(InUseColor[0].R, InUseColor[0].G, InUseColor[0].B, InUseColor[0].A);
                g.FillPolygon(col, pts1);
                g.DrawLine(Eto.Drawing.Colors.Black, pt2, pt3);


                // Bottom-left triangle, mirrored vertically.
                pt1 = new PointF(0, rect.Height);
                pt2 = new PointF(w, rect.Height);
                pt3 = new PointF(0, rect.Height - h);
                PointF[] pts3 = new PointF[] { pt1, pt2, pt3 };
                col = new Eto.Drawing.Color(InUseColor[3].R, InUseColor[3].G, InUseColor[3].B, InUseColor[3].A);
                g.FillPolygon(col, pts3);
                g.DrawLine(Eto.Drawing.Colors.Black, pt2, pt3);

                // The right-hand markers appear only in mode 0, the same mode that shows the note
                // icon.
                if (m_mode == 0)
                {
                    pt1 = new PointF(rect.Width, 0);
                    pt2 = new PointF(rect.Width, h);
                    pt3 = new PointF(rect.Width - w, 0);
                    PointF[] pts2 = new PointF[] { pt1, pt2, pt3 };
                    col = new Eto.Drawing.Color(InUseColor[1].R, InUseColor[1].G, InUseColor[1].B, InUseColor[1].A);
                    g.FillPolygon(col, pts2);
                    g.DrawLine(Colors.Black, pt2, pt3);

                    pt1 = new PointF(rect.Width, rect.Height);
                    pt2 = new PointF(rect.Width - w, rect.Height);
                    pt3 = new PointF(rect.Width, rect.Height - h);
                    PointF[] pts4 = new PointF[] { pt1, pt2, pt3 };
                    col = new Eto.Drawing.Color(InUseColor[2].R, InUseColor[2].G, InUseColor[2].B, InUseColor[2].A);
                    g.FillPolygon(col, pts4);
                    g.DrawLine(Colors.Black, pt2, pt3);
                }


            }

#region Draw Note / ContentTags Icon
            if (DrawNote && m_mode == 0)
            {
                // Anchored to the bottom-right corner of the client area using the icon's own
                // size.
                g.DrawImage(m_note_image, rect.Width - m_note_image.Width, rect.Height - m_note_image.Height);
            }
#endregion

            // The unit caption sits in the bottom-right corner on a control-coloured box sized to
            // the measured text. When the note icon is drawn too, the caption covers part of it.
            if (DrawUnits)
            {
                Font font = Eto.Drawing.SystemFonts.Default();
                SizeF size = g.MeasureString(font, UnitText);
                float height = size.Height;
                float width = size.Width;

                g.FillRectangle(Eto.Drawing.SystemColors.ControlBackground, rect.Width - width, rect.Height - height, width, height);

                g.DrawText(font, Eto.Drawing.SystemColors.ControlText,rect.Width - width, rect.Height - height, UnitText);
            }
        }

#endregion

#region Mouse Events

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            m_dragging = false;

            // A right-click without Ctrl reports a button-down and re-enables dragging; with Ctrl
            // held, neither happens.
            if (e.Buttons == MouseButtons.Alternate && !e.Modifiers.HasFlag(Keys.Control))
            {
                OnNoteImageCliked("OnImageAlternateButtonDown");
                m_allow_drag = true;
            }

            if (e.Buttons == MouseButtons.Primary)
            {
                OnNoteImageCliked("OnImagePrimaryButtonDown");
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // While the right button is held and dragging is allowed, every move marks a drag and
            // raises OnImageAlternateButtonDrag, so subscribers get one event per move.
            if (e.Buttons == MouseButtons.Alternate)
            {
                bool appending = e.Modifiers.HasFlag(Keys.Control);
                if (m_allow_drag)
                {
                    m_dragging = true;

                    OnNoteImageCliked("OnImageAlternateButtonDrag");
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (m_dragging)
            {
                // A release that ends a drag is marked handled; the events below are still raised.
                e.Handled = true;
            }

            if (DrawNote && m_image != null)
            {
                PointF pt = e.Location;

                // Hit test for the note icon in bitmap coordinates. With a 64x64 bitmap and a
                // 14x14 icon, a release with X and Y both above 50 raises NoteImageClick, for any
                // button and before the button-specific events.
                if ((pt.X > m_image.Width - m_note_image.Width) && (pt.Y > m_image.Height - m_note_image.Height))
                {
                    OnNoteImageCliked("NoteImageClick");
                }
            }

            if (e.Buttons == MouseButtons.Alternate)
            {
                OnNoteImageCliked("OnImageAlternateButtonUp");
                // Once dragging is off, a right-button move raises nothing until the next
                // right-button press.
                m_allow_drag = false;
            }

            if (e.Buttons == MouseButtons.Primary)
            {
                OnNoteImageCliked("OnImagePrimaryButtonUp");
            }
            // Every release ends any drag state.
            m_dragging = false;

        }
#endregion

        #region Event stuff

        /// <summary>
        /// The string argument always overrides the caller name, so PropertyName carries the action
        /// label, such as NoteImageClick; nothing is raised without subscribers.
        /// </summary>
        void OnNoteImageCliked([CallerMemberName] string memberName = null)
        {
            if (NoteImageClicked != null)
                NoteImageClicked(this, new PropertyChangedEventArgs(memberName));
        }
#endregion
    }
}
