/*
 * Wraps an ImageView in a panel and keeps the image square by sizing it to the panel's width each
 * time the panel resizes.
 */
using System;
using Eto.Forms;
using Eto.Drawing;

namespace RDK.Controls.BreadCrumb
{
  class BreadCrumbIcon : Panel
  {
    ImageView m_icon;
    public Image Image
    {
      get { return m_icon.Image; }
      set { m_icon.Image = value; }
    }

    public BreadCrumbIcon()
    {
      // Create the image.
      m_icon = new ImageView();

      // Now create a layout to take up space so the image is always square.
      StackLayoutItem icon_layout = new StackLayoutItem
      {
        Control = m_icon,
        Expand = false
      };

      StackLayout layout = new StackLayout
      {
        Orientation = Orientation.Horizontal,
        VerticalContentAlignment = VerticalAlignment.Top,
        Items = { icon_layout },
      };

      Content = layout;
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);

      // A zero width is skipped so the image is never shrunk to nothing, and the size is set only
      // when it differs: a 24-wide panel gives a 24x24 image.
      if (Width > 0)
        if(m_icon.Width != Width)
          m_icon.Size = new Size(Width, Width);
    }
  }
}
