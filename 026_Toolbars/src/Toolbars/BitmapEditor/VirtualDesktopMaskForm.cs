/*
 * Covers the whole virtual desktop with an almost invisible overlay that takes mouse and key input
 * for picking screen pixels. Each mouse or key event calls Track, which moves the tracking frame
 * to the cursor. Once SetGrabSize has created the bitmaps, Track also copies the screen pixels
 * under the cursor into GrabBitmap and paints them enlarged into a drag image form placed beside
 * the cursor. SetGrabSize must run before Load for the magnified view to show when the form loads.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Toolbars.BitmapEditor
{
  partial class VirtualDesktopMaskForm : Form
  {
    ScreenGrabTrackingForm TrackingForm;
    ToolBarControlDragItemImage DragImageForm;

    /// <summary>
    /// Each captured pixel becomes a 15x15 block, so a 16x16 grab gives a 240x240 magnified image.
    /// </summary>
    const int ZoomScale = 15;

    public VirtualDesktopMaskForm()
    {
      InitializeComponent();

      // Red at 0.01 opacity replaces the transparency-key colour, so the surface is barely visible
      // but is not see-through to input.
      BackColor = Color.Red;
      this.Opacity = 0.01;

      // Cover virtual desktop
      CheckSize();

      TrackingForm = new ScreenGrabTrackingForm();
    }
    public Bitmap GrabBitmap
    {
      get;
      private set;
    }
    /// <summary>
    /// Only the first call allocates the bitmaps; later calls only resize the frame, so the
    /// captured size is fixed after the first call.
    /// </summary>
    public void SetGrabSize(Size size)
    {
      if (DragImageForm == null)
      {
        var bmp = new Bitmap(size.Width * ZoomScale, size.Height * ZoomScale, PixelFormat.Format32bppArgb);
        using (var g = Graphics.FromImage(bmp))
        {
          g.Clear(Color.Transparent);
        }
        DragImageForm = new ToolBarControlDragItemImage(bmp);

        GrabBitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
      }

      // Size guide
      size.Width  += 2;
      // The two extra pixels put the frame's one-pixel border just outside the capture, for
      // example a 16x16 grab gets an 18x18 frame.
      size.Height += 2;
      TrackingForm.DragSize = size;
    }
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      var pt = Cursor.Position;

      TrackingForm.Location = pt;
      TrackingForm.Show(this);

      if (DragImageForm != null)
      {
        // Places the magnified view 2 pixels to the right of and below the frame.
        pt.Offset(TrackingForm.DragSize.Width + 2, TrackingForm.Height + 2);

        DragImageForm.Location = pt;
        DragImageForm.Show(this);
        DragImageForm.Opacity = 100;
      }
    }
    public void Track(Point location)
    {
      try
      {
        // Event locations are client coordinates of this desktop-sized form, so they are converted
        // to screen coordinates before capturing.
        var gbl = PointToScreen(location);

        var tl = gbl;
        // Moves the frame up and left by 1 pixel so its border surrounds the capture that starts
        // at gbl.
        tl.Offset(-1, -1);

        TrackingForm.Location = tl;

        if (DragImageForm?.BackgroundImage != null)
        {
          using (var g = Graphics.FromImage(GrabBitmap))
          {
            g.CopyFromScreen(gbl, Point.Empty, GrabBitmap.Size);
          }

          using (var g = Graphics.FromImage(DragImageForm.BackgroundImage))
          {
            // Paints one solid block per captured pixel; a 16x16 grab is 256 fills.
            for (int y = 0; y < GrabBitmap.Height; y++)
            {
              for (int x = 0; x < GrabBitmap.Width; x++)
              {
                using (var brush = new SolidBrush(GrabBitmap.GetPixel(x, y)))
                {
                  g.FillRectangle(brush, x * ZoomScale, y * ZoomScale, ZoomScale, ZoomScale);
                }
              }
            }
            // Draws grid lines at each block boundary and then an outer border.
            for (int y = 0; y < GrabBitmap.Height; y++)
            {
              for (int x = 0; x < GrabBitmap.Width; x++)
              {
                g.DrawLine(Pens.Black, 0, y * ZoomScale, DragImageForm.BackgroundImage.Width, y * ZoomScale);
                g.DrawLine(Pens.Black, x * ZoomScale, 0, x * ZoomScale, DragImageForm.BackgroundImage.Height);
              }
            }
            g.DrawRectangle(Pens.Black, 0, 0, DragImageForm.BackgroundImage.Width - 1, DragImageForm.BackgroundImage.Height - 1);
          }

          // The offset puts the view 3 pixels past the frame, whose DragSize already includes the
          // 2 extra pixels.
          var delta = new Point(TrackingForm.DragSize.Width + 3, TrackingForm.DragSize.Height + 3);

          var screen = Screen.FromPoint(gbl);
          TrackingForm.Visible = DragImageForm.Visible = screen.Bounds.Contains(gbl);

          // Moves the view to the left or above when it would run past the screen edge. For
          // example, with a right edge of 1920, tl.X 1800, delta 21 and width 240, the sum is
          // 2061, so delta.X becomes -242.
          if (tl.X + delta.X + DragImageForm.Width > screen.Bounds.Right)
            delta.X = -(DragImageForm.Width + 2);

          if (tl.Y + delta.Y + DragImageForm.Height > screen.Bounds.Bottom)
            delta.Y = -(DragImageForm.Height + 2);

          tl.Offset(delta);

          DragImageForm.Location = tl;

          if (DragImageForm.Visible)
            DragImageForm.Refresh();
        }
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      Track(e.Location);
    }
    protected override void OnMouseDown(MouseEventArgs e)
    {
      // Tracks before base so that handlers reading GrabBitmap on a click get the pixels at the
      // click point.
      Track(e.Location);
      base.OnMouseDown(e);
    }
    protected override void OnKeyDown(KeyEventArgs e)
    {
      // Key events carry no position, so the current cursor position is converted to client
      // coordinates.
      var location = PointToClient(Cursor.Position);
      Track(location);
      base.OnKeyDown(e);
    }
    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      if (Visible)
        CheckSize();
    }
    /// <summary>
    /// The virtual screen spans all monitors and can start at negative coordinates.
    /// </summary>
    protected void CheckSize()
    {
      Location = SystemInformation.VirtualScreen.Location;
      Size = SystemInformation.VirtualScreen.Size;
    }
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();

        if (TrackingForm != null)
        {
          TrackingForm.Dispose();
          TrackingForm = null;
        }
        if (DragImageForm != null)
        {
          DragImageForm.Dispose();
          DragImageForm = null;
        }
        if (GrabBitmap != null)
        {
          GrabBitmap.Dispose();
          GrabBitmap = null;
        }
      }
      base.Dispose(disposing);
    }
  }
}
