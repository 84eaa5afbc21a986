using Eto.Drawing;
using Eto.Forms;
using System;

namespace RDK.Controls
{
  public class GetColorFromScreen
  {

    private static readonly int cursor_icon_size = 24;
    private static Cursor _cursor;

    /// <summary>
    /// Shows an invisible, topmost, borderless modal window covering the display bounds so moves
    /// and clicks land here. Any key closes it, and Escape restores the previous color.
    /// </summary>
    public Color GetColor()
    {
      var window_screen = Screen.FromPoint(Mouse.Position);
      var scale = window_screen.LogicalPixelSize;

      // Size is scaled by the logical pixel size of the screen under the mouse, e.g. width 1920 at
      // scale 1.5 gives 2880.
      var captureWindow = new Dialog
      {
        WindowStyle = WindowStyle.None,
        Title = string.Empty,
        ShowInTaskbar = false,
        BackgroundColor = Colors.Transparent,  // Make the window background transparent
        Opacity = 0d,  // No opacity so anything behind can be viewed
        Topmost = true,
        Width = (int)(Screen.DisplayBounds.Size.Width * scale),
        Height = (int)(Screen.DisplayBounds.Size.Height * scale),
        Location = new Point((int)Screen.DisplayBounds.X, (int)Screen.DisplayBounds.Y),  // Match the entire screens bounds
        Cursor = WindowCursor
      };
      var color_before = Color;
      captureWindow.KeyDown += (sender, args) =>
      {
        captureWindow.Close();
        if (args.Key == Keys.Escape)
          Color = color_before;
      };
      captureWindow.MouseMove += (sender, args) => { UpdateColor(captureWindow, args); };
      captureWindow.MouseDown += (sender, args) =>
      {
        UpdateColor(captureWindow, args);
        captureWindow.Close();
      };

      captureWindow.ShowModal();

      return Color;
    }

    public event EventHandler ColorChanged;
    private Color _color = Colors.Black;

    public Color Color
    {
      get => _color;

      set
      {
        if (value == _color) return;
        _color = value;
        ColorChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Static, so the cursor is built once and shared by every instance.
    /// </summary>
    private static Cursor WindowCursor
    {
      get
      {
        if (null != _cursor)
          return _cursor;

        using var bmp = new Bitmap(Bitmap.FromResource("RDK.Resources.dropper.ico", (System.Reflection.Assembly)null), cursor_icon_size, cursor_icon_size);
        _cursor = new Cursor(bmp, PointF.Empty);
        return _cursor;
      }
    }

    private void UpdateColor(Dialog captureWindow, MouseEventArgs e)
    {
      // The offset 24 is used to place it upper right from the pointer.
      PointF screen_point = new PointF(e.Location.X + captureWindow.Location.X, e.Location.Y + captureWindow.Location.Y + cursor_icon_size);
      Screen current_screen = Screen.FromPoint(screen_point);
      // Possible bug in Eto 20190925 the captureWindow.Image contains the image on top of the current_screen.Image. 
      // so we need to capture the particular screen, at the point relative to that screen.
      using Image screen_capture = current_screen.GetImage(new RectangleF(screen_point - current_screen.Bounds.Location, new Size(1, 1)));
      // No capture leaves Color unchanged and raises no event.
      if (null == screen_capture)
        return;

      using var image = new Bitmap(screen_capture);
      Color = image.GetPixel(0, 0);
    }
  }
}
