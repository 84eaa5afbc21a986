using Eto.Drawing;
using Eto.Forms;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino;
using RDK.Utilities;
using System;

namespace RDK.Controls
{
  /// <summary>
  /// A drawable control that can display a bitmap, as well as draw an appropriate border based on the active theme and a transparency checkerboard.
  /// </summary>  
  internal class PreviewControl : DrawableCtrl
  {
    // The bitmap version of the preview.
    public Bitmap Image = null;
    private int _width, _height;
    private const int SIZE_CHANGE_THRESHOLD = 2; // Threshold for reloading the image when the view is resized.
    private bool bDisposed = false; // To detect redundant calls.
    public Color BorderColor { get; set; } = RdkUtilities.BorderColor_MacWin();
    Eto.Drawing.RectangleF m_rect;

    // Pointer to the parent view model.
    public SubNodeCtrlViewModel ViewModel = null;

    /// <summary>
    /// Constructor.
    /// </summary>
    public PreviewControl() : base()
    {
    }

    /// <summary>
    /// Finalizer path. bDisposed turns a second Dispose into a no-op.
    /// </summary>
    ~PreviewControl()
    {
      Dispose(false);
    }

    protected override void Dispose(bool disposing)
    {
      if (!bDisposed)
      {
        bDisposed = true;

        base.Dispose(disposing);
      }
    }

    // Runs whenever the control is resized.
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      // Reloads only when a side changes by more than 2 pixels: 100 to 102 keeps the image, 100 to
      // 103 reloads. A hidden control still stores the new size but fetches nothing.
      if (Math.Abs(_width - Width) > SIZE_CHANGE_THRESHOLD || Math.Abs(_height - Height) > SIZE_CHANGE_THRESHOLD)
      {
        _width = Width;
        _height = Height;
        if (Visible)
          GetPreviewImage();
      }
    }

    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);
      // Fetches only when no image exists yet. Later resizes go through OnSizeChanged.
      if (Image == null) GetPreviewImage();
    }


    // Runs whenever the control is drawn.
    protected override void Draw(Graphics g)
    {
      // Shrunk by one pixel so the border's right and bottom edges stay inside the control.
      Size s = Size;
      s.Width -= 1;
      s.Height -= 1;
      m_rect = new Eto.Drawing.RectangleF(new PointF(0, 0), s);

      //DRAWS THE STATIC GREY BACKGROUND

      float width = m_rect.Height / 4;
      float iterations = m_rect.Width / width;
      float icount = (m_rect.Height / width) + 1;

      bool bColor = false;

      for (int j = 0; j < icount; j++)
      {
        // Each tile flips the colour before filling, so even rows begin with Snow and odd rows
        // with LightGrey, giving alternating rows.
        if ((j % 2) == 0)
          bColor = true;
        else
          bColor = false;

        for (int i = 0; i < iterations; i++)
        {
          bColor = !bColor;
          Pen pen = new Pen(Eto.Drawing.Colors.Black, 2);
          SolidBrush sb;

          if (bColor)
            sb = new SolidBrush(Eto.Drawing.Colors.LightGrey);
          else
            sb = new SolidBrush(Eto.Drawing.Colors.Snow);

          float x = m_rect.Left + 1 + (width * i);
          float y = m_rect.Top + 1 + (width * j);
          float w = width;
          float h = width;

          // Trims the last row and column to the rectangle.
          if ((y + h) > (m_rect.Height + m_rect.Top))
            h = (m_rect.Height + m_rect.Top) - y;

          if ((x + w) > m_rect.Right)
            w = m_rect.Right - x;

          g.FillRectangle(sb, x, y, w, h);
        }
      }

      if (Image != null)
        g.DrawImage(Image, 1, 0);

      //Draw a border that works in either Adaptive or Classic Skin, on mac draw a light grey else black
      g.DrawRectangle(BorderColor, m_rect); //this has to be drawn last or the background will write over it leaving an unwanted transparency line above...

    }

    public void GetPreviewImage()
    {
      if (RdkUtilities.EnableGLPreview())
      {
        GetImageViaTimer();
      }
    }

    /// <summary>
    /// Only the first content in the collection is previewed. With no view model or collection the
    /// image is cleared; null content or a zero size leaves the current image in place.
    /// </summary>
    void GetImageViaTimer()
    {
      if (ViewModel != null && ViewModel.RenderContentCollection != null)
      {
        var content = ViewModel.RenderContentCollection.ContentAt(0);

        if (content != null && Width > 0 && Height > 0)
        {
          System.Drawing.Size size = new System.Drawing.Size(Width, Height);

          System.Drawing.Bitmap image;
          content.DynamicIcon(size, out image, DynamicIconUsage.ChildSlotControl);
          ToolTip = content.DisplayName;
          this.Image = image.ToEto();
          Invalidate();
        }
      }
      else
      {
        this.Image = null;
        Invalidate();
      }
    }
  }
}
