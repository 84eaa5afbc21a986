/*
 * Runs a dialog for editing the loaded RUI files, with a file picker above a toolbar-groups tab, a
 * menus tab and a macro browser. Once the form has loaded, the picker lists every file in the RUI
 * environment and selects the one named at construction, or the first file. Changing the selection
 * reloads all three panels from that file. Clicking a toolbar button or selecting a menu item
 * moves the macro browser to the macro it uses. Closing the form by any route sets DialogResult to
 * OK and applies pending menu edits.
 */
#pragma warning disable 1591

using System;

namespace Toolbars
{
  class RuiFileEditForm : System.Windows.Forms.Form
  {
    private readonly string m_SelectFile;
    private readonly Rhino.UI.InitializeFormOrUserControlComponent m_InitializeFormOrUserControlComponent = new Rhino.UI.InitializeFormOrUserControlComponent();

    /// <summary>
    /// Leaves m_SelectFile null, so loading selects the first file if any exist.
    /// </summary>
    private RuiFileEditForm() 
    { 
      InitializeComponent();
    }

    public RuiFileEditForm(string sSelectFile)
    {
      m_SelectFile = sSelectFile;

      InitializeComponent();

      const int halfVerticalLabelOffsetFromTextBox = 4;
      // Places the macro panel 4 pixels below its label and stretches it to the right pane's width
      // and remaining height. For example, a label at Y 10 with height 13 puts the panel's top at
      // 27.
      panelMacros.Location = new System.Drawing.Point(splitContainer1.Panel2.ClientRectangle.Left, labelMacroBrowser.Location.Y + labelMacroBrowser.Height + halfVerticalLabelOffsetFromTextBox);
      panelMacros.Width = splitContainer1.Panel2.ClientRectangle.Width;
      panelMacros.Height = splitContainer1.Panel2.ClientRectangle.Bottom - panelMacros.Bounds.Top;
      tabControl1.Location = splitContainer1.Panel1.ClientRectangle.Location;
      tabControl1.Size = splitContainer1.Panel1.ClientRectangle.Size;

      // Overrides the designer setting, which turns the maximize box off.
      this.MaximizeBox = true;

      if (components == null)
        components = new System.ComponentModel.Container();

      m_InitializeFormOrUserControlComponent.AttachToForm(this, ToolbarsPlugIn.ThePlugIn);
    }

    private void RuiFileEditForm_Load(object sender, System.EventArgs e)
    {
      // Skipping the RUI environment at design time keeps the designer from touching Rhino state.
      if (!this.DesignMode)
      {
        LoadNotInDesignMode();
      }
    }

    private void LoadNotInDesignMode()
    {
      using (new Rhino.UI.Controls.Internal.UseWaitCursor())
      {
        int ifile;

        foreach (RuiFile file in Rhino.UI.RuiEnvironment.FileCollection)
        {
          comboBoxRuiFile.Items.Add(file);
        }

        ifile = -1;
        if (String.IsNullOrEmpty(m_SelectFile))
        {
          // With no requested name, the first file is chosen, or -1 when the list is empty.
          ifile = (comboBoxRuiFile.Items.Count > 0) ? 0 : -1;
        }
        else
        {
          // Matches on file name ignoring case and stops at the first match. If nothing matches,
          // ifile stays -1 and no file is selected.
          for (int i = 0; -1 == ifile && i < comboBoxRuiFile.Items.Count; i++)
          {
            RuiFile file = comboBoxRuiFile.Items[i] as RuiFile;
            if (null != file && 0 == String.Compare(m_SelectFile, file.FileName, StringComparison.InvariantCultureIgnoreCase))
            {
              ifile = i;
            }
          }
        }

        if (comboBoxRuiFile.Items.Count > 0)
          comboBoxRuiFile.SelectedIndex = ifile;

        // Connect to user control events
        panelToolBarGroups.ToolBarItemClickedInForm += new ToolBarControl.ToolBarItemClickedEvent(panelToolBarGroups_ToolBarItemClickedInForm);
        panelMenus.SubMenuSelectedItemChanged += new MenuEditor.MenuEditorUserControl.SubMenuSelectedItemChangedEvent(panelMenus_SubMenuSelectedItemChanged);
      }
    }

    private void panelMenus_SubMenuSelectedItemChanged(MenuEditor.SubMenuEditorUserControl sender, MenuEditor.EditMenuItem selected)
    {
      // A null selection, or an item without a macro, leaves the macro browser unchanged.
      Macro macro = (null == selected ? null : selected.Macro);
      if (null != macro)
      {
        panelMacros.SelectMacro(macro);
      }
    }

    private void panelToolBarGroups_ToolBarItemClickedInForm(ToolBarControl sender, ToolBarItem item, System.Windows.Forms.MouseButtons button)
    {
      // Only the right mouse button shows the right-click macro; every other button shows the left
      // one.
      panelMacros.SelectMacro(System.Windows.Forms.MouseButtons.Right == button ? item.RightMacro : item.LeftMacro);
    }

    private void comboBoxRuiFile_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      RuiFile file = comboBoxRuiFile.SelectedItem as RuiFile;

      panelToolBarGroups.Initialize(file);
      panelMenus.LoadRuiFile(file);
      // A null file clears the macro browser by passing null macros and empty filters.
      panelMacros.InitializeMacros(null == file ? null : file.Macros, Guid.Empty, Guid.Empty, string.Empty);
    }

    private void buttonHelp_Click(object sender, System.EventArgs e)
    {
      Rhino.UI.RhinoHelp.Show("ToolbarsAndMenus/Workspace_Editor.htm");
    }

    private void buttonClose_Click(object sender, System.EventArgs e)
    {
      DialogResult = System.Windows.Forms.DialogResult.OK;
      // Close goes through OnClosing, which sets the result again and applies menu changes.
      Close();
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      base.OnClosing(e);
      // Forces OK even when the window is closed from its title bar, so callers cannot tell the
      // two routes apart by the dialog result.
      DialogResult = System.Windows.Forms.DialogResult.OK;
      panelMenus.ApplyChanges();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label labelRuiFile;
    private System.Windows.Forms.ComboBox comboBoxRuiFile;
    private System.Windows.Forms.TabControl tabControl1;
    private System.Windows.Forms.TabPage tabPageToolBarGroups;
    private RuiFileEditFormToolBarGroupsTab panelToolBarGroups;
    private System.Windows.Forms.TabPage tabPage2;
    private System.Windows.Forms.Button buttonHelp;
    private System.Windows.Forms.Button buttonClose;
    private System.Windows.Forms.ToolTip toolTip1;
    private MenuEditor.MenuEditorUserControl panelMenus;
    private System.Windows.Forms.SplitContainer splitContainer1;
    private MacroBrowserUserControl panelMacros;
    private System.Windows.Forms.Label labelMacroBrowser;

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RuiFileEditForm));
        this.labelRuiFile = new System.Windows.Forms.Label();
        this.comboBoxRuiFile = new System.Windows.Forms.ComboBox();
        this.buttonHelp = new System.Windows.Forms.Button();
        this.buttonClose = new System.Windows.Forms.Button();
        this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
        this.splitContainer1 = new System.Windows.Forms.SplitContainer();
        this.tabControl1 = new System.Windows.Forms.TabControl();
        this.tabPageToolBarGroups = new System.Windows.Forms.TabPage();
        this.panelToolBarGroups = new RuiFileEditFormToolBarGroupsTab();
        this.tabPage2 = new System.Windows.Forms.TabPage();
        this.panelMenus = new MenuEditor.MenuEditorUserControl();
        this.labelMacroBrowser = new System.Windows.Forms.Label();
        this.panelMacros = new MacroBrowserUserControl();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
        this.splitContainer1.Panel1.SuspendLayout();
        this.splitContainer1.Panel2.SuspendLayout();
        this.splitContainer1.SuspendLayout();
        this.tabControl1.SuspendLayout();
        this.tabPageToolBarGroups.SuspendLayout();
        this.tabPage2.SuspendLayout();
        this.SuspendLayout();
        // 
        // labelRuiFile
        // 
        resources.ApplyResources(this.labelRuiFile, "labelRuiFile");
        this.labelRuiFile.Name = "labelRuiFile";
        // 
        // comboBoxRuiFile
        // 
        resources.ApplyResources(this.comboBoxRuiFile, "comboBoxRuiFile");
        this.comboBoxRuiFile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxRuiFile.FormattingEnabled = true;
        this.comboBoxRuiFile.Name = "comboBoxRuiFile";
        this.comboBoxRuiFile.SelectedIndexChanged += new System.EventHandler(this.comboBoxRuiFile_SelectedIndexChanged);
        // 
        // buttonHelp
        // 
        resources.ApplyResources(this.buttonHelp, "buttonHelp");
        this.buttonHelp.Name = "buttonHelp";
        this.buttonHelp.UseVisualStyleBackColor = true;
        this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
        // 
        // buttonClose
        // 
        resources.ApplyResources(this.buttonClose, "buttonClose");
        this.buttonClose.Name = "buttonClose";
        this.buttonClose.UseVisualStyleBackColor = true;
        this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
        // 
        // toolTip1
        // 
        this.toolTip1.IsBalloon = true;
        // 
        // splitContainer1
        // 
        resources.ApplyResources(this.splitContainer1, "splitContainer1");
        this.splitContainer1.Name = "splitContainer1";
        // 
        // splitContainer1.Panel1
        // 
        this.splitContainer1.Panel1.Controls.Add(this.tabControl1);
        // 
        // splitContainer1.Panel2
        // 
        this.splitContainer1.Panel2.Controls.Add(this.labelMacroBrowser);
        this.splitContainer1.Panel2.Controls.Add(this.panelMacros);
        // 
        // tabControl1
        // 
        resources.ApplyResources(this.tabControl1, "tabControl1");
        this.tabControl1.Controls.Add(this.tabPageToolBarGroups);
        this.tabControl1.Controls.Add(this.tabPage2);
        this.tabControl1.Name = "tabControl1";
        this.tabControl1.SelectedIndex = 0;
        // 
        // tabPageToolBarGroups
        // 
        this.tabPageToolBarGroups.Controls.Add(this.panelToolBarGroups);
        resources.ApplyResources(this.tabPageToolBarGroups, "tabPageToolBarGroups");
        this.tabPageToolBarGroups.Name = "tabPageToolBarGroups";
        this.tabPageToolBarGroups.UseVisualStyleBackColor = true;
        // 
        // panelToolBarGroups
        // 
        resources.ApplyResources(this.panelToolBarGroups, "panelToolBarGroups");
        this.panelToolBarGroups.Name = "panelToolBarGroups";
        // 
        // tabPage2
        // 
        this.tabPage2.Controls.Add(this.panelMenus);
        resources.ApplyResources(this.tabPage2, "tabPage2");
        this.tabPage2.Name = "tabPage2";
        this.tabPage2.UseVisualStyleBackColor = true;
        // 
        // panelMenus
        // 
        this.panelMenus.AllowDrop = true;
        resources.ApplyResources(this.panelMenus, "panelMenus");
        this.panelMenus.BackColor = System.Drawing.SystemColors.Control;
        this.panelMenus.IsModified = false;
        this.panelMenus.Name = "panelMenus";
        // 
        // labelMacroBrowser
        // 
        resources.ApplyResources(this.labelMacroBrowser, "labelMacroBrowser");
        this.labelMacroBrowser.Name = "labelMacroBrowser";
        // 
        // panelMacros
        // 
        this.panelMacros.AllowDrag = true;
        resources.ApplyResources(this.panelMacros, "panelMacros");
        this.panelMacros.Name = "panelMacros";
        // 
        // RuiFileEditForm
        // 
        this.AcceptButton = this.buttonClose;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.splitContainer1);
        this.Controls.Add(this.buttonClose);
        this.Controls.Add(this.buttonHelp);
        this.Controls.Add(this.comboBoxRuiFile);
        this.Controls.Add(this.labelRuiFile);
        this.HelpButton = true;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "RuiFileEditForm";
        this.ShowInTaskbar = false;
        this.Load += new System.EventHandler(this.RuiFileEditForm_Load);
        this.splitContainer1.Panel1.ResumeLayout(false);
        this.splitContainer1.Panel2.ResumeLayout(false);
        this.splitContainer1.Panel2.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
        this.splitContainer1.ResumeLayout(false);
        this.tabControl1.ResumeLayout(false);
        this.tabPageToolBarGroups.ResumeLayout(false);
        this.tabPage2.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion
  }
}
