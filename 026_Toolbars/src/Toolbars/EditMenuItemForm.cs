/*
 * Modal dialog that edits one menu item's type, macro, default enabled and checked states and
 * demand-load flag. The static Edit method clones the item, fills the form from the clone through
 * InitializeEditor, and copies the clone back into the original only when the dialog returns OK.
 * OnClosing writes the control values into the clone after UpdateMacro accepts the macro box, and
 * keeps the dialog open otherwise. The macro combo box handlers keep the macro button's caption
 * and the box's text colour in step with whether a known macro is selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Rhino.UI.Controls;
using Rhino.UI.Controls.Internal;
using Rhino.PlugIns;

namespace Toolbars
{
  /// <summary>
  /// Works on the MenuItem passed to InitializeEditor; when opened through Edit that is a clone, so
  /// Cancel leaves the caller's item untouched.
  /// </summary>
  class EditMenuItemForm : Form
  {
    readonly Rhino.UI.InitializeFormOrUserControlComponent m_InitializeFormOrUserControlComponent = new Rhino.UI.InitializeFormOrUserControlComponent();

    public EditMenuItemForm()
    {
      InitializeComponent();
      // Runs after InitializeComponent so that the controls already exist when the component is
      // attached with the plug-in.
      m_InitializeFormOrUserControlComponent.AttachToForm(this, ToolbarsPlugIn.ThePlugIn);
    }

    /// <summary>
    /// Set by InitializeEditor; OnClosing and the macro button handler read it, so they need
    /// InitializeEditor to have run first.
    /// </summary>
    MenuItem m_MenuItem;

    public void InitializeEditor(MenuItem item)
    {
      // The macro list comes from the parent's file, so a missing parent or parent file is
      // rejected here as a null argument.
      if (item == null || item.ParentItem == null || item.ParentItem.File == null)
      {
        throw new System.ArgumentNullException("item");
      }

      if (item.ItemType == MenuItem.kItemType.Separator)
      {
        throw new System.Exception("Can't edit menu separator");
      }

      m_MenuItem = item;

      if (m_MenuItem.ItemType == MenuItem.kItemType.Check)
        radioButtonCheck.Checked = true;
      else if (m_MenuItem.ItemType == MenuItem.kItemType.Radio)
        radioButtonRadio.Checked = true;
      else
        radioButtonNormal.Checked = true;

      comboBoxMacro.Initialize(m_MenuItem.ParentItem.File.Macros, false, m_MenuItem.MacroLibraryId, m_MenuItem.MacroId);
      // A stored macro ID that matches no entry in the list is shown as text instead of leaving
      // the box blank, so the user sees it went unresolved.
      if (comboBoxMacro.SelectedIndex < 0 && m_MenuItem.MacroId != System.Guid.Empty)
      {
        comboBoxMacro.Text = string.Format(Rhino.UI.Localization.LocalizeString("Macro id \"{0}\" not found", 60), m_MenuItem.MacroId.ToString());
      }
      // With no selection this turns the caption to "New..." and the box text red.
      UpdateEditButton();

      checkBoxEnabled.Checked = m_MenuItem.IsEnabled;
      checkBoxChecked.Checked = m_MenuItem.IsChecked;
      checkBoxDemandLoad.Checked = m_MenuItem.IsDemandLoadUpdatePlugIn;

      // Read-only C++ sample that registers an update handler for this file, menu and item ID
      // triple and checks the item when its ID matches.
      textBoxCppCode.Text =
          "// " + item.File.ID.ToString() + "\r\n"
        + "static const UUID idFile = " + Utilities.GuidToCppStructString(item.File.ID) + ";\r\n"
        + "// " + item.ParentItem.ID.ToString() + "\r\n"
        + "static const UUID idMenu = " + Utilities.GuidToCppStructString(item.ParentItem.ID) + ";\r\n"
        + "// " + item.ID.ToString() + "\r\n"
        + "static const UUID idMenuItem = " + Utilities.GuidToCppStructString(item.ID) + ";\r\n\r\n"
        + "class CMyRuiOnUpdateMenuItems : public CRuiOnUpdateMenuItems\r\n"
        + "{\r\n"
        + "public:\r\n"
        + "  CMyRuiOnUpdateMenuItems()\r\n"
        + "  {\r\n"
        + "    RegisterMenuItem(idFile, idMenu, idMenuItem);\r\n"
        + "  };\r\n"
        + "  void OnUpdateMenuItem(UUID idFile, UUID idMenu, UUID idItem, CRuiUpdateUi& cmdui)\r\n"
        + "  {\r\n"
        + "    // Check menu item\r\n"
        + "    if (idMenuItem == idItem)\r\n"
        + "      cmdui.SetCheck(true);\r\n"
        + "  };\r\n" + "};\r\n";
    }

    /// <summary>
    /// Returns the dialog result, or Abort when cloning yields null or any exception is caught and
    /// reported.
    /// </summary>
    static public DialogResult Edit(IWin32Window owner, MenuItem item)
    {
      if (item == null)
      {
        throw new System.ArgumentNullException("item");
      }

      if (item.ParentItem == null)
      {
        throw new System.ArgumentNullException("item", "ParentItem is null");
      }

      try
      {
        MenuItem clone = item.Clone();
        if (clone == null)
          return DialogResult.Abort;

        EditMenuItemForm form = new EditMenuItemForm();
        // The wait cursor covers only InitializeEditor, which fills the macro list.
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
        form.InitializeEditor(clone);
        if (owner == null)
          owner = RhinoWindows.RhinoWinApp.MainWindow;
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        DialogResult rc = form.ShowDialog(owner);
        // The original item changes only on OK; Cancel discards the edited clone.
        if (rc == DialogResult.OK)
          item.CopyFrom(clone);
        form.Dispose();
        return rc;
      }
      catch (Exception e) { Rhino.Runtime.HostUtils.ExceptionReport(e); }
      return DialogResult.Abort;
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      if (DialogResult == DialogResult.OK)
      {
        System.Guid guid, guidFile;
        // Verify that the macro is valid
        if (UpdateMacro(out guid, out guidFile))
        {
          if (radioButtonCheck.Checked)
            m_MenuItem.ItemType = MenuItem.kItemType.Check;
          else if (radioButtonRadio.Checked)
            m_MenuItem.ItemType = MenuItem.kItemType.Radio;
          else
            m_MenuItem.ItemType = MenuItem.kItemType.Normal;

          m_MenuItem.MacroLibraryId = guid;
          m_MenuItem.MacroId = guidFile;
          m_MenuItem.IsEnabled = checkBoxEnabled.Checked;
          m_MenuItem.IsChecked = checkBoxChecked.Checked;
          m_MenuItem.IsDemandLoadUpdatePlugIn = checkBoxDemandLoad.Checked;
        }
        else
        {
          // Cancelling the close keeps the dialog open with focus on the macro box so the user can
          // correct it.
          e.Cancel = true;
        }
      }

      base.OnClosing(e);
    }

    /// <summary>
    /// Typed text that matches no list entry is rejected with a warning; an empty box with no
    /// selection returns true with both outputs empty, which clears the macro.
    /// </summary>
    private bool UpdateMacro(out System.Guid guidFile, out System.Guid guid)
    {
      guid = System.Guid.Empty;
      guidFile = System.Guid.Empty;
      if (comboBoxMacro.SelectedIndex < 0)
      {
        if (!string.IsNullOrEmpty(comboBoxMacro.Text))
        {
          // Show a warning box if the text is not empty
          System.Windows.Forms.MessageBox.Show(this, Rhino.UI.Localization.LocalizeString("Invalid macro name", 61), Rhino.UI.Localization.LocalizeString("Edit Toolbar Item", 62), MessageBoxButtons.OK, MessageBoxIcon.Warning);
          comboBoxMacro.Focus();
          return false;
        }
      }
      else
      {
        Macro m = comboBoxMacro.SelectedMacro;
        if (m != null)
        {
          guid = m.ID;
          // Example: a macro from this item's file leaves the file output empty, while one from
          // another file sets it to that file's ID.
          if (m_MenuItem.File.ID != m.File.ID)
          {
            guidFile = m.File.ID;
          }
        }
      }
      return true;
    }

    private void UpdateEditButton()
    {
      bool newMacro;
      if (EditButtonShouldEdit())
      {
        buttonMacro.Text = Rhino.UI.Localization.LocalizeString("Edit...", 63);
        newMacro = (comboBoxMacro.SelectedIndex < 0);
      }
      else
      {
        buttonMacro.Text = Rhino.UI.Localization.LocalizeString("New...", 64);
        newMacro = true;
      }

      // Red marks text that will be treated as a new macro name; the colour is not changed while
      // the list is dropped down.
      if (newMacro && !comboBoxMacro.DroppedDown)
        comboBoxMacro.ForeColor = Color.Red;
      else
        comboBoxMacro.ForeColor = ForeColor;
    }

    bool EditButtonShouldEdit()
    {
      return comboBoxMacro.SelectedIndex >= 0;
    }

    private void buttonMacro_Click(object sender, EventArgs e)
    {
      try
      {
        Macro macro = comboBoxMacro.SelectedMacro;
        string name = string.Empty;

        // Without a selection the typed text seeds the new macro's name, and an empty box falls
        // back to the name NewItemName proposes.
        if (!EditButtonShouldEdit())
        {
          // create something NEW!!!
          name = comboBoxMacro.Text;
          if (string.IsNullOrEmpty(name))
          {
            name = m_MenuItem.File.Macros.NewItemName(string.Empty);
          }
        }

        MacroEditor dlg = new MacroEditor(
            m_MenuItem.File.Macros,
            (macro != null && macro.File != null) ? macro.File.ID : System.Guid.Empty,
            (macro != null ? macro.ID : System.Guid.Empty),
            name);
        dlg.ShowDialog(RhinoWindows.RhinoWinApp.MainWindow);
        if (dlg.DialogResult == DialogResult.OK)
        {
          // When macros were added, deleted or renamed, the list is rebuilt; otherwise only the
          // selection changes.
          if ((dlg.MacrosAdded > 0) || (dlg.MacrosDeleted > 0) || (dlg.MacrosRenamed > 0))
          {
            Cursor.Current = Cursors.WaitCursor;
            comboBoxMacro.Initialize(m_MenuItem.File.Macros, false, dlg.SelectedMacroFile, dlg.SelectedMacro);
            Cursor.Current = Cursors.Default;
          }
          else
          {
            comboBoxMacro.SelectMacro(dlg.SelectedMacroFile, dlg.SelectedMacro);
          }
        }
      }
      catch (Exception ex) { Rhino.Runtime.HostUtils.ExceptionReport(ex); }
    }

    /// <summary>
    /// The three combo box events refresh the button caption and colour after the user leaves,
    /// edits or types in the box.
    /// </summary>
    private void comboBoxMacro_Leave(object sender, EventArgs e)
    {
      UpdateEditButton();
    }

    private void comboBoxMacro_TextChanged(object sender, EventArgs e)
    {
      UpdateEditButton();
    }

    private void comboBoxMacro_TextUpdate(object sender, EventArgs e)
    {
      UpdateEditButton();
    }

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonHelp;
    private System.Windows.Forms.RadioButton radioButtonNormal;
    private System.Windows.Forms.RadioButton radioButtonCheck;
    private System.Windows.Forms.RadioButton radioButtonRadio;
    private Rhino.UI.Controls.MacroComboBox comboBoxMacro;
    private System.Windows.Forms.Button buttonMacro;
    private System.Windows.Forms.CheckBox checkBoxEnabled;
    private MIROZO.WinForms.RMAUISeparatorLabel labelType;
    private MIROZO.WinForms.RMAUISeparatorLabel labelMacro;
    private MIROZO.WinForms.RMAUISeparatorLabel labelDefaults;
    private System.Windows.Forms.CheckBox checkBoxChecked;
    private MIROZO.WinForms.RMAUISeparatorLabel labelPlugIn;
    private System.Windows.Forms.CheckBox checkBoxDemandLoad;
    private System.Windows.Forms.Label labelCppCode;
    private System.Windows.Forms.TextBox textBoxCppCode;

    /// <summary>
    /// Releases the designer's component container before the base form disposes the controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer-generated layout: text and positions come from the form's resources, OK and Cancel
    /// set the dialog result and act as the Enter and Escape keys, and the combo box events are
    /// wired to the handlers above.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditMenuItemForm));
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonHelp = new System.Windows.Forms.Button();
      this.radioButtonNormal = new System.Windows.Forms.RadioButton();
      this.radioButtonCheck = new System.Windows.Forms.RadioButton();
      this.radioButtonRadio = new System.Windows.Forms.RadioButton();
      this.buttonMacro = new System.Windows.Forms.Button();
      this.checkBoxEnabled = new System.Windows.Forms.CheckBox();
      this.checkBoxChecked = new System.Windows.Forms.CheckBox();
      this.checkBoxDemandLoad = new System.Windows.Forms.CheckBox();
      this.labelCppCode = new System.Windows.Forms.Label();
      this.textBoxCppCode = new System.Windows.Forms.TextBox();
      this.labelPlugIn = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.labelDefaults = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.labelMacro = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.comboBoxMacro = new Rhino.UI.Controls.MacroComboBox();
      this.labelType = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.SuspendLayout();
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
      // buttonHelp
      //
      resources.ApplyResources(this.buttonHelp, "buttonHelp");
      this.buttonHelp.Name = "buttonHelp";
      this.buttonHelp.UseVisualStyleBackColor = true;
      //
      // radioButtonNormal
      //
      resources.ApplyResources(this.radioButtonNormal, "radioButtonNormal");
      this.radioButtonNormal.Name = "radioButtonNormal";
      this.radioButtonNormal.TabStop = true;
      this.radioButtonNormal.UseVisualStyleBackColor = true;
      //
      // radioButtonCheck
      //
      resources.ApplyResources(this.radioButtonCheck, "radioButtonCheck");
      this.radioButtonCheck.Name = "radioButtonCheck";
      this.radioButtonCheck.TabStop = true;
      this.radioButtonCheck.UseVisualStyleBackColor = true;
      //
      // radioButtonRadio
      //
      resources.ApplyResources(this.radioButtonRadio, "radioButtonRadio");
      this.radioButtonRadio.Name = "radioButtonRadio";
      this.radioButtonRadio.TabStop = true;
      this.radioButtonRadio.UseVisualStyleBackColor = true;
      //
      // buttonMacro
      //
      resources.ApplyResources(this.buttonMacro, "buttonMacro");
      this.buttonMacro.Name = "buttonMacro";
      this.buttonMacro.UseVisualStyleBackColor = true;
      this.buttonMacro.Click += new System.EventHandler(this.buttonMacro_Click);
      //
      // checkBoxEnabled
      //
      resources.ApplyResources(this.checkBoxEnabled, "checkBoxEnabled");
      this.checkBoxEnabled.Name = "checkBoxEnabled";
      this.checkBoxEnabled.UseVisualStyleBackColor = true;
      //
      // checkBoxChecked
      //
      resources.ApplyResources(this.checkBoxChecked, "checkBoxChecked");
      this.checkBoxChecked.Name = "checkBoxChecked";
      this.checkBoxChecked.UseVisualStyleBackColor = true;
      //
      // checkBoxDemandLoad
      //
      resources.ApplyResources(this.checkBoxDemandLoad, "checkBoxDemandLoad");
      this.checkBoxDemandLoad.Name = "checkBoxDemandLoad";
      this.checkBoxDemandLoad.UseVisualStyleBackColor = true;
      //
      // labelCppCode
      //
      resources.ApplyResources(this.labelCppCode, "labelCppCode");
      this.labelCppCode.Name = "labelCppCode";
      //
      // textBoxCppCode
      //
      resources.ApplyResources(this.textBoxCppCode, "textBoxCppCode");
      this.textBoxCppCode.Name = "textBoxCppCode";
      this.textBoxCppCode.ReadOnly = true;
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
      // labelMacro
      //
      resources.ApplyResources(this.labelMacro, "labelMacro");
      this.labelMacro.Name = "labelMacro";
      this.labelMacro.RMAUI_UseSpecialColor = false;
      //
      // comboBoxMacro
      //
      resources.ApplyResources(this.comboBoxMacro, "comboBoxMacro");
      this.comboBoxMacro.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
      this.comboBoxMacro.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
      this.comboBoxMacro.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.comboBoxMacro.FormattingEnabled = true;
      this.comboBoxMacro.Items.AddRange(new object[] {
            resources.GetString("comboBoxMacro.Items"),
            resources.GetString("comboBoxMacro.Items1"),
            resources.GetString("comboBoxMacro.Items2"),
            resources.GetString("comboBoxMacro.Items3"),
            resources.GetString("comboBoxMacro.Items4"),
            resources.GetString("comboBoxMacro.Items5")});
      this.comboBoxMacro.Name = "comboBoxMacro";
      this.comboBoxMacro.Sorted = true;
      this.comboBoxMacro.Leave += new System.EventHandler(this.comboBoxMacro_Leave);
      this.comboBoxMacro.TextUpdate += new System.EventHandler(this.comboBoxMacro_TextUpdate);
      this.comboBoxMacro.TextChanged += new System.EventHandler(this.comboBoxMacro_TextChanged);
      //
      // labelType
      //
      resources.ApplyResources(this.labelType, "labelType");
      this.labelType.Name = "labelType";
      this.labelType.RMAUI_UseSpecialColor = false;
      //
      // EditMenuItemForm
      //
      this.AcceptButton = this.buttonOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.textBoxCppCode);
      this.Controls.Add(this.labelCppCode);
      this.Controls.Add(this.checkBoxDemandLoad);
      this.Controls.Add(this.labelPlugIn);
      this.Controls.Add(this.checkBoxChecked);
      this.Controls.Add(this.labelDefaults);
      this.Controls.Add(this.labelMacro);
      this.Controls.Add(this.checkBoxEnabled);
      this.Controls.Add(this.radioButtonRadio);
      this.Controls.Add(this.radioButtonCheck);
      this.Controls.Add(this.radioButtonNormal);
      this.Controls.Add(this.buttonHelp);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.buttonMacro);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.comboBoxMacro);
      this.Controls.Add(this.labelType);
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "EditMenuItemForm";
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
