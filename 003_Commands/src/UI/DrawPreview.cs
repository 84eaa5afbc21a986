/*
 * Draws a print preview: a white sheet with the paper's aspect ratio and a drop shadow, centred on
 * a dark background, with an optional captured image fitted inside it. Most property setters store
 * the value and call Invalidate, so OnPaint redraws from the current state. GetPaperSize picks the
 * sheet size from the custom size or the paper size, units and orientation. ScaleImage does the
 * aspect-preserving fit for both the sheet and the image.
 */
using System;
using Eto.Forms;
using Eto.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
namespace Commands.UI
{
	class DrawPreview : Drawable
	{
		SizeF m_paper_size;
		Image m_image;
		ViewCaptureSettings m_vcs;

		bool m_portrait_orientation;
		SizeF m_custom_paper_size;
		bool m_use_custom_paper_size;
		int m_file_name_location;

		public int FileNameLocation
		{
			get => m_file_name_location;
			set
			{
				m_file_name_location = value;
				Invalidate();
			}
		}

		public bool PortraitOrientation
		{
			get => m_portrait_orientation;
			set
			{
				m_portrait_orientation = value;
				Invalidate();
			}
		}

		public SizeF CustomPaperSize
		{
			get => m_custom_paper_size;
			set
			{
				m_custom_paper_size = value;
				Invalidate();
			}
		}

		public bool UseCustomPaperSize
		{
			get => m_use_custom_paper_size;
			set
			{
				m_use_custom_paper_size = value;
				Invalidate();
			}
		}

		public ViewCaptureSettings Vcs
		{
			get => m_vcs;
			set
			{
				m_vcs = value;
				// A null value is still stored, but it does not trigger a repaint.
				if (m_vcs == null) return;

				Invalidate();
			}
		}

		/// <summary>
		/// Unlike the other setters, PaperUnits and DocumentSerialNumber do not call Invalidate, so
		/// changing them alone does not redraw the preview.
		/// </summary>
		public UnitSystem PaperUnits { get; set; }

		public SizeF PaperSize
		{
			get => m_paper_size;
			set
			{
				m_paper_size = value;
				Invalidate();
			}
		}

		public Image Image
		{
			get => m_image;
			set
			{
				m_image = value;
				Invalidate();
			}
		}

		public uint DocumentSerialNumber { get; set; }

		protected override void OnPaint(PaintEventArgs e)
		{
			var size = Size;
			var rect = new Rectangle(size);
			// Skip painting while the control has no area.
			if (rect.Width <= 0 || rect.Height <= 0)
			{
				return;
			}

			var paper_size = GetPaperSize();
			// Leaves a 1.5% margin, e.g. 400 px tall gives h = 394.
			double h = Height - Height * 0.015;
			double w = Width - Width * 0.015;

			var pt = new Point(Width / 2, Height / 2);
			base.OnPaint(e);

			// The float paper size is truncated to whole units before fitting, e.g. a 297x210
			// sheet in a 394x394 area fits to 394x278.
			var bounding_box_size = ScaleImage((Size)paper_size, new Size((int)w, (int)h));
			var sheetOrigin = new PointF(pt.X - bounding_box_size.Width / 2, pt.Y - bounding_box_size.Height / 2); // upper left of printing box

			e.Graphics.FillRectangle(Color.FromArgb(75, 75, 75, 255), new RectangleF(rect));
			// The shadow is drawn first, 4 px right and down, so the white sheet drawn next covers
			// all of it except a strip on the right and bottom.
			var offset = new PointF(pt.X - bounding_box_size.Width / 2 + 4, pt.Y - bounding_box_size.Height / 2 + 4);
			e.Graphics.FillRectangle(Color.FromArgb(128, 128, 128, 255), new RectangleF(offset, bounding_box_size));
			e.Graphics.FillRectangle(Color.FromArgb(255, 255, 255, 255), new RectangleF(sheetOrigin, bounding_box_size));

			// Without an image, the preview is just the blank sheet.
			if (Image == null) return;

			var image_size = Image.Size;
			var image_owner_size = new Size(bounding_box_size.Width, bounding_box_size.Height);
			var image_size_scaled = ScaleImage(image_size, image_owner_size);

			float x1 = ((pt.X) - image_size_scaled.Width / 2f);
			float y1 = ((pt.Y) - image_size_scaled.Height / 2f);
			var p = new PointF(x1, y1);
			// The image is drawn 1% smaller than its fitted size.
			var paper_size_scaled = new SizeF(
				(image_size_scaled.Width - (float)(image_size_scaled.Width * 0.01)),
				(image_size_scaled.Height - (float)(image_size_scaled.Height * 0.01)));

			var img_rect = new RectangleF(p, paper_size_scaled);
			e.Graphics.DrawImage(Image, img_rect);
		}

		SizeF GetPaperSize()
		{
			var size = new SizeF(PaperSize.Width, PaperSize.Height);
			if (UseCustomPaperSize)
			{
				size = CustomPaperSize;
			}

			// Converts inch paper sizes to millimetres, but only when a width has been set.
			if (!UseCustomPaperSize && PaperUnits == UnitSystem.Inches)
			{
				if (PaperSize.Width > 0)
				{
					size.Height = (float)(PaperSize.Height * 25.4);
					size.Width = (float)(PaperSize.Width * 25.4);
				}
			}

			if (UseCustomPaperSize)
			{
				return size;
			}

			if (PortraitOrientation)
			{
				return size;
			}

			// In landscape, width and height are swapped, e.g. 8.5x11 inches gives 279.4 wide by
			// 215.9 high.
			size.Height = PaperSize.Width;
			size.Width = PaperSize.Height;

			if (PaperUnits != UnitSystem.Inches)
			{
				return size;
			}

			size.Height = (float)(PaperSize.Width * 25.4);
			size.Width = (float)(PaperSize.Height * 25.4);
			return size;
		}

		static Size ScaleImage(Size image, Size boundingBox)
		{
			double ratioX = 0;
			double ratioY = 0;
			// A zero dimension leaves its ratio at 0, so Math.Min yields 0 and the result
			// collapses to 0x0.
			if (image.Width != 0)
			{
				ratioX = (double)boundingBox.Width / image.Width;
			}
			if (image.Height != 0)
			{
				ratioY = (double)boundingBox.Height / image.Height;
			}
			// Using the smaller ratio keeps the aspect ratio, e.g. 200x100 into 100x100 gives
			// ratio 0.5 and 100x50.
			double ratio = Math.Min(ratioX, ratioY);

			return new Size((int)(image.Width * ratio), (int)(image.Height * ratio));
		}
	}
}
