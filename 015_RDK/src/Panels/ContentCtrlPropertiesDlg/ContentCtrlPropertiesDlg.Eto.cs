using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.Geometry;
using RDK.Controls;
using Eto.Forms;
using Eto.Drawing;
using Rhino.Render.DataSources;

namespace RDK.Panels.ContentCtrlPropertiesDlg
{
  /// <summary>
  /// This fixed guid is what PanelId returns, so it must stay unique and stable.
  /// </summary>
  [System.Runtime.InteropServices.Guid("AC305502-9D04-4DDF-8E8A-BFF91A634D1F")]
  class ContentCtrlPropertiesDlg : RdkDialog
  {
    #region Member Variables
    private Rhino.Render.Variant m_vMode;
    private Rhino.Render.Variant m_vCustom;
    private Modes m_mode;

    // These will always be false for now, but in the future, we will have
    // them, so I made the code robust to support them..
    private bool m_bShowOn;
    private bool m_bShowAmount;
    private bool m_bShowChannel;
    private List<string> m_strings;

    // UI members
    TextBox m_edit_custom_tb;
    GroupBox m_group;
    RadioButton m_custom_rb;
    RadioButton m_default_rb;
    ComboBox m_combo_box;

    private bool m_hook;
    #endregion


    #region Public Members
    /// <summary>
    /// Gets the mode. This can be one of "default", "custom".
    /// </summary>
    public Variant Mode
    {
      get
      {
        if (m_mode == Modes.Custom)
        {
          return new Variant("custom");
        }
        else if (m_mode == Modes.Default)
        {
          return new Variant("default");
        }
        else
        {
          return new Variant();
        }
      }
    }

    /// <summary>
    /// This method gets the custom string.
    /// </summary>
    public Variant CustomString
    {
      get { return m_vCustom; }
    }
    #endregion

    #region Constructor
    public ContentCtrlPropertiesDlg(
      bool bShow,
      bool bShowAmount,
      bool bShowChannel,
      Variant vOn,
      Variant vAmount,
      Variant vMode,
      Variant vCustom,
      Variant vStrings)
    {
      m_mode = Modes.None;
      m_vMode = vMode;
      m_vCustom = vCustom;
      m_bShowOn = bShow;
      m_bShowAmount = bShowAmount;
      m_bShowChannel = bShowChannel;

      // When the mode varies across the selection, m_mode stays None and neither radio button is
      // checked.
      if (!m_vMode.Varies)
      {
        // Mode is known only when both mode and custom string carry values; any mode text other
        // than "custom" counts as default.
        if (!vMode.IsNull && !vCustom.IsNull)
        {
          m_mode = Modes.Default;
          string strmode = vMode.ToString();
          if (strmode.Equals("custom"))
          {
            m_mode = Modes.Custom;
          }
        }
        else
        {
          // A missing mode or custom value marks mode null, which disables the custom radio
          // button.
          m_vMode.IsNull = true;

          if (!vCustom.Varies)
          {
            // A custom value that varies is left as is, so the group can still be enabled.
            m_vCustom.IsNull = true;
          }
        }
      }

      m_strings = new List<string>();
      if (!vStrings.IsNull)
      {
        string strs = vStrings.ToString();
        // The list is semicolon separated; "a;;b" gives three entries including an empty one, and
        // any entry switches the dialog to the combo box.
        string[] parts = strs.Split(';');
        foreach (string part in parts)
        {
          m_strings.Add(part);
        }
      }
      
      InitializeComponents();
      InitializeLayout();
      // Runs before events are hooked, so checking radio buttons here does not fire the handlers.
      DisplayData();

      // Handlers are attached only after load so the initial DisplayData settings are not taken as
      // user edits.
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
      
    }

    private void InitializeComponents()
    {
      // configure form visuals
      WindowState = WindowState.Normal;
      Title = Rhino.UI.Localization.LocalizeString("Properties", 1189);
      Resizable = true;
      // Result stays false unless OK closes the dialog with true.
      Result = false;
      MinimumSize = new Size(200, 200);

      // create dialog buttons
      DefaultButton = new Button {Text = Rhino.Runtime.HostUtils.RunningOnWindows? Rhino.UI.Localization.LocalizeString("OK", 222): Rhino.UI.Localization.LocalizeString("Apply", 223) };
      AbortButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Cancel", 224) };

      m_group = new GroupBox()
      {
        Text = Rhino.UI.Localization.LocalizeString("Output channel", 1190)
      };
      m_custom_rb = new RadioButton()
      {
        Text = Rhino.UI.Localization.LocalizeString("Custom", 1191)
      };
      m_default_rb = new RadioButton()
      {
        Text = Rhino.UI.Localization.LocalizeString("Default", 1192)
      };
      m_edit_custom_tb = new TextBox();
      m_combo_box = new ComboBox();
    }

    private void InitializeLayout()
    {

      // dialog buttons
      var b = new TableLayout();
      b.Spacing = new Size(5, 5);
      // Windows puts OK before Cancel; other platforms put Cancel before the confirm button.
      if (HostUtils.RunningOnWindows)
      {
        b.Rows.Add(new TableRow(
          new TableCell(null, true), DefaultButton, AbortButton));
      }
      else
      {
        b.Rows.Add(new TableRow(
          new TableCell(null, true), AbortButton, DefaultButton));
      }
      

      // the output channel group details
      var output_channel_panel = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows =
          {
            new TableRow(
              new TableCell(m_default_rb), new TableCell(null)),
            new TableRow(
              new TableCell(m_custom_rb)),
                        null
          }
      };


      var custom_panel = new TableLayout
      {
        Padding = new Padding(15, 0, 0, 0),
        Rows =
        {
          new TableRow(new TableCell(m_edit_custom_tb)),
          new TableRow(new TableCell(m_combo_box)),
          null
        }
      };
      // put the output channel details 
      m_group.Content = new TableLayout
      {
        Spacing = new Size(5, 5),
        Padding = new Padding(5),
        Rows =
        {
          new TableRow(
            new TableCell(output_channel_panel)),
          new TableRow(
            new TableCell(custom_panel)),
          null
        }
      };

      var dialog_layout = new TableLayout()
      {
        Padding = new Padding(10),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow
          {
            // Only the group row grows with the dialog; the button row keeps its height.
            ScaleHeight = true,
            Cells =
              {
                
                m_group,
              }
          },
          b
        }
      };

      // real estate is scarce
      Content = dialog_layout;
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    private void RegisterControlEvents()
    {
      if (!m_hook)
      {
        m_default_rb.CheckedChanged += OnDefaultCheckedChanged;
        m_custom_rb.CheckedChanged += OnCustomCheckedChanged;
        AbortButton.Click += OnCancelClick;
        DefaultButton.Click += OnOkClick;
        m_hook = true;


      }
    }

    private void UnRegisterControlEvents()
    {
      if (m_hook)
      {
        m_default_rb.CheckedChanged -= OnDefaultCheckedChanged;
        m_custom_rb.CheckedChanged -= OnCustomCheckedChanged;
        AbortButton.Click -= OnCancelClick;
        DefaultButton.Click -= OnOkClick;
        m_hook = false;
      }
    }

    private void OnDefaultCheckedChanged(object sender, EventArgs e)
    {
      // Handlers are removed while the other radio button is unchecked so its handler does not run
      // back into this one.
      UnRegisterControlEvents();
      if (m_default_rb.Checked)
      {
        m_mode = Modes.Default;
        m_custom_rb.Checked = false;
      }
      RegisterControlEvents();
      EnableDisableControls();
    }

    private void OnCustomCheckedChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      // Custom mode also moves focus to the text box, even when the combo box is the one shown.
      if (m_custom_rb.Checked)
      {
        m_mode = Modes.Custom;
        m_default_rb.Checked = false;
        m_edit_custom_tb.Focus();
      }
      RegisterControlEvents();
      EnableDisableControls();
    }

    private void OnOkClick(object sender, EventArgs e)
    {
      if (Modes.Custom == m_mode && !m_vCustom.IsNull)
      {
        if (UsingComboBox())
        {
          if (m_combo_box.SelectedIndex >= 0)
            m_vCustom = new Variant(m_combo_box.SelectedKey);
        }
        else if (!m_vCustom.Varies || m_edit_custom_tb.Text.Length > 0)
        {
          m_vCustom = new Variant(m_edit_custom_tb.Text);
        }
      }
      Close(true);
    }

    private void OnCancelClick(object sender, EventArgs e)
    {
      Close(false);
    }
    #endregion

    private bool UsingComboBox()
    {
      // The combo box replaces the text box whenever any preset strings were given.
      return m_strings.Count > 0;
    }
    /// <summary>
    /// Fill in the initial state of UI controls.
    /// </summary>


    private void DisplayData()
    {
      if (!m_vCustom.IsNull)
      {
        // The text box is filled only when the custom value does not vary.
        if (!m_vCustom.Varies)
        {
          m_edit_custom_tb.Text = m_vCustom.ToString();
        }
      }
      if (Modes.Default == m_mode)
      {
        m_default_rb.Checked = true;

      }
      if (Modes.Custom == m_mode)
      {
        m_custom_rb.Checked = true;
      }


      if (UsingComboBox())
      {
        // load combo box
        foreach (string s in m_strings)
        {
          m_combo_box.Items.Add(s, s);
        }

        if (m_vCustom.Varies)
        {
          // Varying values leave the combo with no selection instead of picking one entry.
          m_combo_box.SelectedIndex = -1;
        }
        else
        {
          // Selects the entry whose key matches the custom string; items were added with key equal
          // to text.
          m_combo_box.SelectedKey = m_vCustom.ToString();
        }
      }

      EnableDisableControls();
    }

    private void EnableDisableControls()
    {
      // Mode null disables only the custom radio button; custom null disables the whole group.
      bool metaEnabled = !m_vMode.IsNull;
      bool customEnabled = !m_vCustom.IsNull;

      m_group.Enabled = customEnabled;
      m_custom_rb.Enabled = metaEnabled;
      m_default_rb.Enabled = customEnabled;

      // && binds tighter than ||, so OK needs the channel flag with a custom value, or either of
      // the other flags on its own.
      bool okayEnabled = m_bShowOn || m_bShowAmount || m_bShowChannel&&customEnabled;
      DefaultButton.Enabled = okayEnabled;

      // String editing is on only in custom mode with a custom value present.
      bool stringEnabled = customEnabled && (Modes.Custom == m_mode);
      m_edit_custom_tb.Enabled = stringEnabled;
      m_combo_box.Enabled = stringEnabled;

      bool bUsingCombo = UsingComboBox();
      m_edit_custom_tb.Visible = !bUsingCombo;
      m_combo_box.Visible = bUsingCombo;
    }

    #region Member functions

    /// <summary>
    /// The id for this panel. Returns the type guid.
    /// </summary>
    public static System.Guid PanelId
    {
      get
      {
        return typeof(ContentCtrlPropertiesDlg).GUID;
      }
    }

    /// <summary>
    /// <para>OnLoad() occurs before the form is shown.</para>
    /// <para>A form is generally shown with the ShowModal() or Show() functions.</para>
    /// <para>You can use this function to initialize form controls or internal variables.</para>
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
    }

    /// <summary>
    /// <para>OnShown() occurs after the form is shown but before it is actually drawn.</para>
    /// <para>A form is generally shown with the ShowModal() or Show() functions.</para>
    /// <para>You can use this function to take any needed actions just before the form is drawn//entered.</para>
    /// </summary>
    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
    }

    /// <summary>
    /// <para>OnUnLoad() occurs before the form is closed.</para>
    /// <para>You can use this function to destroy/cleanup any controls whose lifetime is limited to the lifetime of the form.</para>
    /// </summary>
    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
    }

    /// <summary>
    /// <para>OnClose() occurs before the form is closed.</para>
    /// <para>e.Cancel may be set to true to prevent the form from closing.</para>
    /// <para>You can use this function to destroy/cleanup any controls whose lifetime is limited to the lifetime of the form.</para>
    /// </summary>
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      base.OnClosing(e);
    }
    #endregion
  }
}
