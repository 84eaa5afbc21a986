/*
 * Builds one row of a decal list: an image, a name label, a widget show/hide icon and a delete
 * icon. The row turns icon releases and its own mouse presses into ListItemEvent values. It raises
 * each one through OnListItemEvent and passes itself as the item. DeleteIcon and DecalWidgetIcon
 * are small drawables that paint a bitmap at the origin and overlay a translucent color for hover
 * or shown state. Only the full constructor builds the layout. The parameterless one creates the
 * child controls but sets no Content.
 */
using Rhino.Render;
using System;
using Eto.Forms;
using Eto.Drawing;
using Rhino.UI.Controls;
using Rhino.UI;
using RDK_EtoUI;

namespace RDK.Panels.DecalsPropertiesPage
{
    class DecalsListItem : Panel
    {
        /// <summary>
        /// When nothing is subscribed, events are dropped silently.
        /// </summary>
        public event ListItemHandler OnListItemEvent;
        public delegate void ListItemHandler(object sender, ListItemEventArgs e);

        Label m_name_lb;
        ImageView m_image_view;
        bool m_selected;
        /// <summary>
        /// This value is only stored and exposed through CRC. Nothing in this class reads it
        /// otherwise.
        /// </summary>
        int m_crc;
        Guid m_texture_id;
        DecalWidgetIcon m_show_hide_decal;
        DeleteIcon m_delete_decal;
        bool m_show_widget;
        DecalMapping m_mapping;

        public int CRC {
          get { return m_crc; }
          set { m_crc = value; }
        }

        public
            DecalMapping Mapping {
          get { return m_mapping; }
          // Passes the mapping on to the widget icon and chooses the gray edit bitmap for UV
          // mapping. For UV mapping DecalWidgetIcon also draws no overlay, so UV rows show a plain
          // gray icon.
          set
          {
              m_mapping = value;
              m_show_hide_decal.Mapping = m_mapping;

              if (m_mapping == DecalMapping.UV)
                  m_show_hide_decal.Image = RDK_EtoUIPlugIn.IconToEtoBitmap("decal_edit_gray.ico", 16);
              else
                  m_show_hide_decal.Image = RDK_EtoUIPlugIn.IconToEtoBitmap("decal_edit.ico", 16);
          }
        }

        public Guid TextureID
        {
          get { return m_texture_id; }
        }

        public bool ShowWidget
        {
          // Write-only. m_show_widget is the state that DecalWidgetShowHideClick toggles, and the
          // icon receives the same value to pick its overlay.
          set
          {
              m_show_widget = value;
              m_show_hide_decal.WidgetShown = m_show_widget;
          }
        }

        public bool Selected
        {
            get
            {
                return m_selected;
            }
            // Selection only changes the label colors, to white on blue when selected and black on
            // white otherwise.
            set
            {
                m_selected = value;

                if (m_selected)
                {
                    m_name_lb.BackgroundColor = Colors.Blue;
                    m_name_lb.TextColor = Colors.White;
                }
                else
                {
                    m_name_lb.BackgroundColor = Colors.White;
                    m_name_lb.TextColor = Colors.Black;
                }
            }
        }

        public string Title
        {
            get
            {
                return m_name_lb.Text;
            }
            set
            {
                m_name_lb.Text = value;
            }
        }

        public Image Icon
        {
            get
            {
                return m_image_view.Image;
            }

            set
            {
                m_image_view.Image = value;
            }
        }

        /// <summary>
        /// The child controls must exist before ShowWidget is assigned, because its setter writes
        /// to m_show_hide_decal.
        /// </summary>
        public DecalsListItem()
        {
            m_image_view = new ImageView();
            m_image_view.Size = new Size(16, 16);

            m_delete_decal = new DeleteIcon(RDK_EtoUIPlugIn.IconToEtoBitmap("decal_delete.ico", 16));
            m_delete_decal.Size = new Size(16, 16);

            m_show_hide_decal = new DecalWidgetIcon(DecalMapping.UV);
            m_show_hide_decal.Size = new Size(16, 16);

            ShowWidget = true;

            m_name_lb = new Label()
            {
                TextAlignment = TextAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Wrap = WrapMode.None
            };

            // A mouse release over either icon is treated as that icon's click.
            m_delete_decal.MouseUp += DeleteDecalClick;
            m_show_hide_decal.MouseUp += DecalWidgetShowHideClick;
        }

        public DecalsListItem(Bitmap image, string text, int crc, Guid texture_uuid, bool bShowWidget, DecalMapping mapping)
            : this()
        {
            m_crc = crc;
            m_texture_id = texture_uuid;
            // Mapping is assigned through the property so the icon bitmap and overlay rule are
            // set. ShowWidget is then applied on top of the default true.
            Mapping = mapping;
            ShowWidget = bShowWidget;

            m_image_view.Image = image;
            m_name_lb.Text = text;

            InitializeLayout();
        }

        private void InitializeLayout()
        {
            // Only the name cell scales, so it takes the spare width while the three icons stay 16
            // pixels wide. The trailing null row takes any extra height.
            TableLayout layout = new TableLayout()
            {
                Padding = 1,
                Spacing = new Size(2, 2),
                Rows =
                {
                    new TableRow(new TableCell(m_image_view), new TableCell(m_name_lb, true), new TableCell(m_show_hide_decal), new TableCell(m_delete_decal, false)),
                    null
                }
            };

            Content = layout;
        }

        void DeleteDecalClick(object sender, EventArgs e)
        {
            OnListItemEventOccured(ListItemEvent.DecalDelete);
        }

        /// <summary>
        /// Flips the state first and then reports the new state. For example, a widget that was
        /// shown becomes hidden and raises HideDecal.
        /// </summary>
        void DecalWidgetShowHideClick(object sender, EventArgs e)
        {
            ShowWidget = !m_show_widget;

            if (m_show_widget)
                OnListItemEventOccured(ListItemEvent.ShowDecal);
            else
                OnListItemEventOccured(ListItemEvent.HideDecal);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            OnListItemEventOccured(ListItemEvent.MouseDown);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            OnListItemEventOccured(ListItemEvent.MouseUp);
        }

        /// <summary>
        /// The args carry both the event kind and this item, so one handler can serve many rows.
        /// </summary>
        void OnListItemEventOccured(ListItemEvent list_item_event_value)
        {
            if (OnListItemEvent == null)
                return;

            ListItemEventArgs e = new ListItemEventArgs();
            e.EventValue = list_item_event_value;
            e.Item = this;

            OnListItemEvent(this, e);
        }
    }

    /// <summary>
    /// Paints its bitmap at the origin and, while hovered, a red overlay with alpha 60 across the
    /// whole control.
    /// </summary>
    class DeleteIcon : Drawable
    {
        private Bitmap m_image;
        private bool m_mouse_entered = false;

        public DeleteIcon(Bitmap image)
        {
            m_image = image;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            m_mouse_entered = true;
            Invalidate();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            m_mouse_entered = false;

            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawImage(e.Graphics);
        }

        internal void DrawImage(Graphics g)
        {
            // With no bitmap, nothing is painted, not even the hover overlay.
            if (m_image != null)
            {
                g.DrawImage(m_image, new PointF(0, 0));

                if (m_mouse_entered)
                {
                    Brush mouse_on_icon = new SolidBrush(Color.FromArgb(255, 0, 0, 60));
                    g.FillRectangle(mouse_on_icon, 0, 0, Width, Height);
                }
            }
        }
    }

    /// <summary>
    /// Each setter repaints immediately, so mapping, shown state and image changes appear without
    /// further calls.
    /// </summary>
    class DecalWidgetIcon : Drawable
    {
        private Bitmap m_image;
        private bool m_widget_shown;
        private bool m_mouse_entered;
        private DecalMapping m_mapping;

        public DecalMapping Mapping
        {
            set
            {
                m_mapping = value;
                Invalidate();
            }
        }

        public bool WidgetShown
        {
            set
            {
                m_widget_shown = value;
                Invalidate();
            }
        }

        public Bitmap Image
        {
            set
            {
                m_image = value;
                Invalidate();
            }
        }

        public DecalWidgetIcon(DecalMapping mapping)
        {
            m_mapping = mapping;
        }

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                // Skips the repaint when the value does not change.
                if (base.Enabled == value)
                    return;

                base.Enabled = value;

                Invalidate();
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            m_mouse_entered = true;
            Invalidate();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            m_mouse_entered = false;

            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawImage(e.Graphics);
        }

        /// <summary>
        /// For UV mapping only the bitmap is drawn. Otherwise hover takes precedence: a blue
        /// overlay at alpha 60 while hovered, else a stronger blue at alpha 120 if the widget is
        /// shown, else no overlay.
        /// </summary>
        internal void DrawImage(Graphics g)
        {
            if (m_image != null)
            {
                g.DrawImage(m_image, new PointF(0, 0));

                if (m_mapping != DecalMapping.UV)
                {
                    if (m_mouse_entered)
                    {
                        Brush mouse_on_icon = new SolidBrush(Color.FromArgb(0, 0, 255, 60));
                        g.FillRectangle(mouse_on_icon, 0, 0, Width, Height);
                    }
                    else if (m_widget_shown)
                    {
                        Brush selected_icon = new SolidBrush(Color.FromArgb(0, 0, 255, 120));
                        g.FillRectangle(selected_icon, 0, 0, Width, Height);
                    }
                }
            }
        }
    }
}
