/*
 * Lets the user choose whether dropped files are opened, imported, inserted or attached, keeps the
 * pick in m_choice and exposes it through Choice after the dialog closes. The constructor turns a
 * preselected Attach into Open, builds and lays out the controls, and checks the matching radio
 * button before any handler is attached. Handlers are hooked on LoadComplete and removed on UnLoad
 * under the m_hook guard. Each radio handler unhooks, clears the other three buttons, records its
 * choice and rehooks.
 */
using System;
using System.ComponentModel;

using Eto.Drawing;
using Eto.Forms;

using Rhino.UI;

namespace RDK.Panels.OpenActionsDlg
{
  /// <summary>
  /// Provides interface for choices to be made when one or more files (rhi) are dropped
  /// </summary>
  [System.Runtime.InteropServices.Guid("6c1d5345-ad57-4af3-aa28-d6072c87c77c")]
  class OpenActionsDlg : RdkDialog, IHelp
  {
    /// <summary>
    /// Values start at 0: 0 Insert, 1 Attach, 2 Open, 3 Import, matching the int cast in the
    /// constructor; any other int checks no button.
    /// </summary>
    public enum OpenActionChoice
    {
      Insert = 0,
      Attach,
      Open,
      Import,
    }

    private OpenActionChoice m_choice = OpenActionChoice.Insert;

    private bool m_hook = false;

    private RadioButton m_open_rb = null;
    private RadioButton m_import_rb = null;
    private RadioButton m_insert_rb = null;
    private Button m_help_button = null;
    private RadioButton m_attach_rb = null;

    /// <summary>
    /// Relative help topic path passed to RhinoHelp.Show when Help is clicked.
    /// </summary>
    public string HelpUrl { get { return "User_Interface/Drag_and_Drop_File.htm"; } }

    public OpenActionChoice Choice
    {
      get { return m_choice; }
    }


    /// <summary>
    /// An incoming 1 (Attach) becomes 2 (Open), so Attach never starts checked, though the user can
    /// still select it and Choice then returns Attach.
    /// </summary>
    public OpenActionsDlg(int choice)
    {
      m_choice = (OpenActionChoice)choice;

      if(m_choice == OpenActionChoice.Attach)
      {
        m_choice = OpenActionChoice.Open;
      }

      InitializeComponents();
      InitializeLayout();
      EnableDisableControls();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;

    } // end of constructor method OpenActionsDlg


    private void InitializeComponents()
    {
      WindowState = WindowState.Normal;
      Title = Rhino.UI.Localization.LocalizeString("File Options", 1064);
      MinimumSize = new Size(250, 200);
      Resizable = true;

      Result = false;

      DefaultButton = new Button { Text = Rhino.Runtime.HostUtils.RunningOnWindows ? Rhino.UI.Localization.LocalizeString("OK", 222) : Rhino.UI.Localization.LocalizeString("Apply", 223) };
      AbortButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Cancel", 224) };
      m_help_button = new Button { Text = Rhino.UI.Localization.LocalizeString("Help", 1470) };
      // Attached here rather than in RegisterControlEvents, so this handler stays in place across
      // unload and reload.
      m_help_button.Click += new EventHandler<EventArgs>((s, e) => { CallForHelp(); });
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        m_help_button.Style = "mac-help";
      }

      m_open_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("Open file", 1065) };
      m_import_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("Import file", 1066) };
      m_insert_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("Insert file", 1067) };
      m_attach_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("Attach file", 1068) };
    }

    private void CallForHelp()
    {
      Rhino.UI.RhinoHelp.Show(HelpUrl);
    }

    private void InitializeLayout()
    {
      TableLayout button_tl = new TableLayout();
      button_tl.Spacing = new Size(5, 5);
      // Windows shows a stretching spacer, then OK, Cancel and Help; every other host puts Help at
      // the far left, then the spacer, Cancel and the default button.
      if(Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        button_tl.Rows.Add(new TableRow
          (
            new TableCell(null, true),
            DefaultButton,
            AbortButton,
            m_help_button
          ));
      }
      else
      {
        button_tl.Rows.Add(new TableRow
          (
            m_help_button,
            new TableCell(null, true),
            AbortButton,
            DefaultButton
          ));
      }

      TableLayout operation_tl = new TableLayout();
      operation_tl.Spacing = new Size(5, 5);

      // Each option row ends with a null cell that soaks up spare width, and the trailing null row
      // does the same for height, keeping the four options at the top left.
      operation_tl.Rows.Add(new TableRow(
        m_open_rb,
        null /* scale */
        ));

      operation_tl.Rows.Add(new TableRow(
        m_import_rb,
        null /* scale */
        ));

      operation_tl.Rows.Add(new TableRow(
        m_insert_rb,
        null /* scale */
        ));

      operation_tl.Rows.Add(new TableRow(
        m_attach_rb,
        null /* scale */
        ));

      operation_tl.Rows.Add((TableRow)null);

      // Only the options row scales in height, so resizing grows the space above the buttons, not
      // the button row.
      var main_tl = new TableLayout
      {
        Padding = new Padding(10),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow
          {
            ScaleHeight = true,
            Cells = {operation_tl}
          },
          button_tl
        }
      };

      Content = main_tl;
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    /// <summary>
    /// m_hook makes this a no-op when already hooked, so the radio handlers can call it freely
    /// after each change.
    /// </summary>
    private void RegisterControlEvents()
    {
      if(!m_hook)
      {
        AbortButton.Click += OnCancelClick;
        DefaultButton.Click += OnOkClick;

        m_open_rb.CheckedChanged += OnOpenChanged;
        m_import_rb.CheckedChanged += OnImportChanged;
        m_insert_rb.CheckedChanged += OnInsertChanged;
        m_attach_rb.CheckedChanged += OnAttachChanged;

        m_hook = true;
      }
    }

    private void UnRegisterControlEvents()
    {
      if(m_hook)
      {
        AbortButton.Click -= OnCancelClick;
        DefaultButton.Click -= OnOkClick;

        m_open_rb.CheckedChanged -= OnOpenChanged;
        m_import_rb.CheckedChanged -= OnImportChanged;
        m_insert_rb.CheckedChanged -= OnInsertChanged;
        m_attach_rb.CheckedChanged -= OnAttachChanged;

        m_hook = false;
      }
    }

    /// <summary>
    /// Handlers are detached first because clearing the other buttons raises their CheckedChanged
    /// events, which would otherwise re-enter. A call for a button that became unchecked changes
    /// nothing, so m_choice follows the button that was checked.
    /// </summary>
    private void OnOpenChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      if(m_open_rb.Checked)
      {
        m_import_rb.Checked = false;
        m_insert_rb.Checked = false;
        m_attach_rb.Checked = false;

        m_choice = OpenActionChoice.Open;
      }

      RegisterControlEvents();
    }

    private void OnImportChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      if(m_import_rb.Checked)
      {
        m_open_rb.Checked = false;
        m_insert_rb.Checked = false;
        m_attach_rb.Checked = false;

        m_choice = OpenActionChoice.Import;
      }

      RegisterControlEvents();
    }

    private void OnInsertChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      if(m_insert_rb.Checked)
      {
        m_open_rb.Checked = false;
        m_import_rb.Checked = false;
        m_attach_rb.Checked = false;

        m_choice = OpenActionChoice.Insert;
      }

      RegisterControlEvents();
    }

    private void OnAttachChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      if(m_attach_rb.Checked)
      {
        m_open_rb.Checked = false;
        m_import_rb.Checked = false;
        m_insert_rb.Checked = false;

        m_choice = OpenActionChoice.Attach;
      }

      RegisterControlEvents();
    }

    private void OnOkClick(object sender, EventArgs e)
    {
      Close(true);
    }

    private void OnCancelClick(object sender, EventArgs e)
    {
      Close(false);
    }

    /// <summary>
    /// Only checks the button for m_choice; nothing is disabled here, and an out-of-range value
    /// checks none.
    /// </summary>
    private void EnableDisableControls()
    {
      switch(m_choice)
      {
        case OpenActionChoice.Open:
          m_open_rb.Checked = true;
          break;
        case OpenActionChoice.Import:
          m_import_rb.Checked = true;
          break;
        case OpenActionChoice.Insert:
          m_insert_rb.Checked = true;
          break;
        case OpenActionChoice.Attach:
          m_attach_rb.Checked = true;
          break;
      }
    }

    /// <summary>
    /// Returns the Guid attribute value declared on this class.
    /// </summary>
    public static Guid PanelId
    {
      get
      {
        return typeof(OpenActionsDlg).GUID;
      }
    }

    /// <summary>
    /// These overrides only forward to the base class.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
    }

    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      base.OnClosing(e);
    }
  }
}
