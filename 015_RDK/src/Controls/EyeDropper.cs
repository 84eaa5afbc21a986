/*
 * A full-screen, topmost, borderless form that works as a screen color picker. On load and on each
 * mouse move it grabs a 21x21 logical-pixel patch of the screen around the pointer, magnifies it
 * six times into a round image that becomes the mouse cursor, stores the center pixel in Color and
 * raises ColorChanged. The cursor bitmap is reused while its pixel size is unchanged, and each new
 * icon and cursor replaces the old pair, which is disposed only after the new cursor is set.
 * Closing restores the default cursor.
 */
using System;
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using Color = Eto.Drawing.Color;
using Point = Eto.Drawing.Point;

namespace RDK.Controls
{

  /// <summary>
  /// A color picker form with an eye dropper control.
  /// </summary>
  internal class EyeDropper : Form
  {
    /// <summary>
    /// Kept across moves and rebuilt only when the required pixel size changes, for example on a
    /// screen with a different scale.
    /// </summary>
    Bitmap _cursorBitmap;
    Icon _cursorIcon;
    Cursor _cursor;

    public event EventHandler<EventArgs> ColorChanged;

    protected virtual void OnColorChanged(EventArgs e)
    {
      ColorChanged?.Invoke(this, e);
    }

    protected bool IsMouseDown { get; set; }

    public Color Color { get; set; }

    public EyeDropper()
    {
      WindowState = WindowState.Maximized;
      Topmost = true;
      WindowStyle = WindowStyle.None;
      Style = "mac-popup-form-transparent";
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
    }

    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);
      this.ShowMagnifyingGlass();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      if (Platform.IsMac)
      {
        // On Mac the cursor is reset through Mouse.SetCursor, the same way ShowMagnifyingGlass
        // sets it there; elsewhere the form's Cursor is used.
        Mouse.SetCursor(Cursors.Default);
      }
      else
      {
        Cursor = Cursors.Default;
      }
      base.OnClosing(e);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      this.ShowMagnifyingGlass();
      e.Handled = true;
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
    }

    public void ShowMagnifyingGlass()
    {
      var viewerSize = new Size(21, 21);
      var mouseLocation = Mouse.Position;
      var screen = Screen.FromPoint(mouseLocation);
      if (screen == null)
        return;

      var logicalPixelSize = screen.LogicalPixelSize;
      // Capture size in screen pixels is 21 divided by the scale and rounded up: at scale 2 this
      // is ceil(10.5) = 11.
      var boundsSize = Size.Ceiling((SizeF)viewerSize / logicalPixelSize);
      // The offset is relative to the screen's origin and centers the captured patch on the
      // pointer.
      var boundsOffset = mouseLocation - screen.Bounds.Location - (SizeF)(boundsSize / 2);

      var monitorImage = screen.GetImage(new RectangleF(boundsOffset, boundsSize));
      if (monitorImage == null)
        return;

      // zoom level of image
      var zoomSize = new Size(6, 6);
      // 21x21 times 6 gives a 126x126 logical image, with its center at (63,63).
      var size = viewerSize * zoomSize;
      var center = new Point(size / 2);

      // image size to draw based on dpi
      var imageSize = Size.Ceiling(size * logicalPixelSize);

      // The bitmap is in device pixels, so at scale 2 the 126x126 view needs 252x252.
      if (_cursorBitmap == null || _cursorBitmap.Size != imageSize)
        _cursorBitmap = new Bitmap(imageSize, PixelFormat.Format32bppRgba);

      using (var g = new Graphics(_cursorBitmap))
      {
        g.Clear();
        g.PixelOffsetMode = PixelOffsetMode.Half;
        g.ScaleTransform(logicalPixelSize);

        var ellipseRect = new RectangleF(PointF.Empty, size);
        ellipseRect.Inflate(-0.5f, -0.5f);
        // ScaleTransform lets drawing use logical units, and no interpolation keeps each screen
        // pixel as a sharp 6x6 block.
        g.ImageInterpolation = ImageInterpolation.None;
        using (monitorImage)
        using (var tb = new TextureBrush(monitorImage, 1))
        {
          var matrix = Matrix.FromScale(zoomSize);
          tb.Transform = matrix;
          g.FillEllipse(tb, ellipseRect);
        }

        g.DrawEllipse(Colors.Gray, ellipseRect);
        // A gray square the size of one magnified pixel, centered in the image, marks the sampled
        // pixel.
        g.DrawRectangle(Colors.Gray, new RectangleF(center - zoomSize / 2, zoomSize));
      }

      var pixelColor = _cursorBitmap.GetPixel(_cursorBitmap.Width / 2, _cursorBitmap.Height / 2);
      // The bitmap's center lies inside that marked square. Only RGB comes from the screen; alpha
      // keeps the current Color's value.
      Color = new Color(pixelColor, Color.A);

      OnColorChanged(EventArgs.Empty);

      var old = _cursorIcon;
      var oldCursor = _cursor;

      // create cursor
      _cursorIcon = _cursorBitmap.WithSize(size);
      // The hotspot at half the size, (63,63), puts the magnifier's center under the pointer.
      _cursor = new Cursor(_cursorIcon, (PointF)(Point)size / 2);
      if (Platform.IsMac)
        Mouse.SetCursor(_cursor);
      else
        Cursor = _cursor;

      // The previous icon and cursor are disposed only after the new cursor has been set.
      old?.Dispose();
      oldCursor?.Dispose();
    }
  }
}
