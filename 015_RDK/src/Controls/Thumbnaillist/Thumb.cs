/*
 * Draws a bitmap scaled to the control on each paint, centred, with a 2-px highlight border when
 * Selected is set. Setting Selected does not repaint by itself; ThumbWithLabel invalidates after
 * changing it.
 */
using Eto.Drawing;
using Eto.Forms;

namespace RDK.Controls.Thumbnaillist
{
  class Thumb : Drawable
  {
    public bool Selected { get; set; }

    private Bitmap m_image;
    public Bitmap Image
    {
      get { return m_image; }
      set
      {
        if (value != m_image)
        {
          m_image = value;
        }
      }
    }

    public Thumb()
      : base()
    {
    }

    public Thumb(Bitmap image)
      : this()
    {
      m_image = image;
      Selected = false;
    }

    private Rectangle RectViewport()
    {
      return (new Rectangle(ClientSize));
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      DrawControl(e.Graphics);
    }

    private void DrawControl(Graphics g)
    {
      if(m_image == null)
      {
        return;
      }

      Icon fit_image = m_image.WithSize(new Size(Width, Height));
      int width_shift = 0;
      // Leftover space is split evenly on both sides; e.g. control width 100 and image width 80
      // give a shift of 10.
      if (fit_image.Width < Width)
      {
        width_shift = (Width - fit_image.Width)/2;
      }
      
      int height_shift = 0;
      if (fit_image.Height < Height)
      {
        height_shift = (Height - fit_image.Height) / 2;
      }
                  
      g.DrawImage(fit_image, width_shift, height_shift);

      if (Selected)
      {
        Pen pen = new Pen(SystemColors.Highlight, 2); // create pen    
        // Width - 1 and Height - 1 keep the right and bottom edges inside the control.
        g.DrawRectangle(pen, 0, 0, Width - 1, Height - 1); // draw border around thumb
      }
    }
  }
}
