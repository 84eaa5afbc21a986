/*
 * A borderless, non-activating window that shows an image with its name centred in a label beneath
 * it, sized to the width and height passed in. It keeps the name and id it was built with; setting
 * ItemName also updates the label, and setting Image replaces the shown picture. The load and
 * unload overrides call register and unregister methods that attach nothing.
 */
using Eto.Drawing;
using Eto.Forms;
using RDK;
using System;

namespace RDK.Controls.Thumbnaillist
{
  class PreviewForm : Form
  {
    private string m_item_name;
    private string m_id;
    private TableLayout m_layout;

    private Label m_text_label;
    private ImageView m_image_view;
    public Image Image
    {
      get { return this.m_image_view.Image; }
      set { this.m_image_view.Image = value; }
    }

    public string ItemName
    {
      get { return this.m_item_name; }
      // Updates both the stored name and the label text, and only when the value differs.
      set { if (value.CompareTo(m_item_name) != 0) { this.m_item_name = value; this.m_text_label.Text = value; } }
    }

    public string Id
    {
      get { return this.m_id; }
      set { if (value.CompareTo(m_id) != 0) { this.m_id = value; } }
    }

    /// <summary>
    /// Fixed height of the name label row shown below the image.
    /// </summary>
    private int m_label_height = 20;

    public PreviewForm(string item_name,string id ,Bitmap image, int width, int heigth)
    {
      this.m_id = id;
      this.m_item_name = item_name;
      this.ShowInTaskbar = false;
      this.WindowState = WindowState.Normal;
      this.WindowStyle = WindowStyle.None;
      // With ShowActivated off, the preview does not take focus from the window under it when it
      // appears.
      this.ShowActivated = false;
      this.Maximizable = false;
      this.Minimizable = false;
      this.Padding = 0;
      this.Resizable = false;

      this.m_image_view = new ImageView();
      m_image_view.Image = image;
      m_image_view.Width = width;
      m_image_view.Height = heigth;

      // The label gets the image width so the centred name lines up under the picture.
      this.m_text_label = new Label { Text = this.m_item_name, TextAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Height = this.m_label_height, Width = width }; ;

      // Zero spacing places the label directly under the image; the null row takes any extra
      // height.
      m_layout = new TableLayout()
      {
        Spacing = new Size(0, 0),
        Rows =
        {
          new TableRow(m_image_view),
          new TableRow(m_text_label),
          null
        }
      };

      this.Content = this.m_layout;
    }

    #region Even Handling


    private void RegisterControlEvents()
    {

    }

    private void UnRegisterControlEvents()
    {
    }

    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);
      RegisterControlEvents();
    }

    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
      UnRegisterControlEvents();
    }
    private void OnTextKeyUp(object sender, KeyEventArgs e)
    {
      var key = e.Key;

    }
    #endregion

  }
}
