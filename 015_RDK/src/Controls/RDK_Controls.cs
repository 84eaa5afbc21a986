/*
 * Provides custom Eto controls for the RDK user interface and a bridge that builds Eto menus from
 * native menu callbacks. The drawable controls paint a colour swatch with an optional toggle
 * circle, a cross-hatched image preview, and a drop-menu icon with a hover border. HUD is a lazily
 * created singleton that turns named-parameter events into a delayed tooltip, using a start timer
 * and a hide timer. The lock and link buttons swap their image whenever Locked is set. MenuBase
 * registers each instance under a serial number so native callbacks can find it, Menu fills an Eto
 * context menu or submenu, and ContextMenuCommand writes the chosen command back to the root
 * Menu's Cmd; SetCppHooks(true) must run before any MenuBase is built.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Render.DataSources;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI.Controls;
using RDK.Controls.Thumbnaillist;
using System;
using System.Collections.Generic;

namespace RDK.Controls
{
    /// <summary>
    /// Colour swatch drawn as a rounded rectangle, with an optional toggle circle at the right
    /// edge. Color1, Color2, Checked and Enabled repaint when changed, but GradientTopToBottom,
    /// ShowToggleButton, Luminocity and Alpha only take effect on the next repaint.
    /// </summary>
    class ToggleColorButton : Drawable
    {
        Color m_color1 = Eto.Drawing.Colors.White;
        Color m_color2 = Eto.Drawing.Colors.Black; //the color to display
        private bool m_show_toggle_button = true;
        public bool GradientTopToBottom
        {
            get => m_gradient_top_to_bottom;
            set => m_gradient_top_to_bottom = value;
        }

        public bool ShowToggleButton
        {
            get { return m_show_toggle_button; }
            set { m_show_toggle_button = value; }
        }

        public bool Luminocity
        {
            get { return m_luminocity; }
            set { m_luminocity = value; }
        }

        public bool Alpha
        {
            get { return m_alpha; }
            set { m_alpha = value; }
        }

        public Color Color1
        {
            get { return m_color1; }
            set { m_color1 = value; Invalidate(); }
        }

        public Color Color2
        {
            get { return m_color2; }
            set { m_color2 = value; Invalidate(); }
        }

        public bool Checked
        {
            get
            {
                return m_checked;
            }
            set
            {
                m_checked = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Repaints only when the value actually changes, so setting the same value twice costs
        /// nothing.
        /// </summary>
        public override bool Enabled
        {
            set
            {
                if (base.Enabled == value) return;

                base.Enabled = value;
                Invalidate();
            }
        }
        bool m_checked;
        bool m_alpha;
        bool m_luminocity;
        bool m_gradient_top_to_bottom;
        public ToggleColorButton()
        {
            // Default size of 40 by 15 leaves room for the 14-pixel toggle strip that DrawLine
            // cuts off the swatch.
            Size = new Size(40, 15);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            DrawLine(e.Graphics);

        }

        /// <summary>
        /// Paints in three layers: a checkerboard when Alpha is set, otherwise a gradient when
        /// Luminocity is set, otherwise a solid Color1 fill; then a gray rounded outline, then the
        /// toggle circle. Alpha takes priority over Luminocity.
        /// </summary>
        internal void DrawLine(Graphics g)
        {
            RectangleF bounds = new RectangleF(ClientSize);
            // Shrinks the rectangle so the 1-pixel outline stays inside the client area. At the
            // default 40 by 15 on Windows this gives 39 by 13; when the toggle is shown, the right
            // edge moves in by 14, leaving a 25-wide swatch.
            bounds.Height--;

            if (Rhino.Runtime.HostUtils.RunningOnWindows) bounds.Height--;
            bounds.Width--;
            if (ShowToggleButton) bounds.Right -= 14;

            Pen pen = new Pen(Colors.Gray, 1);

            if (Alpha) //draw checkered pattern
            {
                RectangleF alpha = bounds;
                alpha.Left += 1;
                alpha.Top += 1;
                // Squares are a third of the swatch height, so there are three full rows. y_size
                // adds one extra row so a fractional remainder is still covered, and the clipping
                // below trims any tile that would spill past the bottom or right edge.
                float checker_size = alpha.Height / 3;
                float x_size = alpha.Width / checker_size;
                float y_size = alpha.Height / checker_size + 1;
                bool light_square = false;

                for (int y = 0; y < y_size; y++)
                {
                    // Each row starts from the opposite parity of the row above. Combined with the
                    // flip before every tile, this offsets alternate rows so the tiles form a
                    // checkerboard rather than stripes.
                    light_square = y % 2 == 0;
                    for (int x = 0; x < x_size; x++)
                    {
                        light_square = !light_square; //alternate light and dark squares in a checker pattern

                        Brush brush;
                        if (light_square)
                            brush = new SolidBrush(Colors.LightGrey);
                        else
                            brush = new SolidBrush(Colors.Snow);

                        var tileX = alpha.Left + checker_size * x;
                        var tileY = alpha.Top + checker_size * y;
                        var tileWidth = checker_size;
                        var tileHeight = checker_size;
                        if (tileY + tileHeight > alpha.Height + alpha.Top)
                            tileHeight = (alpha.Height + alpha.Top) - tileY;
                        if (tileX + tileWidth > bounds.Right) tileWidth = (alpha.Right - tileX);
                        g.FillRectangle(
                            brush,
                            tileX,
                            tileY,
                            tileWidth,
                            tileHeight);
                    }
                }
            }

            else if (Luminocity) //draw gradient
            {
                using (GraphicsPath path = RoundedRect(bounds, 4))
                {
                    Brush brush;


                    // Top-to-bottom runs the gradient vertically through the horizontal centre.
                    // Otherwise it runs diagonally from the top-left corner to the bottom-right
                    // corner of the swatch rectangle.
                    if (GradientTopToBottom)
                    {
                        brush = new LinearGradientBrush(m_color1, m_color2,
                       new PointF(bounds.Width * 0.5f, 0),
                       new PointF(bounds.Width * 0.5f, bounds.Height));
                        g.FillPath(brush, path);
                    }
                    else
                    {
                        brush = new LinearGradientBrush(m_color1, m_color2,
                        new PointF(0, 0),
                        new PointF(bounds.Width, bounds.Height));
                        g.FillPath(brush, path);
                    }
                }
            }
            else
            {
                using (GraphicsPath path = RoundedRect(bounds, 4))
                {

                    g.FillPath(m_color1, path);
                }
            }

            using (GraphicsPath path = RoundedRect(bounds, 4))
            {
                g.DrawPath(pen, path);
            }

            // The toggle circle is centred 7 pixels in from the right edge. At 40 by 15, cx is 33,
            // and integer division makes cy 7; with r = 5 the circle spans x 28 to 38 and y 2 to
            // 12, inside the strip removed from the swatch.
            var cx = ClientSize.Width - 7;
            var cy = ClientSize.Height / 2;
            float r = 5;
            if (ShowToggleButton)
            {

                Brush brush = new SolidBrush(Colors.Blue);

                // Checked fills the circle in blue. The gray outline is drawn in either state, so
                // an unchecked toggle shows as an empty ring.
                if (this.Checked)
                    g.FillEllipse(brush, (cx - r), (cy - r), r + r, r + r);
                g.DrawEllipse(pen, (cx - r), (cy - r), r + r, r + r);
            }
        }


        /// <summary>
        /// Builds a closed path of four quarter arcs, going clockwise from the top-left corner; the
        /// edges between the arcs are joined automatically. Radius 4 gives 8 by 8 arc boxes placed
        /// in each corner of bounds. A zero radius returns a plain rectangle instead.
        /// </summary>
        static GraphicsPath RoundedRect(RectangleF bounds, int radius)
        {
            int diameter = radius * 2;
            Size size = new Size(diameter, diameter);
            RectangleF arc = new RectangleF(bounds.Location, size);
            GraphicsPath path = new GraphicsPath();


            if (radius == 0)
            {
                path.AddRectangle(bounds);
                return path;
            }

            // top left arc  
            path.AddArc(arc, 180, 90);

            // top right arc  
            arc.X = bounds.Right - diameter;
            path.AddArc(arc, 270, 90);

            // bottom right arc  
            arc.Y = bounds.Bottom - diameter;
            path.AddArc(arc, 0, 90);

            // bottom left arc 
            arc.X = bounds.Left;
            path.AddArc(arc, 90, 90);

            path.CloseFigure();
            return path;
        }


    }

    /// <summary>
    /// Image preview that draws a light-gray cross-hatch behind an aspect-preserving image. Image
    /// is write-only, and setting it repaints.
    /// </summary>
    class PreviewDrawableCtrl : Drawable
    {
        private Image m_image;


        public Image Image
        {
            set { m_image = value; Invalidate(); }
        }


        public override bool Enabled
        {
            set
            {
                if (base.Enabled == value) return;

                base.Enabled = value;

                Invalidate();
            }
        }



        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            DrawLine(e.Graphics);

        }

        internal void DrawLine(Graphics g)
        {
            // Below 10 pixels in either direction nothing is drawn, not even the background.
            if (Width < 10 || Height < 10) return;
            Eto.Drawing.Color bg_color = Colors.LightGrey;
            RectangleF bounds = new RectangleF(ClientSize);
            g.FillRectangle(bg_color, bounds);  //fill the background
            // Shrinking by one on each side leaves a 1-pixel light-gray frame around the white
            // preview area.
            bounds.Inflate(-1, -1);
            g.FillRectangle(Colors.White, bounds);   //fill the preview with white

            // Four sweeps of lines spaced 10 pixels apart cover the whole area. The first two
            // start from the top-left to bottom-right diagonal and shift right and then left. The
            // last two do the same from the top-right to bottom-left diagonal, which produces a
            // diamond cross-hatch.
            PointF start = new PointF(0, 0);
            PointF end = new PointF(Width, Height);
            while(start.X < Width)
            {
                g.DrawLine(bg_color, start, end);
                start.X += 10;
                end.X += 10;
            }
            start = new PointF(0, 0);
            end = new PointF(Width, Height);
            while(end.X > 0)
            {
                g.DrawLine(bg_color, start, end);
                start.X -= 10;
                end.X -= 10;
            }

            start = new PointF(Width, 0);
            end = new PointF(0, Height);
            while (start.X > 0)
            {
                g.DrawLine(bg_color, start, end);
                start.X -= 10;
                end.X -= 10;
            }

            start = new PointF(Width, 0);
            end = new PointF(0, Height);
            while (end.X < Width)
            {
                g.DrawLine(bg_color, start, end);
                start.X += 10;
                end.X += 10;
            }

            if (m_image == null)
                return;

            //Scale and center the image based on its dimensions
            float img_height = m_image.Height;
            float img_width = m_image.Width;
            // A square image is stretched to the full control size from (1,1). Other images are
            // scaled by their longer side and centred along the shorter one.
            if (img_height == img_width)
            {
                g.DrawImage(m_image, 1, 1, (float)Width, (float)Height);
                return;
            }

            if (img_height < img_width)
            {
                // Worked example: a 100 by 100 control with a 200 by 100 image gives scale 0.5 and
                // a drawn height of 50. The padding is (100 - 50) / 2 = 25, and the width is
                // trimmed by 2 to 98 so the image stays off the frame.
                float scale_factor = (Width / img_width);
                float padding = (Height - (img_height * scale_factor)) / 2;
                g.DrawImage(m_image, 1, padding, (img_width * scale_factor) - 2, (img_height * scale_factor));

            }
            else if (img_height > img_width)
            {
                float scale_factor = (Height / img_height);
                float padding = (Width - (img_width * scale_factor)) / 2;
                g.DrawImage(m_image, padding, 1, (img_width * scale_factor), (img_height * scale_factor) - 2);
            }
        }
    }

    /// <summary>
    /// Tooltip manager shared through GetInstance. ShowToolTip records the control, text and
    /// position; after the start interval a CustomTipEx appears 15 pixels below the point, and the
    /// hide timer closes it after its interval.
    /// </summary>
    class HUD : IDisposable
    {

        private UITimer m_tool_tip_start_timer; // Hovering over control
        private UITimer m_tool_tip_hide_timer;  // Hide after showing
        private CustomTipEx m_tool_tip;

        /// <summary>
        /// Screen position, text and control ids from the most recent ShowToolTip call.
        /// last_control_shown stops the same control from showing its tip again until a reset or a
        /// new control clears it.
        /// </summary>
        public double x, y;
        public string message = "";
        public int last_control;
        public int last_control_shown;
        public double hud_height;
        private bool disposed = false;

        public HUD()
        {
            m_tool_tip_start_timer = new UITimer();
            // Eto UITimer intervals are in seconds: the tip appears after 1.2 seconds of hovering
            // and is closed after 10 seconds.
            m_tool_tip_start_timer.Interval = 1.2;
            m_tool_tip_start_timer.Elapsed += OnToolTipStartTimer;

            m_tool_tip_hide_timer = new UITimer();
            m_tool_tip_hide_timer.Interval = 10;
            m_tool_tip_hide_timer.Elapsed += OnToolTipHideTimer;
        }

        /// <summary>
        /// The finalizer releases the timers directly, because Dispose(false) skips managed
        /// cleanup.
        /// </summary>
        ~HUD()
        {
            DisposeTimer();
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clean up managed resources
        /// </summary>
        private void Dispose(bool bDisposing)
        {
            // The disposed flag makes repeated Dispose calls release the timers only once.
            if(bDisposing && !disposed)
            {
                // Dispose managed stuff
                disposed = bDisposing;
                DisposeTimer();
            }
        }

        /// <summary>
        /// Prevent dangling timers
        /// </summary>
        private void DisposeTimer()
        {
            // Each timer is stopped and detached from its handler before being disposed and
            // nulled. The null checks in StartTimer and ResetToolTips depend on the nulling, so
            // calls made after disposal do nothing.
            if(m_tool_tip_hide_timer != null)
            {
                m_tool_tip_hide_timer.Stop();
                m_tool_tip_hide_timer.Elapsed -= OnToolTipHideTimer;
                m_tool_tip_hide_timer.Dispose();
                m_tool_tip_hide_timer = null;
            }

            if (m_tool_tip_start_timer != null)
            {
                m_tool_tip_start_timer.Stop();
                m_tool_tip_start_timer.Elapsed -= OnToolTipStartTimer;
                m_tool_tip_start_timer.Dispose();
                m_tool_tip_start_timer = null;

            }
        }

        /// <summary>
        /// Sets tool tip parameters
        /// </summary>
        internal static void ShowToolTip(object sender, Rhino.Runtime.NamedParametersEventArgs args)
        {
            int iVal;
            if (args.TryGetInt("control", out iVal))
            {

                //Reset = destroy all tool tip objects
                if (iVal == 0)
                {
                    GetInstance().ResetToolTips();
                    GetInstance().last_control_shown = 0;
                    return;
                }

        
                var strVal = "";
                if (args.TryGetString("message", out strVal))
                {
                    GetInstance().message = strVal;
                    // A "MouseDownEvent" message marks this control as already shown. The check
                    // further down then skips starting the timer, so clicking a control suppresses
                    // its tooltip.
                    if (strVal.Equals("MouseDownEvent"))
                        GetInstance().last_control_shown = iVal;
                }

                double x;
                if (args.TryGetDouble("x", out x))
                {
                    GetInstance().x = x;
                }

                double y;
                if (args.TryGetDouble("y", out y))
                {
                    GetInstance().y = y;
                }

                double height;
                if (args.TryGetDouble("hudHeight", out height))
                {
                    GetInstance().hud_height = height;
                }

                if (GetInstance().last_control != iVal)
                {
                    GetInstance().last_control = iVal;
                    GetInstance().ResetToolTips();
                }

                // If this control's tip has already appeared, the timer is not restarted. Without
                // this, the tip would reappear every 1.2 seconds while the mouse stays on the
                // control.
                if (GetInstance().last_control == GetInstance().last_control_shown) return;
                GetInstance().StartTimer();
            }
        }

        public static HUD GetInstance()
        {
            if (_Instance == null)
                _Instance = new HUD();
            return _Instance;
        }
        private static HUD _Instance;

        /// <summary>
        /// Stopping before starting restarts the full countdown, so each new event pushes the
        /// tooltip delay back.
        /// </summary>
        public void StartTimer()
        {
            if (m_tool_tip_start_timer != null)
            {
                m_tool_tip_start_timer.Stop();
                m_tool_tip_start_timer.Start();
            }
        }

        /// <summary>
        /// Uses timers to display tool tips
        /// </summary>
        private void OnToolTipHideTimer(object sender, EventArgs e)
        {
            ResetToolTips();
        }
        
        /// <summary>
        /// ResetToolTips stops both timers, so this handler runs once per StartTimer. It then
        /// starts only the hide timer, which closes the tip on its next tick.
        /// </summary>
        private void OnToolTipStartTimer(object sender, EventArgs e)
        {
            ResetToolTips();

            if (message.Equals("MouseDownEvent")) return;

            m_tool_tip_hide_timer.Start();
            m_tool_tip = new CustomTipEx();
            // The tip is placed 15 pixels below the reported y. Both coordinates are truncated to
            // integers.
            m_tool_tip.Location = new Eto.Drawing.Point((int)x, (int)y + 15);
            m_tool_tip.Text = message;
            m_tool_tip.Show();
            last_control_shown = last_control;
        }

        /// <summary>
        /// Stops both timers and closes a visible tip. The tip object is kept, and
        /// OnToolTipStartTimer replaces it the next time a tip is shown.
        /// </summary>
        public void ResetToolTips()
        {
            if (m_tool_tip_start_timer != null)
                m_tool_tip_start_timer.Stop();
            if (m_tool_tip_hide_timer != null)
                m_tool_tip_hide_timer.Stop();
            if (m_tool_tip != null && m_tool_tip.Visible)
            {
                m_tool_tip.Close();
            }
        }
    }

    class TwoLockButton : ImageButton
    {
        private bool m_locked;
        /// <summary>
        /// Both lock icons are loaded once per instance at 16 by 16, so toggling Locked only swaps
        /// the Image reference.
        /// </summary>
        private Eto.Drawing.Icon unlocked_image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_LockSmallOpenSvg, new Eto.Drawing.Size(16, 16));
        private Eto.Drawing.Icon locked_image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_LockSmallClosedSvg, new Eto.Drawing.Size(16, 16));
        public bool Locked
        {
            get
            {
                return m_locked;
            }
            set
            {
                m_locked = value;
                if (m_locked)
                {                    
                    Image = locked_image;
                }
                else
                {
                    Image = unlocked_image;
                }
            }
        }

        public TwoLockButton()
        {
            Image = unlocked_image;
            Locked = false;
        }
    }

    /// <summary>
    /// Button whose Locked setter loads the closed or open two-link icon. The same 32 and 10 values
    /// given to IconToEtoBitmapSize are used for the button's height and width.
    /// </summary>
    class TwoLinkButton : Button
    {
        private bool m_locked;

        public bool Locked
        {
            get
            {
                return m_locked;
            }
            set
            {
                m_locked = value;
                if (m_locked)
                {
                    Image = RDK_EtoUI.RDK_EtoUIPlugIn.IconToEtoBitmapSize("link_two_closed.ico", 32, 10);
                }
                else
                {
                    Image = RDK_EtoUI.RDK_EtoUIPlugIn.IconToEtoBitmapSize("link_two_open.ico", 32, 10);
                }
            }
        }

        public TwoLinkButton()
        {
            Height = 32;
            Width = 10;
            Image = RDK_EtoUI.RDK_EtoUIPlugIn.IconToEtoBitmapSize("link_two_open.ico", 32, 10);
            Locked = false;
        }

    }

    /// <summary>
    /// Works like TwoLinkButton, but uses the three-link icons and the values 66 and 15.
    /// </summary>
    class ThreeLinkButton : Button
    {
        private bool m_locked;

        public bool Locked
        {
            get
            {
                return m_locked;
            }
            set
            {
                m_locked = value;
                if (m_locked)
                {
                    Image = RDK_EtoUI.RDK_EtoUIPlugIn.IconToEtoBitmapSize("link_three_closed.ico", 66, 15);
                }
                else
                {
                    Image = RDK_EtoUI.RDK_EtoUIPlugIn.IconToEtoBitmapSize("link_three_open.ico", 66, 15);
                }
            }
        }

        public ThreeLinkButton()
        {
            Height = 66;
            Width = 15;
            Image = RDK_EtoUI.RDK_EtoUIPlugIn.IconToEtoBitmapSize("link_three_open.ico", 66, 15);
            Locked = false;
        }
    }

    class LockButton : Button
    {
        private bool m_locked;

        public bool Locked
        {
            get
            {
                return m_locked;
            }
            set
            {
                m_locked = value;
                if (m_locked)
                {
                    Image = Eto.Drawing.Icon.FromResource("RDK.Resources.lock_closed.ico").WithSize(16,16);
                }
                else
                {
                    Image = Eto.Drawing.Icon.FromResource("RDK.Resources.lock_open.ico").WithSize(16, 16);
                }
            }
        }

        public LockButton()
        {
            Height = 20;
            Width = 20;
            Image = Eto.Drawing.Icon.FromResource("RDK.Resources.lock_open.ico").WithSize(16, 16);
            Locked = false;
        }

        /// <summary>
        /// Toggles before calling base.OnClick, so Click handlers already see the new Locked state.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            Locked = !Locked;
            base.OnClick(e);
        }

    }

    /// <summary>
    /// Borderless icon button that draws a gray right and bottom edge while an enabled mouse hovers
    /// over it.
    /// </summary>
    class IORButton : Eto.Forms.Drawable
    {
        private bool m_draw_border;
        private Eto.Drawing.Image m_image;
        private const int SIZE_CHANGE_THRESHOLD = 2;

        public IORButton()
        {
            Width = 20;
            Height = 20;
            m_draw_border = false;
            m_image = Eto.Drawing.Icon.FromResource("RDK.Resources.drop_menu.ico").WithSize(Width, Height);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (Width <= 0 || Height <= 0) return;
            if (m_image != null)
            {
                // The icon is reloaded only when width or height is more than 2 pixels off its
                // current size. Going from 20 by 20 to 21 by 20 keeps the image; going to 24 by 20
                // reloads it at 24 by 20.
                if (Math.Abs(m_image.Size.Width - Width) <= SIZE_CHANGE_THRESHOLD)
                {
                    if (Math.Abs(m_image.Size.Height - Height) <= SIZE_CHANGE_THRESHOLD)
                    {
                        return;
                    }
                }
            }

            m_image = Eto.Drawing.Icon.FromResource("RDK.Resources.drop_menu.ico").WithSize(Width, Height);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Hover changes are ignored while disabled, so a border shown before disabling stays
            // until the mouse leaves after the button is re-enabled.
            if (Enabled)
            {
                m_draw_border = false;
                Invalidate();
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (Enabled)
            {
                m_draw_border = true;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            DrawLine(e.Graphics);
        }

        internal void DrawLine(Graphics g)
        {
            RectangleF bounds = new RectangleF(ClientSize);
            // Both operands are integers, so the result is rounded down before conversion. A
            // 25-high control with a 20-high icon gives a padding of 2.
            float vertical_padding = (ClientSize.Height - m_image.Height) / 2;

            g.DrawImage(m_image, 0, vertical_padding);

            if (m_draw_border)
            {
                g.DrawLine(Colors.Gray, bounds.Width - 1, 0, bounds.Width - 1, bounds.Height);
                g.DrawLine(Colors.Gray, 0, bounds.Height - 1, bounds.Width, bounds.Height - 1);
            }
        }
    }

    /// <summary>
    /// Wraps either a root ContextMenu (the default) or a ButtonMenuItem submenu. Submenus are
    /// created only through AddSubMenu and always have this menu as their parent.
    /// </summary>
    class Menu : MenuBase
    {
        ButtonMenuItem m_sub_menu;
        ContextMenu m_context_menu;

        private bool m_is_context_menu;
        private ushort? m_cmd;
        Menu m_parent_menu;

        /// <summary>
        /// Holds the command picked from the menu, or null if none was chosen. A submenu passes a
        /// new value up to its parent, so the value always ends up on the root context menu.
        /// </summary>
        public ushort? Cmd
        {
            get { return m_cmd; }
            set
            {
                if (IsContextMenu)
                {
                    m_cmd = value;
                }
                else
                {
                    m_parent_menu.Cmd = value;
                }
            }
        }

        public ContextMenu ContextMenu
        {
            get { return m_context_menu; }
        }

        public ButtonMenuItem SubMenu
        {
            get { return m_sub_menu; }
        }

        public bool IsContextMenu
        {
            get { return m_is_context_menu; }
        }

        public Menu(Menu parent = null, string caption = "", bool bIsContextMenu = true)
        {
            m_is_context_menu = bIsContextMenu;
            m_cmd = null;
            m_parent_menu = parent;
            if (IsContextMenu)
            {
                m_context_menu = new ContextMenu();
            }
            else
            {
                m_sub_menu = new ButtonMenuItem();
                m_sub_menu.Text = caption;
            }
        }

        /// <summary>
        /// The child is added to this menu's item list. Its native pointer is returned so the
        /// native caller can add items to the submenu through its own serial number.
        /// </summary>
        public override IntPtr AddSubMenu(string caption)
        {
            Menu menu = new Menu(this, caption, bIsContextMenu: false);
            if (IsContextMenu)
            {
                m_context_menu.Items.Add(menu.SubMenu);
            }
            else
            {
                m_sub_menu.Items.Add(menu.SubMenu);
            }

            return menu.CppPointer;
        }

        /// <summary>
        /// The enabled flag is applied to the item's command. The method always reports
        /// success.
        /// </summary>
        public override bool AddItem(string caption, ushort cmd, bool bEnabled)
        {
            if (IsContextMenu)
            {
                m_context_menu.Items.Add(new ContextMenuCommand(this, caption, cmd) { Enabled = bEnabled });
            }
            else
            {
                m_sub_menu.Items.Add(new ContextMenuCommand(this, caption, cmd) { Enabled = bEnabled });
            }

            return true;
        }

        public override void AddSeparator()
        {
            if (IsContextMenu)
            {
                m_context_menu.Items.AddSeparator();
            }
            else
            {
                m_sub_menu.Items.AddSeparator();
            }
        }

    }

    /// <summary>
    /// Process-wide registry that maps native callbacks to MenuBase instances. serial_number only
    /// ever increases, so every menu gets a distinct number.
    /// </summary>
    class MenuBaseList
    {
        public static int serial_number;
        public static List<MenuBase> MenuList;
    }

    abstract class MenuBase : RdkMenu, IDisposable
    {
        private int m_sn;
        
        public int SerialNumber
        {
            get { return m_sn; }
            set { m_sn = value; }
        }

        /// <summary>
        /// Takes the next serial number, creates the native menu object with that number, and
        /// registers the instance. MenuList is created only in SetCppHooks(true), so that call must
        /// come first.
        /// </summary>
        public MenuBase() : base()
        {
            SerialNumber = MenuBaseList.serial_number;
            m_cpp = UnsafeNativeMethods.CRdkCmnMenu_New(SerialNumber);
            MenuBaseList.serial_number++;
            MenuBaseList.MenuList.Add(this);
        }

        private bool disposed = false;

        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;

                // The native object is deleted once, and the pointer is zeroed so later calls see
                // no native menu.
                if (m_cpp != IntPtr.Zero)
                {
                    UnsafeNativeMethods.CRdkCmnMenu_Delete(m_cpp);
                    m_cpp = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// The callback delegates are kept in static fields, so they stay reachable for as long as
        /// native code holds the function pointers registered in SetCppHooks.
        /// </summary>
        internal static Rhino.RDK.Delegates.ADD_SUBMENU_PROC addsubmenu_proc = AddSubMenu;
        internal static Rhino.RDK.Delegates.ADD_ITEM_PROC additem_proc = AddItem;
        internal static Rhino.RDK.Delegates.ADD_SEPARATOR_PROC addseparator_proc = AddSeparator;

        /// <summary>
        /// Linear search through the registry; it returns the first match, or null when no menu has
        /// the serial number.
        /// </summary>
        private static MenuBase FromSerialNumber(int serial)
        {
            foreach (MenuBase menubase in MenuBaseList.MenuList)
                if (menubase.SerialNumber == serial)
                    return menubase;
            return null;
        }

        /// <summary>
        /// Native callback: converts the native string caption and forwards it to the matching
        /// menu. An unknown serial returns a null pointer.
        /// </summary>
        private static IntPtr AddSubMenu(int serial, IntPtr wszCaption)
        {
            MenuBase menubase = FromSerialNumber(serial);
            if (null != menubase)
            {
                string cs = StringWrapper.GetStringFromPointer(wszCaption);
                return menubase.AddSubMenu(cs);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Converts the native integer flag to a bool (any non-zero value means enabled) and
        /// returns the result as 1 or 0; an unknown serial returns 0.
        /// </summary>
        private static int AddItem(int serial, IntPtr wszCaption, UInt16 cmd, int bEnabled)
        {
            MenuBase menubase = FromSerialNumber(serial);
            if (null != menubase)
            {
                string cs = StringWrapper.GetStringFromPointer(wszCaption);
                return menubase.AddItem(cs, cmd, 0 != bEnabled) ? 1 : 0;
            }
            return 0;
        }

        /// <summary>
        /// True creates a new, empty registry and installs the three callbacks. False clears the
        /// callbacks but leaves the registry in place.
        /// </summary>
        internal static void SetCppHooks(bool bInitialize)
        {
            if (bInitialize)
            {
                MenuBaseList.MenuList = new System.Collections.Generic.List<MenuBase>();
                UnsafeNativeMethods.Rdk_Menu_SetCallbacks(addsubmenu_proc, additem_proc, addseparator_proc);
            }
            else
            {
                UnsafeNativeMethods.Rdk_Menu_SetCallbacks(null, null, null);

            }
        }

        /// <summary>
        /// An unknown serial is ignored.
        /// </summary>
        private static void AddSeparator(int serial)
        {
            MenuBase menubase = FromSerialNumber(serial);
            if (null != menubase)
            {
                menubase.AddSeparator();
            }
        }

    }

    /// <summary>
    /// Menu item command that records its command number on its Menu when executed. Through
    /// Menu.Cmd that number reaches the root context menu.
    /// </summary>
    class ContextMenuCommand : Command
    {
        private readonly Menu m_menu;
        private readonly ushort m_cmd;

        public ContextMenuCommand(Menu menu, string caption, ushort cmd)
        {
            MenuText = caption;
            m_cmd = cmd;
            m_menu = menu;
        }

        protected override void OnExecuted(EventArgs e)
        {
            // The base handler runs first, and Cmd is set afterwards.
            base.OnExecuted(e);
            m_menu.Cmd = m_cmd;
        }
    }

    class ChildSlotEventArgs : EventArgs
    {
        public bool On { get; set; }
        public List<Guid> Parents { get; set; }
    }
}
