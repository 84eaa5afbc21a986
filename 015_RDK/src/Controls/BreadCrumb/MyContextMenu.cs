/*
 * Shows the search menu drawable in a borderless, non-resizable popup form and closes the popup
 * when the user picks an item or focus leaves it. Choices from the drawable are forwarded through
 * this form's own OnContextMenuEvent before the form closes. The handler is attached on load
 * complete and removed on unload, and m_closing keeps the close path from running twice.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Runtime;
using Rhino.UI;
using System;
using System.ComponentModel;

namespace RDK.Controls.BreadCrumb
{
  using ApplicationSettings = Rhino.ApplicationSettings;
  class MyContextMenu : Form
  {
    readonly TableLayout m_layout;

    /// <summary>
    /// Set before any Close call so that OnLostFocus does not start a second close while one is
    /// under way.
    /// </summary>
    private bool m_closing;

    ContextMenuDrawable contextMenuDrawable;

    public MyContextMenu()
    {
      m_closing = false;
      WindowStyle = WindowStyle.None;
      Maximizable = false;
      Resizable = false;
      BackgroundColor = SystemColors.ControlBackground;

      if(HostUtils.RunningInDarkMode && HostUtils.RunningOnWindows)
        BackgroundColor = ApplicationSettings.AppearanceSettings.GetPaintColor(ApplicationSettings.PaintColor.ControlBackground).ToEto();

      
      contextMenuDrawable = new ContextMenuDrawable(this);

      TableLayout layout = new TableLayout();

      layout.Padding = new Padding(5, 5, 5, 5);
      layout.Rows.Add(new TableRow(new TableCell[] { contextMenuDrawable }));

      m_layout = layout;

      Content = m_layout;
    }

    public delegate void ContextMenuEventHandler(object sender, ContextMenuEvent e);

    public event ContextMenuEventHandler OnContextMenuEvent;

    #region methods

    public void Terminate()
    {
      try
      {
        m_closing = true;
        Close();
      }
      catch (Exception)
      {
      }
    }

    void RegisterControlEvents()
    {
      contextMenuDrawable.OnContextMenuEvent += new ContextMenuDrawable.ContextMenuEventHandler(SelectedItemChanged);
    }

    void UnRegisterControlEvents()
    {
      contextMenuDrawable.OnContextMenuEvent -= new ContextMenuDrawable.ContextMenuEventHandler(SelectedItemChanged);
    }

    void SelectedItemChanged(object sender, ContextMenuEvent e)
    {
      // Listeners see the choice before the menu closes.
      OnContextMenuEvent(this, e);
      Terminate();
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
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

    protected override void OnClosing(CancelEventArgs e)
    {
      m_closing = true;
      base.OnClosing(e);
    }

    protected override void OnLostFocus(EventArgs e)
    {
      // Losing focus dismisses the menu, just as a click elsewhere would.
      if (!m_closing)
      {
        m_closing = true;
        Close();
      }
    }

    #endregion methods
  }

  enum ContextMenuEventType
  {
    name,
    tags,
    notes,
    info
  }

  class ContextMenuEvent
  {
    public ContextMenuEventType Type;
    public string Key;

    public ContextMenuEvent()
    {
      // Mouse picks leave Key empty; only typed input fills it.
      Key = "";
    }
  }
}
