/*
 * Builds one tile for a list of images: a 64x64 thumbnail stacked above a centered label in a
 * two-row table layout. One constructor wraps an in-memory bitmap under a fixed label; the other
 * loads the image from a file path if it exists and labels it with the file name. Hovering sets
 * IsSelected and highlights the background, and leaving clears both.
 */
using Rhino.UI;
using static Eto.Forms.DynamicLayout;
using System;
using Eto.Forms;
using Eto.Drawing;
using System.IO;
using Path = System.IO.Path;
using Bitmap = System.Drawing.Bitmap;
using Rectangle = Eto.Drawing.Rectangle;

namespace CurveComponents
{
	public class ListViewControlItem : Panel
	{
    
		public ListViewControlItem(Bitmap bmp)
		{
			WindowsBitmap = bmp;
			// Keeps the original System.Drawing bitmap and shows a 64x64 Eto copy made by
			// ResizeBmp.
			Bitmap = ResizeBmp(bmp.ToEto());

			Label label = new Label
			{
				Text = "internal",
				TextAlignment = TextAlignment.Center
			};

			TableLayout layout = new TableLayout
			{
				Spacing = new Size(4, 4),
				Padding = 2
			};
			layout.Rows.Add(new TableRow(Bitmap));
			layout.Rows.Add(label);

			Content = layout;

			MouseEnter += ListViewControlItem_MouseEnter;
			MouseLeave += ListViewControlItem_MouseLeave;
		}
		public ListViewControlItem(string filepath)
		{
			FilePath = filepath;
			FileName = Path.GetFileName(FilePath);

			// When the file is missing, WindowsBitmap and Bitmap both stay null, and that null
			// Bitmap is what the first row receives.
			if(File.Exists(FilePath))
			{
				WindowsBitmap = new Bitmap(FilePath);
			}
			if (WindowsBitmap != null)
			{
				Bitmap = ResizeBmp(WindowsBitmap.ToEto());
			}

			Label label = new Label
			{
				Text = FileName,
				TextAlignment = TextAlignment.Center
			};

			TableLayout layout = new TableLayout
			{
				Spacing = new Size(4, 4),
				Padding = 2
			};
			layout.Rows.Add(new TableRow(Bitmap));
			layout.Rows.Add(label);

			Content = layout;

			MouseEnter += ListViewControlItem_MouseEnter;
			MouseLeave += ListViewControlItem_MouseLeave;
		}

		public Bitmap WindowsBitmap { get; set; }
		public Eto.Drawing.Bitmap Bitmap { get; set; }
		public string FilePath { get; set; }
		private string FileName { get; }
		public bool IsSelected { get; private set; }

		private void ListViewControlItem_MouseLeave(object sender, MouseEventArgs e)
		{
			ListViewControlItem panel = sender as ListViewControlItem;
			if (panel == null) return;
			// IsSelected follows hover only: true while the pointer is over the item, false once
			// it leaves.
			IsSelected = false;
			panel.BackgroundColor = SystemColors.WindowBackground;
		}

		private void ListViewControlItem_MouseEnter(object sender, MouseEventArgs e)
		{
			ListViewControlItem panel = sender as ListViewControlItem;
			if (panel == null) return;
			IsSelected = true;
			panel.BackgroundColor = SystemColors.Highlight;
		}

		/// <summary>
		/// Stretches the whole source into a fixed 64x64 24-bit RGB bitmap without keeping aspect
		/// ratio, so a 128x64 image is drawn at half its width and double its height.
		/// </summary>
		private static Eto.Drawing.Bitmap ResizeBmp(Eto.Drawing.Image bmp)
		{
			var sourceRect = new Rectangle(bmp.Size);
			var destImage = new Eto.Drawing.Bitmap(64, 64, PixelFormat.Format24bppRgb);

			var graphics = new Eto.Drawing.Graphics(destImage)
			{
				ImageInterpolation = ImageInterpolation.High,
				PixelOffsetMode = PixelOffsetMode.Half,
				AntiAlias = true,
			};
			graphics.DrawImage(bmp, sourceRect, new Rectangle(destImage.Size));
			// Disposing the graphics ends drawing on destImage before it is returned.
			graphics.Dispose();
			return destImage;
		}

	}
}
