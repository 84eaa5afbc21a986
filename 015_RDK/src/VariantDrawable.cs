/*
 * Draws and edits one VariantProperty of an ObjectManagerItem inside a grid cell, looking the
 * property up by index each time and doing nothing when the item, property or value is missing. A
 * Boolean shows the property's icon centred in the cell. A Color4f shows a swatch, a circle for
 * the Color UI hint and a square otherwise. An Integer shows as text. Releasing the mouse edits
 * the value: Booleans toggle, Color4f opens a color dialog or re-sets itself, and Integers open a
 * PropertyEditorForm over the cell. Edits call SetValue with notify true, so they travel up
 * through the item's change event.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using RDK.Utilities;
using Rhino.Display;
using Rhino.Render;
using Rhino.UI;


namespace RDK
{
  namespace Panels
  {
    class VariantDrawable : Drawable
    {
      PropertyEditorForm m_property_editor_form;
      ObjectManagerItem m_item;
      /// <summary>
      /// Item keys start at 0, so -1 finds no property until an index is assigned.
      /// </summary>
      int m_property_index = -1;

      public VariantDrawable(ObjectManagerItem item, int property_index)
      {
        m_item = item;
        m_property_index = property_index;
        Size = CalculateCellSize();
      }

      public int PropertyIndex
      {
        get { return m_property_index; }
        set { m_property_index = value; }
      }

      public ObjectManagerItem Item
      {
        get { return m_item; }
        set{ m_item = value; }
      }

      /// <summary>
      /// Starts from the current Size and widens only Integer cells, to the measured width of
      /// "100.0" in the default font; other types keep their size. It is called only from the
      /// constructor, so rebinding through Item or PropertyIndex does not resize the cell.
      /// </summary>
      private Size CalculateCellSize()
      {
        Size ret = Size;
        if (m_item == null)
          return ret;
        VariantProperty var_prop = m_item.VariantPropertyAtIndex(m_property_index);
        if (var_prop == null)
          return ret;
        Variant value = var_prop.GetValue();
        if (value == null)
          return ret;

        Variant.VariantTypes t = value.Type;
        if (Variant.VariantTypes.Integer == t)
        {
          Font font2 = SystemFonts.Default();
          SizeF size_f = RdkUtilities.MeasureString("100.0", font2);
          ret = new Size((int)size_f.Width, ret.Height);
        }

        return ret;
      }

      protected override void OnPaint(PaintEventArgs e)
      {
        base.OnPaint(e);

        if (m_item == null)
          return;

        // Painting is skipped when the client area has no width or height.
        RectangleF r = new RectangleF(ClientSize);
        if (r.Width <= 0 || r.Height <= 0)
          return;

        VariantProperty var_prop = m_item.VariantPropertyAtIndex(m_property_index);
        if (var_prop == null)
          return;

        Variant value = var_prop.GetValue();
        if (value == null)
          return;

        Image image = var_prop.Image;

        // Line thickness follows the main window's logical pixel size and falls back to 1 when
        // there is no main window.
        float line_thickness = RhinoEtoApp.MainWindow?.LogicalPixelSize ?? 1.0f;

        var t = value.Type;
        if (Variant.VariantTypes.Boolean == t)
        {
          if (image == null)
            return;

          // Centres the icon on each axis unless the icon is at least as large as the cell, in
          // which case it is pinned to 0. A 16-pixel icon in a 40-wide cell gives xx = (40 - 16) /
          // 2 = 12.
          float xx = 0;
          if (image.Width < r.Width)
            xx = (r.Width - image.Width) / 2.0f;

          float yy = 0;
          if (image.Height < r.Height)
            yy = (r.Height - image.Height) / 2.0f;

          PointF p = new PointF(xx, yy);
          e.Graphics.DrawImage(image, p);
        }
        else if (Variant.VariantTypes.Color4f == t)
        {
          Color4f c = value.ToColor4f();
          RectangleF r0 = new RectangleF(ClientSize);
          // The swatch is a square with sides equal to the cell height, centred in the cell and
          // then shrunk inward by twice the line thickness.
          RectangleF r1 = RectangleF.FromCenter(r0.Center, new SizeF(r0.Height, r0.Height));
          float inflate = 2 * line_thickness;
          r1.Inflate(-inflate, -inflate);


          if (PropertyInfo.UiHints.Color == var_prop.UiHint)
          {
            var p = new Pen(Colors.Black, 0.5f);
            e.Graphics.FillEllipse(new Color((float)c.R, (float)c.G, (float)c.B, (float)c.A), r1);
            e.Graphics.DrawEllipse(p, r1);
          }
          else
          {
            e.Graphics.FillRectangle(new Color((float)c.R, (float)c.G, (float)c.B, (float)c.A), r1);
          }
        }
        else if (Variant.VariantTypes.Integer == t)
        {
          Font font2 = SystemFonts.Default();
          SizeF size_f = e.Graphics.MeasureString(font2, "100.0");
          SolidBrush brush2 = new SolidBrush(Colors.Black);

          string text = value.ToInt32(null).ToString();

          // The text box is never narrower than "100.0" measured in the default font, even when
          // the cell is narrower.
          float w = r.Width;
          if (size_f.Width > w)
            w = size_f.Width;

          RectangleF r0 = new RectangleF(new SizeF(w, r.Height));
          e.Graphics.DrawText(font2, brush2, r0, text, FormattedTextWrapMode.Word, FormattedTextAlignment.Left, FormattedTextTrimming.WordEllipsis);
        }
      }

      /// <summary>
      /// A release of any mouse button starts an edit, and the result of Edit is ignored.
      /// </summary>
      protected override void OnMouseUp(MouseEventArgs e)
      {
        base.OnMouseUp(e);
        Edit();
      }

      /// <summary>
      /// Returns false and changes nothing when there is no item, no property at the index, a
      /// disabled property, a null value or an unsupported type. Otherwise it returns true, even if
      /// a dialog opened here is later cancelled.
      /// </summary>
      public bool Edit()
      {
        if (m_item == null)
          return false;

        VariantProperty var_prop = m_item.VariantPropertyAtIndex(m_property_index);
        if (var_prop == null)
          return false;

        if (var_prop.Disabled)
          return false;

        Variant value = var_prop.GetValue();
        if (value == null)
          return false;

        var vt = value.Type;
        if (Variant.VariantTypes.Boolean == vt)
        {
          // Toggles by storing a new Variant with the opposite value and notifying listeners.
          Variant val = value.ToBoolean(null) ? new Variant(false) : new Variant(true);
          var_prop.SetValue(val, true);
        }
        else if (Variant.VariantTypes.Color4f == vt)
        {
          // Only properties without a UI hint get the color dialog here.
          if (var_prop.UiHint == PropertyInfo.UiHints.None)
          {
            var application = Application.Instance;
            // AsyncInvoke opens the dialog after the mouse event returns, so Edit has already
            // returned true before the user picks a color.
            application.AsyncInvoke(() => ShowColorDialog(var_prop));
          }
          else
          {
            var_prop.SetValue(value, true); // hack to notify of color property changes
          }
        }
        else if (Variant.VariantTypes.Integer == vt)
        {
          ShowPropertyEditorForm(var_prop);
        }
        else
          return false;

        return true;
      }

      /// <summary>
      /// Each call creates a new form and replaces the reference to any earlier one. The form is 4
      /// larger than the cell on each axis, so a 60x20 cell gives 64x24, and it is placed at the
      /// cell's top-left corner on screen.
      /// </summary>
      private void ShowPropertyEditorForm(VariantProperty var_prop)
      {
        m_property_editor_form = new PropertyEditorForm(var_prop);

        var s = Size;
        m_property_editor_form.Height = s.Height + 4;
        m_property_editor_form.Width = s.Width + 4;

        var tmp = PointToScreen(new PointF(0, 0));
        m_property_editor_form.Location = new Point(tmp);
        m_property_editor_form.Show();
        m_property_editor_form.Focus();
      }

      /// <summary>
      /// Checks the type again because it runs later through AsyncInvoke. A cancelled dialog
      /// returns false and leaves the value unchanged. The color round-trips through System.Drawing
      /// ARGB bytes, and the chosen color is stored with notification.
      /// </summary>
      private bool ShowColorDialog(VariantProperty var_prop)
      {
        if (Variant.VariantTypes.Color4f == var_prop.GetValue().Type)
        {
          int a, r, g, b;
          System.Drawing.Color cc = var_prop.GetValue().ToSystemColor();
          a = cc.A;
          r = cc.R;
          g = cc.G;
          b = cc.B;

          ColorDialog cd = new ColorDialog();
          cd.Color = Color.FromArgb(a, r, g, b);
          cd.AllowAlpha = true;
          var dr = cd.ShowDialog(this);
          if (DialogResult.Ok != dr)
            return false;

          System.Drawing.Color new_color = RdkUtilities.ConvertToSystemColor(cd.Color, false);
          var_prop.SetValue(new Variant(new_color), true);

          return true;
        }
        return false;
      }
    }

  }
}
