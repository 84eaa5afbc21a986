using System;
using System.ComponentModel;
using Eto.Forms;
using Eto.Drawing;

namespace RDK.Controls
{
    /// <summary>
    /// A created dial that is powerful for its ability to be rotated and be visually appealing.
    /// 
    /// Dial Line List
    ///        | p      p |
    /// E   |p|   d r d   |p|  W
    ///        | p      p | 
    ///      S   p: point, d: dash, r: radius
    /// </summary>
    class RotationDial : Drawable
    {
        PointF m_pt_clicked;
        bool m_mouse_is_down;
        float m_radius_scale;
        Font m_font;
        float m_angle;

        /// <summary>
        /// Constructor for the Rotation Dial. Will set up the cursor, dial scale factor, 
        /// and font.
        /// </summary>
        public RotationDial()
        {
            m_mouse_is_down = false;
            m_angle = .0f;
            m_radius_scale = .0f;
            this.Cursor = new Cursor(CursorType.Pointer);
            m_font = SystemFonts.Default();
        }

        /// <summary>
        /// This sets the font that this dial uses to draw its degree strings.
        /// </summary>
        public Font Font
        {
            set { m_font = value; }
        }

        /// <summary>
        /// This will set the enabled value of this control and invalidate it for visual response
        /// </summary>
        public override bool Enabled
        {
            set
            {
                // Setting the same value again skips the redundant repaint.
                if (Enabled == value)
                    return;
                base.Enabled = value;
                Invalidate();
            }
        }

        /// <summary>
        /// This will set the co angle that is draw in the dial
        /// </summary>
        /// <param name="fAngle">The new angle</param>
        public void SetCoAngle(float fAngle)
        {
            // Stores the value in degrees; it is converted with a cosine only when read.
            m_radius_scale = fAngle;
            Invalidate();
        }

        /// <summary>
        /// If there is a set value float for the radius scale this will return the cos of that.
        /// </summary>
        /// <returns>-1 on a negative radius scale. Cosin of it otherwise</returns>
        private float DecoratorRadiusScale()
        {
            // Negative scales return -1 instead of a cosine. Otherwise the result is in [-1, 1];
            // for example, 60 gives 0.5.
            if(m_radius_scale < 0)
                return -1;
            return (float)Math.Cos(DegreesToRadians(m_radius_scale));
        }

        /// <summary>
        /// This is the angle associated with this dial. This is used to control rotation when
        /// the mouse clicks it.
        ///     Default: 0.0
        /// </summary>
        [DefaultValue(0f)]
        public float Angle
        {
            get { return m_angle; }
            set { SetAngleIntern(value); }
        }

        /// <summary>
        /// This will make sure it is a valid angle value and then set it. Will invalidate the context
        /// as well.
        /// </summary>
        /// <param name="angle">New angle</param>
        private void SetAngleIntern(float angle)
        {
            // Wraps any input into [0, 360). For example, -90 becomes 270 and 450 becomes 90. Each
            // loop pass moves the value by only one turn.
            while (angle < .0f)
                angle += 360.0f;
            while (angle >= 360.0)
                angle -= 360.0f;

            // Exact comparison after wrapping, so 360 and 0 count as the same angle. AngleChanged
            // and a repaint happen only when the stored value actually differs.
            if (!m_angle.Equals(angle))
            {
                m_angle = angle;
                OnAngleChanged(EventArgs.Empty);
                Invalidate();
            }
        }

        /// <summary>
        /// This is the update angle event that is called when the mouse has updated it's location.
        /// Converts the new mouse point to angle notation and then sets it to common set.
        /// </summary>
        /// <param name="point"></param>
        private void UpdateAngle(PointF point)
        {
            PointF middle  = DialRect().Center;
            SizeF offset  = new SizeF(point - middle);

            // Screen Y grows downward, so the height is negated to get a standard counterclockwise
            // angle from +X. With the defaults, a point straight above the centre gives atan2 =
            // 90, and 90 * -1 + 90 = 0. A point to the right gives 0 * -1 + 90 = 90, which matches
            // the "0°" and "90°" labels.
            float angle = (float)RadiansToDegrees(Math.Atan2(-offset.Height, offset.Width));
            // Rotation and Direction are read both here and in DrawDial. An override therefore
            // changes the input mapping and the drawing together.
            SetAngleIntern(angle * Direction + Rotation);
        }

        /// <summary>
        /// This is the changed event that will be called when the value of this dial changes.
        /// </summary>
        public event EventHandler<Rhino.UI.AngleChangedEvent> AngleChanged;

        /// <summary>
        /// Whether the dial shows its angle as text.
        /// </summary>
        public bool DrawValue { get; set; }

        /// <summary>
        /// This is the event when a new angle is defined
        /// </summary>
        /// <param name="e">No data to compare</param>
        protected virtual void OnAngleChanged(EventArgs e)
        {
            // AngleChanged is null when nothing is subscribed.
            if (AngleChanged != null)
                AngleChanged(this, e as Rhino.UI.AngleChangedEvent ?? new Rhino.UI.AngleChangedEvent());
        }

        /// <summary>
        /// This is the default rotation on the dial. This is how much it 
        /// should be rotated in it's origional position
        /// </summary>
        public virtual float Rotation 
        {
            // Offset in degrees between the math angle and the dial value. At 90, the 0 value sits
            // at the top.
            get { return 90.0f; }
        }

        /// <summary>
        /// This is the default direction on the dial. This is clockwise or
        /// counter.
        /// </summary>
        public virtual float Direction 
        {
            // At -1, values increase clockwise on screen.
            get { return -1.0f; }
        }

        /// <summary>
        /// This will start the visual painting of the dial. This will make a call
        /// to the draw dial function with the graphics provided to it.
        /// </summary>
        /// <param name="e">graphics to paint the dial</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawDial(e.Graphics);
        }

        /// <summary>
        /// This will perform the drawing functionality of the dial.
        /// </summary>
        /// <param name="g">Graphics from the Paint event handler</param>
        internal void DrawDial(Graphics g)
        {
            // Constant values
            Font font = m_font;
            Color colorBack = Enabled ? Colors.Black : Colors.Gray;

            // Painting Area
            SizeF medianText = g.MeasureString(font, "0");
            SizeF topText = g.MeasureString(font, "90°");
            SizeF sideText = g.MeasureString(font, "180°");
            SizeF bottomText = g.MeasureString(font, "270°");

            int gray = Enabled ? 0 : 80;
            Color color = new Color(gray, gray, gray);

            RectangleF full = new RectangleF(ClientSize);
            // Reserves room for the left/right labels and the top/bottom labels before the circle
            // is sized, plus 2 px of padding.
            full.Width -= topText.Width + bottomText.Width + 2.0f;
            full.Height -= medianText.Height + sideText.Height + 2.0f;
            // Clamps to the smaller side so the ellipse is a circle.
            if (full.Height > full.Width)
                full.Height = full.Width;
            if (full.Width > full.Height)
                full.Width = full.Height;
            // Centres the circle, which leaves equal label space on each side.
            full.Location = new PointF(
                (ClientSize.Width - full.Width) / 2,
                (ClientSize.Height - full.Height) / 2
            );

            RectangleF zone = full;
            // The fill is grown and shifted by half a pixel relative to the outline drawn below.
            zone.Inflate(0.5f, 0.5f);
            zone.Offset(0.5f, 0.5f);
            g.FillEllipse(Colors.Gray,zone);
            Pen penPoint = new Pen(color, 1.0f);
            g.DrawEllipse(penPoint, full);


            float radiusLocalX = full.Size.Width / 8;
            g.DrawLine(color, full.Center.X - radiusLocalX, full.Center.Y, full.Center.X + radiusLocalX, full.Center.Y);
            g.DrawLine(color, full.Center.X, full.Center.Y - radiusLocalX, full.Center.X, full.Center.Y + radiusLocalX);

            g.DrawLine(color, full.Left             , full.Center.Y   , full.Left  + radiusLocalX      , full.Center.Y);
            g.DrawLine(color, full.Right            , full.Center.Y   , full.Right - radiusLocalX      , full.Center.Y);
            g.DrawLine(color, full.Center.X         , full.Top        , full.Center.X                  , full.Top      + radiusLocalX);
            g.DrawLine(color, full.Center.X         , full.Bottom     , full.Center.X                  , full.Bottom   - radiusLocalX);

            // When disabled, only the grey circle and tick marks are drawn. The labels and pointer
            // are left out.
            if (Enabled)
            {
                g.DrawText(font, colorBack, full.Right + 2.0f, full.Center.Y - topText.Height / 2 , "90°");
                g.DrawText(font, colorBack, full.Center.X - medianText.Width / 2, full.Top - medianText.Height , "0°");
                g.DrawText(font, colorBack, full.Left - bottomText.Width, full.Center.Y - bottomText.Height / 2, "270°");
                g.DrawText(font, colorBack, full.Center.X - sideText.Width / 2, full.Bottom + 2.0f , "180°");

                // The pointer length equals the circle radius, so its tip touches the outline.
                float pointerLength = Math.Min(full.Height, full.Width) / 2.0f;
                // This is the inverse of the mapping in UpdateAngle, so the pointer lands where
                // the user clicked. For m_angle 0: (0 - 90) * -1 = 90 degrees, which points up.
                // For m_angle 90: 0 radians, which points right.
                double pointerAngle = DegreesToRadians((m_angle - Rotation) * Direction);
                float pointerX = full.Center.X + (float)(Math.Cos(pointerAngle) * pointerLength);
                // The sine is subtracted because screen Y increases downward.
                float pointerY = full.Center.Y - (float)(Math.Sin(pointerAngle) * pointerLength);
                g.DrawLine(color, full.Center.X, full.Center.Y, pointerX, pointerY);
            }
        }

        /// <summary>
        /// This will return a written rectangle around the dial. This will make sure
        /// the width and height are the same and center it in the control.
        /// </summary>
        /// <returns>The fixed bounding box for the dial</returns>
        private RectangleF DialRect()
        {
            RectangleF dialBox = new RectangleF(ClientSize);
            // Same squaring and centring as in DrawDial, but without the label margins.
            if (dialBox.Height > dialBox.Width)
                dialBox.Height = dialBox.Width;
            if (dialBox.Width > dialBox.Height)
                dialBox.Width = dialBox.Height;
            dialBox.Location = new PointF(
                (ClientSize.Width - dialBox.Width) / 2,
                (ClientSize.Height - dialBox.Height) / 2
            );
            return dialBox;
        }

        /// <summary>
        /// This will check to see if the location point given to it was within the bounds of
        /// the dial.
        /// </summary>
        /// <param name="point">the point to check if it is within the dial</param>
        /// <returns>
        /// True if the dial is enabled and the point was within the dial.
        /// False if dial is not enabled or not within
        ///         
        /// </returns>
        private bool HitTestDial(PointF point)
        {
            if(!Enabled)
                return false;

            RectangleF box = DialRect();
            SizeF offset= new SizeF(point - box.Center );

            float radius = box.Width / 2;
            // Strict comparison, so a point exactly on the edge is outside. This always returns
            // false when disabled, so a disabled dial never starts a drag.
            return offset.Width * offset.Width + offset.Height * offset.Height < radius * radius;
        }

        /// <summary>
        /// This event will mimic the mouse move input and do update methodology
        /// </summary>
        /// <param name="e">Mouse data</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Updates only during a drag that began inside the dial. Once started, moving outside
            // the circle still changes the angle, because no hit test is made here. Moves at the
            // exact press point are ignored.
            if (m_mouse_is_down && m_pt_clicked != e.Location)
            {
                this.UpdateAngle(e.Location);
            }
        }

        /// <summary>
        /// This will mimic the mouse down event and will update the angle if needed.
        /// </summary>
        /// <param name="e">Mouse Data</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Presses outside the circle, or on a disabled control, are ignored and do not begin a
            // drag.
            if (HitTestDial(e.Location))
            {
                m_pt_clicked    = e.Location;
                m_mouse_is_down = true;
                // A single click sets the angle immediately, without needing a move.
                this.UpdateAngle(e.Location);
            }
        }

        /// <summary>
        /// This will reset the mouse is down if needed.
        /// </summary>
        /// <param name="e">Mouse data</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (m_mouse_is_down)
            {
                // Ends the drag. Later moves no longer change the angle until the next press
                // inside the dial.
                m_mouse_is_down = false;
            }
        }

        /// <summary>
        /// This will convert from a float to a radian value.
        /// </summary>
        /// <param name="deg">the float degrees to convert</param>
        /// <returns>radian value of that point</returns>
        static double DegreesToRadians(float deg)
        {
            // Example: 180 becomes π.
            return (double)deg * Math.PI / 180.0;
        }

        /// <summary>
        /// This will convert the radians to degrees.
        /// </summary>
        /// <param name="rad">Floating point of the radians</param>
        /// <returns>a degree location point.</returns>
        static double RadiansToDegrees(double rad)
        {
            // Example: π / 2 becomes 90.
            return (double)rad / Math.PI * 180.0;

        }
    }
}
