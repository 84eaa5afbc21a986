using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace MathComponents.TimeComponents
{
	/// <summary>
	/// Draws a date-picker node: year and month strips that the user drags and that snap to whole
	/// values, above a 7-column day grid where a click sets the owner's LocalDate. Only the display
	/// position (year and month) is kept here; the chosen date lives on the owner.
	/// </summary>
	public class CalendarObjectAttributes : GH_Attributes<CalendarObject>
	{
		private decimal m_yearOffset = default(decimal);
		private decimal m_monthOffset = default(decimal);
		private const int MinimumYear = 1;
		private const int MaximumYear = 6000;
		private const int MinimumMonth = 1;
		private const int MaximumMonth = 12;

		/// <summary>
		/// The year position is fractional while dragging or animating and is clamped to 1..6000,
		/// so it always stays inside the range DateTime accepts. A drag past either end stops at
		/// the bound and does not wrap.
		/// </summary>
		private decimal YearParameter
		{
			get
			{
				return m_yearOffset;
			}
			set
			{
				if (value < MinimumYear)
					value = MinimumYear;
				if (value > MaximumYear)
					value = MaximumYear;
				m_yearOffset = value;
			}
		}

		/// <summary>
		/// The month position is clamped to 1..12 in the same way. It never carries into the year,
		/// so dragging past December stops at December.
		/// </summary>
		private decimal MonthParameter
		{
			get
			{
				return m_monthOffset;
			}
			set
			{
				if (value < MinimumMonth)
					value = MinimumMonth;
				if (value > MaximumMonth)
					value = MaximumMonth;
				m_monthOffset = value;
			}
		}

		/// <summary>
		/// Rounds the fractional year to the whole year used for the grid and the reticle label.
		/// Math.Round on decimal uses banker's rounding, so 2024.5 gives 2024 and 2025.5 gives
		/// 2026.
		/// </summary>
		private int CurrentYear
		{
			get
			{
				return Convert.ToInt32(Math.Round(YearParameter));
			}
		}

		private int CurrentMonth
		{
			get
			{
				return Convert.ToInt32(Math.Round(MonthParameter));
			}
		}

		/// <summary>
		/// Places a year cell 40 px per year away from the centred reticle, offset by the
		/// fractional position. For example, with YearParameter = 2023.25, year 2024 sits 0.75*40 =
		/// 30 px to the right of the reticle.
		/// </summary>
		private RectangleF YearFrame(int year)
		{
			RectangleF rectangleF = this.YearReticle;
			// The checked multiply throws on overflow. The loop that calls this keeps year at or
			// below 6000, so year*40 stays far below int.MaxValue.
			rectangleF.X += (float)checked(year * ReticleWidth);
			rectangleF.X -= Convert.ToSingle(decimal.Multiply(this.YearParameter, new decimal(40L)));
			return rectangleF;
		}

		/// <summary>
		/// The same 40 px-per-step layout as YearFrame, applied to months and the month reticle.
		/// </summary>
		private RectangleF MonthFrame(int month)
		{
			RectangleF rectangleF = this.MonthReticle;
			rectangleF.X += (float)checked(month * ReticleWidth);
			rectangleF.X -= Convert.ToSingle(decimal.Multiply(this.MonthParameter, new decimal(40L)));
			return rectangleF;
		}

		public CalendarObjectAttributes(CalendarObject owner)
			: base(owner)
		{
			m_dragMode = CalendarObjectAttributes.DragMode.None;
			SliderBackground = Color.FromArgb(220, 220, 220);
			CalendarBackground = Color.FromArgb(230, 230, 230);
			MonthNames = new string[] { "???", "Jan", "Feb", "Mar", "Apr", "May", "June", "July", "Aug", "Sept", "Oct", "Nov", "Dec" };
			// Starts the strips on the owner's date, so a new node opens on the month it holds.
			// Read() replaces these values when a saved document is loaded.
			YearParameter = checked(new decimal(base.Owner.LocalDate.Year));
			MonthParameter = checked(new decimal(base.Owner.LocalDate.Month));
		}

		/// <summary>
		/// The fixed size of 202x250 plus 12 gives a 6 px margin on each side, which CalendarBounds
		/// removes again with Inflate(-6).
		/// </summary>
		protected override void Layout()
		{
			// Snaps the pivot to whole pixels so that the reticle and grid lines stay crisp.
			Pivot = (PointF)GH_Convert.ToPoint(Pivot);
			int num = 202;
			int num2 = 250;
			int num3 = 12;
			num = checked(num + num3);
			num2 = checked(num2 + num3);
			Bounds = new RectangleF(Pivot, new SizeF((float)num, (float)num2));
		}

		private RectangleF CalendarBounds
		{
			get
			{
				RectangleF bounds = Bounds;
				bounds.Inflate(-6f, -6f);
				return bounds;
			}
		}

		private RectangleF YearBounds
		{
			get
			{
				RectangleF calendarBounds = this.CalendarBounds;
				calendarBounds.Height = 24f;
				return calendarBounds;
			}
		}

		private RectangleF MonthBounds
		{
			get
			{
				RectangleF calendarBounds = this.CalendarBounds;
				calendarBounds.Y += 24f;
				calendarBounds.Height = 24f;
				return calendarBounds;
			}
		}

		private RectangleF SliderBounds
		{
			get
			{
				return RectangleF.Union(this.YearBounds, this.MonthBounds);
			}
		}

		private RectangleF YearReticle
		{
			get
			{
				RectangleF yearBounds = this.YearBounds;
				float num = yearBounds.X + 0.5f * yearBounds.Width;
				// The reticle is 40 px wide, the same as one strip step, so the value under it is
				// the one that rounding selects.
				return GH_Convert.ToRectangle(RectangleF.FromLTRB(num - 20f, yearBounds.Y, num + 20f, yearBounds.Bottom));
			}
		}

		private RectangleF MonthReticle
		{
			get
			{
				RectangleF yearReticle = this.YearReticle;
				yearReticle.Y = yearReticle.Bottom;
				return yearReticle;
			}
		}

		/// <summary>
		/// Sits below the two 24 px strips, then is inset 3 px on each side.
		/// </summary>
		private RectangleF DayGridBounds
		{
			get
			{
				RectangleF calendarBounds = this.CalendarBounds;
				calendarBounds.Y += 48f;
				calendarBounds.Height = calendarBounds.Height - 48f;
				calendarBounds.Inflate(-3f, -3f);
				return calendarBounds;
			}
		}

		private List<CalendarObjectAttributes.DateBox> DayGrid()
		{
			return this.DayGrid(this.CurrentYear, this.CurrentMonth, this.DayGridBounds);
		}

		/// <summary>
		/// Always returns 42 boxes (6 weeks by 7 days) in row-major order, starting at the Sunday
		/// on or before the 1st. Later code depends on this count and order: indices 0..6 give the
		/// header columns, and 0, 7, ..., 35 give the rows. Days from the neighbouring months are
		/// included and are told apart by their Month.
		/// </summary>
		private List<CalendarObjectAttributes.DateBox> DayGrid(int year, int month, RectangleF bounds)
		{
			List<CalendarObjectAttributes.DateBox> list = new List<CalendarObjectAttributes.DateBox>();
			int num4 = Convert.ToInt32(bounds.Top);
			int num5 = Convert.ToInt32(bounds.Left);
			float num6 = bounds.Width / 7f;
			// The height is divided by 7, not 6: row 0 is left free for the weekday letters, and
			// the days fill rows 1 to 6.
			float num7 = bounds.Height / 7f;
			DayOfWeek dayOfWeek = new DateTime(year, month, 1).DayOfWeek;
			// DayOfWeek counts Sunday as 0, so a month that starts on a Wednesday begins the grid
			// 3 days earlier.
			int num8 = checked(0 - (int)dayOfWeek);
			long ticks = new DateTime(year, month, 1).Ticks;
			int num12 = 1;
			int num18;
			do
			{
				int num9 = 0;
				int num15;
				do
				{
					float num10 = bounds.X + (float)num9 * num6;
					float num11 = bounds.Y + (float)num12 * num7;
					// 864000000000 ticks make one day. At year 1 in January the first offset can
					// be negative, and a tick count below zero makes the DateTime constructor
					// throw.
					// Such a cell is wrapped to the last days of the calendar range; its Month
					// differs from the shown one, so it is only hatched and cannot be clicked.
					long num13 = checked(ticks + (long)num8 * 864000000000L);
					if (num13 < 0L)
						num13 = checked(num13 + DateTime.MaxValue.Ticks + 1L);
					DateTime dateTime = new DateTime(num13);
					dateTime = GH_Convert.CreatePureDate(dateTime);
					CalendarObjectAttributes.DateBox dateBox = default(CalendarObjectAttributes.DateBox);
					dateBox.Bounds = new RectangleF(num10, num11, num6, num7);
					dateBox.Date = dateTime;
					list.Add(dateBox);
					num8 = checked(num8 + 1);
					num15 = checked(num9 + 1);
					num9 = num15;
				}
				while (num15 <= 6);
				num12 = checked(num12 + 1);
				num18 = checked(num12);
			}
			while (num18 <= 6);
			return list;
		}

		/// <summary>
		/// Builds only the year cells that overlap the visible strip. The scan starts 10 years
		/// before the current one and covers at most 101 years, clipped to 1..6000.
		/// </summary>
		private List<CalendarObjectAttributes.DateBox> YearStrip()
		{
			RectangleF yearBounds = this.YearBounds;
			int num = Math.Max(checked(Convert.ToInt32(Math.Round(this.YearParameter)) - 10), 1);
			List<CalendarObjectAttributes.DateBox> list = new List<CalendarObjectAttributes.DateBox>();
			int num3 = checked(num + 100);
			for (int i = num; i <= num3; i = checked(i + 1))
			{
				if (i >= 1)
				{
					if (i > MaximumYear)
						break;
					RectangleF rectangleF = this.YearFrame(i);
					// Cells left of the strip are skipped. Once a cell starts right of the strip,
					// all later cells do too, so the loop can stop.
					if (rectangleF.Right >= yearBounds.Left)
					{
						if (rectangleF.Left > yearBounds.Right)
							break;
						CalendarObjectAttributes.DateBox dateBox = default(CalendarObjectAttributes.DateBox);
						dateBox.Bounds = rectangleF;
						// Only the Year of this date is used when drawing.
						dateBox.Date = GH_Convert.CreatePureDate(new DateTime(i, 1, 1));
						list.Add(dateBox);
					}
				}
			}
			return list;
		}

		private List<CalendarObjectAttributes.DateBox> MonthStrip()
		{
			RectangleF monthBounds = this.MonthBounds;
			List<CalendarObjectAttributes.DateBox> list = new List<CalendarObjectAttributes.DateBox>();
			int num = 1;
			do
			{
				RectangleF rectangleF = this.MonthFrame(num);
				if (rectangleF.Right >= monthBounds.Left)
				{
					if (rectangleF.Left > monthBounds.Right)
						break;
					CalendarObjectAttributes.DateBox dateBox = default(CalendarObjectAttributes.DateBox);
					dateBox.Bounds = rectangleF;
					// Year 1 is only a carrier; only Month is read when drawing.
					dateBox.Date = GH_Convert.CreatePureDate(new DateTime(1, num, 1));
					list.Add(dateBox);
				}
				num = checked(num + 1);
			}
			while (num <= MaximumMonth);
			return list;
		}

		public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
		{
			// Records where and from what value a drag starts, so that moves apply the offset to
			// these start values instead of adding up small steps.
			m_dragMode = CalendarObjectAttributes.DragMode.None;
			m_dragYear0 = YearParameter;
			m_dragMonth0 = MonthParameter;
			m_dragPoint0 = e.CanvasLocation;
			m_dragPoint1 = m_dragPoint0;
			if (e.Button == MouseButtons.Left)
			{
				if (YearBounds.Contains(e.CanvasLocation))
				{
					m_dragMode = CalendarObjectAttributes.DragMode.Year;
					// Dropping the animator stops a snap that is still running; otherwise Render
					// would overwrite the value being dragged.
					m_yearAnimator = null;
					return GH_ObjectResponse.Capture;
				}
				if (MonthBounds.Contains(e.CanvasLocation))
				{
					m_dragMode = CalendarObjectAttributes.DragMode.Month;
					m_monthAnimator = null;
					return GH_ObjectResponse.Capture;
				}
				if (DayGridBounds.Contains(e.CanvasLocation))
				{
					IEnumerable<CalendarObjectAttributes.DateBox> enumerable = DayGrid();
					using (IEnumerator<CalendarObjectAttributes.DateBox> enumerator = enumerable.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							CalendarObjectAttributes.DateBox dateBox = enumerator.Current;
							// A click on a hatched day from a neighbouring month does nothing and
							// falls through to the base handler.
							if (dateBox.Date.Month == CurrentMonth && dateBox.Bounds.Contains(e.CanvasLocation))
							{
								// Clicking the date already set records no undo and causes no
								// recompute.
								if (DateTime.Compare(base.Owner.LocalDate, dateBox.Date) == 0)
								{
									return GH_ObjectResponse.Handled;
								}
								base.Owner.RecordUndoEvent("Change Date");
								base.Owner.LocalDate = dateBox.Date;
								base.Owner.ExpireSolution(true);
								return GH_ObjectResponse.Handled;
							}
						}
					}
				}
			}
			// A right press over the active node hands control to a canvas pan, so panning still
			// works over this node.
			if (e.Button == MouseButtons.Right && sender.ActiveObject == base.Owner)
			{
				sender.ActiveObject = null;
				sender.ActiveInteraction = new GH_PanInteraction(sender, e);
				return GH_ObjectResponse.Release;
			}
			return base.RespondToMouseDown(sender, e);
		}

		public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
		{
			if (e.Button == MouseButtons.None)
			{
				// Capturing on hover over the strips keeps the resize cursor and makes this node
				// the active object, which the release branch below and the right-button pan
				// depend on.
				if (SliderBounds.Contains(e.CanvasLocation))
				{
					sender.Cursor = Cursors.SizeWE;
					return GH_ObjectResponse.Capture;
				}
				if (sender.ActiveObject == base.Owner)
				{
					sender.Cursor = Cursors.Default;
					return GH_ObjectResponse.Release;
				}
			}
			else if (e.Button == MouseButtons.Left && m_dragMode != CalendarObjectAttributes.DragMode.None)
			{
				m_dragPoint1 = e.CanvasLocation;
				float num = m_dragPoint1.X - m_dragPoint0.X;
				CalendarObjectAttributes.DragMode dragMode = m_dragMode;
				if (dragMode == CalendarObjectAttributes.DragMode.Year)
				{
					// Dragging right lowers the value: content follows the pointer, 40 px to one
					// unit. For example, a drag 60 px to the right from 2020 gives 2018.5.
					decimal value2 = Convert.ToDecimal(num / ReticleWidth);
					YearParameter = decimal.Subtract(m_dragYear0, value2);
					sender.Invalidate();
					return GH_ObjectResponse.Handled;
				}
				if (dragMode == CalendarObjectAttributes.DragMode.Month)
				{
					decimal value = Convert.ToDecimal(num / ReticleWidth);
					MonthParameter = decimal.Subtract(m_dragMonth0, value);
					sender.Invalidate();
					return GH_ObjectResponse.Handled;
				}
			}
			return base.RespondToMouseMove(sender, e);
		}

		public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
		{
			if (e.Button == MouseButtons.Left)
			{
				CalendarObjectAttributes.DragMode dragMode = m_dragMode;
				if (dragMode == CalendarObjectAttributes.DragMode.Year)
				{
					m_dragMode = CalendarObjectAttributes.DragMode.None;
					// When the drag ends, the value eases from its fractional position to the
					// nearest whole one over 3,500,000 ticks (0.35 s). Render steps this
					// animation.
					m_yearAnimator = new GH_Animator<decimal>(YearParameter, Math.Round(YearParameter), new TimeSpan(35000L * 100L), new GH_Animator<decimal>.Interpolate(GH_Animator.InterpolateDecimal));
					sender.Invalidate();
					return GH_ObjectResponse.Release;
				}
				if (dragMode == CalendarObjectAttributes.DragMode.Month)
				{
					m_dragMode = CalendarObjectAttributes.DragMode.None;
					m_monthAnimator = new GH_Animator<decimal>(MonthParameter, Math.Round(MonthParameter), new TimeSpan(35000L * 100L), new GH_Animator<decimal>.Interpolate(GH_Animator.InterpolateDecimal));
					sender.Invalidate();
					return GH_ObjectResponse.Release;
				}
			}
			return base.RespondToMouseUp(sender, e);
		}

		protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
		{
			if (channel == GH_CanvasChannel.Wires)
			{
				GH_Viewport viewport = canvas.Viewport;
				RectangleF bounds = Bounds;
				// IsVisible takes the rectangle by ref, so the result is written back to Bounds.
				bool flag = viewport.IsVisible(ref bounds, 20f);
				Bounds = bounds;
				if (flag)
				{
					// Animators only advance while the node is visible, and each frame that is not
					// yet done schedules another redraw so the snap keeps moving.
					if (m_yearAnimator != null)
					{
						YearParameter = m_yearAnimator.CurrentValue();
						if (m_yearAnimator.Phase == GH_AnimationPhase.Stopped)
						{
							m_yearAnimator = null;
						}
						else
						{
							canvas.ScheduleRegen(5);
						}
					}
					if (m_monthAnimator != null)
					{
						MonthParameter = m_monthAnimator.CurrentValue();
						if (m_monthAnimator.Phase == GH_AnimationPhase.Stopped)
						{
							m_monthAnimator = null;
						}
						else
						{
							canvas.ScheduleRegen(5);
						}
					}
					GH_Capsule gh_Capsule = GH_Capsule.CreateCapsule(Bounds, GH_Palette.Normal);
					gh_Capsule.AddOutputGrip(OutputGrip);
					gh_Capsule.Render(graphics, Selected, false, false);
					gh_Capsule.RenderEngine.RenderMessage(graphics, GH_Format.FormatDate(base.Owner.LocalDate), GH_Skin.palette_normal_standard);
					gh_Capsule.Dispose();
					SolidBrush solidBrush = new SolidBrush(SliderBackground);
					RectangleF calendarBounds = CalendarBounds;
					graphics.FillRectangle(solidBrush, calendarBounds);
					solidBrush.Dispose();
					RenderSliders(canvas, graphics);
					RenderDayGrid(canvas, graphics);
					graphics.DrawRectangle(Pens.Black, GH_Convert.ToRectangle(calendarBounds));
				}
			}
		}

		private void RenderSliders(GH_Canvas canvas, Graphics graphics)
		{
			RectangleF rectangleF = RectangleF.Union(YearBounds, MonthBounds);
			// The union of the two stacked reticles is the window through which the current year
			// and month show. The shading and outline below are drawn around it.
			RectangleF leftRightBounds = RectangleF.Union(YearReticle, MonthReticle);
			SolidBrush solidBrush = new SolidBrush(Color.FromArgb(100, Color.Black));
			List<DateBox> list = YearStrip();
			List<DateBox> list2 = MonthStrip();
			if (list != null)
			{
				graphics.SetClip(YearBounds);
				using (List<DateBox>.Enumerator enumerator = list.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						DateBox dateBox = enumerator.Current;
						graphics.DrawString(dateBox.Date.Year.ToString(), GH_FontServer.StandardAdjusted, solidBrush, dateBox.Bounds, GH_TextRenderingConstants.CenterCenter);
					}
				}
				graphics.ResetClip();
			}
			if (list2 != null)
			{
				graphics.SetClip(MonthBounds);
				using (List<DateBox>.Enumerator enumerator = list2.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						DateBox dateBox2 = enumerator.Current;
						// MonthNames[0] is never reached, because the month strip builds only
						// months 1..12.
						graphics.DrawString(MonthNames[dateBox2.Date.Month], GH_FontServer.StandardAdjusted, solidBrush, dateBox2.Bounds, GH_TextRenderingConstants.CenterCenter);
					}
				}
				graphics.ResetClip();
			}
			solidBrush.Dispose();
			GH_GraphicsUtil.ShadowVertical(graphics, leftRightBounds.Left, leftRightBounds.Top, leftRightBounds.Bottom, 50f, false, 50);
			GH_GraphicsUtil.ShadowVertical(graphics, leftRightBounds.Right, leftRightBounds.Top, leftRightBounds.Bottom, 50f, true, 50);
			GH_GraphicsUtil.ShadowHorizontal(graphics, rectangleF.Left, leftRightBounds.Left, rectangleF.Bottom, 15f, false, 30);
			GH_GraphicsUtil.ShadowHorizontal(graphics, leftRightBounds.Right, rectangleF.Right, rectangleF.Bottom, 15f, false, 30);
			SolidBrush solidBrush2 = new SolidBrush(CalendarBackground);
			RectangleF rectangleF2 = leftRightBounds;
			RectangleF calendarBounds = CalendarBounds;
			rectangleF2.Height += 2f;
			calendarBounds.Y = rectangleF.Bottom;
			calendarBounds.Height = CalendarBounds.Bottom - rectangleF.Bottom;
			graphics.FillRectangle(solidBrush2, rectangleF2);
			graphics.FillRectangle(solidBrush2, calendarBounds);
			solidBrush2.Dispose();
			graphics.DrawLine(Pens.Black, rectangleF.X, leftRightBounds.Bottom, leftRightBounds.X, leftRightBounds.Bottom);
			graphics.DrawLine(Pens.Black, leftRightBounds.X, leftRightBounds.Bottom, leftRightBounds.X, leftRightBounds.Top);
			graphics.DrawLine(Pens.Black, leftRightBounds.Right, leftRightBounds.Bottom, leftRightBounds.Right, leftRightBounds.Top);
			graphics.DrawLine(Pens.Black, leftRightBounds.Right, leftRightBounds.Bottom, rectangleF.Right, leftRightBounds.Bottom);
			canvas.SetSmartTextRenderingHint();
			graphics.DrawString(this.CurrentYear.ToString(), GH_FontServer.StandardAdjusted, Brushes.Black, YearReticle, GH_TextRenderingConstants.CenterCenter);
			graphics.DrawString(MonthNames[this.CurrentMonth], GH_FontServer.StandardAdjusted, Brushes.Black, MonthReticle, GH_TextRenderingConstants.CenterCenter);
		}

		private void RenderDayGrid(GH_Canvas canvas, Graphics graphics)
		{
			// All three modes draw the same grid from the rounded year and month, so the grid
			// follows a drag live.
			switch (m_dragMode)
			{
			case CalendarObjectAttributes.DragMode.None:
				this.RenderDayGrid(canvas, graphics, this.DayGridBounds, this.CurrentYear, this.CurrentMonth);
				break;
			case CalendarObjectAttributes.DragMode.Month:
				this.RenderDayGrid(canvas, graphics, this.DayGridBounds, this.CurrentYear, this.CurrentMonth);
				break;
			case CalendarObjectAttributes.DragMode.Year:
				this.RenderDayGrid(canvas, graphics, this.DayGridBounds, this.CurrentYear, this.CurrentMonth);
				break;
			}
		}

		private void RenderDayGrid(GH_Canvas canvas, Graphics graphics, RectangleF gridBounds, int year, int month)
		{
			GH_Convert.ToRectangle(gridBounds);
			List<DateBox> list = DayGrid(year, month, gridBounds);
			canvas.SetSmartTextRenderingHint();
			string[] array = new string[] { "S", "M", "T", "W", "T", "F", "S" };
			int num = checked(-1);
			SolidBrush solidBrush = new SolidBrush(Color.FromArgb(150, Color.Black));
			using (List<DateBox>.Enumerator enumerator = list.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					DateBox dateBox = enumerator.Current;
					// Only the first 7 boxes are used for the weekday letters. They are drawn one
					// row up, in the free header row.
					num = checked(num + 1);
					if (num >= 7)
						break;
					RectangleF bounds = dateBox.Bounds;
					bounds.Y -= bounds.Height;
					graphics.DrawString(array[num], GH_FontServer.StandardAdjusted, solidBrush, bounds, GH_TextRenderingConstants.CenterCenter);
				}
			}
			solidBrush.Dispose();
			List<Rectangle> list2 = new List<Rectangle>();
			using (List<DateBox>.Enumerator enumerator = list.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					DateBox dateBox2 = enumerator.Current;
					DateTime date = dateBox2.Date;
					if (date.Month != month)
					{
						HatchBrush hatchBrush = new HatchBrush(HatchStyle.DarkUpwardDiagonal, Color.Transparent, Color.FromArgb(10, Color.Black));
						graphics.FillRectangle(hatchBrush, dateBox2.Bounds);
						hatchBrush.Dispose();
					}
					else
					{
						date = dateBox2.Date;
						int year2 = date.Year;
						date = base.Owner.LocalDate;
						int year_ = date.Year;
						bool flag;
						if (year2 == year_)
						{
							date = dateBox2.Date;
							int dayOfYear = date.DayOfYear;
							date = base.Owner.LocalDate;
							int dayOfYear2 = date.DayOfYear;
							// The owner's date is matched on year and day of year, so the time of
							// day does not affect the match.
							flag = (dayOfYear == dayOfYear2);
						}
						else
						{
							flag = false;
						}
						date = dateBox2.Date;
						int year3 = date.Year;
						// Today's day is taken from the local clock each time the grid is drawn.
						DateTime now = DateTime.Now;
						int year4 = now.Year;
						bool isDateSelected;
						if (year3 == year4)
						{
							date = dateBox2.Date;
							int dayOfYear3 = date.DayOfYear;
							now = DateTime.Now;
							int dayOfYear4 = now.DayOfYear;
							isDateSelected = (dayOfYear3 == dayOfYear4);
						}
						else
						{
							isDateSelected = false;
						}
						// The owner's date gets a blue gradient and white text. Today gets a light
						// grey fill unless it is also the owner's date, and it always gets a
						// shadow.
						if (flag)
						{
							list2.Add(GH_Convert.ToRectangle(dateBox2.Bounds));
							Color color = Color.FromArgb(45, 75, 135);
							Color color2 = Color.FromArgb(80, 145, 205);
							LinearGradientBrush linearGradientBrush = new LinearGradientBrush(dateBox2.Bounds, color2, color, LinearGradientMode.Vertical);
							graphics.FillRectangle(linearGradientBrush, dateBox2.Bounds);
							linearGradientBrush.Dispose();
						}
						else if (isDateSelected)
						{
							list2.Add(GH_Convert.ToRectangle(dateBox2.Bounds));
							SolidBrush solidBrush2 = new SolidBrush(Color.FromArgb(20, Color.Black));
							graphics.FillRectangle(solidBrush2, dateBox2.Bounds);
							solidBrush2.Dispose();
						}
						if (isDateSelected)
						{
							GH_GraphicsUtil.ShadowRectangle(graphics, GH_Convert.ToRectangle(dateBox2.Bounds), 6, 50);
						}
						if (flag)
						{
							date = dateBox2.Date;
							graphics.DrawString(date.Day.ToString(), GH_FontServer.StandardAdjusted, Brushes.White, dateBox2.Bounds, GH_TextRenderingConstants.CenterCenter);
						}
						else
						{
							date = dateBox2.Date;
							graphics.DrawString(date.Day.ToString(), GH_FontServer.StandardAdjusted, Brushes.Black, dateBox2.Bounds, GH_TextRenderingConstants.CenterCenter);
						}
					}
				}
			}
			// These indices assume the 42-box layout from DayGrid: 8 column edges and 7 row edges.
			if (list != null)
			{
				List<float> list3 = new List<float>(8);
				List<float> list4 = new List<float>(7);
				list3.Add(list[0].Bounds.X);
				list3.Add(list[1].Bounds.X);
				list3.Add(list[2].Bounds.X);
				list3.Add(list[3].Bounds.X);
				list3.Add(list[4].Bounds.X);
				list3.Add(list[5].Bounds.X);
				list3.Add(list[6].Bounds.X);
				list3.Add(list[6].Bounds.Right);
				list4.Add(list[0].Bounds.Y);
				list4.Add(list[7].Bounds.Y);
				list4.Add(list[14].Bounds.Y);
				list4.Add(list[21].Bounds.Y);
				list4.Add(list[28].Bounds.Y);
				list4.Add(list[35].Bounds.Y);
				list4.Add(list[35].Bounds.Bottom);
				Pen pen = new Pen(Color.FromArgb(30, Color.Black));
				Pen pen2 = new Pen(Color.FromArgb(40, Color.White));
				// Light lines offset by 1 px are drawn first, then dark lines on the exact edges,
				// to give a slight bevel.
				for (int i = 0; i <= list4.Count - 2; i++)
				{
					graphics.DrawLine(pen2, list3[0], list4[i] + 1f, list3[7], list4[i] + 1f);
				}
				for (int i = 0; i <= list3.Count - 2; i++)
				{
					graphics.DrawLine(pen2, list3[i] + 1f, list4[0], list3[i] + 1f, list4[6]);
				}
				foreach (float num4 in list4)
				{
					graphics.DrawLine(pen, list3[0], num4, list3[7], num4);
				}
				foreach (float num5 in list3)
				{
					graphics.DrawLine(pen, num5, list4[0], num5, list4[6]);
				}
				pen.Dispose();
				pen2.Dispose();
			}
			// The marked cells are outlined after the grid lines so that their outline lies on
			// top.
			if (list2.Count > 0)
			{
				Pen pen3 = new Pen(Color.FromArgb(30, Color.Black), 3f);
				Pen pen4 = new Pen(Color.Black, 1f);
				using (List<Rectangle>.Enumerator enumerator = list2.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Rectangle rectangle = enumerator.Current;
						graphics.DrawRectangle(pen3, rectangle);
						graphics.DrawRectangle(pen4, rectangle);
					}
				}
				pen3.Dispose();
				pen4.Dispose();
			}
		}

		/// <summary>
		/// Saves only the display position, fraction included. The chosen date is saved by the
		/// owner.
		/// </summary>
		public override bool Write(GH_IWriter writer)
		{
			writer.SetDecimal("DisplayYear", this.YearParameter);
			writer.SetDecimal("DisplayMonth", this.MonthParameter);
			return base.Write(writer);
		}

		public override bool Read(GH_IReader reader)
		{
			// Values from the file go through the clamping setters, so an out-of-range year or
			// month becomes the nearest bound.
			YearParameter = reader.GetDecimal("DisplayYear");
			MonthParameter = reader.GetDecimal("DisplayMonth");
			return base.Read(reader);
		}

		private readonly Color SliderBackground;
		private readonly Color CalendarBackground;
		private readonly string[] MonthNames;

		private const int DayWidth = 28;

		private const int DayHeight = 28;

		private const int DayPadding = 3;

		private const int ReticleWidth = 40;

		private const int ReticleHeight = 24;

		private CalendarObjectAttributes.DragMode m_dragMode;

		private decimal m_dragYear0;
		private decimal m_dragMonth0;
		private PointF m_dragPoint0;
		private PointF m_dragPoint1;
		private GH_Animator<decimal> m_yearAnimator;
		private GH_Animator<decimal> m_monthAnimator;

		private enum DragMode
		{
			None,

			Year,

			Month
		}

		private struct DateBox : IComparable<CalendarObjectAttributes.DateBox>
		{

			public RectangleF Bounds
			{
				get
				{
					return this._Bounds;
				}
				set
				{
					this._Bounds = value;
				}
			}

			public DateTime Date
			{
				get
				{
					return this._Date;
				}
				set
				{
					this._Date = value;
				}
			}

			private RectangleF _Bounds;
			private DateTime _Date;

			public int CompareTo(CalendarObjectAttributes.DateBox other)
			{
				return this.Date.CompareTo(other.Date);
			}
		}
	}
}
