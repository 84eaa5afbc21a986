/*
 * A modal dialog that edits the macro behind one menu item: its menu text, help text, script and
 * three bitmap sizes. Edit backs up the RUI file's bitmaps, fills the form through
 * InitializeEditor, and shows it. On OK it deletes the backup, and on any other result it restores
 * it. The form works on a clone of the selected macro and on three temporary bitmaps it owns. The
 * OK handler then does one of three things: points the item at an unchanged macro, modifies a file
 * macro in place, or adds a copy and repoints references to it. m_bOkayToClose lets that handler
 * keep the dialog open even though the OK button carries a DialogResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MIROZO.WinForms;
using Rhino;
using Rhino.Commands;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;

namespace Toolbars.MenuEditor
{
  internal sealed class MenuItemPropertiesForm : Form
  {
    /// <summary>
    /// Helper attached to this form, with the plug-in, in the constructor.
    /// </summary>
    private InitializeFormOrUserControlComponent m_InitializeFormOrUserControlComponent = new InitializeFormOrUserControlComponent();

    /// <summary>
    /// The item being edited; OK writes the chosen macro library ID, macro ID and menu text back
    /// into it, and File resolves the RUI file from its RuiFileID.
    /// </summary>
    private EditMenuItem m_EditMenuItem;
    /// <summary>
    /// False while InitializeEditor fills the controls, so the combo-box handlers ignore those
    /// programmatic changes; true afterwards.
    /// </summary>
    private bool m_bOnChangeEnabled;
    /// <summary>
    /// Set by EditBitmap when any size is changed, so OK treats the macro as edited even when all
    /// text matches; cleared by DisposeOfBitmaps.
    /// </summary>
    private bool m_bBitmapModified;

    /// <summary>
    /// OnClosing cancels the close while this is false and then resets it to true; buttonOK_Click
    /// clears it first and sets it again only on paths that should close.
    /// </summary>
    private bool m_bOkayToClose = true;

    /// <summary>
    /// Working clone of the selected macro, or null when none is selected; edits go here, not to
    /// the stored macro.
    /// </summary>
    private Macro m_Macro;
    /// <summary>
    /// Small, medium and large working bitmaps in that order; the form owns them and releases them
    /// in DisposeOfBitmaps.
    /// </summary>
    private Bitmap m_BitmapS;
    private Bitmap m_BitmapN;
    private Bitmap m_BitmapL;

    private MenuItemPropertiesForm()
    {
      InitializeComponent();
      m_InitializeFormOrUserControlComponent.AttachToForm(this, ToolbarsPlugIn.ThePlugIn);
      if (components == null)
        components = new Container();
    }

    /// <summary>
    /// Temporary bitmaps are released whether or not disposing is true, and the macro and item
    /// references are dropped.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
        if (components != null)
          components.Dispose();

      DisposeOfBitmaps();

      m_Macro = null;
      m_EditMenuItem = null;

      base.Dispose(disposing);
    }

    /// <summary>
    /// Resetting m_bBitmapModified here means a fresh macro selection starts with no pending bitmap
    /// edits.
    /// </summary>
    private void DisposeOfBitmaps()
    {
      if (m_BitmapS != null)
        m_BitmapS.Dispose();
      m_BitmapS = null;

      if (m_BitmapN != null)
        m_BitmapN.Dispose();
      m_BitmapN = null;

      if (m_BitmapL != null)
        m_BitmapL.Dispose();
      m_BitmapL = null;

      m_bBitmapModified = false;
    }

    /// <summary>
    /// Returns the dialog result, or Abort if anything throws; the item is passed by ref but is
    /// never reassigned.
    /// </summary>
    internal static DialogResult Edit(IWin32Window owner, RuiFile rui_file, ref EditMenuItem item)
    {
      if (rui_file == null)
        throw new ArgumentNullException("rui_file");
      if (item == null)
        throw new ArgumentNullException("item");

      try
      {
        MenuItemPropertiesForm dlg = new MenuItemPropertiesForm();

        // The backup lets bitmaps that OK adds or replaces while the dialog is still open be
        // rolled back when the final result is not OK.
        rui_file.Bitmaps.MakeBackup();

        Cursor.Current = Cursors.WaitCursor;
        dlg.InitializeEditor(rui_file, ref item);
        // With no owner given, the Rhino main window becomes the owner.
        if (owner == null)
          owner = RhinoWindows.RhinoWinApp.MainWindow;

        Cursor.Current = Cursors.Default;

        DialogResult answer = dlg.ShowDialog(owner);

        // Cancel and every other non-OK result restore the bitmap backup.
        if (answer == DialogResult.OK)
          rui_file.Bitmaps.DeleteBackup();
        else
          rui_file.Bitmaps.RestoreBackup();

        dlg.Dispose();

        return answer;
      }
      catch (Exception exception)
      {
        HostUtils.ExceptionReport(exception);
      }

      return DialogResult.Abort;
    }

    /// <summary>
    /// The change handlers are turned off first, so that initializing the combo box cannot fire
    /// SelectedIndexChanged and wipe the state set here.
    /// </summary>
    public void InitializeEditor(RuiFile ruiFile, ref EditMenuItem item)
    {
      m_bOnChangeEnabled = false;
      m_EditMenuItem = item;

      m_Macro = null;
      Macro macro = item.Macro;
      if (macro != null)
        m_Macro = macro.Clone();

      // Menu text comes from the item's RuiCreateMenu, while help text and script come from the
      // macro clone, or are empty without one.
      textBoxMenuText.Text = item.RuiCreateMenu.m_sMenuString;
      textBoxHelpText.Text = Macro == null ? String.Empty : Macro.HelpTextString;
      textBoxScript.Text = Macro == null ? String.Empty : Macro.Script;

      // The macro's library file ID and macro ID preselect it in the list; Guid.Empty is passed
      // for either value when it is absent.
      comboBoxMacro.Initialize(ruiFile.Macros, true, Macro == null || Macro.File == null ? Guid.Empty : Macro.File.ID, Macro == null ? Guid.Empty : Macro.ID);

      CreateTempBitmaps();
      buttonBitmap.Image = m_BitmapS;

      m_bOnChangeEnabled = true;
    }

    /// <summary>
    /// OnClosing lets OK veto the close that its DialogResult would otherwise cause; the flag is
    /// reset so a later Cancel or close button still works.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
      e.Cancel = !m_bOkayToClose;
      m_bOkayToClose = true;
      base.OnClosing(e);
    }

    private void buttonOK_Click(object sender, EventArgs e)
    {
      m_bOkayToClose = false;
      try
      {
        // Reads the macro back from its file's collection by ID; the result is null when no macro
        // is selected.
        Macro macroFromLib = Macro == null ? null : Macro.File.Macros.ItemFrom(Macro.ID);
        // With no macro and nothing typed or drawn, OK shows a message and the dialog stays open.
        if (macroFromLib == null && !m_bBitmapModified
            && String.IsNullOrEmpty(textBoxMenuText.Text)
            && String.IsNullOrEmpty(textBoxHelpText.Text)
            && String.IsNullOrEmpty(textBoxScript.Text))
        {
          m_bOkayToClose = false;
          MessageBox.Show(this, Rhino.UI.Localization.LocalizeString("You must select a macro", 301), Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          return;
        }

        bool bLibraryMacro = (macroFromLib != null && macroFromLib.File.IsLibraryFile);

        bool bOverwrite = true;

        List<MenuItem> menuItems = new List<MenuItem>();
        List<ToolBarItem> toolBarItemsL = new List<ToolBarItem>();
        List<ToolBarItem> toolBarItemsR = new List<ToolBarItem>();

        if (macroFromLib != null)
        {
          // Any difference from the stored macro (bitmap, menu text, help text or script, compared
          // case-sensitively) counts as an edit.
          if (m_bBitmapModified
              || String.Compare(textBoxMenuText.Text, macroFromLib.MenuTextString, false) != 0
              || String.Compare(textBoxHelpText.Text, macroFromLib.HelpTextString, false) != 0 
              || String.Compare(textBoxScript.Text, macroFromLib.Script, false) != 0 
             )
          {
            // A count above 1 means other items share this macro. The warning shows the toolbar
            // button count (left plus right) and the menu item count. Yes overwrites, No makes a
            // copy, and any other answer leaves the dialog open.
            if (File.Macros.MacroReferenceCount(bLibraryMacro ? macroFromLib.File.ID : Guid. Empty, macroFromLib.ID, ref menuItems, ref toolBarItemsL, ref toolBarItemsR) > 1)
            {
              ToolBarItemEditorOverwriteWarning overwrite_warning = new ToolBarItemEditorOverwriteWarning(macroFromLib.TextString, toolBarItemsL.Count + toolBarItemsR.Count, menuItems.Count);
              DialogResult result = overwrite_warning.ShowDialog(this);
              overwrite_warning.Dispose();

              if (result == DialogResult.Yes)
                bOverwrite = true;
              else if (result == DialogResult.No)
                bOverwrite = false;
              else
                return;
            }
          }
          else
          {
            // Unchanged macro: the item only needs to point at it. The library ID is kept for
            // library macros and is Guid.Empty otherwise.
            m_bOkayToClose = true;
            m_EditMenuItem.MacroLibraryID = macroFromLib.File.IsLibraryFile ? macroFromLib.File.ID : Guid.Empty;
            m_EditMenuItem.MacroID = macroFromLib.ID;
            m_EditMenuItem.MenuItemTextString = macroFromLib.MenuTextString;
            return;
          }
        }

        // Edits go onto the clone, or onto a new Macro when nothing was selected.
        Macro macro = Macro == null ? new Macro() : Macro;
        macro.MenuTextString = textBoxMenuText.Text;
        macro.HelpTextString = textBoxHelpText.Text;
        macro.Script = textBoxScript.Text;

        // Only a macro held in a non-library file, with overwrite chosen, is modified in place; a
        // library macro always falls through to the copy path below.
        bool bEditingAnExisting = (macroFromLib != null && !bLibraryMacro && bOverwrite);
        if (bEditingAnExisting)
        {
          // If the macro has no bitmap yet, it gets one: a new item from all three working
          // bitmaps, or a blank item if any is missing. Otherwise, when bitmaps were edited, each
          // existing size is replaced in place.
          Bitmap map = macroFromLib.File.Bitmaps.CachedExtractedBitmap(RuiSettings.ToolBar, macroFromLib.BitmapId);
          if (map == null && m_BitmapS != null && m_BitmapN != null && m_BitmapL != null)
          {
            macro.BitmapId = macroFromLib.BitmapId = macroFromLib.File.Bitmaps.AddItem(m_BitmapS, m_BitmapN, m_BitmapL);
          }
          else if (map == null)
          {
            macro.BitmapId = macroFromLib.BitmapId = macroFromLib.File.Bitmaps.AddBlankItem();
          }
          else if (m_bBitmapModified)
          {
            if (m_BitmapS != null)
              macroFromLib.File.Bitmaps.SetItemBitmap(BitmapCollections.CollectionImageSize.Small, Macro.BitmapId, m_BitmapS);

            if (m_BitmapN != null)
              macroFromLib.File.Bitmaps.SetItemBitmap(BitmapCollections.CollectionImageSize.Medium, Macro.BitmapId, m_BitmapN);

            if (m_BitmapL != null)
              macroFromLib.File.Bitmaps.SetItemBitmap(BitmapCollections.CollectionImageSize.Large, Macro.BitmapId, m_BitmapL);
          }

          // Replaces the stored macro with the edited clone, matched by ID.
          File.Macros.ModifyItem(macroFromLib.ID, macro);

          m_EditMenuItem.MacroLibraryID = Guid.Empty;
          m_EditMenuItem.MacroID = macroFromLib.ID;
          m_EditMenuItem.MenuItemTextString = macroFromLib.MenuTextString;
          m_bOkayToClose = true;
          return;
        }

        // The copy gets a new ID. Its name comes from NewItemName, based on the original name plus
        // " - Copy", or on an empty base for a brand-new macro.
        macro.CreateID();
        macro.TextString = File.Macros.NewItemName(macroFromLib == null ? String.Empty : (macroFromLib.TextString + Rhino.UI.Localization.LocalizeString(" - Copy", 260)));

        // Bitmaps are added only when all three sizes exist; otherwise, if no bitmap ID is set, a
        // blank item is used.
        if (m_BitmapS != null && m_BitmapN != null && m_BitmapL != null)
          macro.BitmapId = File.Bitmaps.AddItem(m_BitmapS, m_BitmapN, m_BitmapL);

        if (System.Guid.Empty == macro.BitmapId)
          macro.BitmapId = File.Bitmaps.AddBlankItem();

        // After adding, the clone is disposed and the stored macro is read back by the returned
        // index; its ID and menu text go into the item, or Guid.Empty and empty text if none is
        // found.
        int index = File.Macros.AddItem(macro);
        macro.Dispose();
        Macro newMacro = File.Macros.ItemFrom(index);
        m_EditMenuItem.MacroLibraryID = Guid.Empty;
        m_EditMenuItem.MacroID = newMacro == null ? System.Guid.Empty : newMacro.ID;
        m_EditMenuItem.MenuItemTextString = newMacro == null ? String.Empty : newMacro.MenuTextString;
        m_bOkayToClose = true;

        // For a library macro the user chose to overwrite, every reference collected earlier by
        // MacroReferenceCount is repointed at the new copy. That covers left and right toolbar
        // macros and menu items, each updated by cloning it and replacing it through its parent.
        if (bLibraryMacro && bOverwrite)
        {
          foreach (ToolBarItem item in toolBarItemsL)
          {
            ToolBarItem newItem = item.Clone();
            newItem.LeftMacroLibraryId = Guid.Empty;
            newItem.LeftMacroId = newMacro == null ? System.Guid.Empty : newMacro.ID;
            item.ParentItem.ModifyItem(item.ID, newItem);
          }
          foreach (ToolBarItem item in toolBarItemsR)
          {
            ToolBarItem newItem = item.Clone();
            newItem.RightMacroLibraryId = Guid.Empty;
            newItem.RightMacroId = newMacro == null ? Guid.Empty : newMacro.ID;
            item.ParentItem.ModifyItem(item.ID, newItem);
          }
          foreach (MenuItem item in menuItems)
          {
            MenuItem newItem = item.Clone();
            newItem.MacroLibraryId = Guid.Empty;
            newItem.MacroId = newMacro == null ? Guid.Empty : newMacro.ID;
            item.ParentItem.ModifyItem(item.ID, newItem);
          }
        }
      }
      catch (Exception exception)
      {
        // Any failure keeps the dialog open and reports the exception.
        m_bOkayToClose = false;
        HostUtils.ExceptionReport(exception);
      }
    }

    private void buttonHelp_Click(object sender, EventArgs e)
    {
      RhinoHelp.Show("ToolbarsAndMenus/Workspace_Editor.htm");
    }

    /// <summary>
    /// Fills only the null slots, so bitmaps already edited survive repeated calls. Each slot first
    /// takes the size extracted from the macro's file by BitmapId and falls back to a blank bitmap.
    /// </summary>
    private void CreateTempBitmaps()
    {
      if (Macro != null && Macro.File != null)
      {
        if (m_BitmapS == null)
          m_BitmapS = Macro.File.Bitmaps.ExtractBitmap(BitmapCollections.CollectionImageSize.Small, Macro.BitmapId);
        if (m_BitmapN == null)
          m_BitmapN = Macro.File.Bitmaps.ExtractBitmap(BitmapCollections.CollectionImageSize.Medium, Macro.BitmapId);
        if (m_BitmapL == null)
          m_BitmapL = Macro.File.Bitmaps.ExtractBitmap(BitmapCollections.CollectionImageSize.Large, Macro.BitmapId);
      }

      if (m_BitmapS == null)
        m_BitmapS = CreateNewBlankBitmap(BitmapCollections.CollectionImageSize.Small);
      if (m_BitmapN == null)
        m_BitmapN = CreateNewBlankBitmap(BitmapCollections.CollectionImageSize.Medium);
      if (m_BitmapL == null)
        m_BitmapL = CreateNewBlankBitmap(BitmapCollections.CollectionImageSize.Large);
    }

    /// <summary>
    /// Sizes the bitmap for the collection size and fills it with alpha 0, so the result is fully
    /// transparent in premultiplied ARGB.
    /// </summary>
    private Bitmap CreateNewBlankBitmap(BitmapCollections.CollectionImageSize collImageSize)
    {
      Bitmap map = new Bitmap(BitmapCollections.BitmapSize(collImageSize).Width, BitmapCollections.BitmapSize(collImageSize).Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
      using (Graphics g = Graphics.FromImage(map))
      using (Brush b = new SolidBrush(Color.FromArgb(0, RhUiColors.ButtonStartGradient)))
        g.FillRectangle(b, 0, 0, map.Width, map.Height);

      return map;
    }

    /// <summary>
    /// Any selection change drops the working bitmaps first. An index below 1 clears the macro and
    /// text, which also leaves the bitmap button empty because m_BitmapS is then null.
    /// </summary>
    private void comboBoxMacro_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (m_bOnChangeEnabled)
      {
        DisposeOfBitmaps();

        if (comboBoxMacro.SelectedIndex < 1)
        {
          m_Macro = null;
          textBoxMenuText.Text = String.Empty;
          textBoxHelpText.Text = String.Empty;
          textBoxScript.Text = String.Empty;
        }
        else
        {
          Macro item = comboBoxMacro.SelectedMacro;
          if (item != null)
          {
            m_Macro = item.Clone();
            textBoxMenuText.Text = item.MenuTextString;
            textBoxHelpText.Text = item.HelpTextString;
            textBoxScript.Text = item.Script;
            CreateTempBitmaps();
          }
        }

        buttonBitmap.Image = m_BitmapS;
      }
    }

    /// <summary>
    /// Highlights the combo text while nothing is selected and the list is closed; otherwise it
    /// uses the form's fore color.
    /// </summary>
    private void comboBoxMacro_Changed(object sender, EventArgs e)
    {
      if (m_bOnChangeEnabled)
      {
        if (comboBoxMacro.SelectedIndex < 0 && !comboBoxMacro.DroppedDown)
        {
          comboBoxMacro.ForeColor = System.Drawing.SystemColors.Highlight;
        }
        else
        {
          comboBoxMacro.ForeColor = ForeColor;
        }
      }
    }

    /// <summary>
    /// Always Small; EditBitmap uses it as the default size to edit.
    /// </summary>
    public BitmapCollections.CollectionImageSize CollectionImageSize
    {
      get { return BitmapCollections.CollectionImageSize.Small; }
    }

    /// <summary>
    /// The three bitmaps are handed to the editor in order small, medium, large, so index i from
    /// GetBitmap maps back to the same slot. Each modified size replaces the old bitmap, which is
    /// disposed, with a clone of the editor's bitmap.
    /// </summary>
    private void EditBitmap(object sender, EventArgs e)
    {
      CreateTempBitmaps();

      bool refreshBitmapButton = false;
      using (BitmapEditor.BitmapEditor dlg = new BitmapEditor.BitmapEditor())
      {
        dlg.AddBitmap(m_BitmapS);
        dlg.AddBitmap(m_BitmapN);
        dlg.AddBitmap(m_BitmapL);

        dlg.SetDefaultBitmapSizeToEdit(BitmapCollections.BitmapSize(CollectionImageSize));

        if (dlg.ShowDialog(this) == DialogResult.OK)
        {
          Bitmap[] maps = new Bitmap[] { m_BitmapS, m_BitmapN, m_BitmapL };

          for (int i = 0; i < maps.Length; i++)
          {
            BitmapEditor.BitmapEditor.SizeComboBoxItem item = dlg.GetBitmap(i);

            if (item != null && item.IsModified)
            {
              // If the button is showing the bitmap about to be disposed, its image is cleared
              // first and set again afterwards, so it never holds a disposed image.
              bool selected = System.Object.ReferenceEquals(buttonBitmap.Image, maps[i]);
              if (selected)
                buttonBitmap.Image = null;

              if (maps[i] != null)
                maps[i].Dispose();

              Rectangle area = Rectangle.FromLTRB(0, 0, item.Bitmap.Width, item.Bitmap.Height);

              if (i == 0)
                m_BitmapS = item.Bitmap.Clone(area, item.Bitmap.PixelFormat);
              else if (i == 1)
                m_BitmapN = item.Bitmap.Clone(area, item.Bitmap.PixelFormat);
              else
                m_BitmapL = item.Bitmap.Clone(area, item.Bitmap.PixelFormat);

              if (selected)
                buttonBitmap.Image = m_BitmapS;

              m_bBitmapModified = true;
              refreshBitmapButton = true;
            }
          }

        }
      }

      if (refreshBitmapButton)
        Refresh();
    }

    #region Properties
    private Macro Macro
    {
      get { return m_Macro; }
    }
    /// <summary>
    /// Resolved on every call from the global file collection by the item's RuiFileID; for a
    /// library macro this differs from Macro.File.
    /// </summary>
    private RuiFile File
    {
      get
      {
        return RuiEnvironment.FileCollection.File(m_EditMenuItem.RuiFileID);
      }
    }
    #endregion

    #region Windows Form Designer generated code
    private IContainer components;
    private System.Windows.Forms.LinkLabel linkLabelBitmap;
    private System.Windows.Forms.Button buttonBitmap;
    private System.Windows.Forms.TextBox textBoxScript;
    private MacroComboBox comboBoxMacro;
    private System.Windows.Forms.TextBox textBoxMenuText;
    private System.Windows.Forms.TextBox textBoxHelpText;
    private RMAUISeparatorLabel labelMenuText;
    private RMAUISeparatorLabel labelHelpText;
    private RMAUISeparatorLabel lableMacroLibrary;
    private ToolTip toolTip1;
    private Button buttonHelp;
    private Button buttonOK;
    private Button buttonCancel;
    private RMAUISeparatorLabel labelCommand;
    private TableLayoutPanel tableLayoutPanel1;

    /// <summary>
    /// Both the link label and the bitmap button open EditBitmap. The combo box's TextUpdate,
    /// TextChanged and Leave events all go to comboBoxMacro_Changed. OK and Cancel carry their
    /// DialogResults.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MenuItemPropertiesForm));
      this.linkLabelBitmap = new System.Windows.Forms.LinkLabel();
      this.buttonBitmap = new System.Windows.Forms.Button();
      this.textBoxScript = new System.Windows.Forms.TextBox();
      this.textBoxMenuText = new System.Windows.Forms.TextBox();
      this.textBoxHelpText = new System.Windows.Forms.TextBox();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.buttonHelp = new System.Windows.Forms.Button();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.labelCommand = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.lableMacroLibrary = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.labelHelpText = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.labelMenuText = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.comboBoxMacro = new Rhino.UI.Controls.MacroComboBox();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // linkLabelBitmap
      // 
      resources.ApplyResources(this.linkLabelBitmap, "linkLabelBitmap");
      this.linkLabelBitmap.LinkColor = System.Drawing.SystemColors.HotTrack;
      this.linkLabelBitmap.Name = "linkLabelBitmap";
      this.linkLabelBitmap.TabStop = true;
      this.linkLabelBitmap.Click += new System.EventHandler(this.EditBitmap);
      // 
      // buttonBitmap
      // 
      resources.ApplyResources(this.buttonBitmap, "buttonBitmap");
      this.buttonBitmap.Name = "buttonBitmap";
      this.toolTip1.SetToolTip(this.buttonBitmap, resources.GetString("buttonBitmap.ToolTip"));
      this.buttonBitmap.UseVisualStyleBackColor = true;
      this.buttonBitmap.Click += new System.EventHandler(this.EditBitmap);
      // 
      // textBoxScript
      // 
      resources.ApplyResources(this.textBoxScript, "textBoxScript");
      this.textBoxScript.Name = "textBoxScript";
      this.toolTip1.SetToolTip(this.textBoxScript, resources.GetString("textBoxScript.ToolTip"));
      // 
      // textBoxMenuText
      // 
      resources.ApplyResources(this.textBoxMenuText, "textBoxMenuText");
      this.textBoxMenuText.Name = "textBoxMenuText";
      this.toolTip1.SetToolTip(this.textBoxMenuText, resources.GetString("textBoxMenuText.ToolTip"));
      // 
      // textBoxHelpText
      // 
      resources.ApplyResources(this.textBoxHelpText, "textBoxHelpText");
      this.textBoxHelpText.Name = "textBoxHelpText";
      this.toolTip1.SetToolTip(this.textBoxHelpText, resources.GetString("textBoxHelpText.ToolTip"));
      // 
      // toolTip1
      // 
      this.toolTip1.IsBalloon = true;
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
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      // 
      // labelCommand
      // 
      resources.ApplyResources(this.labelCommand, "labelCommand");
      this.labelCommand.AutoSizeMinimumWidth = true;
      this.labelCommand.Name = "labelCommand";
      this.labelCommand.RMAUI_UseSpecialColor = false;
      // 
      // lableMacroLibrary
      // 
      resources.ApplyResources(this.lableMacroLibrary, "lableMacroLibrary");
      this.lableMacroLibrary.AutoSizeMinimumWidth = true;
      this.lableMacroLibrary.Name = "lableMacroLibrary";
      this.lableMacroLibrary.RMAUI_UseSpecialColor = false;
      // 
      // labelHelpText
      // 
      resources.ApplyResources(this.labelHelpText, "labelHelpText");
      this.labelHelpText.AutoSizeMinimumWidth = true;
      this.labelHelpText.Name = "labelHelpText";
      this.labelHelpText.RMAUI_UseSpecialColor = false;
      // 
      // labelMenuText
      // 
      resources.ApplyResources(this.labelMenuText, "labelMenuText");
      this.labelMenuText.AutoSizeMinimumWidth = true;
      this.labelMenuText.Name = "labelMenuText";
      this.labelMenuText.RMAUI_UseSpecialColor = false;
      // 
      // comboBoxMacro
      // 
      resources.ApplyResources(this.comboBoxMacro, "comboBoxMacro");
      this.comboBoxMacro.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
      this.comboBoxMacro.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
      this.comboBoxMacro.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.comboBoxMacro.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxMacro.FormattingEnabled = true;
      this.comboBoxMacro.Name = "comboBoxMacro";
      this.comboBoxMacro.SupressEditBoxBitmapDrawing = true;
      this.toolTip1.SetToolTip(this.comboBoxMacro, resources.GetString("comboBoxMacro.ToolTip"));
      this.comboBoxMacro.SelectedIndexChanged += new System.EventHandler(this.comboBoxMacro_SelectedIndexChanged);
      this.comboBoxMacro.TextUpdate += new System.EventHandler(this.comboBoxMacro_Changed);
      this.comboBoxMacro.TextChanged += new System.EventHandler(this.comboBoxMacro_Changed);
      this.comboBoxMacro.Leave += new System.EventHandler(this.comboBoxMacro_Changed);
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.buttonBitmap, 1, 0);
      this.tableLayoutPanel1.Controls.Add(this.linkLabelBitmap, 0, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // MenuItemPropertiesForm
      // 
      this.AcceptButton = this.buttonOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.tableLayoutPanel1);
      this.Controls.Add(this.labelCommand);
      this.Controls.Add(this.buttonHelp);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.lableMacroLibrary);
      this.Controls.Add(this.labelHelpText);
      this.Controls.Add(this.labelMenuText);
      this.Controls.Add(this.textBoxHelpText);
      this.Controls.Add(this.textBoxScript);
      this.Controls.Add(this.comboBoxMacro);
      this.Controls.Add(this.textBoxMenuText);
      this.DoubleBuffered = true;
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "MenuItemPropertiesForm";
      this.ShowInTaskbar = false;
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion
  }
}
