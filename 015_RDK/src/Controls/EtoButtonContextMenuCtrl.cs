/*
 * Wraps a single button in a panel whose context menu opens when the button is clicked; Items
 * exposes that menu's entries for callers to fill, and the button is stretched to the panel's
 * width whenever the panel is resized.
 */
using Eto.Drawing;
using Eto.Forms;
using System;

namespace RDK.Controls
{
  class EtoButtonContextMenuCtrl : Panel
  {
    Button m_button;
    ContextMenu m_context_menu;

    public EtoButtonContextMenuCtrl ()
    {
      m_button = new Button ();
      m_button.Text = "Click";
      m_context_menu = new ContextMenu ();
      ContextMenu = m_context_menu;

      m_button.Click += OnClicked;

      var table = new StackLayout ();
      table.Items.Add (m_button);

      Content = table;
    }

    public string ButtonText
    {
      set { if (value != m_button.Text) { m_button.Text = value; } }
      get { return m_button.Text; }
    }

    public Image ButtonImage
    {
      set { if (value != m_button.Image) { m_button.Image = value; } }
      get { return m_button.Image; }
    }

    public MenuItemCollection Items
    {
      get { return m_context_menu.Items; }
    }

    protected override void OnSizeChanged (EventArgs e)
    {
      // Runs the base handler and widens the button only when the widths differ, so an unchanged
      // width does nothing.
      if (m_button.Width != Width)
      {
        base.OnSizeChanged (e);

        m_button.Width = Width;
      }
    }

    void OnClicked (object sender, EventArgs e)
    {
      ContextMenu.Show (this);
    }
  }
}
