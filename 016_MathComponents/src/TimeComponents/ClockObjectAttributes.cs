/*
 * Draws a Clock parameter as a round face centred on its pivot and turns left-button drags of its
 * hands into new times. A press near a hand records an undo step and captures the mouse, with
 * rotation-tuning data seeded from the current ticks. Each move converts the total turns into a
 * tick offset, writes the result to Owner.LocalTime and expires the solution. Release drops the
 * tuning data, Escape restores the ticks from the press, and a double click jumps to the current
 * time. Layout fixes the pivot, bounds and the ClockFace circle from which hand geometry, hit
 * testing and drawing are measured, and drawing happens only on the wires channel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace MathComponents.TimeComponents
{
    public class ClockObjectAttributes : GH_Attributes<ClockObject>
    {
        #region member variables

        /// <summary>
        /// Non-null only between a left press on a hand and the release; the move, release and
        /// Escape handlers test it to know a drag is under way.
        /// </summary>
        private GH_RotationalTuningData<long> m_tuningData;
        /// <summary>
        /// Hand being dragged, chosen at mouse down and reset to None on release.
        /// </summary>
        private ClockHand m_currentHand;

        private enum ClockHand
        {
            None,
            Hour,
            Minute,
            Second
        }

        /// <summary>
        /// Radii in canvas units from the pivot: the face fills a 160 by 160 square, and the second
        /// hand reaches past the minute hand but stays inside the tick marks drawn at radius 75.
        /// </summary>
        public const int ClockFaceRadius = 80;
        public const int HourHandRadius = 40;
        public const int MinuteHandRadius = 60;
        public const int SecondHandRadius = 65;

        #endregion

        #region constructor / acess

        public ClockObjectAttributes(ClockObject owner) : base(owner)
        {
            m_currentHand = ClockHand.None;
        }

        public override bool AllowMessageBalloon => false;

        public override bool HasInputGrip => false;

        public override bool HasOutputGrip => true;

        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (e.Button == MouseButtons.Left && m_tuningData != null)
            {
                m_tuningData.Pivot = Pivot;
                m_tuningData.AddFrame(e.CanvasLocation);

                var initial = m_tuningData.InitialValue;
                long delta = 0;
                // A full turn is twelve hours for the hour hand, sixty minutes for the minute hand
                // and sixty seconds for the second hand. Example: from 03:00:00 a quarter turn of
                // the minute hand gives 15 minutes, so 03:15:00. Because the offset is added to
                // the full ticks, turning the minute hand past the top carries into the hour.
                var totalTurns = m_tuningData.TotalTurns();

                switch (m_currentHand)
                {
                    case ClockHand.Hour:
                        delta = Convert.ToInt64(totalTurns * 12 * TimeSpan.TicksPerHour);
                        break;
                    case ClockHand.Minute:
                        delta = Convert.ToInt64(totalTurns * 60 * TimeSpan.TicksPerMinute);
                        break;
                    case ClockHand.Second:
                        delta = Convert.ToInt64(totalTurns * 60 * TimeSpan.TicksPerSecond);
                        break;
                }

                // Offsets are measured from the time at the press, not from the last frame. The
                // sum is clamped at zero, so dragging back past midnight stops at 00:00:00 instead
                // of giving DateTime a negative tick count.
                delta = Math.Max(0, initial + delta);

                var initialDate = new DateTime(initial);
                var newDate = new DateTime(delta);

                // Hour and minute drags keep the seconds from the press; only a second-hand drag
                // lets the seconds follow the pointer.
                switch (m_currentHand)
                {
                    case ClockHand.Hour:
                    case ClockHand.Minute:
                        newDate = new DateTime(1, 1, 1, newDate.Hour, newDate.Minute, initialDate.Second);
                        break;
                    case ClockHand.Second:
                        newDate = new DateTime(1, 1, 1, newDate.Hour, newDate.Minute, newDate.Second);
                        break;
                }

                // The setter drops whole days, so dragging forward past midnight wraps round to
                // the early hours.
                Owner.LocalTime = newDate;

                Owner.ExpireSolution(true);

                return GH_ObjectResponse.Handled;
            }

            return base.RespondToMouseMove(sender, e);
        }

        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Only presses within 10 units of a visible hand start a drag; any other press
                // goes to the base class.
                var clockHand = GetRelevantClockHand(e.CanvasLocation);

                if (clockHand != ClockHand.None)
                {
                    // The undo record is taken before any change, so undoing a drag restores the
                    // time from before the press.
                    Owner.RecordUndoEvent("Drag clock hand");

                    m_tuningData = new GH_RotationalTuningData<long>(Owner.LocalTime.Ticks, Pivot, e.CanvasLocation);
                    m_currentHand = clockHand;

                    return GH_ObjectResponse.Capture;
                }
            }

            return base.RespondToMouseDown(sender, e);
        }

        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (e.Button == MouseButtons.Left && m_tuningData != null)
            {
                m_tuningData = null;
                m_currentHand = ClockHand.None;

                return GH_ObjectResponse.Release;
            }

            return base.RespondToMouseUp(sender, e);
        }
        
        public override GH_ObjectResponse RespondToKeyDown(GH_Canvas sender, KeyEventArgs e)
        {
            // Puts back the ticks captured at the press; they pass through the setter again, which
            // leaves a day-one time unchanged.
            if (e.KeyCode == Keys.Escape && m_tuningData != null)
            {
                Owner.LocalTime = new DateTime(m_tuningData.InitialValue);
                Owner.ExpireSolution(true);

                return GH_ObjectResponse.Release;
            }

            return base.RespondToKeyDown(sender, e);
        }

        public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Double click sets the clock to now; CreatePureTime and then the setter keep only
                // the time of day.
                Owner.LocalTime = Grasshopper.Kernel.GH_Convert.CreatePureTime(DateTime.Now);
                Owner.ExpireSolution(true);

                return GH_ObjectResponse.Handled;
            }

            return base.RespondToMouseDoubleClick(sender, e);
        }

        public override void SetupTooltip(PointF point, GH_TooltipDisplayEventArgs e)
        {
            base.SetupTooltip(point, e);

            // The text depends on which hand, if any, lies within 10 units of the pointer; with
            // none the description is cleared.
            switch (GetRelevantClockHand(point))
            {
                case ClockHand.Hour:
                    e.Description = "Click and drag to change the hour";
                    break;
                case ClockHand.Minute:
                    e.Description = "Click and drag to change the minute";
                    break;
                case ClockHand.Second:
                    e.Description = "Click and drag to change the second";
                    break;
                default:
                    e.Description = null;
                    break;
            }
        }

        #endregion

        #region layout

        protected override void Layout()
        {
            // Rounds the pivot to integer coordinates before the bounds and circle are derived
            // from it.
            Pivot = (PointF) Grasshopper.Kernel.GH_Convert.ToPoint(Pivot);

            Bounds = new RectangleF(Pivot.X - ClockFaceRadius, Pivot.Y - ClockFaceRadius, 2 * ClockFaceRadius, 2 * ClockFaceRadius);
            var normal = -Vector3d.YAxis;
            var xDir = Vector3d.XAxis;
            // Rhino's Plane(origin, xDirection, yDirection) receives -Y as its x axis and X as its
            // y axis. Because canvas Y grows downward, angle 0 on ClockFace points straight up
            // from the pivot, and angles increase clockwise toward the right, as on a clock.
            var plane = new Plane(new Point3d(Pivot.X, Pivot.Y, 0), normal, xDir);
            ClockFace = new Circle(plane, ClockFaceRadius);            
        }

        public Circle ClockFace { get; set; }

        /// <summary>
        /// Returns the hand nearest the position within 10 units, testing hour, then minute, then
        /// second. The comparisons are strict, so a tie keeps the hand tested earlier. The second
        /// hand takes part only while it is shown, and distances are measured to the finite hand
        /// segments, so points beyond a tip do not count.
        /// </summary>
        private ClockHand GetRelevantClockHand(PointF position)
        {
            var point = new Point3d(position.X, position.Y, 0);
            var dist = 10.0;
            var result = ClockHand.None;

            var hourDist = HourHand.DistanceTo(point, true);

            if (hourDist < dist)
            {
                dist = hourDist;
                result = ClockHand.Hour;
            }

            var minuteDist = MinuteHand.DistanceTo(point, true);

            if (minuteDist < dist)
            {
                dist = minuteDist;
                result = ClockHand.Minute;
            }

            if (Owner.ShowSecondHand)
            {
                var secDist = SecondHand.DistanceTo(point, true);

                if (secDist < dist)
                {
                    result = ClockHand.Second;
                }
            }

            return result;
        }

        /// <summary>
        /// Twelve hours make one turn: 3 hours gives π/2, a quarter turn clockwise from the top,
        /// the three o'clock position.
        /// </summary>
        public double HourToAngle(long time)
        {
            return new TimeSpan(time).TotalHours* Math.PI/6;
        }

        /// <summary>
        /// Uses total minutes with the hours included, so each hour adds a full turn that lands
        /// back in place: 03:15 is 195 minutes, or 6.5π, the same direction as π/2.
        /// </summary>
        public double MinuteToAngle(long time)
        {
            return new TimeSpan(time).TotalMinutes * Math.PI / 30;
        }

        public double SecondToAngle(long time)
        {
            // Like MinuteToAngle, with sixty seconds per turn applied to the total seconds of the
            // day.
            return new TimeSpan(time).TotalSeconds * Math.PI / 30;
        }

        public Point3d HourTip
        {
            get
            {
                // Circle is a struct, so changing Radius alters only this local copy and ClockFace
                // keeps the face radius.
                var clock = ClockFace;
                clock.Radius = HourHandRadius;

                return clock.PointAt(HourToAngle(Owner.LocalTime.Ticks));
            }
        }

        public Point3d MinuteTip
        {
            get
            {
                var clock = ClockFace;
                clock.Radius = MinuteHandRadius;

                return clock.PointAt(MinuteToAngle(Owner.LocalTime.Ticks));
            }
        }

        public Point3d SecondTip
        {
            get
            {
                var clock = ClockFace;
                clock.Radius = SecondHandRadius;

                return clock.PointAt(SecondToAngle(Owner.LocalTime.Ticks));
            }
        }

        /// <summary>
        /// Hands are rebuilt from LocalTime on each access, so hit tests and drawing follow the
        /// current time without any cached geometry.
        /// </summary>
        public Line HourHand => new Line(new Point3d(Pivot.X, Pivot.Y, 0), HourTip);

        public Line MinuteHand => new Line(new Point3d(Pivot.X, Pivot.Y, 0), MinuteTip);

        public Line SecondHand => new Line(new Point3d(Pivot.X, Pivot.Y, 0), SecondTip);

        /// <summary>
        /// A 24 by 16 badge centred 40 units right of the pivot, level with it.
        /// </summary>
        public Rectangle AMPMBounds => GH_Convert.ToRectangle(new RectangleF(Pivot.X + 0.5f * ClockFaceRadius - 0.5f * 24, Pivot.Y - 8, 24,16));

        /// <summary>
        /// A strip 16 units high starting 20 below the pivot, inset 20 units from each side of the
        /// face.
        /// </summary>
        public Rectangle NameBounds => GH_Convert.ToRectangle(RectangleF.FromLTRB(Pivot.X - ClockFaceRadius + 20, Pivot.Y + 20, Pivot.X + ClockFaceRadius - 20, Pivot.Y + 20 + 16));

        /// <summary>
        /// Joins the upper arc of the face bounds with a short arc near the bottom of a far larger
        /// ellipse, whose lowest point lies 5 units above the pivot, and closes them into one
        /// figure. The caller disposes the returned path.
        /// </summary>
        public GraphicsPath ShinePath
        {
            get
            {
                var baseRectangle = RectangleF.FromLTRB(Pivot.X - 295, Pivot.Y - 595, Pivot.X + 295, Pivot.Y - 5);
                var graphicsPath = new GraphicsPath();

                graphicsPath.AddArc(Bounds, 191.26f, 157.48f);
                graphicsPath.AddArc(baseRectangle, 74.58f, 30.85f);
                graphicsPath.CloseAllFigures();

                return graphicsPath;
            }
        }

        public override bool IsPickRegion(PointF point)
        {
            // The cheap bounding-square test runs first; the corners of the square that lie
            // outside the circle are then rejected by the distance test, which allows 2 units
            // beyond the rim.
            if (!Bounds.Contains(point))
            {
                return false;
            }

            return ClockFace.Center.DistanceTo(new Point3d(point.X, point.Y, 0)) < ClockFaceRadius+2;
        }

        public override bool IsPickRegion(RectangleF box, GH_PickBox method)
        {
            switch (method)
            {
                case GH_PickBox.Window:
                    return base.IsPickRegion(box, method);
                case GH_PickBox.Crossing:
                    // A crossing box picks the clock only when its closest point to the pivot lies
                    // within 2 units of the rim, so boxes touching just the square's corners do
                    // not count.
                    var closestPoint = GH_GraphicsUtil.BoxClosestPoint(Pivot, box);
                    var dist = GH_GraphicsUtil.Distance(Pivot, closestPoint);

                    return dist < ClockFaceRadius+2;
                default:
                    return false;
            }
        }

        #endregion

        #region rendering

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            switch (channel)
            {
                case GH_CanvasChannel.Wires:

                    var bounds = Bounds;
                    // IsVisible takes the bounds by reference, so a local copy is passed in and
                    // written back.
                    var visible = canvas.Viewport.IsVisible(ref bounds, 5f);
                    Bounds = bounds;

                    if (visible)
                    {
                        // Drawing order sets the stacking: grip, then face and tick marks, name,
                        // AM/PM badge, and the hands last so they lie over the text.
                        GH_CapsuleRenderEngine.RenderOutputGrip(graphics, canvas.Viewport.Zoom, OutputGrip, true);
                        RenderClockFace(canvas, graphics);
                        RenderClockName(canvas, graphics);
                        RenderClockAMPM(canvas, graphics);
                        RenderClockHands(canvas, graphics);
                    }

                    
                    break;
            }
        }

        private void RenderClockFace(GH_Canvas canvas, Graphics graphics)
        {
            GH_PaletteStyle style = null;
            
            if (Selected)
            {
                style = GH_Skin.palette_normal_selected;
            }
            else
            {
                style = GH_Skin.palette_normal_standard;
            }

            
            var brush = style.CreateBrush(Bounds, canvas.Viewport.Zoom);
            graphics.FillEllipse(brush, Bounds);
            brush.Dispose();

            // The faint outer outline widens as zoom falls because its width grows with
            // ZoomInverse: 3 units at zoom 1 and 5 at zoom 0.5. The crisp 1 unit outline is then
            // drawn over it.
            var darkPen = new Pen(Color.FromArgb(50, style.Edge), 1.0f + 2f*canvas.Viewport.ZoomInverse);
            var pen = new Pen(style.Edge, 1f);

            graphics.DrawEllipse(darkPen, Bounds);
            graphics.DrawEllipse(pen, Bounds);
            darkPen.Dispose();
            pen.Dispose();

            

            // Tick marks use half of ZoomFadeLow as their alpha and are skipped once that half is
            // 0.
            var fade = Convert.ToInt32(GH_Canvas.ZoomFadeLow);
            fade /= 2;

            if (fade > 0)
            {
                var pin = new Pen(Color.FromArgb(fade, style.Edge), 1.5f);

                var radius1 = 75.0;
                var radius2 = radius1 - 4;

                var angle = 0;

                // Steps every 6 degrees over 60 positions but skips multiples of 30, leaving 48
                // short minute ticks running from radius 75 in to 71. The 12 skipped positions get
                // the longer hour ticks below, from 75 in to 65.
                do
                {
                    if (angle % 30 != 0)
                    {
                        var rads = Math.PI * angle / 180.0;
                        var x1 = Pivot.X + radius1 * Math.Sin(rads);
                        var x2 = Pivot.X + radius2 * Math.Sin(rads);
                        var y1 = Pivot.Y + radius1 * Math.Cos(rads);
                        var y2 = Pivot.Y + radius2 * Math.Cos(rads);

                        graphics.DrawLine(pin, Convert.ToSingle(x1), Convert.ToSingle(y1), Convert.ToSingle(x2), Convert.ToSingle(y2));
                    }

                    angle += 6;
                } while (angle <= 359);

                pin.Dispose();
            }

            if (fade > 0)
            {
                var pin = new Pen(Color.FromArgb(fade, style.Edge), 2.5f);

                var radius1 = 75.0;
                var radius2 = radius1 - 10;

                for (int angle = 0; angle <= 359; angle += 30)
                {
                    var rads = Math.PI * angle / 180.0;
                    var x1 = Pivot.X + radius1 * Math.Sin(rads);
                    var x2 = Pivot.X + radius2 * Math.Sin(rads);
                    var y1 = Pivot.Y + radius1 * Math.Cos(rads);
                    var y2 = Pivot.Y + radius2 * Math.Cos(rads);

                    graphics.DrawLine(pin, Convert.ToSingle(x1), Convert.ToSingle(y1), Convert.ToSingle(x2), Convert.ToSingle(y2));
                }

                pin.Dispose();
            }
        }

        private void RenderClockName(GH_Canvas canvas, Graphics graphics)
        {
            if (!string.IsNullOrWhiteSpace(Owner.NickName))
            {
                canvas.SetSmartTextRenderingHint();


                GH_PaletteStyle style = null;

                if (Selected)
                {
                    style = GH_Skin.palette_normal_selected;
                }
                else
                {
                    style = GH_Skin.palette_normal_standard;
                }

                // The name fades with zoom at half the ZoomFadeLow alpha and is drawn only when
                // the nickname has visible characters.
                var brush = new SolidBrush(Color.FromArgb(Convert.ToInt32(GH_Canvas.ZoomFadeLow) / 2, style.Text));

                graphics.DrawString(Owner.NickName, GH_FontServer.StandardAdjusted, brush, NameBounds, GH_TextRenderingConstants.CenterCenter);


                brush.Dispose();
            }
        }

        private void RenderClockAMPM(GH_Canvas canvas, Graphics graphics)
        {
            var fade = Convert.ToInt32(GH_Canvas.ZoomFadeLow);

            if (fade != 0)
            {
                GH_PaletteStyle style = null;

                if (Selected)
                {
                    style = GH_Skin.palette_normal_selected;
                }
                else
                {
                    style = GH_Skin.palette_normal_standard;
                }
                
                var ampm = AMPMBounds;

                // Alpha rises from fade/6 for the fill and fade/4 for the shadow to the full fade
                // for the outline and text.
                var brush = new SolidBrush(Color.FromArgb(fade/6, style.Edge));
                graphics.FillRectangle(brush, ampm);
                brush.Dispose();

                GH_GraphicsUtil.ShadowRectangle(graphics, ampm, 4, Color.FromArgb(fade/4, style.Edge));

                var pen = new Pen(Color.FromArgb(fade, style.Edge));
                graphics.DrawRectangle(pen, ampm);
                pen.Dispose();

                var textColor = Color.FromArgb(fade, style.Text);
                var pivot = new PointF(ampm.X + 0.5f*ampm.Width, ampm.Y + 0.5f*ampm.Height);

                graphics.TextRenderingHint = GH_TextRenderingConstants.GH_SmoothText;

                // The comparison is inclusive: exactly 12:00:00 shows AM, 12:00:01 shows PM, and
                // 00:00:00 shows AM.
                if (Owner.LocalSpan.Ticks <= TimeSpan.TicksPerHour* 12)
                {
                    GH_GraphicsUtil.RenderCenteredText(graphics, "AM", GH_FontServer.ConsoleAdjusted, textColor, pivot);
                }
                else
                {
                    GH_GraphicsUtil.RenderCenteredText(graphics, "PM", GH_FontServer.ConsoleAdjusted, textColor, pivot);
                }
            }
        }

        private void RenderClockHands(GH_Canvas canvas, Graphics graphics)
        {
            GH_PaletteStyle style = null;

            if (Selected)
            {
                style = GH_Skin.palette_normal_selected;
            }
            else
            {
                style = GH_Skin.palette_normal_standard;
            }

            // The second hand uses a fixed red rather than the palette, with its own smaller
            // centre dot drawn over the shared one.
            Color secondHandColor = Color.FromArgb(200, 0, 0);

            var hourTip = HourTip;
            var minuteTip = MinuteTip;
            var secondTip = SecondTip;

            // The hour hand is wider and shorter than the minute hand, and the centre dot covers
            // the point where both meet the pivot.
            RenderHand(graphics, Pivot, GH_Convert.ToPointF(hourTip), style.Edge, 6);
            RenderHand(graphics, Pivot, GH_Convert.ToPointF(minuteTip), style.Edge, 4);
            RenderDot(graphics, style.Edge, Pivot.X, Pivot.Y, 6f);

            if (Owner.ShowSecondHand)
            {
                RenderHand(graphics, Pivot, GH_Convert.ToPointF(secondTip), secondHandColor, 2);
                RenderDot(graphics, secondHandColor, Pivot.X, Pivot.Y, 3f);
            }
        }

        /// <summary>
        /// Draws one line with a soft shadow: besides the main pen, black pens of alpha 20 and 10
        /// are 2 and 4 units wider. The list is reversed so the widest, faintest pen is drawn first
        /// and the main pen last, on top; for width 6 the lines are drawn at 10, 8 and then 6. Each
        /// pen is disposed right after its line.
        /// </summary>
        private void RenderHand(Graphics graphics, PointF A, PointF B, Color color, int width)
        {
            var pens = new List<Pen>();

            pens.Add(new Pen(color, width));

            var colors = new[]
            {
                20,
                10
            };

            for (int i = 0; i <= colors.Length - 1; i++)
            {
                pens.Add(new Pen(Color.FromArgb(colors[i], Color.Black), width + 2 * (i + 1)));
            }

            foreach (var pen in pens)
            {
                pen.StartCap = LineCap.Round;
                pen.EndCap = LineCap.Round;
            }

            pens.Reverse();

            foreach (var pen in pens)
            {
                graphics.DrawLine(pen, A, B);
                pen.Dispose();
            }
        }

        private void RenderClockShine(GH_Canvas canvas, Graphics graphics)
        {
            var fade = Convert.ToInt32(GH_Canvas.ZoomFadeLow);

            if (fade != 0)
            {
                var bounds = Bounds;
                bounds.Height = bounds.Height * 0.5f;

                var path = ShinePath;

                // The gradient runs vertically over the top half of the bounds, from white at
                // alpha fade/3 to fade/8; TileFlipXY mirrors it over any part of the path outside
                // that rectangle.
                var brush = new LinearGradientBrush(bounds, Color.FromArgb(fade/3, Color.White), Color.FromArgb(fade/8, Color.White), LinearGradientMode.Vertical);
                brush.WrapMode = WrapMode.TileFlipXY;
                graphics.FillPath(brush, path);

                brush.Dispose();
                path.Dispose();
            }
        }

        /// <summary>
        /// Fills a circle of the given radius centred on (x, y).
        /// </summary>
        private void RenderDot(Graphics graphics, Color colour, double x, double y, float radius)
        {
            var brush = new SolidBrush(colour);
            graphics.FillEllipse(brush, Convert.ToSingle(x - radius), Convert.ToSingle(y - radius), 2f * radius, 2f * radius);
            brush.Dispose();
        }

        #endregion
    }
}
