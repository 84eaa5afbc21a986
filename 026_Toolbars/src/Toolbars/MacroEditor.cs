/*
 * Runs a dialog that edits a MacroCollection. Picking a macro in the list copies its fields into
 * the text boxes, and changing the selection or pressing OK writes any edited fields back. Edits
 * are staged rather than applied at once: a Normal macro is cloned, flagged Modify and held in
 * m_EditList; new macros go into the collection right away flagged New; deletes only change the
 * flag. On close, each macro's flag and the DialogResult decide which items are removed, and the
 * bitmap backup taken at start is deleted on OK or restored otherwise. Counters and the last
 * selection stay readable after the form closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Rhino.PlugIns;
using Rhino.UI.Controls;
using Rhino.UI;

namespace Toolbars
{
  internal sealed partial class MacroEditor : Form
  {
    /// <summary>
    /// Builds the controls only; no collection is attached, so m_macros stays null.
    /// </summary>
    MacroEditor()
    {
      InitializeComponent();
    }

    /// <summary>
    /// InitializeMacros runs before the tooltips are set, and may already add and select a new
    /// macro, which raises listBoxMacros_SelectedIndexChanged.
    /// </summary>
    public MacroEditor(MacroCollection macros, Guid selectedMacroFile, Guid selectedMacro, string newMacro)
    {
      InitializeComponent();

      // It's important not to do business logic in user controls and
      // dialogs because it tends to cause really strange runtime errors
      // with the Forms designer.
      if (!DesignMode)
        InitializeMacros(macros, selectedMacroFile, selectedMacro, newMacro);

      if( null == components )
          components = new System.ComponentModel.Container();

      // Each tooltip text comes from Localization.LocalizeString, which takes the English text and
      // a numeric ID.
      toolTip1.SetToolTip(listBoxMacros, Localization.LocalizeString("Master macro list", 77));
      toolTip1.SetToolTip(buttonNew, Localization.LocalizeString("Create new macro", 78));
      toolTip1.SetToolTip(buttonDuplicate, Localization.LocalizeString("Make a copy of the selected macro for editing", 79));
      toolTip1.SetToolTip(buttonDelete, Localization.LocalizeString("Delete selected macro", 80));
      toolTip1.SetToolTip(textBoxName, Localization.LocalizeString("Localized macro name", 81));
      toolTip1.SetToolTip(textBoxScript, Localization.LocalizeString("Script to run when menu item or toolbar button is clicked", 82));
      toolTip1.SetToolTip(textBoxButtonText, Localization.LocalizeString("Text to appear on toolbar buttons", 83));
      toolTip1.SetToolTip(textBoxMenuText, Localization.LocalizeString("Text to appear in menus", 84));
      toolTip1.SetToolTip(textBoxHelpText, Localization.LocalizeString("Text which will appear in the Rhino status bar when a menu item is active", 85));
      toolTip1.SetToolTip(textBoxTooltip, Localization.LocalizeString("Tooltip text which will appear when hovering over a toolbar button", 86));
      toolTip1.SetToolTip(buttonBitmap, Localization.LocalizeString("Click on image to launch default Windows PNG\nfile editor and edit the large size bitmap", 89));

      // Done last, once every control and tooltip exists.
      m_InitializeFormOrUserControlComponent.AttachToForm(this, ToolbarsPlugIn.ThePlugIn);
    }


    /// <summary>
    /// MacrosDeleted is only final after FormClosed, where deletions are counted; MacrosModified
    /// only grows when OK is pressed.
    /// </summary>
    public int MacrosAdded
    {
      get { return m_iAdded; }
    }
    public int MacrosRenamed
    {
      get { return m_iRenamed; }
    }
    public int MacrosDeleted
    {
      get { return m_iDeleted; }
    }
    public int MacrosModified
    {
      get { return m_iModified; }
    }
    /// <summary>
    /// Guid.Empty when nothing is selected; updated on each accepted selection change and used to
    /// restore the selection when a commit is refused.
    /// </summary>
    public Guid SelectedMacro
    {
      get { return m_guidSelected; }
    }
    public Guid SelectedMacroFile
    {
      get { return m_guidSelectedFile; }
    }

    /// <summary>
    /// Resets every flag to Normal first, because FormClosed removes items by flag and would
    /// otherwise act on flags left from an earlier session. The bitmap backup is taken last, after
    /// the list and any new macro are set up.
    /// </summary>
    private void InitializeMacros(MacroCollection macros, Guid selectedMacroFile, Guid selectedMacro, string sNewMacro)
    {
      if( null == macros )
        throw new ArgumentNullException("macros");

      m_macros = macros;
      foreach (Macro macro in macros)
      {
        macro.EditModeFlag = Macro.EditMode.Normal;
      }
      listBoxMacros.Initialize(macros, selectedMacroFile, selectedMacro);
      if (!String.IsNullOrEmpty(sNewMacro))
        AddNewMacro(sNewMacro);
      m_macros.File.Bitmaps.MakeBackup();
    }


    /// <summary>
    /// Walks from the end so that DeleteItem(i) never shifts an index not yet visited. DeleteNew is
    /// always removed, Delete only on OK, New only when not OK. For example, cancelling with one
    /// New and one Delete macro removes the New one, keeps the other, and counts 1 deletion.
    /// </summary>
    private void MacroEditor_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
    {
      m_macro_selected = null;
      DestroyPictureBoxImages();
      for (int i = m_macros.Count - 1; i >= 0; i--)
      {
        Macro macro = m_macros.ItemFrom(i);
        if (macro != null)
        {
          if (macro.EditModeFlag == Macro.EditMode.DeleteNew ||
             (DialogResult == DialogResult.OK && macro.EditModeFlag == Macro.EditMode.Delete) ||
             (DialogResult != DialogResult.OK && macro.EditModeFlag == Macro.EditMode.New)
              )
          {
            m_iDeleted++;
            m_macros.DeleteItem(i);
          }
        }
      }
      if (DialogResult == DialogResult.OK)
        m_macros.File.Bitmaps.DeleteBackup();
      else
        m_macros.File.Bitmaps.RestoreBackup();

      // After this the form holds no collection or edit list, so it cannot be reused.
      m_macros = null;

      for (int i = 0; i < m_EditList.Count; i++)
        m_EditList[i] = null;
      m_EditList.Clear();
      m_EditList = null;
    }


    /// <summary>
    /// Toggles each label together with its field.
    /// </summary>
    private void EnableEditControls(bool bEnable)
    {
      labelName.Enabled = bEnable;
      textBoxName.Enabled = bEnable;
      labelScript.Enabled = bEnable;
      textBoxScript.Enabled = bEnable;
      labelButtonText.Enabled = bEnable;
      textBoxButtonText.Enabled = bEnable;
      labelMenuText.Enabled = bEnable;
      textBoxMenuText.Enabled = bEnable;
      labelHelpText.Enabled = bEnable;
      textBoxHelpText.Enabled = bEnable;
      labelTooltip.Enabled = bEnable;
      textBoxTooltip.Enabled = bEnable;
      labelBitmaps.Enabled = bEnable;
      buttonBitmap.Enabled = bEnable;
    }

    /// <summary>
    /// Commits the current text boxes first; a false result (empty name, user chose to fix it)
    /// keeps the dialog open. Each staged clone is then pushed to the collection by ID, and only
    /// those ModifyItem accepts are counted.
    /// </summary>
    private void buttonOK_Click(object sender, EventArgs e)
    {
      if (UpdatePreviouslySelectedMacro())
      {
        foreach (Macro macro in m_EditList)
        {
          if (m_macros.ModifyItem(macro.ID, macro))
            m_iModified++;
        }
        DialogResult = DialogResult.OK;
        Close();
      }
    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    /// <summary>
    /// Compares each text box with the selected macro. A Normal macro is cloned, so the collection
    /// item stays untouched until OK; a macro already New or Modify is edited in place. An empty
    /// name shows a message: OK restores the old name and returns false to block the caller, Cancel
    /// returns true without saving any field of this macro. Returns true when nothing is selected.
    /// </summary>
    bool UpdatePreviouslySelectedMacro()
    {
      if (m_macro_selected != null)
      {
        Macro macro = m_macro_selected.EditModeFlag == Macro.EditMode.Normal ? m_macro_selected.Clone() : m_macro_selected;
        if (macro != null)
        {
          bool bModified = false;
          bool bNameChanged = false;
          if (!textBoxName.Text.Equals(macro.TextString))
          {
            if (String.IsNullOrEmpty(textBoxName.Text))
            {
              DialogResult dr = MessageBox.Show(this, Localization.LocalizeString("Name can not be empty", 377), Localization.LocalizeString("Edit Macro", 378), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
              if (dr != DialogResult.Cancel)
              {
                textBoxName.Text = m_macro_selected.TextString;
                textBoxName.SelectAll();
                textBoxName.Focus();
                return false;
              }
              else
                return true;
            }
            bModified = true;
            bNameChanged = true;
            macro.TextString = textBoxName.Text;
          }
          if (!textBoxScript.Text.Equals(macro.Script))
          {
            bModified = true;
            macro.Script = textBoxScript.Text;
          }

          if (!textBoxButtonText.Text.Equals(macro.ButtonTextString))
          {
            bModified = true;
            macro.ButtonTextString = textBoxButtonText.Text;
          }

          if (!textBoxMenuText.Text.Equals(macro.MenuTextString))
          {
            bModified = true;
            macro.MenuTextString = textBoxMenuText.Text;
          }

          if (!textBoxHelpText.Text.Equals(macro.HelpTextString))
          {
            bModified = true;
            macro.HelpTextString = textBoxHelpText.Text;
          }

          if (!textBoxTooltip.Text.Equals(macro.ToolTipString))
          {
            bModified = true;
            macro.ToolTipString = textBoxTooltip.Text;
          }

          // A macro with no file is looked up in the list with Guid.Empty as its file ID.
          if (bModified)
            ModifyItem(m_macro_selected.File == null ? Guid.Empty : m_macro_selected.File.ID, m_macro_selected.ID, macro, bNameChanged);
        }
      }

      return true;
    }

    /// <summary>
    /// Finds the list row by file and macro ID; nothing happens if the row is gone. A Normal edit
    /// copy is flagged Modify, staged and swapped into the row, and m_macro_selected moves to it
    /// when that row is the selected one, so later edits reach the same clone instead of cloning
    /// again. Every name change adds one rename, even repeated ones for the same macro.
    /// </summary>
    void ModifyItem(Guid guidFile, Guid guid, Macro editMacro, bool nameChanged)
    {
      int i = listBoxMacros.IndexFromMacro(guidFile, guid);
      if (i >= 0)
      {
        if (editMacro.EditModeFlag == Macro.EditMode.Normal)
        {
          editMacro.EditModeFlag = Macro.EditMode.Modify;
          m_EditList.Add(editMacro);
          if (ReferenceEquals(listBoxMacros.Items[i], m_macro_selected))
            m_macro_selected = editMacro;
          listBoxMacros.Items[i] = editMacro;
        }

        if (nameChanged)
        {
          m_iRenamed++;
          listBoxMacros.UpdateDisplayStrings(i);
        }
      }
    }

    /// <summary>
    /// Guard against re-entry: SelectMacro and selection changes made while handling can raise this
    /// event again, and the nested call must not commit or reload the boxes a second time.
    /// </summary>
    private void listBoxMacros_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (m_bInlistBoxMacros_SelectedIndexChanged)
        return;

      m_bInlistBoxMacros_SelectedIndexChanged = true;

      Macro macro = listBoxMacros.SelectedMacro;
      // Delete is offered only for a macro that has a file which is not a library file.
      buttonDuplicate.Enabled = (macro != null);
      buttonDelete.Enabled = (macro != null && macro.File != null && !macro.File.IsLibraryFile);

      // Must run before m_macro_selected is replaced, since the text boxes still hold the old
      // macro's values; on refusal the previous macro is reselected from its stored IDs.
      if (!UpdatePreviouslySelectedMacro())
      {
        listBoxMacros.SelectMacro(m_guidSelectedFile, m_guidSelected);
        m_bInlistBoxMacros_SelectedIndexChanged = false;
        return;
      }

      m_macro_selected = macro;
      m_guidSelected = m_macro_selected == null ? Guid.Empty : m_macro_selected.ID;
      m_guidSelectedFile = m_macro_selected == null || m_macro_selected.File == null ? Guid.Empty : m_macro_selected.File.ID;
      // Editing is allowed when the macro has no file or its file is not a library file.
      EnableEditControls(m_macro_selected != null && (m_macro_selected.File == null || !m_macro_selected.File.IsLibraryFile));

      DestroyPictureBoxImages();
      if (m_macro_selected == null)
      {
        textBoxName.Text = String.Empty;
        textBoxScript.Text = String.Empty;
        textBoxButtonText.Text = String.Empty;
        textBoxMenuText.Text = String.Empty;
        textBoxHelpText.Text = String.Empty;
        textBoxTooltip.Text = String.Empty;
      }
      else
      {
        textBoxName.Text = m_macro_selected.TextString;
        textBoxScript.Text = m_macro_selected.Script;
        textBoxButtonText.Text = m_macro_selected.ButtonTextString;
        textBoxMenuText.Text = m_macro_selected.MenuTextString;
        textBoxHelpText.Text = m_macro_selected.HelpTextString;
        textBoxTooltip.Text = m_macro_selected.ToolTipString;
        // A preview is shown only when the macro has a bitmap ID and a file to extract it from.
        if (Guid.Empty != m_macro_selected.BitmapId && m_macro_selected.File != null)
          buttonBitmap.Image = m_macro_selected.File.Bitmaps.ExtractBitmap(CollectionImageSize, m_macro_selected.BitmapId);
      }

      m_bInlistBoxMacros_SelectedIndexChanged = false;
    }

    /// <summary>
    /// Medium is the size used for the preview, cache lookups and the bitmap editor.
    /// </summary>
    public BitmapCollections.CollectionImageSize CollectionImageSize
    {
      get
      {
        return BitmapCollections.CollectionImageSize.Medium;
      }
    }

    void DestroyPictureBoxImages()
    {
      buttonBitmap.Image = null;
    }

    private void AddNewMacro(string s)
    {
      AddNewMacro(s, null);
    }

    /// <summary>
    /// With no source a blank macro is made; otherwise the source is cloned, given a new ID and its
    /// own bitmap. The bitmap is first cloned, falling back to a blank item; if all three sizes can
    /// be extracted from the source file they replace it through AddItem and are disposed; a result
    /// that is still empty or equal to the source ID gets a blank item, so a copy never shares the
    /// source's bitmap ID.
    /// </summary>
    private void AddNewMacro(string s, Macro src)
    {
      Macro macro = src == null ? new Macro() : src.Clone();
      // A copy taken from a library file is attached to the edited collection.
      if (src != null && src.File != null && src.File.IsLibraryFile)
        macro.m_ItemCollection = m_macros;
      if (macro != null)
      {
        if (src != null)
        {
          macro.CreateID();
          macro.BitmapId = Guid.Empty;
          if (Guid.Empty != src.BitmapId)
          {
            macro.BitmapId = m_macros.File.Bitmaps.CloneBitmap(src.BitmapId);
            if (macro.BitmapId == Guid.Empty)
              macro.BitmapId = m_macros.File.Bitmaps.AddBlankItem();

            Bitmap bmptSmall = src.File == null ? null : src.File.Bitmaps.ExtractBitmap(BitmapCollections.CollectionImageSize.Small, src.BitmapId);
            Bitmap bmptMedium = src.File == null ? null : src.File.Bitmaps.ExtractBitmap(BitmapCollections.CollectionImageSize.Medium, src.BitmapId);
            Bitmap bmptLarge = src.File == null ? null : src.File.Bitmaps.ExtractBitmap(BitmapCollections.CollectionImageSize.Large, src.BitmapId);
            if (bmptSmall != null && bmptMedium != null && bmptLarge != null)
            {
              macro.BitmapId = m_macros.File.Bitmaps.AddItem(bmptSmall, bmptMedium, bmptLarge);
              bmptSmall.Dispose();
              bmptMedium.Dispose();
              bmptLarge.Dispose();
            }

            if (macro.BitmapId == Guid.Empty || macro.BitmapId == src.BitmapId)
              macro.BitmapId = m_macros.File.Bitmaps.AddBlankItem();
          }
        }

        // NewItemName derives the name from s; the macro joins the collection at once and is
        // flagged New so that FormClosed drops it on cancel.
        macro.TextString = m_macros.NewItemName(s);
        int i = m_macros.AddItem(macro);
        if (i >= 0)
        {
          Macro newMacro = m_macros.ItemFrom(i);
          if (newMacro != null)
          {
            m_iAdded++;
            newMacro.EditModeFlag = Macro.EditMode.New;
            i = listBoxMacros.Items.Add(newMacro);
            if (i >= 0)
            {
              // Selecting the new row raises SelectedIndexChanged, which commits the previous
              // macro and loads this one.
              listBoxMacros.SelectedIndex = i;
              listBoxMacros.TopIndex = i;
            }
          }
        }
      }
    }

    void buttonNew_Click(object sender, EventArgs e)
    {
      AddNewMacro(String.Empty);

    }

    void buttonDuplicate_Click(object sender, EventArgs e)
    {
      if (listBoxMacros.SelectedIndex >= 0)
      {
        Macro macro = listBoxMacros.SelectedMacro;
        if (macro != null)
        {
          // The " - Copy" suffix is the base passed on to NewItemName.
          AddNewMacro(macro.TextString + " - Copy", macro);
        }
      }
    }

    /// <summary>
    /// Only macros in a non-library file can be deleted, after a confirmation whose default is No.
    /// A New macro becomes DeleteNew and is always removed on close; any other becomes Delete and
    /// is removed only on OK. The row leaves the list now: with 3 rows, removing index 2 selects
    /// index 1; removing the only row selects -1.
    /// </summary>
    void buttonDelete_Click(object sender, EventArgs e)
    {
      if (listBoxMacros.SelectedIndex >= 0)
      {
        Macro macro = listBoxMacros.SelectedMacro;
        if (macro != null && macro.File != null && !macro.File.IsLibraryFile &&
            MessageBox.Show(this, Localization.LocalizeString("Are you sure you want to delete this macro?", 379), Localization.LocalizeString("Delete Macro", 380), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
        {
          int i = listBoxMacros.SelectedIndex;
          macro.EditModeFlag = macro.EditModeFlag == Macro.EditMode.New ? Macro.EditMode.DeleteNew : Macro.EditMode.Delete;
          listBoxMacros.Items.RemoveAt(i);
          listBoxMacros.SelectedIndex = (i >= listBoxMacros.Items.Count) ? (i - 1) : i;
        }
      }
    }

    void buttonHelp_Click(object sender, EventArgs e)
    {
        RhinoHelp.Show("ToolbarsAndMenus/Macro_Library.htm");
    }

    /// <summary>
    /// Commits pending text edits first. When no cached bitmap exists for the macro, a clone gets a
    /// blank bitmap and is staged through ModifyItem; if no blank item can be made the editor is
    /// not opened. After the bitmap editor returns OK, the list and preview are refreshed.
    /// </summary>
    void pictureBox_Click(object sender, EventArgs e)
    {
      if (listBoxMacros.SelectedIndex >= 0)
      {
        UpdatePreviouslySelectedMacro();
        Macro macro = listBoxMacros.SelectedMacro;
        if (macro != null)
        {
          if (m_macros.File.Bitmaps.CachedExtractedBitmap(CollectionImageSize, macro.BitmapId) == null)
          {
            Macro oldData = macro;
            macro = oldData.Clone();
            if (macro != null)
            {
              macro.BitmapId = m_macros.File.Bitmaps.AddBlankItem();
              if (Guid.Empty == macro.BitmapId)
                macro = null;
              else
              {
                ModifyItem(oldData.File == null ? Guid.Empty : oldData.File.ID, oldData.ID, macro, false);
              }
            }
          }
          if (macro != null && BitmapEditor.BitmapEditor.EditBitmap(this, macro.File, macro.BitmapId, CollectionImageSize) == DialogResult.OK)
            UpdateBitmapControls(macro.BitmapId);
        }
      }
    }

    /// <summary>
    /// Refreshes the list so row images redraw, then reloads the preview from the cache.
    /// </summary>
    void UpdateBitmapControls(Guid idBitmap)
    {
      if (m_macros != null && m_macros.File != null)
      {
        listBoxMacros.Refresh();
        buttonBitmap.Image = m_macros.File.Bitmaps.CachedExtractedBitmap(CollectionImageSize, idBitmap);
      }
    }

    void MacroEditor_Activated(object sender, EventArgs e)
    {
      this.BringToFront();
    }

    MacroCollection m_macros;
    readonly InitializeFormOrUserControlComponent m_InitializeFormOrUserControlComponent = new InitializeFormOrUserControlComponent();

    /// <summary>
    /// Either the collection item itself or the staged clone that replaced its row.
    /// </summary>
    Macro m_macro_selected;
    Guid m_guidSelected = Guid.Empty;
    Guid m_guidSelectedFile = Guid.Empty;
    /// <summary>
    /// True only while listBoxMacros_SelectedIndexChanged is running.
    /// </summary>
    bool m_bInlistBoxMacros_SelectedIndexChanged;

    /// <summary>
    /// Added counts every macro put into the collection, including ones later discarded; deleted
    /// counts those removed in FormClosed.
    /// </summary>
    int m_iAdded;
    int m_iRenamed;
    int m_iDeleted;
    int m_iModified;
    /// <summary>
    /// Clones flagged Modify, applied to the collection only when OK is pressed.
    /// </summary>
    List<Macro> m_EditList = new List<Macro>();

  }
}
