/*
 * Modal dialog for editing the menus of one RUI file. Edit shows it over the given window, or
 * Rhino's main window when none is given, then returns the dialog result and disposes the form.
 * The file is loaded into the editor panel on load.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Toolbars.MenuEditor
{
  partial class MenuEditorFormEx : Form
  {
    protected Rhino.UI.InitializeFormOrUserControlComponent m_InitializeFormOrUserControlComponent = new Rhino.UI.InitializeFormOrUserControlComponent();
    #region static

    public static System.Windows.Forms.DialogResult Edit(System.Windows.Forms.IWin32Window parent, RuiFile file)
    {
      if (null == parent)
        parent = RhinoWindows.RhinoWinApp.MainWindow;

      MenuEditorFormEx form = new MenuEditorFormEx(file);

      form.ShowDialog(parent);
      System.Windows.Forms.DialogResult dr = form.DialogResult;
      form.Dispose();
      return dr;
    }

    #endregion

    #region private

    protected RuiFile m_RuiFile;

    private MenuEditorFormEx()
    {
      InitializeComponent();
    }
    #endregion

    #region public
    public MenuEditorFormEx(RuiFile ruiFile)
    {
      m_RuiFile = ruiFile;
      InitializeComponent();

      panelMenuEditor.Width = ClientRectangle.Width;

      m_InitializeFormOrUserControlComponent.AttachToForm(this, ToolbarsPlugIn.ThePlugIn);
      if (components == null)
        components = new System.ComponentModel.Container();
    }

    #endregion

    #region protected overrides
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      if (!DesignMode)
      {
        panelMenuEditor.LoadRuiFile(RuiFile);
      }
    }

    /// <summary>
    /// Closing with OK first asks the panel to apply its changes, and a failure cancels the close
    /// so the dialog stays open. Cancel closes without applying anything.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
      base.OnClosing(e);
      if (DialogResult == System.Windows.Forms.DialogResult.OK)
      {
        e.Cancel = !(panelMenuEditor.ApplyChanges());
      }

    }

    #endregion

    #region public properties

    public RuiFile RuiFile
    {
      get { return m_RuiFile; }
    }

    #endregion


    #region IDisposable Members

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion
  }
}
