/*
 * Draws a calendar widget on the Grasshopper canvas for a CalendarObject and lets the user change
 * its date. The displayed year and month are kept as clamped decimals. They place the draggable
 * year and month strips and pick the month shown in the 7×6 day grid below them. A press records
 * the drag start, each move turns horizontal distance into fractional steps, and release starts an
 * animator that Render advances frame by frame until the value snaps to a whole number. Clicking a
 * day of the shown month records an undo event, sets the owner's LocalDate and expires the
 * solution. Write and Read persist only the display position.
 */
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
	/// Every sub-rectangle is derived from Bounds, so Layout must run before any hit test or
	/// render.
	/// </summary>
	public class CalendarObjectAttributes : GH_Attributes<CalendarObject>
	{
		/// <summary>
		/// Displayed year as a decimal; a fractional part means the year strip is drawn partway
		/// between two years during a drag or snap animation.
		/// </summary>
		private decimal m_yearOffset = default(decimal);
		private decimal m_monthOffset = default(decimal);
		private const int MinimumYear = 1;
		private const int MaximumYear = 6000;
		private const int MinimumMonth = 1;
		private const int MaximumMonth = 12;

		private decimal YearParameter
		{
			get
			{
				return m_yearOffset;
			}
			set
			{
				// Clamps to 1..6000. Both the drag handler and Read go through this setter, so no
				// out-of-range year can reach the DateTime constructors in DayGrid or YearStrip.
				if (value < MinimumYear)
					value = MinimumYear;
				if (value > MaximumYear)
					value = MaximumYear;
				m_yearOffset = value;
			}
		}

		private decimal MonthParameter
		{
			get
			{
				return m_monthOffset;
			}
			set
			{
				// Clamps to 1..12, so MonthNames lookups and new DateTime(year, month, 1) always
				// get a valid month.
				if (value < MinimumMonth)
					value = MinimumMonth;
				if (value > MaximumMonth)
					value = MaximumMonth;
				m_monthOffset = value;
			}
		}

		private int CurrentYear
		{
			get
			{
				// Math.Round on a decimal rounds halves to even: 2022.5 becomes 2022 and 2023.5
				// becomes 2024.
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
		/// Offsets the reticle by (year − YearParameter) × 40 px. With YearParameter 2024.25, year
		/// 2025 lands 30 px right of the reticle and year 2024 lands 10 px left of it.
		/// </summary>
		private RectangleF YearFrame(int year)
		{
			RectangleF frame = this.YearReticle;
			frame.X += (float)checked(year * ReticleWidth);
			frame.X -= Convert.ToSingle(decimal.Multiply(this.YearParameter, new decimal(ReticleWidth)));
			return frame;
		}

		/// <summary>
		/// Same placement as YearFrame, on the month row and driven by MonthParameter.
		/// </summary>
		private RectangleF MonthFrame(int month)
		{
			RectangleF frame = this.MonthReticle;
			frame.X += (float)checked(month * ReticleWidth);
			frame.X -= Convert.ToSingle(decimal.Multiply(this.MonthParameter, new decimal(ReticleWidth)));
			return frame;
		}

		public CalendarObjectAttributes(CalendarObject owner)
			: base(owner)
		{
			m_dragMode = CalendarObjectAttributes.DragMode.None;
			SliderBackground = Color.FromArgb(220, 220, 220);
			CalendarBackground = Color.FromArgb(230, 230, 230);
			// Index 0 is a filler, so month numbers 1..12 index the array directly.
			MonthNames = new string[] { "???", "Jan", "Feb", "Mar", "Apr", "May", "June", "July", "Aug", "Sept", "Oct", "Nov", "Dec" };
			// The display starts at the owner's current date; the setters clamp it into range.
			YearParameter = checked(new decimal(base.Owner.LocalDate.Year));
			MonthParameter = checked(new decimal(base.Owner.LocalDate.Month));
		}

		protected override void Layout()
		{
			// Snaps the pivot to whole-number coordinates so the widget is drawn on pixel
			// boundaries.
			Pivot = (PointF)GH_Convert.ToPoint(Pivot);
			int width = 202;
			int height = 250;
			int margin = 12;
			// The 6 px inset on each side used by CalendarBounds takes up this 12 px margin,
			// leaving a 202 × 250 calendar area.
			width = checked(width + margin);
			height = checked(height + margin);
			Bounds = new RectangleF(Pivot, new SizeF((float)width, (float)height));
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

		/// <summary>
		/// Top 24 px band of the calendar area; hit-testing this band starts a year drag.
		/// </summary>
		private RectangleF YearBounds
		{
			get
			{
				RectangleF calendarBounds = this.CalendarBounds;
				calendarBounds.Height = 24f;
				return calendarBounds;
			}
		}

		/// <summary>
		/// The 24 px band directly under the year band; it handles month drags.
		/// </summary>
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

		/// <summary>
		/// A 40 px-wide window centred on the year band and rounded to whole pixels; the selected
		/// year is drawn inside it. Its width must match ReticleWidth so strip cells line up with
		/// it.
		/// </summary>
		private RectangleF YearReticle
		{
			get
			{
				RectangleF yearBounds = this.YearBounds;
				float centerX = yearBounds.X + 0.5f * yearBounds.Width;
				return GH_Convert.ToRectangle(RectangleF.FromLTRB(centerX - 20f, yearBounds.Y, centerX + 20f, yearBounds.Bottom));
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
		/// The area below both 24 px bands, inset 3 px: 196 × 196, which DayGrid splits into 28 px
		/// cells.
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
		/// Builds 42 boxes in row-major order, so index = (row − 1) × 7 + column. Row 0 is left
		/// empty for the weekday letters. The first cell is the Sunday on or before the 1st. If the
		/// 1st is a Wednesday, dayOffset starts at −3, so the grid opens three days early. Cells
		/// from neighbouring months are kept; RenderDayGrid and the click handler tell them apart
		/// by Month. RenderDayGrid reads indices 0..6 and 0, 7 … 35 for its grid lines, so it
		/// depends on this order and count.
		/// </summary>
		private List<CalendarObjectAttributes.DateBox> DayGrid(int year, int month, RectangleF bounds)
		{
			List<CalendarObjectAttributes.DateBox> boxes = new List<CalendarObjectAttributes.DateBox>();
			int top = Convert.ToInt32(bounds.Top);
			int left = Convert.ToInt32(bounds.Left);
			float cellWidth = bounds.Width / 7f;
			float cellHeight = bounds.Height / 7f;
			DayOfWeek dayOfWeek = new DateTime(year, month, 1).DayOfWeek;
			int dayOffset = checked(0 - (int)dayOfWeek);
			long ticks = new DateTime(year, month, 1).Ticks;
			int row = 1;
			int nextRow;
			do
			{
				int column = 0;
				int nextColumn;
				do
				{
					float cellX = bounds.X + (float)column * cellWidth;
					float cellY = bounds.Y + (float)row * cellHeight;
					// 864000000000 ticks make one day. At year 1 in January the first offset can
					// be negative, and a tick count below zero makes the DateTime constructor
					// throw.
					// Such a cell is wrapped to the last days of the calendar range; its Month
					// differs from the shown one, so it is only hatched and cannot be clicked.
					long cellTicks = checked(ticks + (long)dayOffset * 864000000000L);
					if (cellTicks < 0L)
						cellTicks = checked(cellTicks + DateTime.MaxValue.Ticks + 1L);
					DateTime dateTime = new DateTime(cellTicks);
					dateTime = GH_Convert.CreatePureDate(dateTime);
					CalendarObjectAttributes.DateBox dateBox = default(CalendarObjectAttributes.DateBox);
					dateBox.Bounds = new RectangleF(cellX, cellY, cellWidth, cellHeight);
					dateBox.Date = dateTime;
					boxes.Add(dateBox);
					dayOffset = checked(dayOffset + 1);
					nextColumn = checked(column + 1);
					column = nextColumn;
				}
				while (nextColumn <= 6);
				row = checked(row + 1);
				nextRow = checked(row);
			}
			while (nextRow <= 6);
			return boxes;
		}

		/// <summary>
		/// Lays out labels starting 10 years before the rounded year, with a floor of year 1, for
		/// at most 101 years. It skips cells that lie fully left of the band and stops at the first
		/// cell past its right edge or after year 6000.
		/// </summary>
		private List<CalendarObjectAttributes.DateBox> YearStrip()
		{
			RectangleF yearBounds = this.YearBounds;
			int firstYear = Math.Max(checked(Convert.ToInt32(Math.Round(this.YearParameter)) - 10), 1);
			List<CalendarObjectAttributes.DateBox> boxes = new List<CalendarObjectAttributes.DateBox>();
			int lastYear = checked(firstYear + 100);
			for (int i = firstYear; i <= lastYear; i = checked(i + 1))
			{
				if (i >= 1)
				{
					if (i > MaximumYear)
						break;
					RectangleF frame = this.YearFrame(i);
					if (frame.Right >= yearBounds.Left)
					{
						if (frame.Left > yearBounds.Right)
							break;
						CalendarObjectAttributes.DateBox dateBox = default(CalendarObjectAttributes.DateBox);
						dateBox.Bounds = frame;
						dateBox.Date = GH_Convert.CreatePureDate(new DateTime(i, 1, 1));
						boxes.Add(dateBox);
					}
				}
			}
			return boxes;
		}

		/// <summary>
		/// Months do not wrap: at January nothing is drawn left of the reticle. The year 1 in each
		/// date only carries the month number.
		/// </summary>
		private List<CalendarObjectAttributes.DateBox> MonthStrip()
		{
			RectangleF monthBounds = this.MonthBounds;
			List<CalendarObjectAttributes.DateBox> boxes = new List<CalendarObjectAttributes.DateBox>();
			int month = 1;
			do
			{
				RectangleF frame = this.MonthFrame(month);
				if (frame.Right >= monthBounds.Left)
				{
					if (frame.Left > monthBounds.Right)
						break;
					CalendarObjectAttributes.DateBox dateBox = default(CalendarObjectAttributes.DateBox);
					dateBox.Bounds = frame;
					dateBox.Date = GH_Convert.CreatePureDate(new DateTime(1, month, 1));
					boxes.Add(dateBox);
				}
				month = checked(month + 1);
			}
			while (month <= MaximumMonth);
			return boxes;
		}

		public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
		{
			// Start values are captured on every press; RespondToMouseMove measures each drag step
			// against them.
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
					// Dropping the running snap animation keeps Render from overwriting the values
					// the new drag sets.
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
							// Only cells of the shown month respond, so hatched cells from
							// adjacent months ignore clicks.
							if (dateBox.Date.Month == CurrentMonth && dateBox.Bounds.Contains(e.CanvasLocation))
							{
								// Clicking the date that is already set does nothing, which avoids
								// an empty undo step and a needless recompute.
								if (DateTime.Compare(base.Owner.LocalDate, dateBox.Date) == 0)
								{
									return GH_ObjectResponse.Handled;
								}
								// The undo event is recorded before LocalDate changes, so undo
								// restores the previous date.
								base.Owner.RecordUndoEvent("Change Date");
								base.Owner.LocalDate = dateBox.Date;
								base.Owner.ExpireSolution(true);
								return GH_ObjectResponse.Handled;
							}
						}
					}
				}
			}
			// A right press while this widget holds the canvas's active object hands control to a
			// pan interaction and releases it.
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
				// Capturing on hover keeps later moves routed here, so the cursor can be reset
				// once the pointer leaves.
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
				// Distance is measured from the press point, not from the previous move, so
				// rounding errors do not build up over a long drag.
				float dragDistance = m_dragPoint1.X - m_dragPoint0.X;
				CalendarObjectAttributes.DragMode dragMode = m_dragMode;
				if (dragMode == CalendarObjectAttributes.DragMode.Year)
				{
					// 40 px equals one step, and the result is subtracted so the strip follows the
					// pointer. Dragging 60 px right from 2024 gives 2022.5, which CurrentYear
					// shows as 2022.
					decimal yearSteps = Convert.ToDecimal(dragDistance / ReticleWidth);
					YearParameter = decimal.Subtract(m_dragYear0, yearSteps);
					sender.Invalidate();
					return GH_ObjectResponse.Handled;
				}
				if (dragMode == CalendarObjectAttributes.DragMode.Month)
				{
					decimal monthSteps = Convert.ToDecimal(dragDistance / ReticleWidth);
					MonthParameter = decimal.Subtract(m_dragMonth0, monthSteps);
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
					// Animates from the fractional value to the nearest whole one over 3,500,000
					// ticks, i.e. 0.35 s. Only the display changes; the owner's date stays the
					// same.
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
			// The whole widget is drawn during the Wires channel; other channels draw nothing
			// here.
			if (channel == GH_CanvasChannel.Wires)
			{
				GH_Viewport viewport = canvas.Viewport;
				RectangleF bounds = Bounds;
				// IsVisible takes the rectangle by reference, so the value it returns is written
				// back to Bounds.
				bool isVisible = viewport.IsVisible(ref bounds, 20f);
				Bounds = bounds;
				if (isVisible)
				{
					// Each frame sets the parameter from the animator and asks for another redraw
					// until the animator stops, then drops it.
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
					// The capsule supplies the outline, the output grip and a message with the
					// owner's formatted date; the calendar is painted on top of it.
					GH_Capsule capsule = GH_Capsule.CreateCapsule(Bounds, GH_Palette.Normal);
					capsule.AddOutputGrip(OutputGrip);
					capsule.Render(graphics, Selected, false, false);
					capsule.RenderEngine.RenderMessage(graphics, GH_Format.FormatDate(base.Owner.LocalDate), GH_Skin.palette_normal_standard);
					capsule.Dispose();
					SolidBrush backgroundBrush = new SolidBrush(SliderBackground);
					RectangleF calendarBounds = CalendarBounds;
					graphics.FillRectangle(backgroundBrush, calendarBounds);
					backgroundBrush.Dispose();
					RenderSliders(canvas, graphics);
					RenderDayGrid(canvas, graphics);
					// The outline is drawn last so it lies over the slider shading and the grid.
					graphics.DrawRectangle(Pens.Black, GH_Convert.ToRectangle(calendarBounds));
				}
			}
		}

		private void RenderSliders(GH_Canvas canvas, Graphics graphics)
		{
			RectangleF sliderBounds = RectangleF.Union(YearBounds, MonthBounds);
			RectangleF leftRightBounds = RectangleF.Union(YearReticle, MonthReticle);
			SolidBrush textBrush = new SolidBrush(Color.FromArgb(100, Color.Black));
			List<DateBox> yearBoxes = YearStrip();
			List<DateBox> monthBoxes = MonthStrip();
			// Labels are clipped to their own band so partly visible cells at the edges are cut
			// off.
			if (yearBoxes != null)
			{
				graphics.SetClip(YearBounds);
				using (List<DateBox>.Enumerator enumerator = yearBoxes.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						DateBox dateBox = enumerator.Current;
						graphics.DrawString(dateBox.Date.Year.ToString(), GH_FontServer.StandardAdjusted, textBrush, dateBox.Bounds, GH_TextRenderingConstants.CenterCenter);
					}
				}
				graphics.ResetClip();
			}
			if (monthBoxes != null)
			{
				graphics.SetClip(MonthBounds);
				using (List<DateBox>.Enumerator enumerator = monthBoxes.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						DateBox dateBox = enumerator.Current;
						graphics.DrawString(MonthNames[dateBox.Date.Month], GH_FontServer.StandardAdjusted, textBrush, dateBox.Bounds, GH_TextRenderingConstants.CenterCenter);
					}
				}
				graphics.ResetClip();
			}
			textBrush.Dispose();
			// Shading on both reticle edges and along the bottom of the strips makes the reticle
			// look raised above the strips.
			GH_GraphicsUtil.ShadowVertical(graphics, leftRightBounds.Left, leftRightBounds.Top, leftRightBounds.Bottom, 50f, false, 50);
			GH_GraphicsUtil.ShadowVertical(graphics, leftRightBounds.Right, leftRightBounds.Top, leftRightBounds.Bottom, 50f, true, 50);
			GH_GraphicsUtil.ShadowHorizontal(graphics, sliderBounds.Left, leftRightBounds.Left, sliderBounds.Bottom, 15f, false, 30);
			GH_GraphicsUtil.ShadowHorizontal(graphics, leftRightBounds.Right, sliderBounds.Right, sliderBounds.Bottom, 15f, false, 30);
			SolidBrush reticleBrush = new SolidBrush(CalendarBackground);
			RectangleF reticleFill = leftRightBounds;
			RectangleF gridArea = CalendarBounds;
			reticleFill.Height += 2f;
			gridArea.Y = sliderBounds.Bottom;
			gridArea.Height = CalendarBounds.Bottom - sliderBounds.Bottom;
			// Filling the reticle and the grid area with the lighter colour after the strip labels
			// covers any label behind the reticle. The extra 2 px of height closes the seam with
			// the grid area.
			graphics.FillRectangle(reticleBrush, reticleFill);
			graphics.FillRectangle(reticleBrush, gridArea);
			reticleBrush.Dispose();
			graphics.DrawLine(Pens.Black, sliderBounds.X, leftRightBounds.Bottom, leftRightBounds.X, leftRightBounds.Bottom);
			graphics.DrawLine(Pens.Black, leftRightBounds.X, leftRightBounds.Bottom, leftRightBounds.X, leftRightBounds.Top);
			graphics.DrawLine(Pens.Black, leftRightBounds.Right, leftRightBounds.Bottom, leftRightBounds.Right, leftRightBounds.Top);
			graphics.DrawLine(Pens.Black, leftRightBounds.Right, leftRightBounds.Bottom, sliderBounds.Right, leftRightBounds.Bottom);
			canvas.SetSmartTextRenderingHint();
			// The current year and month are drawn after the fill, centred in their reticles.
			graphics.DrawString(this.CurrentYear.ToString(), GH_FontServer.StandardAdjusted, Brushes.Black, YearReticle, GH_TextRenderingConstants.CenterCenter);
			graphics.DrawString(MonthNames[this.CurrentMonth], GH_FontServer.StandardAdjusted, Brushes.Black, MonthReticle, GH_TextRenderingConstants.CenterCenter);
		}

		private void RenderDayGrid(GH_Canvas canvas, Graphics graphics)
		{
			// All three drag modes render the grid the same way, for the rounded year and month.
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
			List<DateBox> dayBoxes = DayGrid(year, month, gridBounds);
			canvas.SetSmartTextRenderingHint();
			string[] weekdayLetters = new string[] { "S", "M", "T", "W", "T", "F", "S" };
			// Starts at −1 so the first box gives column 0; only the first seven boxes, one per
			// weekday, get a letter.
			int column = checked(-1);
			SolidBrush letterBrush = new SolidBrush(Color.FromArgb(150, Color.Black));
			using (List<DateBox>.Enumerator enumerator = dayBoxes.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					DateBox dateBox = enumerator.Current;
					column = checked(column + 1);
					if (column >= 7)
						break;
					RectangleF bounds = dateBox.Bounds;
					// Moves the label up one cell height, into the empty row 0 that DayGrid leaves
					// above the first week.
					bounds.Y -= bounds.Height;
					graphics.DrawString(weekdayLetters[column], GH_FontServer.StandardAdjusted, letterBrush, bounds, GH_TextRenderingConstants.CenterCenter);
				}
			}
			letterBrush.Dispose();
			List<Rectangle> markedCells = new List<Rectangle>();
			using (List<DateBox>.Enumerator enumerator = dayBoxes.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					DateBox dateBox = enumerator.Current;
					DateTime date = dateBox.Date;
					// Cells outside the shown month are only given a faint hatch and no day
					// number.
					if (date.Month != month)
					{
						HatchBrush hatchBrush = new HatchBrush(HatchStyle.DarkUpwardDiagonal, Color.Transparent, Color.FromArgb(10, Color.Black));
						graphics.FillRectangle(hatchBrush, dateBox.Bounds);
						hatchBrush.Dispose();
					}
					else
					{
						date = dateBox.Date;
						int dateYear = date.Year;
						date = base.Owner.LocalDate;
						int ownerYear = date.Year;
						bool isOwnerDate;
						// Matches on year and day of year, so the time of day in LocalDate does
						// not count.
						if (dateYear == ownerYear)
						{
							date = dateBox.Date;
							int dateDayOfYear = date.DayOfYear;
							date = base.Owner.LocalDate;
							int ownerDayOfYear = date.DayOfYear;
							isOwnerDate = (dateDayOfYear == ownerDayOfYear);
						}
						else
						{
							isOwnerDate = false;
						}
						date = dateBox.Date;
						int cellYear = date.Year;
						DateTime now = DateTime.Now;
						int todayYear = now.Year;
						bool isToday;
						// Today is checked against the local clock the same way.
						if (cellYear == todayYear)
						{
							date = dateBox.Date;
							int cellDayOfYear = date.DayOfYear;
							now = DateTime.Now;
							int todayDayOfYear = now.DayOfYear;
							isToday = (cellDayOfYear == todayDayOfYear);
						}
						else
						{
							isToday = false;
						}
						// The owner's date gets a blue gradient and white text. Today gets a light
						// grey fill and a shadow. Both are queued in markedCells so their outlines
						// can be drawn after the grid lines.
						if (isOwnerDate)
						{
							markedCells.Add(GH_Convert.ToRectangle(dateBox.Bounds));
							Color darkBlue = Color.FromArgb(45, 75, 135);
							Color lightBlue = Color.FromArgb(80, 145, 205);
							LinearGradientBrush linearGradientBrush = new LinearGradientBrush(dateBox.Bounds, lightBlue, darkBlue, LinearGradientMode.Vertical);
							graphics.FillRectangle(linearGradientBrush, dateBox.Bounds);
							linearGradientBrush.Dispose();
						}
						else if (isToday)
						{
							markedCells.Add(GH_Convert.ToRectangle(dateBox.Bounds));
							SolidBrush todayBrush = new SolidBrush(Color.FromArgb(20, Color.Black));
							graphics.FillRectangle(todayBrush, dateBox.Bounds);
							todayBrush.Dispose();
						}
						if (isToday)
						{
							GH_GraphicsUtil.ShadowRectangle(graphics, GH_Convert.ToRectangle(dateBox.Bounds), 6, 50);
						}
						if (isOwnerDate)
						{
							date = dateBox.Date;
							graphics.DrawString(date.Day.ToString(), GH_FontServer.StandardAdjusted, Brushes.White, dateBox.Bounds, GH_TextRenderingConstants.CenterCenter);
						}
						else
						{
							date = dateBox.Date;
							graphics.DrawString(date.Day.ToString(), GH_FontServer.StandardAdjusted, Brushes.Black, dateBox.Bounds, GH_TextRenderingConstants.CenterCenter);
						}
					}
				}
			}
			if (dayBoxes != null)
			{
				List<float> columnEdges = new List<float>(8);
				List<float> rowEdges = new List<float>(7);
				// The eight column edges are the left sides of the first week's boxes plus the
				// right side of the seventh. The seven row edges are the tops of boxes 0, 7 … 35
				// plus the bottom of box 35.
				columnEdges.Add(dayBoxes[0].Bounds.X);
				columnEdges.Add(dayBoxes[1].Bounds.X);
				columnEdges.Add(dayBoxes[2].Bounds.X);
				columnEdges.Add(dayBoxes[3].Bounds.X);
				columnEdges.Add(dayBoxes[4].Bounds.X);
				columnEdges.Add(dayBoxes[5].Bounds.X);
				columnEdges.Add(dayBoxes[6].Bounds.X);
				columnEdges.Add(dayBoxes[6].Bounds.Right);
				rowEdges.Add(dayBoxes[0].Bounds.Y);
				rowEdges.Add(dayBoxes[7].Bounds.Y);
				rowEdges.Add(dayBoxes[14].Bounds.Y);
				rowEdges.Add(dayBoxes[21].Bounds.Y);
				rowEdges.Add(dayBoxes[28].Bounds.Y);
				rowEdges.Add(dayBoxes[35].Bounds.Y);
				rowEdges.Add(dayBoxes[35].Bounds.Bottom);
				Pen gridPen = new Pen(Color.FromArgb(30, Color.Black));
				Pen bevelPen = new Pen(Color.FromArgb(40, Color.White));
				for (int i = 0; i <= rowEdges.Count - 2; i++)
				{
					graphics.DrawLine(bevelPen, columnEdges[0], rowEdges[i] + 1f, columnEdges[7], rowEdges[i] + 1f);
				}
				for (int i = 0; i <= columnEdges.Count - 2; i++)
				{
					graphics.DrawLine(bevelPen, columnEdges[i] + 1f, rowEdges[0], columnEdges[i] + 1f, rowEdges[6]);
				}
				foreach (float rowY in rowEdges)
				{
					graphics.DrawLine(gridPen, columnEdges[0], rowY, columnEdges[7], rowY);
				}
				foreach (float columnX in columnEdges)
				{
					graphics.DrawLine(gridPen, columnX, rowEdges[0], columnX, rowEdges[6]);
				}
				gridPen.Dispose();
				bevelPen.Dispose();
			}
			// Outlines go last so the grid lines do not cross them; the wide translucent pen adds
			// a halo under the 1 px black outline.
			if (markedCells.Count > 0)
			{
				Pen haloPen = new Pen(Color.FromArgb(30, Color.Black), 3f);
				Pen outlinePen = new Pen(Color.Black, 1f);
				using (List<Rectangle>.Enumerator enumerator = markedCells.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Rectangle rectangle = enumerator.Current;
						graphics.DrawRectangle(haloPen, rectangle);
						graphics.DrawRectangle(outlinePen, rectangle);
					}
				}
				haloPen.Dispose();
				outlinePen.Dispose();
			}
		}

		/// <summary>
		/// Only the display position is stored, and it may be fractional. The owner's date is not
		/// written here.
		/// </summary>
		public override bool Write(GH_IWriter writer)
		{
			writer.SetDecimal("DisplayYear", this.YearParameter);
			writer.SetDecimal("DisplayMonth", this.MonthParameter);
			return base.Write(writer);
		}

		public override bool Read(GH_IReader reader)
		{
			// Stored values pass through the clamping setters, so out-of-range data comes back
			// inside 1..6000 and 1..12.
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

		/// <summary>
		/// Pixel width of one year or month step. YearFrame and MonthFrame use it for spacing, and
		/// the drag handler uses it to turn pixels into steps.
		/// </summary>
		private const int ReticleWidth = 40;

		private const int ReticleHeight = 24;

		/// <summary>
		/// None between drags; RespondToMouseDown sets it to Year or Month, and RespondToMouseUp
		/// resets it when it starts the snap animation.
		/// </summary>
		private CalendarObjectAttributes.DragMode m_dragMode;

		private decimal m_dragYear0;
		private decimal m_dragMonth0;
		private PointF m_dragPoint0;
		private PointF m_dragPoint1;
		/// <summary>
		/// Non-null only while a snap animation runs; Render clears it once the animation phase is
		/// Stopped.
		/// </summary>
		private GH_Animator<decimal> m_yearAnimator;
		private GH_Animator<decimal> m_monthAnimator;

		private enum DragMode
		{
			None,

			Year,

			Month
		}

		/// <summary>
		/// Pairs a screen rectangle with a date so one list can drive both drawing and hit-testing.
		/// </summary>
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

			/// <summary>
			/// Orders boxes by date only and ignores bounds.
			/// </summary>
			public int CompareTo(CalendarObjectAttributes.DateBox other)
			{
				return this.Date.CompareTo(other.Date);
			}
		}
	}
}
