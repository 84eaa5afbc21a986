/*
 * Shows a modal dialog for editing one menu item's type (normal, check or radio) and its enabled,
 * checked and demand-load flags. Edit checks its arguments, backs up the file's bitmaps, builds
 * the dialog, and copies the item into the controls through InitializeEditor. OnClosing writes the
 * controls back to the same item only when the result is OK. Edit then keeps or restores the
 * bitmap backup depending on that result. The C++ and C# buttons open a separate code form on the
 * same file and item.
 */
using System;
using System.Text;
using System.Windows.Forms;

using MIROZO.WinForms;

using Toolbars;

namespace Toolbars.MenuEditor
{
  /// <summary>
  /// The constructor is private, so instances come only from Edit, which takes the backup and loads
  /// the item before showing the dialog.
  /// </summary>
  sealed class MenuItemPluInProperties : System.Windows.Forms.Form
  {
    /// <summary>
    /// Both fields are set once by InitializeEditor; OnClosing writes results into m_EditMenuItem,
    /// so the caller sees the edits on the object it passed in.
    /// </summary>
    private RuiFile m_RuiFile;
    private EditMenuItem m_EditMenuItem;

    // We should always use this method to create a MenuItemPluInProperties dialog
    internal static System.Windows.Forms.DialogResult Edit(System.Windows.Forms.IWin32Window owner,
                                                           RuiFile rui_file, ref EditMenuItem item)
    {
      // These checks sit outside the try block, so a null argument reaches the caller as
      // ArgumentNullException instead of going to the exception report.
      if (rui_file == null)
        throw new ArgumentNullException("rui_file");
      if (item == null)
        throw new ArgumentNullException("item");

      try
      {
        MenuItemPluInProperties properties_dialog = new MenuItemPluInProperties();
        // The backup is taken before the dialog opens, so bitmap changes made while it is open can
        // be rolled back if the user does not confirm.
        rui_file.Bitmaps.MakeBackup();
        // The wait cursor covers only the control setup; it is reset before ShowDialog so the open
        // dialog shows the normal cursor.
        Cursor.Current = Cursors.WaitCursor;
        properties_dialog.InitializeEditor(rui_file, ref item);

        if (owner == null)
          owner = RhinoWindows.RhinoWinApp.MainWindow;

        Cursor.Current = Cursors.Default;
        DialogResult dr = properties_dialog.ShowDialog(owner);
        // Only OK discards the backup; Cancel or any other result restores the bitmaps as they
        // were before Edit.
        if (dr == DialogResult.OK)
          rui_file.Bitmaps.DeleteBackup();
        else
          rui_file.Bitmaps.RestoreBackup();

        properties_dialog.Dispose();

        return dr;
      }
      catch (Exception x)
      {
        // A failure anywhere in the dialog's lifetime is reported here, and the method falls
        // through to return Abort.
        Rhino.Runtime.HostUtils.ExceptionReport(x);
      }

      return DialogResult.Abort;
    }





    #region private stuff
    readonly Rhino.UI.InitializeFormOrUserControlComponent m_InitializeFormOrUserControlComponent
      = new Rhino.UI.InitializeFormOrUserControlComponent();

    private MenuItemPluInProperties()
    {
      // This call is required by the Windows Form Designer.
      InitializeComponent();

      //
      // Add any constructor code after InitializeComponent call
      // 
      if (components == null)
        components = new System.ComponentModel.Container();

      m_InitializeFormOrUserControlComponent.AttachToForm(this, Toolbars.ToolbarsPlugIn.ThePlugIn);
    }

    void InitializeEditor(RuiFile rui_file, ref EditMenuItem item)
    {
      m_RuiFile = rui_file;
      m_EditMenuItem = item;

      // Any item type other than Check or Radio is shown as Normal.
      if (m_EditMenuItem.ItemType == MenuItem.kItemType.Check)
        radioButtonCheck.Checked = true;
      else if (m_EditMenuItem.ItemType == MenuItem.kItemType.Radio)
        radioButtonRadio.Checked = true;
      else
        radioButtonNormal.Checked = true;

      checkBoxEnabled.Checked = m_EditMenuItem.IsEnabled;
      checkBoxChecked.Checked = m_EditMenuItem.IsChecked;
      checkBoxDemandLoad.Checked = m_EditMenuItem.IsDemandLoadUpdatePlugIn;
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      // Values are copied back only on OK, so cancelling leaves the item unchanged.
      base.OnClosing(e);

      if (DialogResult == DialogResult.OK)
      {
        if (radioButtonCheck.Checked)
          m_EditMenuItem.ItemType = MenuItem.kItemType.Check;
        else if (radioButtonRadio.Checked)
          m_EditMenuItem.ItemType = MenuItem.kItemType.Radio;
        else
          m_EditMenuItem.ItemType = MenuItem.kItemType.Normal;

        m_EditMenuItem.IsEnabled = checkBoxEnabled.Checked;
        m_EditMenuItem.IsChecked = checkBoxChecked.Checked;
        m_EditMenuItem.IsDemandLoadUpdatePlugIn = checkBoxDemandLoad.Checked;
      }
    }

    RuiFile File
    {
      get { return m_RuiFile; }
    }

    /// <summary>
    /// The code form gets the item before this dialog's own control values are written back, which
    /// happens only in OnClosing.
    /// </summary>
    private void buttonCpp_Click(object sender, EventArgs e)
    {
      MenuItemUpdateCodeForm.Edit(this, File, m_EditMenuItem, true);
    }

    private void buttonCSharp_Click(object sender, EventArgs e)
    {
      // Same form as the C++ button; the false flag is the only difference between the two calls.
      MenuItemUpdateCodeForm.Edit(this, File, m_EditMenuItem, false);
    }

    private void buttonHelp_Click(object sender, EventArgs e)
    {
      Rhino.UI.RhinoHelp.Show("ToolbarsAndMenus/Workspace_Editor.htm");
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Components are disposed only on an explicit Dispose, not during finalization.
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MenuItemPluInProperties));
      this.buttonHelp = new System.Windows.Forms.Button();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.checkBoxDemandLoad = new System.Windows.Forms.CheckBox();
      this.checkBoxChecked = new System.Windows.Forms.CheckBox();
      this.checkBoxEnabled = new System.Windows.Forms.CheckBox();
      this.radioButtonRadio = new System.Windows.Forms.RadioButton();
      this.radioButtonCheck = new System.Windows.Forms.RadioButton();
      this.radioButtonNormal = new System.Windows.Forms.RadioButton();
      this.buttonCpp = new System.Windows.Forms.Button();
      this.buttonCSharp = new System.Windows.Forms.Button();
      this.labelPlugIn = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.labelDefaults = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.labelType = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.SuspendLayout();
      // 
      // buttonHelp
      // 
      resources.ApplyResources(this.buttonHelp, "buttonHelp");
      this.buttonHelp.Image = global::Toolbars.Properties.Resources.help16x16;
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
      // checkBoxDemandLoad
      // 
      resources.ApplyResources(this.checkBoxDemandLoad, "checkBoxDemandLoad");
      this.checkBoxDemandLoad.Name = "checkBoxDemandLoad";
      this.toolTip1.SetToolTip(this.checkBoxDemandLoad, resources.GetString("checkBoxDemandLoad.ToolTip"));
      this.checkBoxDemandLoad.UseVisualStyleBackColor = true;
      // 
      // checkBoxChecked
      // 
      resources.ApplyResources(this.checkBoxChecked, "checkBoxChecked");
      this.checkBoxChecked.Name = "checkBoxChecked";
      this.toolTip1.SetToolTip(this.checkBoxChecked, resources.GetString("checkBoxChecked.ToolTip"));
      this.checkBoxChecked.UseVisualStyleBackColor = true;
      // 
      // checkBoxEnabled
      // 
      resources.ApplyResources(this.checkBoxEnabled, "checkBoxEnabled");
      this.checkBoxEnabled.Name = "checkBoxEnabled";
      this.toolTip1.SetToolTip(this.checkBoxEnabled, resources.GetString("checkBoxEnabled.ToolTip"));
      this.checkBoxEnabled.UseVisualStyleBackColor = true;
      // 
      // radioButtonRadio
      // 
      resources.ApplyResources(this.radioButtonRadio, "radioButtonRadio");
      this.radioButtonRadio.Name = "radioButtonRadio";
      this.radioButtonRadio.TabStop = true;
      this.toolTip1.SetToolTip(this.radioButtonRadio, resources.GetString("radioButtonRadio.ToolTip"));
      this.radioButtonRadio.UseVisualStyleBackColor = true;
      // 
      // radioButtonCheck
      // 
      resources.ApplyResources(this.radioButtonCheck, "radioButtonCheck");
      this.radioButtonCheck.Name = "radioButtonCheck";
      this.radioButtonCheck.TabStop = true;
      this.toolTip1.SetToolTip(this.radioButtonCheck, resources.GetString("radioButtonCheck.ToolTip"));
      this.radioButtonCheck.UseVisualStyleBackColor = true;
      // 
      // radioButtonNormal
      // 
      resources.ApplyResources(this.radioButtonNormal, "radioButtonNormal");
      this.radioButtonNormal.Name = "radioButtonNormal";
      this.radioButtonNormal.TabStop = true;
      this.toolTip1.SetToolTip(this.radioButtonNormal, resources.GetString("radioButtonNormal.ToolTip"));
      this.radioButtonNormal.UseVisualStyleBackColor = true;
      // 
      // buttonCpp
      // 
      this.buttonCpp.Image = global::Toolbars.Properties.Resources.CPlusPlus;
      resources.ApplyResources(this.buttonCpp, "buttonCpp");
      this.buttonCpp.Name = "buttonCpp";
      this.toolTip1.SetToolTip(this.buttonCpp, resources.GetString("buttonCpp.ToolTip"));
      this.buttonCpp.UseVisualStyleBackColor = true;
      this.buttonCpp.Click += new System.EventHandler(this.buttonCpp_Click);
      // 
      // buttonCSharp
      // 
      this.buttonCSharp.Image = global::Toolbars.Properties.Resources.CSharp;
      resources.ApplyResources(this.buttonCSharp, "buttonCSharp");
      this.buttonCSharp.Name = "buttonCSharp";
      this.toolTip1.SetToolTip(this.buttonCSharp, resources.GetString("buttonCSharp.ToolTip"));
      this.buttonCSharp.UseVisualStyleBackColor = true;
      this.buttonCSharp.Click += new System.EventHandler(this.buttonCSharp_Click);
      // 
      // labelPlugIn
      // 
      resources.ApplyResources(this.labelPlugIn, "labelPlugIn");
      this.labelPlugIn.Name = "labelPlugIn";
      this.labelPlugIn.RMAUI_UseSpecialColor = false;
      // 
      // labelDefaults
      // 
      resources.ApplyResources(this.labelDefaults, "labelDefaults");
      this.labelDefaults.Name = "labelDefaults";
      this.labelDefaults.RMAUI_UseSpecialColor = false;
      // 
      // labelType
      // 
      resources.ApplyResources(this.labelType, "labelType");
      this.labelType.Name = "labelType";
      this.labelType.RMAUI_UseSpecialColor = false;
      // 
      // toolTip1
      // 
      this.toolTip1.IsBalloon = true;
      // 
      // MenuItemPluInProperties
      // 
      this.AcceptButton = this.buttonOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.buttonCSharp);
      this.Controls.Add(this.buttonCpp);
      this.Controls.Add(this.checkBoxDemandLoad);
      this.Controls.Add(this.labelPlugIn);
      this.Controls.Add(this.checkBoxChecked);
      this.Controls.Add(this.labelDefaults);
      this.Controls.Add(this.checkBoxEnabled);
      this.Controls.Add(this.radioButtonRadio);
      this.Controls.Add(this.radioButtonCheck);
      this.Controls.Add(this.radioButtonNormal);
      this.Controls.Add(this.labelType);
      this.Controls.Add(this.buttonHelp);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.buttonCancel);
      this.DoubleBuffered = true;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "MenuItemPluInProperties";
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    private System.ComponentModel.IContainer components; // a list of components to dispose when the dialog closes.
    private System.Windows.Forms.Button buttonHelp;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.CheckBox checkBoxDemandLoad;
    private RMAUISeparatorLabel labelPlugIn;
    private System.Windows.Forms.CheckBox checkBoxChecked;
    private RMAUISeparatorLabel labelDefaults;
    private System.Windows.Forms.CheckBox checkBoxEnabled;
    private System.Windows.Forms.RadioButton radioButtonRadio;
    private System.Windows.Forms.RadioButton radioButtonCheck;
    private System.Windows.Forms.RadioButton radioButtonNormal;
    private RMAUISeparatorLabel labelType;
    private System.Windows.Forms.Button buttonCpp;
    private System.Windows.Forms.Button buttonCSharp;
    private System.Windows.Forms.ToolTip toolTip1;
    #endregion
  }
}
