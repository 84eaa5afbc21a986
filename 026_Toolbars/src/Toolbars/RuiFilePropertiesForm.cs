/*
 * Shows a dialog of properties for one RuiFile and lets the user change the plug-in tied to it. On
 * load it fills read-only boxes with the file's ID, file name and counts of toolbars, toolbar
 * items, toolbar groups and group tabs, and it preselects the file's plug-in in the combo box. On
 * closing with OK, a changed plug-in choice must be confirmed before it is written back to the
 * file.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Toolbars
{
  internal class RuiFilePropertiesForm : Form
  {
    /// <summary>
    /// Null only when the parameterless constructor is used; OnLoad, LoadOutsideDesigner and
    /// OnClosing then skip all file work.
    /// </summary>
    readonly RuiFile m_rui_file;
    readonly Rhino.UI.InitializeFormOrUserControlComponent m_InitializeFormOrUserControlComponent = new Rhino.UI.InitializeFormOrUserControlComponent();
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label labelFileName;
    private System.Windows.Forms.TextBox textBoxFileName;
    private System.Windows.Forms.Label labelNumberOfTBs;
    private System.Windows.Forms.Label labelNumberOfTBITems;
    private System.Windows.Forms.Label labelNumberOfTBGs;
    private System.Windows.Forms.Label labelTBTabs;
    private System.Windows.Forms.Label labelBitmaps;
    private System.Windows.Forms.TextBox textBoxTBs;
    private System.Windows.Forms.TextBox textBoxTBItems;
    private System.Windows.Forms.TextBox textBoxTBGs;
    private System.Windows.Forms.TextBox textBoxTBGTabs;
    private System.Windows.Forms.TextBox textBoxBitmaps;
    private System.Windows.Forms.Label labelPlugIn;
    private Rhino.UI.Controls.PlugInComboBox comboBoxPlugIns;
    private System.Windows.Forms.Button buttonHelp;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.Windows.Forms.TextBox textBoxGuid;
    private System.Windows.Forms.Label labelGuid;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelButtons;

    RuiFilePropertiesForm()
      : base()
    {
      InitializeComponent();
    }

    public RuiFilePropertiesForm(RuiFile file)
    {
      InitializeComponent();
      m_rui_file = file;
      m_InitializeFormOrUserControlComponent.AttachToForm(this, ToolbarsPlugIn.ThePlugIn);
      if (components == null)
        components = new System.ComponentModel.Container();
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      if (!DesignMode)
        LoadOutsideDesigner();
      if (m_rui_file != null)
      {
        // Item total is the sum of each toolbar's Count, so toolbars holding 3 and 5 items show 8;
        // the tab total sums each group's Count the same way.
        int tbitem_cnt = 0;
        foreach (ToolBar tb in m_rui_file.ToolBars)
          tbitem_cnt += tb.Count;
        int tb_tab_cnt = 0;
        foreach (ToolBarGroup tbg in m_rui_file.ToolBarGroups)
          tb_tab_cnt += tbg.Count;
        // The ID is shown as upper-case text.
        textBoxGuid.Text = m_rui_file.ID.ToString().ToUpper();
        textBoxFileName.Text = m_rui_file.FileName;
        textBoxTBs.Text = m_rui_file.ToolBars.Count.ToString();
        textBoxTBItems.Text = tbitem_cnt.ToString();
        textBoxTBGs.Text = m_rui_file.ToolBarGroups.Count.ToString();
        textBoxTBGTabs.Text = tb_tab_cnt.ToString();
      }
    }

    /// <summary>
    /// Repeats the DesignMode check, so a call from anywhere still leaves the combo box alone at
    /// design time.
    /// </summary>
    protected void LoadOutsideDesigner()
    {
      if (!DesignMode && null != m_rui_file)
      {
        this.comboBoxPlugIns.SelectedPlugInID = m_rui_file.PlugInId;
      }
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      if (DialogResult == System.Windows.Forms.DialogResult.OK)
      {
        if (m_rui_file != null)
        {
          // An unchanged selection closes the dialog with no prompt.
          if (m_rui_file.PlugInId != this.comboBoxPlugIns.SelectedPlugInID)
          {
            DialogResult result = MessageBox.Show(this, Rhino.UI.Localization.LocalizeString("You have changed the plug-in that is associated with this RUI file.\nThis will affect plug-in and menu behavior.\n\nDo you want to make this change?", 321), Rhino.UI.Localization.LocalizeString("RUI File Properties", 322), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            // Cancel keeps the dialog open, No closes it leaving PlugInId as it was, and only Yes
            // writes the new selection to the file.
            if (DialogResult.Cancel == result)
            {
              e.Cancel = true;
            }
            else if (DialogResult.Yes == result)
            {
              m_rui_file.PlugInId = this.comboBoxPlugIns.SelectedPlugInID;
            }
          }
        }
      }
      // The base call comes last, so Closing handlers see any e.Cancel set above.
      base.OnClosing(e);
    }

    private void buttonHelp_Click(object sender, EventArgs e)
    {
      Rhino.UI.RhinoHelp.Show("ToolbarsAndMenus/Workspace_Editor.htm");
    }

    protected override void Dispose(bool disposing)
    {
      // Disposing components also disposes toolTip1, which was created with this container.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Lays the controls out in a main table whose column 2 holds the count boxes; the buttons sit
    /// in their own panel spanning 3 columns.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RuiFilePropertiesForm));
      this.labelFileName = new System.Windows.Forms.Label();
      this.textBoxFileName = new System.Windows.Forms.TextBox();
      this.labelNumberOfTBs = new System.Windows.Forms.Label();
      this.labelNumberOfTBITems = new System.Windows.Forms.Label();
      this.labelNumberOfTBGs = new System.Windows.Forms.Label();
      this.labelTBTabs = new System.Windows.Forms.Label();
      this.labelBitmaps = new System.Windows.Forms.Label();
      this.textBoxTBs = new System.Windows.Forms.TextBox();
      this.textBoxTBItems = new System.Windows.Forms.TextBox();
      this.textBoxTBGs = new System.Windows.Forms.TextBox();
      this.textBoxTBGTabs = new System.Windows.Forms.TextBox();
      this.textBoxBitmaps = new System.Windows.Forms.TextBox();
      this.labelPlugIn = new System.Windows.Forms.Label();
      this.buttonHelp = new System.Windows.Forms.Button();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.textBoxGuid = new System.Windows.Forms.TextBox();
      this.comboBoxPlugIns = new Rhino.UI.Controls.PlugInComboBox();
      this.labelGuid = new System.Windows.Forms.Label();
      this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
      this.tableLayoutPanelButtons = new System.Windows.Forms.TableLayoutPanel();
      this.tableLayoutPanelMain.SuspendLayout();
      this.tableLayoutPanelButtons.SuspendLayout();
      this.SuspendLayout();
      // 
      // labelFileName
      // 
      resources.ApplyResources(this.labelFileName, "labelFileName");
      this.labelFileName.Name = "labelFileName";
      // 
      // textBoxFileName
      // 
      resources.ApplyResources(this.textBoxFileName, "textBoxFileName");
      this.textBoxFileName.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.tableLayoutPanelMain.SetColumnSpan(this.textBoxFileName, 2);
      this.textBoxFileName.Name = "textBoxFileName";
      this.textBoxFileName.ReadOnly = true;
      this.textBoxFileName.TabStop = false;
      this.toolTip1.SetToolTip(this.textBoxFileName, resources.GetString("textBoxFileName.ToolTip"));
      // 
      // labelNumberOfTBs
      // 
      resources.ApplyResources(this.labelNumberOfTBs, "labelNumberOfTBs");
      this.tableLayoutPanelMain.SetColumnSpan(this.labelNumberOfTBs, 2);
      this.labelNumberOfTBs.Name = "labelNumberOfTBs";
      // 
      // labelNumberOfTBITems
      // 
      resources.ApplyResources(this.labelNumberOfTBITems, "labelNumberOfTBITems");
      this.tableLayoutPanelMain.SetColumnSpan(this.labelNumberOfTBITems, 2);
      this.labelNumberOfTBITems.Name = "labelNumberOfTBITems";
      // 
      // labelNumberOfTBGs
      // 
      resources.ApplyResources(this.labelNumberOfTBGs, "labelNumberOfTBGs");
      this.tableLayoutPanelMain.SetColumnSpan(this.labelNumberOfTBGs, 2);
      this.labelNumberOfTBGs.Name = "labelNumberOfTBGs";
      // 
      // labelTBTabs
      // 
      resources.ApplyResources(this.labelTBTabs, "labelTBTabs");
      this.tableLayoutPanelMain.SetColumnSpan(this.labelTBTabs, 2);
      this.labelTBTabs.Name = "labelTBTabs";
      // 
      // labelBitmaps
      // 
      resources.ApplyResources(this.labelBitmaps, "labelBitmaps");
      this.tableLayoutPanelMain.SetColumnSpan(this.labelBitmaps, 2);
      this.labelBitmaps.Name = "labelBitmaps";
      // 
      // textBoxTBs
      // 
      this.textBoxTBs.BorderStyle = System.Windows.Forms.BorderStyle.None;
      resources.ApplyResources(this.textBoxTBs, "textBoxTBs");
      this.textBoxTBs.Name = "textBoxTBs";
      this.textBoxTBs.ReadOnly = true;
      this.textBoxTBs.TabStop = false;
      // 
      // textBoxTBItems
      // 
      this.textBoxTBItems.BorderStyle = System.Windows.Forms.BorderStyle.None;
      resources.ApplyResources(this.textBoxTBItems, "textBoxTBItems");
      this.textBoxTBItems.Name = "textBoxTBItems";
      this.textBoxTBItems.ReadOnly = true;
      this.textBoxTBItems.TabStop = false;
      // 
      // textBoxTBGs
      // 
      this.textBoxTBGs.BorderStyle = System.Windows.Forms.BorderStyle.None;
      resources.ApplyResources(this.textBoxTBGs, "textBoxTBGs");
      this.textBoxTBGs.Name = "textBoxTBGs";
      this.textBoxTBGs.ReadOnly = true;
      this.textBoxTBGs.TabStop = false;
      // 
      // textBoxTBGTabs
      // 
      this.textBoxTBGTabs.BorderStyle = System.Windows.Forms.BorderStyle.None;
      resources.ApplyResources(this.textBoxTBGTabs, "textBoxTBGTabs");
      this.textBoxTBGTabs.Name = "textBoxTBGTabs";
      this.textBoxTBGTabs.ReadOnly = true;
      this.textBoxTBGTabs.TabStop = false;
      // 
      // textBoxBitmaps
      // 
      this.textBoxBitmaps.BorderStyle = System.Windows.Forms.BorderStyle.None;
      resources.ApplyResources(this.textBoxBitmaps, "textBoxBitmaps");
      this.textBoxBitmaps.Name = "textBoxBitmaps";
      this.textBoxBitmaps.ReadOnly = true;
      this.textBoxBitmaps.TabStop = false;
      // 
      // labelPlugIn
      // 
      resources.ApplyResources(this.labelPlugIn, "labelPlugIn");
      this.labelPlugIn.Name = "labelPlugIn";
      // 
      // buttonHelp
      // 
      resources.ApplyResources(this.buttonHelp, "buttonHelp");
      this.buttonHelp.Name = "buttonHelp";
      this.buttonHelp.UseVisualStyleBackColor = true;
      this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
      // 
      // buttonOK
      // 
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      // 
      // toolTip1
      // 
      this.toolTip1.IsBalloon = true;
      // 
      // textBoxGuid
      // 
      resources.ApplyResources(this.textBoxGuid, "textBoxGuid");
      this.textBoxGuid.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.tableLayoutPanelMain.SetColumnSpan(this.textBoxGuid, 2);
      this.textBoxGuid.Name = "textBoxGuid";
      this.textBoxGuid.ReadOnly = true;
      this.textBoxGuid.TabStop = false;
      this.toolTip1.SetToolTip(this.textBoxGuid, resources.GetString("textBoxGuid.ToolTip"));
      // 
      // comboBoxPlugIns
      // 
      resources.ApplyResources(this.comboBoxPlugIns, "comboBoxPlugIns");
      this.tableLayoutPanelMain.SetColumnSpan(this.comboBoxPlugIns, 2);
      this.comboBoxPlugIns.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxPlugIns.FormattingEnabled = true;
      this.comboBoxPlugIns.IncludeSelectPlugInItem = true;
      this.comboBoxPlugIns.Name = "comboBoxPlugIns";
      this.toolTip1.SetToolTip(this.comboBoxPlugIns, resources.GetString("comboBoxPlugIns.ToolTip"));
      // 
      // labelGuid
      // 
      resources.ApplyResources(this.labelGuid, "labelGuid");
      this.labelGuid.Name = "labelGuid";
      // 
      // tableLayoutPanelMain
      // 
      resources.ApplyResources(this.tableLayoutPanelMain, "tableLayoutPanelMain");
      this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelButtons, 0, 9);
      this.tableLayoutPanelMain.Controls.Add(this.labelPlugIn, 0, 0);
      this.tableLayoutPanelMain.Controls.Add(this.textBoxGuid, 1, 1);
      this.tableLayoutPanelMain.Controls.Add(this.comboBoxPlugIns, 1, 0);
      this.tableLayoutPanelMain.Controls.Add(this.labelGuid, 0, 1);
      this.tableLayoutPanelMain.Controls.Add(this.textBoxBitmaps, 2, 7);
      this.tableLayoutPanelMain.Controls.Add(this.textBoxFileName, 1, 2);
      this.tableLayoutPanelMain.Controls.Add(this.textBoxTBGTabs, 2, 6);
      this.tableLayoutPanelMain.Controls.Add(this.labelFileName, 0, 2);
      this.tableLayoutPanelMain.Controls.Add(this.textBoxTBGs, 2, 5);
      this.tableLayoutPanelMain.Controls.Add(this.labelNumberOfTBs, 0, 3);
      this.tableLayoutPanelMain.Controls.Add(this.textBoxTBItems, 2, 4);
      this.tableLayoutPanelMain.Controls.Add(this.labelNumberOfTBITems, 0, 4);
      this.tableLayoutPanelMain.Controls.Add(this.textBoxTBs, 2, 3);
      this.tableLayoutPanelMain.Controls.Add(this.labelNumberOfTBGs, 0, 5);
      this.tableLayoutPanelMain.Controls.Add(this.labelBitmaps, 0, 7);
      this.tableLayoutPanelMain.Controls.Add(this.labelTBTabs, 0, 6);
      this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
      // 
      // tableLayoutPanelButtons
      // 
      resources.ApplyResources(this.tableLayoutPanelButtons, "tableLayoutPanelButtons");
      this.tableLayoutPanelMain.SetColumnSpan(this.tableLayoutPanelButtons, 3);
      this.tableLayoutPanelButtons.Controls.Add(this.buttonHelp, 3, 0);
      this.tableLayoutPanelButtons.Controls.Add(this.buttonCancel, 2, 0);
      this.tableLayoutPanelButtons.Controls.Add(this.buttonOK, 1, 0);
      this.tableLayoutPanelButtons.Name = "tableLayoutPanelButtons";
      // 
      // RuiFilePropertiesForm
      // 
      this.AcceptButton = this.buttonOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.tableLayoutPanelMain);
      this.DoubleBuffered = true;
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "RuiFilePropertiesForm";
      this.ShowInTaskbar = false;
      this.tableLayoutPanelMain.ResumeLayout(false);
      this.tableLayoutPanelMain.PerformLayout();
      this.tableLayoutPanelButtons.ResumeLayout(false);
      this.tableLayoutPanelButtons.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
