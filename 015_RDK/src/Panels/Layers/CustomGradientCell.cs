/*
 * Draws a small color swatch in a grid cell. ColorCell creates one ColorDrawable per cell and
 * binds its Color one way to the row's LayerColorValue for the Box style or MaterialColorValue for
 * the Circle style. When that property changes, ColorCell repaints the drawable. ColorDrawable
 * raises PropertyChanged on every Color set and paints a framed square or an outlined circle,
 * centered in its area, which is 25 x 25 by default.
 */
using System;
using System.ComponentModel;
using Eto.Forms;
using Rhino.Render;
using Eto.Drawing;

namespace RDK.Panels.Layers
{
	public class ColorCell : CustomCell
	{
		private ColorDrawable m_drawable = null;
		private CellStyle m_style;
		public enum CellStyle
		{
			Box, Circle
		}

		public ColorCell(CellStyle style)
		{
			m_style = style;

		}

		protected override Control OnCreateCell(CellEventArgs args)
		{
			// The field holds only the drawable made last; ColorChanged invalidates the drawable
			// that raised the change.
			m_drawable = new ColorDrawable(m_style);
			// The style picks the source: Box shows the row's layer color, Circle its material
			// color.
			if (m_style == CellStyle.Box)
				m_drawable.BindDataContext(c => c.Color, (CustomLayerGridItem r) => r.LayerColorValue, DualBindingMode.OneWay);
			else
				m_drawable.BindDataContext(c => c.Color, (CustomLayerGridItem r) => r.MaterialColorValue, DualBindingMode.OneWay);

			m_drawable.PropertyChanged += ColorChanged;
			return m_drawable;
		}

		private void ColorChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only Color changes repaint the drawable that raised them.
			if (e.PropertyName.CompareTo("Color") == 0)
				((ColorDrawable)sender).Invalidate();
		}

		protected override void OnConfigureCell(CellEventArgs args, Control control)
		{
			base.OnConfigureCell(args, control);
		}

	}

	public class ColorDrawable : Drawable
	{
		private Color m_color;
		private ColorCell.CellStyle m_style;


		public event PropertyChangedEventHandler PropertyChanged;

		public Color Color
		{
			get
			{
				return m_color;
			}
			set
			{
				// CallerMemberName passes "Color" as the property name, and the event fires even
				// when the value is unchanged.
				m_color = value;
				OnPropertyChanged();
			}
		}

		public ColorDrawable(ColorCell.CellStyle style)
		{
			Size = new Size(25, 25);
			m_style = style;
		}

		void Draw(Graphics g, RectangleF rect)
		{
			if (m_style == ColorCell.CellStyle.Box)
			{
				Pen framePen = new Pen(Colors.Black, 1.0f);

				// The swatch side is 12 unless the shorter side of the control is smaller. For
				// example, Width 25 and Height 10 give 10, and the left edge is then (25 - 10) / 2
				// = 7.5, which centers the swatch.
				int box_size = 12;
				if (Width < Height)
				{
					if (Width < box_size)
					{
						box_size = Width;
					}
				}
				if (Height < Width)
				{
					if(Height < box_size)
					{
						box_size = Height;
					}
				}

				// Four lines draw the frame. The fill is shifted in by 1 and is 1 shorter on each
				// side, so it starts inside the frame's top-left lines.
				g.DrawLine(framePen, (Width-box_size)/2.0f, (Height - box_size) / 2.0f, (Width - box_size) / 2.0f + box_size, (Height - box_size) / 2.0f);
				g.DrawLine(framePen, (Width - box_size) / 2.0f, (Height - box_size) / 2.0f + box_size, (Width - box_size) / 2.0f + box_size, (Height - box_size) / 2.0f + box_size);
				g.DrawLine(framePen, (Width - box_size) / 2.0f, (Height - box_size) / 2.0f, (Width - box_size) / 2.0f, (Height - box_size) / 2.0f + box_size);
				g.DrawLine(framePen, (Width - box_size) / 2.0f + box_size, (Height - box_size) / 2.0f, (Width - box_size) / 2.0f + box_size, (Height - box_size) / 2.0f + box_size);
				g.FillRectangle(m_color, (Width - box_size) / 2.0f + 1.0f, (Height - box_size) / 2.0f + 1.0f, box_size-1, box_size-1);
			}
			if(m_style == ColorCell.CellStyle.Circle)
			{
				int circle_size = 12;
				if (Width < Height)
				{
					if (Width < circle_size)
					{
						circle_size = Width;
					}
				}
				if (Height < Width)
				{
					if (Height < circle_size)
					{
						circle_size = Height;
					}
				}

				// The circle is outlined first, then filled with the same 1-pixel inset as the
				// box.
				g.DrawEllipse(Colors.Black, (Width - circle_size) / 2.0f, (Height - circle_size) / 2.0f, circle_size, circle_size);
				g.FillEllipse(m_color, (Width - circle_size) / 2.0f+ 1.0f, (Height - circle_size) / 2.0f + 1.0f, circle_size - 1, circle_size - 1);
			}
		}
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			
			// A size change repaints the control because the swatch size and position depend on
			// Width and Height.
			Invalidate();
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Draw(e.Graphics, new RectangleF(Size));
		}
		private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(memberName));
		}
	}
}
