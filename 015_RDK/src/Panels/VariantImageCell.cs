/*
 * A drawable grid cell that shows and edits one VariantProperty according to its value type.
 * Booleans are drawn as a centered image and toggled by a primary click. Colors are drawn as an
 * image that fills the cell and are edited in a color dialog. Integers are drawn as text and
 * edited in a PropertyEditorForm placed over the cell. Edits are written back through
 * SetValueFireEvent. PropertyChanged is raised when the variant is set or when the checked state
 * changes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Eto.Drawing;
using Eto.Forms;
using RDK.Utilities;
using Rhino.Render;
using Rhino.UI;

namespace RDK.Panels
{
  internal class VariantImageCell : Drawable, INotifyPropertyChanged
  {
    private bool m_show_check_box;
    private bool? m_checked;
    /// <summary>
    /// Visible is kept only in this field. The override does not pass it on to the base control.
    /// </summary>
    private bool m_visible;
    private VariantProperty m_variant;
    private Image m_image;
    private int m_index;
    private PropertyEditorForm m_propertyEditorForm;
    private Color m_color = Colors.Red;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The index is written into VariantProperty.Index before each boolean toggle.
    /// </summary>
    public VariantImageCell(int index)
    {
      m_index = index;
      m_checked = false;
    }

    public VariantProperty VariantProperty
    {
      get { return m_variant; }
      set { m_variant = value; OnPropertyChanged(); }
    }

    public Image Image
    {
      get { return m_image; }
      set { m_image = value; }
    }

    public bool ShowCheckBox
    {
      get { return m_show_check_box; }
      set { m_show_check_box = value; }
    }

    public bool? Checked
    {
      get { return m_checked; }
      set
      {
        // Raises PropertyChanged only when the value actually changes.
        if (m_checked != value)
        {
          m_checked = value;
          OnPropertyChanged();
        }
      }
    }

    public override bool Visible
    {
      get { return m_visible; }
      set { m_visible = value; }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if (m_variant == null)
        return;
      if (e.Buttons == MouseButtons.Primary)
      {
        if (m_variant.GetValue().Type == Variant.VariantTypes.Bool)
        {
          // A true value becomes false, and any other value becomes true.
          Variant new_variant = m_variant.GetValue().ToBoolean(null) ? new Variant(false) : new Variant(true);
          VariantProperty.Index = m_index;
          VariantProperty.SetValueFireEvent(new_variant);
          e.Handled = true;
        }

        if (m_variant.GetValue().Type == Variant.VariantTypes.Color)
        {
          // AsyncInvoke opens the dialog after this mouse event has been handled, not during it.
          Application.Instance.AsyncInvoke(() => { ShowColorDialog(); });
          e.Handled = true;
        }

        if (m_variant.GetValue().Type == Variant.VariantTypes.Integer)
        {
          ShowPropertyEditorForm();
          e.Handled = true;
        }
      }
    }

    private void ShowPropertyEditorForm()
    {
      // The form is 4 pixels larger than the cell and placed 2 pixels up and to the left in screen
      // coordinates, so it covers the cell with a 2-pixel margin on every side. For example, a 40
      // by 20 cell gives a 44 by 24 form.
      m_propertyEditorForm = new PropertyEditorForm(m_variant);
      m_propertyEditorForm.Height = Height +4;
      m_propertyEditorForm.Width = Width + 4;

      var relative_position = PointToScreen(new PointF(-2,-2));
      m_propertyEditorForm.Location = new Point(relative_position);
      m_propertyEditorForm.Show();
      m_propertyEditorForm.Focus();
    }

    private void ShowColorDialog()
    {
      if (m_variant.GetValue().Type == Variant.VariantTypes.Color)
      {
        System.Drawing.Color c = m_variant.GetValue().ToSystemColor();
        // The current color is copied into Eto's type, alpha included, and alpha editing is
        // allowed.
        ColorDialog dlg = new ColorDialog
        {
          Color = global::Eto.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B),
          AllowAlpha = true
        };

        // Cancelling the dialog leaves the value unchanged.
        if (DialogResult.Ok != dlg.ShowDialog(ParentWindow))
          return;

        Eto.Drawing.Color color = dlg.Color;

        var new_color = RdkUtilities.ConvertToSystemColor(color);
        VariantProperty.SetValueFireEvent(new Variant(new_color));
      }
    }

    private void Draw(Graphics g)
    {
      if (m_variant == null)
        return;

      if (m_variant.GetValue().Type == Variant.VariantTypes.Bool)
      {
        if(Image == null)
          return;
        RectangleF rect = new RectangleF(ClientSize);

        float x = 0f;
        // Centers images smaller than the cell. For example, a 16-wide image in a 24-wide cell
        // gets x = 4, and larger images stay at 0.
        if (Image.Width < rect.Width)
          x = (rect.Width - Image.Width) / 2;

        float y = 0f;
        if(Image.Height < rect.Height)
          y = (rect.Height - Image.Height) / 2;

        var point = new PointF(x, y);

        g.DrawImage(Image, point);
      }

      if (m_variant.GetValue().Type == Variant.VariantTypes.Color)
      {
        if (Image == null)
          return;
        RectangleF rect = new RectangleF(ClientSize);
        // Color swatches are stretched to fill the whole client area.
        g.DrawImage(Image, rect);
      }

      if (m_variant.GetValue().Type == Variant.VariantTypes.Integer)
      {
        var rect = new RectangleF(ClientSize);
        int value = m_variant.GetValue().ToInt32(null);

        // The integer is drawn in black at (1, 1) in the default system font.
        g.DrawText(new Font(SystemFont.Default), Colors.Black, new PointF(1, 1), value.ToString());
      }
    }
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      Draw(e.Graphics);
    }

    private void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }
  }
}
