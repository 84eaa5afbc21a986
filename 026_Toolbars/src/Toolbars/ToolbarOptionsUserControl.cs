/*
 * Provides an options page for toolbar display: tab display styles, button size, single-tab
 * hiding, cascade delay and behaviour, the bitmap editor, the toolbar lock and the visibility of
 * two sidebars. InitControls fills the controls either from current RuiSettings values or from
 * plug-in defaults. OnApply writes the control values back to RuiSettings and to the dock bar
 * lock. Sidebar checkboxes act immediately by showing or hiding their bar, so the visibility seen
 * at load is recorded and OnCancel puts it back. EnableCheckChanged stays false until the first
 * load ends and turns false again on cancel; while it is false, checkbox changes leave the
 * sidebars alone.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Toolbars
{
  sealed class ToolbarOptionsUserControl : UserControl
  {
    readonly Rhino.UI.InitializeFormOrUserControlComponent m_InitializeFormOrUserControlComponent;
    private System.ComponentModel.IContainer components;
    public ToolbarOptionsUserControl()
    {
      InitializeComponent();
      // Loads the current settings rather than defaults. The components container is created here
      // only if InitializeComponent left it null.
      InitControls(false);
      if (components == null)
        components = new Container();

      m_InitializeFormOrUserControlComponent = new Rhino.UI.InitializeFormOrUserControlComponent(this);

      // The tab size combo and its label are filled by InitControls but kept hidden.
      m_comboTabSize.Visible = labelTabSize.Visible = false;
    }

    /// <summary>
    /// Maps a stored display style number to a combo index: 1 goes to index 0, 0 to index 1 and 2
    /// to index 2, and any other value falls back to index 0. DisplayStyleFromCombo reads index 0
    /// as Text, 1 as Bitmap and 2 as BitmapAndText, so the two methods must change together.
    /// </summary>
    static void SetDisplayStyleCombo( ComboBox cb, int i)
    {
      int combo_index = 0;
      if (1 == i)
        combo_index = 0;
      else if (0 == i)
        combo_index = 1;
      else if (2 == i)
        combo_index = 2;
      
      cb.SelectedIndex = combo_index;
    }

    void InitControls(bool bUseDefaults)
    {
      int int_option_value;
      // With bUseDefaults false, the current RuiSettings value is always used. With it true, the
      // plug-in default is used when one exists and the current setting otherwise. Each option
      // below follows this pattern.
      if (!bUseDefaults || !ToolbarsPlugIn.ThePlugIn.Settings.TryGetDefault("FloatingTabDisplayStyle", out int_option_value))
        int_option_value = (int)Rhino.UI.Controls.RuiSettings.FloatingTabDisplayStyle;
      SetDisplayStyleCombo( m_comboTabStyleFloating, int_option_value );

      if (!bUseDefaults || !ToolbarsPlugIn.ThePlugIn.Settings.TryGetDefault("HorizontalTabDisplayStyle", out int_option_value))
        int_option_value = (int)Rhino.UI.Controls.RuiSettings.HorizontalTabDisplayStyle;
      SetDisplayStyleCombo( m_comboTabStyleTop, int_option_value );
      
      if (!bUseDefaults || !ToolbarsPlugIn.ThePlugIn.Settings.TryGetDefault("VerticalTabDisplayStyle", out int_option_value))
        int_option_value = (int)Rhino.UI.Controls.RuiSettings.VerticalTabDisplayStyle;
      SetDisplayStyleCombo( m_comboTabStyleSide, int_option_value );


      if (!bUseDefaults || !ToolbarsPlugIn.ThePlugIn.Settings.TryGetDefault("Tab", out int_option_value))
        int_option_value = (int)Rhino.UI.Controls.RuiSettings.Tab;

      // Tab size values 0 and 1 select the matching index; any other value selects index 2.
      int combo_index = 2;
      if (0 == int_option_value)
        combo_index = 0;
      else if (1 == int_option_value)
        combo_index = 1;

      m_comboTabSize.SelectedIndex = combo_index;

      bool bool_option_value;
      if (!bUseDefaults || !ToolbarsPlugIn.ThePlugIn.Settings.TryGetDefault("HideSingleTab", out bool_option_value))
        bool_option_value = Rhino.UI.Controls.RuiSettings.HideSingleTab;
      checkBoxHideSingleTab.Checked = bool_option_value;

      if (!bUseDefaults || !ToolbarsPlugIn.ThePlugIn.Settings.TryGetDefault("ToolBar", out int_option_value))
        int_option_value = (int)Rhino.UI.Controls.RuiSettings.ToolBar;

      // Button size uses the same mapping of 0, 1 and otherwise 2, which OnApply turns back into
      // Small, Medium and Large.
      if (0 == int_option_value)
        combo_index = 0;
      else if (1 == int_option_value)
        combo_index = 1;
      else
        combo_index = 2;

      m_comboButtonSize.SelectedIndex = combo_index;

      if (!bUseDefaults || !ToolbarsPlugIn.ThePlugIn.Settings.TryGetDefault("CascadeDelay", out int_option_value))
        int_option_value = Rhino.UI.Controls.RuiSettings.CascadeDelay;
      numericUpDownCascadeDelay.Value = int_option_value;

      if (!bUseDefaults || !ToolbarsPlugIn.ThePlugIn.Settings.TryGetDefault("CascadeToolBarAsMenu", out bool_option_value))
        bool_option_value = Rhino.UI.Controls.RuiSettings.CascadeToolBarAsMenu;
      checkBoxCascadeAsMenu.Checked = bool_option_value;

      m_sBitmapEditor = Rhino.UI.Controls.RuiSettings.BitmapEditor;
      // The bitmap editor has no control; its value is held in m_sBitmapEditor and written back by
      // OnApply. A failed default lookup restores the current setting, because the call always
      // assigns the out argument.
      if (!bUseDefaults || !ToolbarsPlugIn.ThePlugIn.Settings.TryGetDefault("BitmapEditor", out m_sBitmapEditor))
        m_sBitmapEditor = Rhino.UI.Controls.RuiSettings.BitmapEditor;

      SetSideBar(global::Toolbars.RhinoXmlUiRuiManager.Sidebar1, checkBoxSidebar1, 0, bUseDefaults);
      SetSideBar(global::Toolbars.RhinoXmlUiRuiManager.SidebarMRU, checkBoxMRU, 4, bUseDefaults);

      // Restoring defaults always clears the lock checkbox; otherwise the checkbox mirrors the
      // current dock bar lock.
      checkBoxLockToolbars.Checked = !bUseDefaults && RhinoWindows.Controls.DockBar.LockDockedWindows;

      // This is set only after every control has a value, so the sidebar checkbox changes above do
      // not show or hide bars during the first load.
      EnableCheckChanged = true;
    }

    /// <summary>
    /// Holds the sidebar visibility captured at load, indexed as passed to SetSideBar (0 for the
    /// first sidebar, 4 for the MRU one). CancelSideBar reads it to restore that visibility.
    /// </summary>
    readonly bool[] m_sidebar_states = new bool[5];
    /// <summary>
    /// Default visibility by the same index: the first sidebar is shown and the MRU sidebar is
    /// hidden.
    /// </summary>
    readonly bool[] m_default_sidebar_states = new bool[] { true, false, false, false, false};
    private void SetSideBar(Rhino.UI.Controls.ToolBarGroupDockBar sidebar, CheckBox checkBox, int index, bool useDeafults)
    {
      // A missing sidebar disables its checkbox and leaves both the checkbox state and the
      // recorded state untouched.
      checkBox.Enabled = null != sidebar;
      if (null != sidebar)
      {
        // Restoring defaults shows or hides the bar at once to match the default, while a normal
        // load only records the current visibility for cancel. The checkbox then mirrors the bar's
        // actual visibility, so the change handler finds nothing to do.
        bool show_bar = useDeafults ? m_default_sidebar_states[index] : m_sidebar_states[index];
        if (useDeafults && sidebar.IsVisible != show_bar)
        {
          if (show_bar)
            sidebar.Show();
          else
            sidebar.Hide();
        }
        else if (!useDeafults)
          m_sidebar_states[index] = sidebar.IsVisible;

        checkBox.Checked = sidebar.IsVisible;
      }
    }

    public void OnCancel()
    {
      // This is turned off first, so no later checkbox change can show or hide a bar after the
      // recorded states are restored.
      EnableCheckChanged = false;
      CancelSideBar(global::Toolbars.RhinoXmlUiRuiManager.Sidebar1, 0);
      CancelSideBar(global::Toolbars.RhinoXmlUiRuiManager.SidebarMRU, 4);
    }

    private void CancelSideBar(Rhino.UI.Controls.ToolBarGroupDockBar sidebar, int index)
    {
      // Acts only when the bar's visibility differs from what was recorded at load.
      if (null != sidebar && sidebar.IsVisible != m_sidebar_states[index])
      {
        if (m_sidebar_states[index])
          sidebar.Show();
        else
          sidebar.Hide();
      }
    }

    static Rhino.UI.Controls.RuiSettings.ItemDisplayStyle DisplayStyleFromCombo(ComboBox cb)
    {
      int i = cb.SelectedIndex;

      if (0 == i)
        return Rhino.UI.Controls.RuiSettings.ItemDisplayStyle.Text;
      if (1 == i)
        return Rhino.UI.Controls.RuiSettings.ItemDisplayStyle.Bitmap;

      return Rhino.UI.Controls.RuiSettings.ItemDisplayStyle.BitmapAndText;
    }

    /// <summary>
    /// Copies control values into RuiSettings and the dock bar lock. An exception is reported and
    /// stops the remaining assignments, and the result is 1 either way.
    /// </summary>
    public int OnApply()
    {
      try
      {
        Rhino.UI.Controls.RuiSettings.FloatingTabDisplayStyle = DisplayStyleFromCombo(m_comboTabStyleFloating);
        Rhino.UI.Controls.RuiSettings.HorizontalTabDisplayStyle = DisplayStyleFromCombo(m_comboTabStyleTop);
        Rhino.UI.Controls.RuiSettings.VerticalTabDisplayStyle = DisplayStyleFromCombo(m_comboTabStyleSide);

        Rhino.UI.Controls.RuiSettings.HideSingleTab = checkBoxHideSingleTab.Checked;

        var size = BitmapCollections.CollectionImageSize.Small;
        if (1 == m_comboButtonSize.SelectedIndex)
          size = BitmapCollections.CollectionImageSize.Medium;
        else if (2 == m_comboButtonSize.SelectedIndex)
          size = BitmapCollections.CollectionImageSize.Large;
        Rhino.UI.Controls.RuiSettings.ToolBar = size;

        // The numeric control steps by 10 up to a maximum of 999999, so its value fits in an int.
        Rhino.UI.Controls.RuiSettings.CascadeDelay = System.Decimal.ToInt32(numericUpDownCascadeDelay.Value);
        Rhino.UI.Controls.RuiSettings.CascadeToolBarAsMenu = checkBoxCascadeAsMenu.Checked;
        Rhino.UI.Controls.RuiSettings.BitmapEditor = m_sBitmapEditor;
        RhinoWindows.Controls.DockBar.LockDockedWindows = checkBoxLockToolbars.Checked;
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
      return 1;
    }

    public void OnDefaults()
    {
      // Reloads the controls from defaults, which also shows or hides the sidebars at once through
      // SetSideBar.
      InitControls(true);
    }

    private void checkBoxSidebar_CheckedChanged(object sender, Rhino.UI.Controls.ToolBarGroupDockBar sidebar)
    {
      // Ignored while EnableCheckChanged is false, for a missing sidebar, or when the sender is
      // not a checkbox. Otherwise the bar is shown or hidden to match the check state.
      if (!EnableCheckChanged || null == sidebar)
        return;
      var cb = sender as CheckBox;
      if (null == cb)
        return;
      if( sidebar.IsVisible != cb.Checked )
      {
        if (cb.Checked)
          sidebar.Show();
        else
          sidebar.Hide();
      }
    }

    private void checkBoxSidebar1_CheckedChanged(object sender, EventArgs e)
    {
      this.checkBoxSidebar_CheckedChanged(sender, global::Toolbars.RhinoXmlUiRuiManager.Sidebar1);
    }

    private void checkBoxMRU_CheckedChanged(object sender, EventArgs e)
    {
      this.checkBoxSidebar_CheckedChanged(sender, global::Toolbars.RhinoXmlUiRuiManager.SidebarMRU);
    }

    private bool EnableCheckChanged { get; set; }

    // Clean up any resources being used.
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolbarOptionsUserControl));
      this.labelTabDisplay = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.labelVertStyle = new System.Windows.Forms.Label();
      this.labelHorzStyle = new System.Windows.Forms.Label();
      this.checkBoxCascadeAsMenu = new System.Windows.Forms.CheckBox();
      this.m_comboTabStyleFloating = new System.Windows.Forms.ComboBox();
      this.m_comboTabStyleTop = new System.Windows.Forms.ComboBox();
      this.m_comboTabStyleSide = new System.Windows.Forms.ComboBox();
      this.checkBoxHideSingleTab = new System.Windows.Forms.CheckBox();
      this.m_comboButtonSize = new System.Windows.Forms.ComboBox();
      this.labelTabSize = new System.Windows.Forms.Label();
      this.m_comboTabSize = new System.Windows.Forms.ComboBox();
      this.checkBoxSidebar1 = new System.Windows.Forms.CheckBox();
      this.checkBoxMRU = new System.Windows.Forms.CheckBox();
      this.checkBoxLockToolbars = new System.Windows.Forms.CheckBox();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.labelTabOptions = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.labelOther = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.labelToolBarOptions = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.numericUpDownCascadeDelay = new MIROZO.WinForms.RMAUINumericUpDown();
      this.seporatorSidebars = new MIROZO.WinForms.RMAUISeparatorLabel();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCascadeDelay)).BeginInit();
      this.SuspendLayout();
      // 
      // labelTabDisplay
      // 
      resources.ApplyResources(this.labelTabDisplay, "labelTabDisplay");
      this.labelTabDisplay.Name = "labelTabDisplay";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // labelVertStyle
      // 
      resources.ApplyResources(this.labelVertStyle, "labelVertStyle");
      this.labelVertStyle.Name = "labelVertStyle";
      // 
      // labelHorzStyle
      // 
      resources.ApplyResources(this.labelHorzStyle, "labelHorzStyle");
      this.labelHorzStyle.Name = "labelHorzStyle";
      // 
      // checkBoxCascadeAsMenu
      // 
      resources.ApplyResources(this.checkBoxCascadeAsMenu, "checkBoxCascadeAsMenu");
      this.checkBoxCascadeAsMenu.Name = "checkBoxCascadeAsMenu";
      this.checkBoxCascadeAsMenu.UseVisualStyleBackColor = true;
      // 
      // m_comboTabStyleFloating
      // 
      this.m_comboTabStyleFloating.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_comboTabStyleFloating.FormattingEnabled = true;
      this.m_comboTabStyleFloating.Items.AddRange(new object[] {
            resources.GetString("m_comboTabStyleFloating.Items"),
            resources.GetString("m_comboTabStyleFloating.Items1"),
            resources.GetString("m_comboTabStyleFloating.Items2")});
      resources.ApplyResources(this.m_comboTabStyleFloating, "m_comboTabStyleFloating");
      this.m_comboTabStyleFloating.Name = "m_comboTabStyleFloating";
      // 
      // m_comboTabStyleTop
      // 
      this.m_comboTabStyleTop.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_comboTabStyleTop.FormattingEnabled = true;
      this.m_comboTabStyleTop.Items.AddRange(new object[] {
            resources.GetString("m_comboTabStyleTop.Items"),
            resources.GetString("m_comboTabStyleTop.Items1"),
            resources.GetString("m_comboTabStyleTop.Items2")});
      resources.ApplyResources(this.m_comboTabStyleTop, "m_comboTabStyleTop");
      this.m_comboTabStyleTop.Name = "m_comboTabStyleTop";
      // 
      // m_comboTabStyleSide
      // 
      this.m_comboTabStyleSide.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_comboTabStyleSide.FormattingEnabled = true;
      this.m_comboTabStyleSide.Items.AddRange(new object[] {
            resources.GetString("m_comboTabStyleSide.Items"),
            resources.GetString("m_comboTabStyleSide.Items1"),
            resources.GetString("m_comboTabStyleSide.Items2")});
      resources.ApplyResources(this.m_comboTabStyleSide, "m_comboTabStyleSide");
      this.m_comboTabStyleSide.Name = "m_comboTabStyleSide";
      // 
      // checkBoxHideSingleTab
      // 
      resources.ApplyResources(this.checkBoxHideSingleTab, "checkBoxHideSingleTab");
      this.checkBoxHideSingleTab.Name = "checkBoxHideSingleTab";
      this.checkBoxHideSingleTab.UseVisualStyleBackColor = true;
      // 
      // m_comboButtonSize
      // 
      this.m_comboButtonSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_comboButtonSize.FormattingEnabled = true;
      this.m_comboButtonSize.Items.AddRange(new object[] {
            resources.GetString("m_comboButtonSize.Items"),
            resources.GetString("m_comboButtonSize.Items1"),
            resources.GetString("m_comboButtonSize.Items2")});
      resources.ApplyResources(this.m_comboButtonSize, "m_comboButtonSize");
      this.m_comboButtonSize.Name = "m_comboButtonSize";
      // 
      // labelTabSize
      // 
      resources.ApplyResources(this.labelTabSize, "labelTabSize");
      this.labelTabSize.Name = "labelTabSize";
      // 
      // m_comboTabSize
      // 
      this.m_comboTabSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_comboTabSize.FormattingEnabled = true;
      this.m_comboTabSize.Items.AddRange(new object[] {
            resources.GetString("m_comboTabSize.Items"),
            resources.GetString("m_comboTabSize.Items1"),
            resources.GetString("m_comboTabSize.Items2")});
      resources.ApplyResources(this.m_comboTabSize, "m_comboTabSize");
      this.m_comboTabSize.Name = "m_comboTabSize";
      // 
      // checkBoxSidebar1
      // 
      resources.ApplyResources(this.checkBoxSidebar1, "checkBoxSidebar1");
      this.checkBoxSidebar1.Name = "checkBoxSidebar1";
      this.checkBoxSidebar1.UseVisualStyleBackColor = true;
      this.checkBoxSidebar1.CheckedChanged += new System.EventHandler(this.checkBoxSidebar1_CheckedChanged);
      // 
      // checkBoxMRU
      // 
      resources.ApplyResources(this.checkBoxMRU, "checkBoxMRU");
      this.checkBoxMRU.Name = "checkBoxMRU";
      this.checkBoxMRU.UseVisualStyleBackColor = true;
      this.checkBoxMRU.CheckedChanged += new System.EventHandler(this.checkBoxMRU_CheckedChanged);
      // 
      // checkBoxLockToolbars
      // 
      resources.ApplyResources(this.checkBoxLockToolbars, "checkBoxLockToolbars");
      this.checkBoxLockToolbars.Name = "checkBoxLockToolbars";
      this.checkBoxLockToolbars.UseVisualStyleBackColor = true;
      // 
      // labelTabOptions
      // 
      resources.ApplyResources(this.labelTabOptions, "labelTabOptions");
      this.labelTabOptions.AutoSizeMinimumWidth = true;
      this.labelTabOptions.Name = "labelTabOptions";
      this.labelTabOptions.RMAUI_UseSpecialColor = false;
      // 
      // labelOther
      // 
      resources.ApplyResources(this.labelOther, "labelOther");
      this.labelOther.AutoSizeMinimumWidth = true;
      this.labelOther.Name = "labelOther";
      this.labelOther.RMAUI_UseSpecialColor = false;
      // 
      // labelToolBarOptions
      // 
      resources.ApplyResources(this.labelToolBarOptions, "labelToolBarOptions");
      this.labelToolBarOptions.AutoSizeMinimumWidth = true;
      this.labelToolBarOptions.Name = "labelToolBarOptions";
      this.labelToolBarOptions.RMAUI_UseSpecialColor = false;
      // 
      // numericUpDownCascadeDelay
      // 
      this.numericUpDownCascadeDelay.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
      resources.ApplyResources(this.numericUpDownCascadeDelay, "numericUpDownCascadeDelay");
      this.numericUpDownCascadeDelay.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
      this.numericUpDownCascadeDelay.Name = "numericUpDownCascadeDelay";
      // 
      // seporatorSidebars
      // 
      resources.ApplyResources(this.seporatorSidebars, "seporatorSidebars");
      this.seporatorSidebars.AutoSizeMinimumWidth = true;
      this.seporatorSidebars.Name = "seporatorSidebars";
      this.seporatorSidebars.RMAUI_UseSpecialColor = false;
      // 
      // ToolbarOptionsUserControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.labelTabSize);
      this.Controls.Add(this.labelTabOptions);
      this.Controls.Add(this.labelTabDisplay);
      this.Controls.Add(this.m_comboTabSize);
      this.Controls.Add(this.labelHorzStyle);
      this.Controls.Add(this.checkBoxSidebar1);
      this.Controls.Add(this.labelVertStyle);
      this.Controls.Add(this.checkBoxHideSingleTab);
      this.Controls.Add(this.m_comboTabStyleFloating);
      this.Controls.Add(this.checkBoxMRU);
      this.Controls.Add(this.labelOther);
      this.Controls.Add(this.m_comboTabStyleTop);
      this.Controls.Add(this.checkBoxLockToolbars);
      this.Controls.Add(this.m_comboTabStyleSide);
      this.Controls.Add(this.labelToolBarOptions);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.m_comboButtonSize);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.numericUpDownCascadeDelay);
      this.Controls.Add(this.checkBoxCascadeAsMenu);
      this.Controls.Add(this.seporatorSidebars);
      this.Name = "ToolbarOptionsUserControl";
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCascadeDelay)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
    private System.Windows.Forms.Label labelTabDisplay;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label1;
    private MIROZO.WinForms.RMAUINumericUpDown numericUpDownCascadeDelay;
    private System.Windows.Forms.Label labelVertStyle;
    private System.Windows.Forms.Label labelHorzStyle;
    private System.Windows.Forms.CheckBox checkBoxCascadeAsMenu;
    private System.Windows.Forms.CheckBox checkBoxHideSingleTab;
    private System.Windows.Forms.ComboBox m_comboTabStyleFloating;
    private System.Windows.Forms.ComboBox m_comboTabStyleTop;
    private System.Windows.Forms.ComboBox m_comboTabStyleSide;
    private System.Windows.Forms.Label labelTabSize;
    private System.Windows.Forms.ComboBox m_comboTabSize;
    private System.Windows.Forms.ComboBox m_comboButtonSize;
    private System.Windows.Forms.CheckBox checkBoxSidebar1;
    private System.Windows.Forms.CheckBox checkBoxMRU;
    private System.Windows.Forms.ToolTip toolTip;
    private MIROZO.WinForms.RMAUISeparatorLabel labelOther;
    private System.Windows.Forms.CheckBox checkBoxLockToolbars;
    private MIROZO.WinForms.RMAUISeparatorLabel seporatorSidebars;
    private MIROZO.WinForms.RMAUISeparatorLabel labelToolBarOptions;
    private MIROZO.WinForms.RMAUISeparatorLabel labelTabOptions;
    /// <summary>
    /// Starts as the current setting; InitControls replaces it and OnApply writes it back. No
    /// control on this page edits it.
    /// </summary>
    private string m_sBitmapEditor = Rhino.UI.Controls.RuiSettings.BitmapEditor;
  }
}
