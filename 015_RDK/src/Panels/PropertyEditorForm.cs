/*
 * A borderless popup that is not activated when shown and edits one integer VariantProperty in a
 * text box. Only Integer variants get a layout; for any other type Content stays null and no
 * handlers are attached. Pressing Enter with non-empty text, or calling Terminate, closes the
 * form. Losing focus writes the parsed value back when it differs, and closes the form unless a
 * close is already under way.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Render;
using System;

namespace RDK.Panels
{
  internal class PropertyEditorForm : Form
  {
    private TableLayout m_layout;
    private VariantProperty m_variant;
    private TextBox m_text_box;
    /// <summary>
    /// Set when Enter or Terminate starts the close, so OnLostFocus does not call Close a second
    /// time.
    /// </summary>
    private bool m_closing;
  
    public PropertyEditorForm(VariantProperty var)
    {
      m_variant = var;

      this.ShowInTaskbar = false;
      this.WindowState = WindowState.Normal;
      this.WindowStyle = WindowStyle.None;
      this.ShowActivated = false;

      this.Maximizable = false;
      this.Minimizable = false;
      this.Padding = new Padding(0);
      this.Resizable = false;

      if (m_variant.GetValue().Type == Rhino.Render.Variant.VariantTypes.Integer)
      {
        m_layout = CreateIntegerTypeLayout();
      }

      this.Content = m_layout;
    }

    private TableLayout CreateIntegerTypeLayout()
    {
      m_closing = false;
      m_text_box = new TextBox();
      int value = m_variant.GetValue().ToInt32(null);
      m_text_box.Text = value.ToString();
      m_text_box.Font = new Font(SystemFont.Default, 8);

      TableLayout layout;
      layout = new TableLayout
      {
        Rows = { new TableRow(m_text_box) }
      };
      return layout;
    }

    private void RegisterControlEvents()
    {
      if (m_variant.GetValue().Type == Rhino.Render.Variant.VariantTypes.Integer)
      {
        m_text_box.KeyUp += OnTextKeyUp;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (m_variant.GetValue().Type == Rhino.Render.Variant.VariantTypes.Integer)
      {
        m_text_box.KeyUp -= OnTextKeyUp;
      }
    }

    /// <summary>
    /// Focusing and selecting all text lets typing replace the value. KeyUp is attached only after
    /// load.
    /// </summary>
    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);

      if (m_text_box != null)
      {
        if (m_text_box.HasFocus == false)
          m_text_box.Focus();
        m_text_box.SelectAll();
      }

      RegisterControlEvents();
    }

    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
      UnRegisterControlEvents();
    }

    /// <summary>
    /// Ignored for non-integer variants, which have no editor.
    /// </summary>
    public void Terminate()
    {
     if (m_variant.GetValue().Type == Rhino.Render.Variant.VariantTypes.Integer)
      {
        try
        {
          m_closing = true;
          this.Close();
        }
        catch
        {
          // this can fail if the editbox was created in the same thread as this function is called.
        }
      }
    }

    private void OnTextKeyUp(object sender, KeyEventArgs e)
    {
      if (m_variant.GetValue().Type == Rhino.Render.Variant.VariantTypes.Integer && e.Key == Keys.Enter)
      {
        if (m_text_box.Text.Length > 0)
        {
          m_closing = true;
          this.Close();
        }
      }
    }

    protected override void OnLostFocus(EventArgs e)
    {
      if (m_variant.GetValue().Type == Rhino.Render.Variant.VariantTypes.Integer)
      {
        int value = 0;
        // A failed parse leaves value at 0, so text such as "abc" writes 0 unless the current
        // value is already 0.
        int.TryParse(m_text_box.Text, out value);

        if (value != m_variant.GetValue().ToInt32(null))
        {
          Rhino.Render.Variant var = new Rhino.Render.Variant(value);
          m_variant.SetValue(var, true);
        }

        if (m_closing == false)
          this.Close();
      }
    }

  }
}
