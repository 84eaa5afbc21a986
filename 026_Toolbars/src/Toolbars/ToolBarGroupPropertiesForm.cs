/*
 * Shows a modal dialog for editing a toolbar group's name and its hide-single-tab setting, with
 * the group's file name shown read-only. Edit gives the dialog a clone when the group belongs to a
 * file, and after OK passes that clone to the file's ToolBarGroups.ModifyItem. A group without a
 * file is edited directly. The OK handler rejects an empty name before writing anything to the
 * group.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;

using Rhino;
using Rhino.UI;
using Rhino.DocObjects;
using Rhino.Runtime;

namespace Toolbars
{
  internal class ToolBarGroupPropertiesForm : System.Windows.Forms.Form
  {
    #region Form creation

    /// <summary>
    /// A null group throws before the try block, so the exception reaches the caller instead of
    /// being reported. Returns the dialog's result, or Abort when cloning gives null or an
    /// exception is reported.
    /// </summary>
    public static System.Windows.Forms.DialogResult Edit(IWin32Window owner, ToolBarGroup group)
    {
      if (group == null)
        throw new ArgumentNullException("group");

      try
      {
        if (null == owner)
          owner = RhinoWindows.RhinoWinApp.MainWindow;

        ToolBarGroup clonedGroup = (null == group.File) ? group : group.Clone();

        if (null == clonedGroup)
          return DialogResult.Abort;

        ToolBarGroupPropertiesForm dlg = new ToolBarGroupPropertiesForm(clonedGroup);
        dlg.ShowDialog(owner);

        // Changes are committed only on OK and only for a group in a file. On Cancel the original
        // is untouched because the dialog edited the clone.
        if (DialogResult.OK == dlg.DialogResult && null != clonedGroup.File)
          clonedGroup.File.ToolBarGroups.ModifyItem(group.ID, clonedGroup);

        DialogResult dr = dlg.DialogResult;
        dlg.Dispose();

        return dr;
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
      return DialogResult.Abort;
    }

    private readonly Rhino.UI.InitializeFormOrUserControlComponent m_InitializeFormOrUserControlComponent = new Rhino.UI.InitializeFormOrUserControlComponent();

    private ToolBarGroupPropertiesForm()
    {
      InitializeComponent();
    }

    public ToolBarGroupPropertiesForm(ToolBarGroup group)
    {
      InitializeComponent();
      if (null != group)
      {
        m_group = group;
        textBoxName.Text = group.TextString;
        checkBoxHideSingleTab.Checked = group.HideSingleTab;

        if (null != group.File)
          textBoxFileName.Text = group.File.FileName;
      }
      if (null == components)
        components = new System.ComponentModel.Container();

      m_InitializeFormOrUserControlComponent.AttachToForm(this, ToolbarsPlugIn.ThePlugIn);
    }

    #endregion

    private readonly ToolBarGroup m_group;

    private IContainer components;

    private System.Windows.Forms.Label labelFileName;
    private System.Windows.Forms.TextBox textBoxFileName;
    private System.Windows.Forms.Label labelName;
    private System.Windows.Forms.TextBox textBoxName;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonHelp;
    private System.Windows.Forms.CheckBox checkBoxHideSingleTab;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;

    #region Form events

    /// <summary>
    /// An empty name shows a warning and keeps the dialog open with the name selected. Otherwise
    /// the name and checkbox are copied into m_group and the dialog closes with OK.
    /// </summary>
    private void buttonOK_Click(object sender, EventArgs e)
    {
      if (string.IsNullOrEmpty(textBoxName.Text))
      {
        System.Windows.Forms.MessageBox.Show(this, Localization.LocalizeString("Name can not be empty", 249), Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
        textBoxName.SelectAll();
        textBoxName.Focus();
        return;
      }

      if (null != m_group)
      {
        m_group.TextString = textBoxName.Text;
        m_group.HideSingleTab = checkBoxHideSingleTab.Checked;

        DialogResult = DialogResult.OK;
        Close();
      }
    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
      DialogResult = System.Windows.Forms.DialogResult.Cancel;
      Close();
    }

    private void buttonHelp_Click(object sender, EventArgs e)
    {
      RhinoHelp.Show("options/toolbars.htm#Toolbar_Properties");
    }

    #endregion


    #region Component Designer generated code

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolBarGroupPropertiesForm));
      this.labelFileName = new System.Windows.Forms.Label();
      this.textBoxFileName = new System.Windows.Forms.TextBox();
      this.labelName = new System.Windows.Forms.Label();
      this.textBoxName = new System.Windows.Forms.TextBox();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonHelp = new System.Windows.Forms.Button();
      this.checkBoxHideSingleTab = new System.Windows.Forms.CheckBox();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
      this.tableLayoutPanel1.SuspendLayout();
      this.tableLayoutPanel2.SuspendLayout();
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
      this.textBoxFileName.Name = "textBoxFileName";
      this.textBoxFileName.ReadOnly = true;
      this.textBoxFileName.TabStop = false;
      // 
      // labelName
      // 
      resources.ApplyResources(this.labelName, "labelName");
      this.labelName.Name = "labelName";
      // 
      // textBoxName
      // 
      resources.ApplyResources(this.textBoxName, "textBoxName");
      this.textBoxName.Name = "textBoxName";
      // 
      // buttonOK
      // 
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.None;
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // buttonHelp
      // 
      resources.ApplyResources(this.buttonHelp, "buttonHelp");
      this.buttonHelp.Name = "buttonHelp";
      this.buttonHelp.UseVisualStyleBackColor = true;
      this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
      // 
      // checkBoxHideSingleTab
      // 
      resources.ApplyResources(this.checkBoxHideSingleTab, "checkBoxHideSingleTab");
      this.tableLayoutPanel1.SetColumnSpan(this.checkBoxHideSingleTab, 2);
      this.checkBoxHideSingleTab.Name = "checkBoxHideSingleTab";
      this.checkBoxHideSingleTab.UseVisualStyleBackColor = true;
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 3);
      this.tableLayoutPanel1.Controls.Add(this.checkBoxHideSingleTab, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.labelName, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.textBoxName, 1, 0);
      this.tableLayoutPanel1.Controls.Add(this.textBoxFileName, 1, 2);
      this.tableLayoutPanel1.Controls.Add(this.labelFileName, 0, 2);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // tableLayoutPanel2
      // 
      resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
      this.tableLayoutPanel2.Controls.Add(this.buttonOK, 0, 0);
      this.tableLayoutPanel2.Controls.Add(this.buttonHelp, 2, 0);
      this.tableLayoutPanel2.Controls.Add(this.buttonCancel, 1, 0);
      this.tableLayoutPanel2.Name = "tableLayoutPanel2";
      // 
      // ToolBarGroupPropertiesForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tableLayoutPanel1);
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ToolBarGroupPropertiesForm";
      this.ShowInTaskbar = false;
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.tableLayoutPanel2.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
  }
}
