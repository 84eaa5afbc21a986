/*
 * A Windows Forms control that shows the macros of a MacroCollection in a MacroListBox and lets
 * the user edit the selected macro's name, script, button, menu, help and tooltip text and its
 * bitmap. It can also create, duplicate and delete macros, and drag a macro onto toolbar buttons.
 * InitializeMacros must be called first: it hooks the collection's ItemAdded, ItemModified and
 * ItemDeleted events, and those handlers keep the list box in step with every AddItem, ModifyItem
 * and DeleteItem. Text box edits are written back when a box loses focus or the selection changes,
 * and ModifyItem is called only when a field differs. A shared flag stops selection changes raised
 * during these updates from re-entering the edit logic.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Rhino;
using Rhino.Runtime;
using Rhino.UI;
using System.Windows.Forms;
using Rhino.UI.Controls;
using Rhino.UI.Generic;
using Toolbars.BitmapEditor;

namespace Toolbars
{
  /// <summary>
  /// Every handler reads the selected macro and its two ids, and InitializeEditMacroControls is the
  /// only place that changes them.
  /// </summary>
  internal sealed class MacroBrowserUserControl : UserControl
  {
    private readonly InitializeFormOrUserControlComponent m_InitializeFormOrUserControlComponent;
    /// <summary>
    /// The collection being browsed, set by InitializeMacros; every add, modify, delete and bitmap
    /// lookup goes through it or its File.
    /// </summary>
    private MacroCollection m_Macros;
    /// <summary>
    /// The macro whose values fill the edit boxes; UpdatePreviouslySelectedMacro compares the box
    /// text against it to find edits.
    /// </summary>
    private Macro m_macroSelected;
    /// <summary>
    /// Used to put the list selection back when an empty name is rejected.
    /// </summary>
    private Guid m_guidSelected = Guid.Empty; // updated when m_macroSelected changed
    private Guid m_guidSelectedFile = Guid.Empty; // updated when m_macroSelected changed
    /// <summary>
    /// Re-entrancy flag: while true, listBoxMacros_SelectedIndexChanged returns at once, so
    /// selection changes made from code don't commit or reload edits.
    /// </summary>
    private bool m_bInlistBoxMacros_SelectedIndexChanged;
    /// <summary>
    /// Armed by a left mouse-down on the list and disarmed on mouse-up, mouse-leave or when a drag
    /// finishes.
    /// </summary>
    private bool m_bMouseDownStartDrag;
    /// <summary>
    /// Floating form shown beside the cursor during a drag; created lazily in DoMacroDragDrop and
    /// disposed after each drag.
    /// </summary>
    private MacroBrowserDragForm m_DragMacroForm;
    private ToolBarControlDragItemImage m_MouseDownDragImage;
    /// <summary>
    /// Where the left button went down, in list box client coordinates; the drag distance is
    /// measured from here.
    /// </summary>
    private Point m_ptMouseDownDrag = Point.Empty;
    /// <summary>
    /// List index under the last mouse-down, or -1 when the press missed an item or the button was
    /// released.
    /// </summary>
    private int m_iMouseDownOn = -1;
    #region components

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label labelScript;
    private System.Windows.Forms.TextBox textBoxScript;
    private System.Windows.Forms.Label labelButtonText;
    private System.Windows.Forms.TextBox textBoxButtonText;
    private System.Windows.Forms.Label labelMenuText;
    private System.Windows.Forms.TextBox textBoxMenuText;
    private System.Windows.Forms.Label labelHelpText;
    private System.Windows.Forms.TextBox textBoxHelpText;
    private System.Windows.Forms.Label labelTooltip;
    private System.Windows.Forms.TextBox textBoxTooltip;
    private System.Windows.Forms.Label labelName;
    private System.Windows.Forms.TextBox textBoxName;
    private Rhino.UI.Controls.MacroListBox listBoxMacros;
    private System.Windows.Forms.Button buttonNew;
    private System.Windows.Forms.Button buttonDelete;
    private System.Windows.Forms.Label labelBitmaps;
    private System.Windows.Forms.Button buttonBitmap;
    private System.Windows.Forms.Button buttonDuplicate;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.Windows.Forms.SplitContainer splitContainer1;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

    #endregion
    public MacroBrowserUserControl()
    {
      InitializeComponent();
      // Keeps the design-time gap between Panel2 and the table; e.g. a 300x280 panel holding a
      // 290x270 table keeps a 10x10 gap on every resize.
      var adjust_size_by = splitContainer1.Panel2.Size - tableLayoutPanel1.Size;
      splitContainer1.Panel2.SizeChanged += (sender, args) => { tableLayoutPanel1.Size = splitContainer1.Panel2.Size - adjust_size_by; };

      // InitializeComponent normally creates components; this guard keeps Dispose from ever seeing
      // it null.
      if (components == null)
      {
        components = new System.ComponentModel.Container();
      }

      m_InitializeFormOrUserControlComponent = new InitializeFormOrUserControlComponent(this);
      // Both halves of the splitter get the same one-pixel border.
      splitContainer1.Panel1.Paint += Panel_Paint;
      splitContainer1.Panel2.Paint += Panel_Paint;
    }
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Width and Height are reduced by one because a pen rectangle draws its right and bottom edges
    /// at x+width and y+height; a 200x100 client area gives edges at x 0 and 199 and y 0 and 99,
    /// inside the panel.
    /// </summary>
    private void Panel_Paint(object sender, PaintEventArgs e)
    {
      var panel = sender as Panel;
      if (null != panel)
      {
        var rect = panel.ClientRectangle;
        rect.Width--;
        rect.Height--;
        e.Graphics.DrawRectangle(SystemPens.ButtonShadow, rect);
      }
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // Tooltips are set only at run time, not when the control is opened in the designer.
      if (!DesignMode)
      {
        toolTip1.SetToolTip(listBoxMacros, Rhino.UI.Localization.LocalizeString("Master macro list", 194));
        toolTip1.SetToolTip(buttonNew, Rhino.UI.Localization.LocalizeString("Create new macro", 207));
        toolTip1.SetToolTip(buttonDuplicate, Rhino.UI.Localization.LocalizeString("Make a copy of the selected macro for editing", 213));
        toolTip1.SetToolTip(buttonDelete, Rhino.UI.Localization.LocalizeString("Delete selected macro", 214));
        toolTip1.SetToolTip(textBoxName, Rhino.UI.Localization.LocalizeString("Localized macro name", 261));
        toolTip1.SetToolTip(textBoxScript, Rhino.UI.Localization.LocalizeString("Script to run when menu item or toolbar button is clicked", 262));
        toolTip1.SetToolTip(textBoxButtonText, Rhino.UI.Localization.LocalizeString("Text to appear on toolbar buttons", 263));
        toolTip1.SetToolTip(textBoxMenuText, Rhino.UI.Localization.LocalizeString("Text to appear in menus", 292));
        toolTip1.SetToolTip(textBoxHelpText, Rhino.UI.Localization.LocalizeString("Text which will appear in the Rhino status bar when a menu item is active", 293));
        toolTip1.SetToolTip(textBoxTooltip, Rhino.UI.Localization.LocalizeString("Tooltip text which will appear when hovering over a toolbar button", 294));
        toolTip1.SetToolTip(buttonBitmap, Rhino.UI.Localization.LocalizeString("Click on image to launch default Windows PNG\nfile editor and edit the large size bitmap", 297));
      }
    }

    /// <summary>
    /// listBoxMacros_MouseMove starts a drag only when this is true; it defaults to false.
    /// </summary>
    public bool AllowDrag { get; set; }

    /// <summary>
    /// Guid.Empty when no macro is selected.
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
    /// Unsubscribes from the current collection so a replaced collection no longer updates this
    /// list.
    /// </summary>
    private void ClearEventHooks()
    {
      if (null != m_Macros)
      {
        m_Macros.ItemModified -= MacroCollection_ItemModified;
        m_Macros.ItemAdded -= MacroCollection_ItemAdded;
        m_Macros.ItemDeleted -= MacroCollection_ItemDeleted;
      }
    }


    /// <summary>
    /// Unhooks any earlier collection before checking the argument, so passing null throws after
    /// detaching. Every macro is reset to EditMode.Normal, the list is filled with the requested
    /// selection, and a non-empty sNewMacro adds and selects a fresh macro based on that name.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public void InitializeMacros(MacroCollection macros, Guid selectedMacroFile, Guid selectedMacro, string sNewMacro)
    {
      ClearEventHooks();
      if (null == macros)
        throw new ArgumentNullException("macros");

      m_Macros = macros;
      if (null != m_Macros)
      {
        m_Macros.ItemModified += MacroCollection_ItemModified;
        m_Macros.ItemAdded += MacroCollection_ItemAdded;
        m_Macros.ItemDeleted += MacroCollection_ItemDeleted;
      }

      // In Normal mode UpdatePreviouslySelectedMacro edits a clone and commits it through the
      // collection's ModifyItem.
      foreach (Macro m in macros)
      {
        m.EditModeFlag = Macro.EditMode.Normal;
      }

      listBoxMacros.Initialize(macros, selectedMacroFile, selectedMacro);

      if (!string.IsNullOrEmpty(sNewMacro))
      {
        AddNewMacro(sNewMacro, null);
      }
    }

    /// <summary>
    /// Raised by the collection after ModifyItem. It refreshes the row's text and reloads the edit
    /// boxes only if that row is selected, setting the flag so the refresh can't trigger another
    /// commit. It restores the caller's flag value instead of clearing it, so the handler also
    /// works when it runs inside SelectedIndexChanged.
    /// </summary>
    private void MacroCollection_ItemModified(Collection<Macro> sender, Macro oldItem, Macro newItem)
    {
      var i = listBoxMacros.IndexFromMacro(newItem);
      if (i >= 0)
      {
        var old = m_bInlistBoxMacros_SelectedIndexChanged;
        m_bInlistBoxMacros_SelectedIndexChanged = true;

        listBoxMacros.UpdateDisplayStrings(i);
        listBoxMacros.Refresh();
        if (i == listBoxMacros.SelectedIndex)
        {
          InitializeEditMacroControls(newItem);
        }
        m_bInlistBoxMacros_SelectedIndexChanged = old;
      }
    }

    /// <summary>
    /// Appends the new macro to the list and selects it. Selecting raises SelectedIndexChanged,
    /// which commits edits to the previous macro before showing the new one.
    /// </summary>
    private void MacroCollection_ItemAdded(Collection<Macro> sender, int index, Macro item)
    {
      if (null != item)
      {
        listBoxMacros.Items.Add(item);
        var i = listBoxMacros.IndexFromMacro(item);
        if (i >= 0)
          listBoxMacros.SelectedIndex = i;
      }
    }

    /// <summary>
    /// Macros that are not in the list are ignored.
    /// </summary>
    private void MacroCollection_ItemDeleted(Collection<Macro> sender, int index, Macro item)
    {
      var i = listBoxMacros.IndexFromMacro(item);
      if (i >= 0)
        listBoxMacros.Items.RemoveAt(i);
    }


    /// <summary>
    /// Selection goes through the list box, so the normal SelectedIndexChanged path commits and
    /// reloads edits.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public void SelectMacro(Macro m)
    {
      listBoxMacros.SelectMacro(m);
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public void SelectMacro(Guid idFile, Guid idMacro)
    {
      listBoxMacros.SelectMacro(idFile, idMacro);
    }

    /// <summary>
    /// Called after the bitmap editor returns OK: repaints the list so row images update and
    /// reloads the button image from the cache. Does nothing without a collection and file.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    private void UpdateBitmapControls(Guid idBitmap)
    {
      if (null != m_Macros && null != m_Macros.File)
      {
        listBoxMacros.Refresh();
        buttonBitmap.Image = m_Macros.File.Bitmaps.CachedExtractedBitmap(CollectionImageSize, idBitmap);
      }
    }

    /// <summary>
    /// With src null a blank macro is built; otherwise src is cloned. A clone of a library macro is
    /// attached to m_Macros so it belongs to the editable collection.
    /// </summary>
    private void AddNewMacro(string s, Macro src)
    {
      var macro = (null == src) ? new Macro() : src.Clone();
      if (null != src && null != src.File && src.File.IsLibraryFile)
        macro.m_ItemCollection = m_Macros;
      if (null != macro)
      {
        // A copy from a file gets a new ID and its own bitmap, so editing it never changes the
        // source's ID or image.
        if (null != src && null != src.File)
        {
          macro.CreateID();
          macro.BitmapId = Guid.Empty;
          if (Guid.Empty != src.BitmapId)
          {
            // CloneBitmap is tried first, and AddBlankItem is used if it returns Guid.Empty.
            macro.BitmapId = m_Macros.File.Bitmaps.CloneBitmap(src.BitmapId);
            if (Guid.Empty == macro.BitmapId)
            {
              // make sure macro links to something
              macro.BitmapId = m_Macros.File.Bitmaps.AddBlankItem();
            }

            // If all three sizes can be read from the source's own file, they replace the clone
            // with a new item in m_Macros.File. This also copies images when the source lives in a
            // different file.
            var bmSmall = src.File.Bitmaps.ExtractBitmap(BitmapCollections.CollectionImageSize.Small, src.BitmapId);
            var bmMedium = src.File.Bitmaps.ExtractBitmap(BitmapCollections.CollectionImageSize.Medium, src.BitmapId);
            var bmLarge = src.File.Bitmaps.ExtractBitmap(BitmapCollections.CollectionImageSize.Large, src.BitmapId);
            if (null != bmSmall && null != bmMedium && null != bmLarge)
            {
              macro.BitmapId = m_Macros.File.Bitmaps.AddItem(bmSmall, bmMedium, bmLarge);
              bmSmall.Dispose(); bmMedium.Dispose(); bmLarge.Dispose();
            }
            if (Guid.Empty == macro.BitmapId || macro.BitmapId == src.BitmapId)
            {
              // make sure macro links to something different from the macro it came from
              macro.BitmapId = m_Macros.File.Bitmaps.AddBlankItem();
            }
          }
        }

        // The name comes from the collection's NewItemName for s: empty for New, or the source
        // name plus " - Copy" for Duplicate.
        macro.TextString = m_Macros.NewItemName(s);

        // let ItemAdded handler update listbox
        var index = m_Macros.AddItem(macro);
        // A negative index means AddItem failed and nothing is selected. Otherwise the stored item
        // is fetched again and its row is selected and scrolled to the top.
        if (index >= 0)
        {
          macro = m_Macros.ItemFrom(index);
          if (null != macro)
          {
            index = listBoxMacros.IndexFromMacro(macro);
            if (index >= 0)
            {
              listBoxMacros.SelectedIndex = index;
              listBoxMacros.TopIndex = index;
            }
          }
        }
      }
    }

    /// <summary>
    /// Only Normal-mode macros are committed through the collection. In other modes editMacro is
    /// m_macroSelected itself, already changed in place, so only the row text is refreshed.
    /// </summary>
    private void ModifyItem(Guid guidFile, Guid guid, Macro editMacro)
    {
      var i = listBoxMacros.IndexFromMacro(guidFile, guid);
      if (i >= 0)
      {
        if (Macro.EditMode.Normal == editMacro.EditModeFlag)
        {
          // let ItemModified handler update listbox
          m_Macros.ModifyItem(guid, editMacro);
        }
        listBoxMacros.UpdateDisplayStrings(i);
      }
    }

    // returns false if user pressed OK when required text string is empty
    private bool UpdatePreviouslySelectedMacro()
    {
      // if previous macro was modified, update it
      if (null != m_macroSelected)
      {
        // Normal mode edits a clone so the collection receives a separate new value; other modes
        // change the live macro directly.
        var edit_macro = (Macro.EditMode.Normal == m_macroSelected.EditModeFlag) ? m_macroSelected.Clone() : m_macroSelected;
        if (null != edit_macro)
        {
          // The ids are read from the original before any field changes, so ModifyItem finds the
          // existing row.
          Guid guid = m_macroSelected.ID;
          Guid guidfile = (null != m_macroSelected.File) ? m_macroSelected.File.ID : Guid.Empty;
          var b_changed = false;
          if (!textBoxName.Text.Equals(edit_macro.TextString))
          {
            // An empty name shows a prompt. Cancel skips the whole commit, including other changed
            // fields, and lets the selection move on. OK restores the stored name, refocuses the
            // box and returns false so the caller reselects this macro.
            if (string.IsNullOrEmpty(textBoxName.Text))
            {
              var id = MessageBox.Show(this, Rhino.UI.Localization.LocalizeString("Name can not be empty", 90),
                  Rhino.UI.Localization.LocalizeString("Edit Macro", 91),
                  MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
              if (DialogResult.Cancel == id)
              {
                return true;
              }
              else
              {
                textBoxName.Text = m_macroSelected.TextString;
                textBoxName.SelectAll();
                textBoxName.Focus();
                return false;
              }
            }
            else
            {
              b_changed = true;
              edit_macro.TextString = textBoxName.Text;
            }
          }

          // Each remaining field is compared on its own; any difference sets b_changed, so one
          // ModifyItem call carries all the edits together.
          if (!textBoxScript.Text.Equals(edit_macro.Script))
          {
            b_changed = true;
            edit_macro.Script = textBoxScript.Text;
          }

          if (!textBoxButtonText.Text.Equals(edit_macro.ButtonTextString))
          {
            b_changed = true;
            edit_macro.ButtonTextString = textBoxButtonText.Text;
          }

          if (!textBoxMenuText.Text.Equals(edit_macro.MenuTextString))
          {
            b_changed = true;
            edit_macro.MenuTextString = textBoxMenuText.Text;
          }

          if (!textBoxHelpText.Text.Equals(edit_macro.HelpTextString))
          {
            b_changed = true;
            edit_macro.HelpTextString = textBoxHelpText.Text;
          }

          if (!textBoxTooltip.Text.Equals(edit_macro.ToolTipString))
          {
            b_changed = true;
            edit_macro.ToolTipString = textBoxTooltip.Text;
          }
          // With no differences, no ModifyItem call is made and no ItemModified event fires.
          if (b_changed)
          {
            ModifyItem(guidfile, guid, edit_macro);
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Toggles all labels and edit fields together; the list's Duplicate and Delete buttons are set
    /// separately in InitializeEditMacroControls.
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
    /// Clears the previous image, so a macro without a bitmap shows an empty button.
    /// </summary>
    private void DestroyPictureBoxImages()
    {
      buttonBitmap.Image = null;
    }


    /// <summary>
    /// Order matters: m_macroSelected still points to the old macro here, so its edits are
    /// committed before the new macro is loaded. If the commit is refused, the old ids are
    /// reselected; the SelectedIndexChanged this raises is ignored because the flag is set.
    /// </summary>
    private void listBoxMacros_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (m_bInlistBoxMacros_SelectedIndexChanged)
        return;
      m_bInlistBoxMacros_SelectedIndexChanged = true;

      // update modified macro info
      if (!UpdatePreviouslySelectedMacro())
      {
        listBoxMacros.SelectMacro(m_guidSelectedFile, m_guidSelected);
      }
      else
      {
        InitializeEditMacroControls(listBoxMacros.SelectedMacro);
      }

      m_bInlistBoxMacros_SelectedIndexChanged = false;
    }

    /// <summary>
    /// Duplicate is enabled for any macro. Delete needs a non-library file, while the edit fields
    /// need only that the file, if any, is not a library file. The flag is saved and restored, so
    /// callers that already set it keep it set.
    /// </summary>
    private void InitializeEditMacroControls(Macro selectedMacro)
    {
      bool b = m_bInlistBoxMacros_SelectedIndexChanged;
      m_bInlistBoxMacros_SelectedIndexChanged = true;

      buttonDuplicate.Enabled = null != selectedMacro;
      buttonDelete.Enabled = null != selectedMacro && null != selectedMacro.File && !selectedMacro.File.IsLibraryFile;

      m_macroSelected = selectedMacro;
      m_guidSelected = (null == m_macroSelected) ? Guid.Empty : m_macroSelected.ID;
      m_guidSelectedFile = (null == m_macroSelected || null == m_macroSelected.File) ? Guid.Empty : m_macroSelected.File.ID;

      EnableEditControls(null != m_macroSelected && (null == m_macroSelected.File || !m_macroSelected.File.IsLibraryFile));
      DestroyPictureBoxImages();

      if (null == m_macroSelected)
      {
        textBoxName.Text = string.Empty;
        textBoxScript.Text = string.Empty;
        textBoxButtonText.Text = string.Empty;
        textBoxMenuText.Text = string.Empty;
        textBoxHelpText.Text = string.Empty;
        textBoxTooltip.Text = string.Empty;
      }
      else
      {
        textBoxName.Text = m_macroSelected.TextString;
        textBoxScript.Text = m_macroSelected.Script;
        textBoxButtonText.Text = m_macroSelected.ButtonTextString;
        textBoxMenuText.Text = m_macroSelected.MenuTextString;
        textBoxHelpText.Text = m_macroSelected.HelpTextString;
        textBoxTooltip.Text = m_macroSelected.ToolTipString;
        // A bitmap is shown only when the macro has a non-empty bitmap id and a file to extract it
        // from.
        if (Guid.Empty != m_macroSelected.BitmapId && m_macroSelected.File != null)
        {
          buttonBitmap.Image = m_macroSelected.File.Bitmaps.ExtractBitmap(CollectionImageSize, m_macroSelected.BitmapId); ;
        }
      }
      m_bInlistBoxMacros_SelectedIndexChanged = b;
    }

    /// <summary>
    /// Adds a blank macro named from an empty base string.
    /// </summary>
    private void buttonNew_Click(object sender, EventArgs e)
    {
      AddNewMacro(string.Empty, null);
    }

    /// <summary>
    /// Only macros in a non-library file can be deleted, and the confirmation defaults to No. If
    /// the row is gone afterwards, the same position is selected, or the one before it when the
    /// last row was deleted: deleting index 4 of 5 leaves 4 items, so 4 &gt;= 4 selects 3. Deleting
    /// the only item selects -1.
    /// </summary>
    private void buttonDelete_Click(object sender, EventArgs e)
    {
      if (listBoxMacros.SelectedIndex >= 0)
      {
        var selectedMacro = listBoxMacros.SelectedMacro;
        if (null != selectedMacro && null != selectedMacro.File && !selectedMacro.File.IsLibraryFile)
        {
          var DoDelete = MessageBox.Show(this,
              Rhino.UI.Localization.LocalizeString("Are you sure you want to delete this macro?", 92),
              Rhino.UI.Localization.LocalizeString("Delete Macro", 93), 
              MessageBoxButtons.YesNo,
              MessageBoxIcon.Question,
              MessageBoxDefaultButton.Button2);

          if (DoDelete == DialogResult.Yes)
          {
            // let ItemDeleted handler update listbox
            var old = listBoxMacros.SelectedIndex;
            m_Macros.DeleteItem(selectedMacro.ID);
            if (listBoxMacros.IndexFromMacro(selectedMacro) < 0)
            {
              listBoxMacros.SelectedIndex =
                  (old >= listBoxMacros.Items.Count) ? old - 1 : old;
            }
          }
        }
      }
    }

    /// <summary>
    /// Pending text edits are committed first. A macro whose bitmap can't be found in the cache is
    /// given a blank bitmap through a clone and ModifyItem before the editor opens. If AddBlankItem
    /// fails, bitmap stays null and the editor is not shown.
    /// </summary>
    private void pictureBox_Click(object sender, EventArgs e)
    {
      if (listBoxMacros.SelectedIndex >= 0)
      {
        UpdatePreviouslySelectedMacro();
        var selectedMacro = listBoxMacros.SelectedMacro;
        if (null != selectedMacro)
        {
          var bitmap = m_Macros.File.Bitmaps.CachedExtractedBitmap(CollectionImageSize, selectedMacro.BitmapId);
          if (null == bitmap)
          {
            var old_macro = selectedMacro;
            selectedMacro = old_macro.Clone();
            if (null != selectedMacro)
            {
              selectedMacro.BitmapId = m_Macros.File.Bitmaps.AddBlankItem();
              if (Guid.Empty == selectedMacro.BitmapId)
                selectedMacro = null;
              else
              {
                ModifyItem(null == old_macro.File ? Guid.Empty : old_macro.File.ID, old_macro.ID, selectedMacro);
                bitmap = m_Macros.File.Bitmaps.CachedExtractedBitmap(CollectionImageSize, selectedMacro.BitmapId);
              }
            }
          }

          if (null != bitmap)
          {
            if (DialogResult.OK == BitmapEditor.BitmapEditor.EditBitmap(Parent, selectedMacro.File, selectedMacro.BitmapId, CollectionImageSize))
            {
              UpdateBitmapControls(selectedMacro.BitmapId);
            }
          }
        }
      }
    }

    /// <summary>
    /// Fixed at Medium; used for the button image, the cache lookups and the bitmap editor.
    /// </summary>
    public BitmapCollections.CollectionImageSize CollectionImageSize
    {
      get
      {
        return BitmapCollections.CollectionImageSize.Medium;
      }
    }

    /// <summary>
    /// Passing the source lets AddNewMacro give the copy a new ID and its own bitmap.
    /// </summary>
    private void buttonDuplicate_Click(object sender, EventArgs e)
    {
      if (listBoxMacros.SelectedIndex >= 0)
      {
        var selectedMacro = listBoxMacros.SelectedMacro;
        if (null != selectedMacro)
        {
          AddNewMacro(selectedMacro.TextString + " - Copy", selectedMacro);
        }
      }
    }

    /// <summary>
    /// Any button records the item under the cursor, but only the left button arms a drag.
    /// </summary>
    private void listBoxMacros_MouseDown(object sender, MouseEventArgs e)
    {
      m_iMouseDownOn = listBoxMacros.IndexFromPoint(e.Location);
      if (e.Button == MouseButtons.Left)
      {
        m_bMouseDownStartDrag = true;
        m_ptMouseDownDrag = e.Location;
      }
    }

    /// <summary>
    /// A drag starts once the pointer leaves the pressed row or moves farther than
    /// ToolBarGroupDragTol. Moving off every row gives index -1, which also counts as leaving. The
    /// pressed row is selected first so the dragged macro matches it.
    /// </summary>
    private void listBoxMacros_MouseMove(object sender, MouseEventArgs e)
    {
      var index = listBoxMacros.IndexFromPoint(e.Location);
      if (true == AllowDrag)
      {
        if (m_iMouseDownOn >= 0 && m_bMouseDownStartDrag)
        {
          // start dragging if user dragged off the item or far enough
          if (index != m_iMouseDownOn || RhUiUtils.Distance(m_ptMouseDownDrag, e.Location) > RuiSettings.ToolBarGroupDragTol)
          {
            listBoxMacros.SelectedIndex = m_iMouseDownOn;
            DoMacroDragDrop(listBoxMacros.SelectedMacro);
          }
        }
      }
    }

    /// <summary>
    /// Returns the window under the point only if it is a ToolBarControl hosting an embedded
    /// toolbar.
    /// </summary>
    private ToolBarControl ToolBarControlFromScreenPoint(Point screenPoint)
    {
      var tbc = RhInteropServices.WindowFromPoint(screenPoint) as ToolBarControl;
      if (null != tbc && null != tbc.EmbeddedToolBar)
      {
        return tbc;
      }
      return null;
    }

    /// <summary>
    /// Converts the screen point to the control's client coordinates to hit-test a toolbar button.
    /// </summary>
    private ToolBarItem ToolBarItemFromScreenPoint(Point screenPoint)
    {
      var tbc = ToolBarControlFromScreenPoint(screenPoint);
      if (null != tbc)
      {
        var index = tbc.ItemIndexFromPoint(tbc.PointToClient(screenPoint));
        if (index >= 0 && null != tbc.EmbeddedToolBar)
        {
          return tbc.EmbeddedToolBar.ItemFrom(index);
        }
      }
      return null;
    }

    /// <summary>
    /// Called repeatedly while DoDragDrop runs. It moves the floating form, shows it only for Move,
    /// Copy or Link effects, and sets its style. Over a toolbar button, Shift gives assign_left and
    /// Ctrl gives assign_right, each with its own cursor. Shift is tested first, so Shift+Ctrl
    /// gives assign_left.
    /// </summary>
    protected override void OnGiveFeedback(GiveFeedbackEventArgs gfbevent)
    {
      base.OnGiveFeedback(gfbevent);

      SetMouseDownDragImageLocation();
      if (null != m_DragMacroForm)
      {
        var screen_pt = Cursor.Position;
        var bDropEffectSupported = gfbevent.Effect == DragDropEffects.Move || gfbevent.Effect == DragDropEffects.Copy || gfbevent.Effect == DragDropEffects.Link;

        if (bDropEffectSupported && !m_DragMacroForm.Visible)
        {
          m_DragMacroForm.Show(this);
        }
        else if (!bDropEffectSupported && m_DragMacroForm.Visible)
        {
          m_DragMacroForm.Hide();
        }

        var mouse_over_style = MacroBrowserDragForm.MouseOverButtonStyle.not_over_button;

        if (bDropEffectSupported)
        {
          if (null != ToolBarItemFromScreenPoint(screen_pt))
          {
            mouse_over_style = MacroBrowserDragForm.MouseOverButtonStyle.over_button;
          }
          if (MacroBrowserDragForm.MouseOverButtonStyle.over_button == mouse_over_style)
          {

            if (RhInteropServices.GetKeyState(Keys.ShiftKey).IsPressed)
            {
              mouse_over_style = MacroBrowserDragForm.MouseOverButtonStyle.assign_left;
            }
            else if (RhInteropServices.GetKeyState(Keys.ControlKey).IsPressed)
            {
              mouse_over_style = MacroBrowserDragForm.MouseOverButtonStyle.assign_right;
            }

            if (MacroBrowserDragForm.MouseOverButtonStyle.assign_left == mouse_over_style || MacroBrowserDragForm.MouseOverButtonStyle.assign_right == mouse_over_style)
            {
              gfbevent.UseDefaultCursors = false;
              Cursor.Current = MacroBrowserDragForm.MouseOverButtonStyle.assign_left == mouse_over_style ? Toolbars.RhUiCursors.LeftMouseSimple : Toolbars.RhUiCursors.RightMouseSimple;
            }
          }
        }
        m_DragMacroForm.MouseOverButton = mouse_over_style;
      }
    }

    /// <summary>
    /// Shows the floating form, releases mouse capture on this control and on the list, then drags
    /// the Macro object itself with Copy or Move allowed. DoDragDrop does not return until the drop
    /// ends, after which the form is cleaned up. On an exception the form is also cleaned up and
    /// the error is passed to HostUtils.ExceptionReport.
    /// </summary>
    private void DoMacroDragDrop(Macro macro)
    {
      try
      {
        if (null != macro)
        {
          // Form that floats next to the cursor showing the image that is dragged
          if (null == m_DragMacroForm)
            m_DragMacroForm = new MacroBrowserDragForm();
          m_DragMacroForm.Macro = macro;
          SetMouseDownDragImageLocation();
          m_DragMacroForm.Show(this);

          if (null != m_MouseDownDragImage)
            m_MouseDownDragImage.Show(this);

          // release the mouse capture before starting the drag
          if (Capture)
            Capture = false;
          if (this.listBoxMacros.Capture)
            this.listBoxMacros.Capture = false;

          DoDragDrop(macro, DragDropEffects.Copy | DragDropEffects.Move);

          CleanUpMouseDownDragImage();
        }
      }
      catch (Exception ex)
      {
        CleanUpMouseDownDragImage();
        HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>
    /// The form sits just below the cursor: x is the cursor x minus the hotspot x, and y adds the
    /// cursor height minus the hotspot y, plus 2. A cursor at (500,300) that is 32 pixels tall with
    /// hotspot (0,0) puts the form at (500,334).
    /// </summary>
    private void SetMouseDownDragImageLocation()
    {
      if (null != m_MouseDownDragImage)
      {
        var pt = Cursor.Position;
        if (null != Cursor.Current)
        {
          pt.X -= (Cursor.Current.HotSpot.X + m_MouseDownDragImage.Width + 4);
          pt.Y -= Cursor.Current.HotSpot.Y;
        }
        m_MouseDownDragImage.Location = pt;
      }

      if (null != m_DragMacroForm)
      {
        var pt = Cursor.Position;
        if (null != Cursor.Current)
        {
          pt.X -= (Cursor.Current.HotSpot.X + ((null != m_MouseDownDragImage) ? m_MouseDownDragImage.Width : 0));
          pt.Y += (Cursor.Current.Size.Height - Cursor.Current.HotSpot.Y + 2);
        }
        m_DragMacroForm.Location = pt;
      }
    }

    /// <summary>
    /// Disarms the drag and disposes the form, so the next drag creates a fresh one.
    /// </summary>
    private void CleanUpMouseDownDragImage()
    {
      m_bMouseDownStartDrag = false;
      if (null != m_DragMacroForm)
      {
        if (m_DragMacroForm.Visible)
          m_DragMacroForm.Hide();
        m_DragMacroForm.Dispose();
        m_DragMacroForm = null;
      }
      if (null != m_MouseDownDragImage)
      {
        if (m_MouseDownDragImage.Visible)
          m_MouseDownDragImage.Hide();
        m_MouseDownDragImage.Dispose();
        m_MouseDownDragImage = null;
      }
    }

    /// <summary>
    /// Ends any pending drag so a later mouse move can't start one.
    /// </summary>
    private void listBoxMacros_MouseUp(object sender, MouseEventArgs e)
    {
      m_iMouseDownOn = -1;
      m_bMouseDownStartDrag = false;
    }

    private void listBoxMacros_MouseLeave(object sender, EventArgs e)
    {
      m_iMouseDownOn = -1;
      m_bMouseDownStartDrag = false;
    }

    /// <summary>
    /// Shared Leave handler of all six text boxes. The result is ignored, so a rejected empty name
    /// only restores the old name and the focus.
    /// </summary>
    private void MacroTextBox_Leave(object sender, EventArgs e)
    {
      UpdatePreviouslySelectedMacro();
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(MacroBrowserUserControl));
      this.labelScript = new System.Windows.Forms.Label();
      this.textBoxScript = new System.Windows.Forms.TextBox();
      this.labelButtonText = new System.Windows.Forms.Label();
      this.textBoxButtonText = new System.Windows.Forms.TextBox();
      this.labelMenuText = new System.Windows.Forms.Label();
      this.textBoxMenuText = new System.Windows.Forms.TextBox();
      this.labelHelpText = new System.Windows.Forms.Label();
      this.textBoxHelpText = new System.Windows.Forms.TextBox();
      this.labelTooltip = new System.Windows.Forms.Label();
      this.textBoxTooltip = new System.Windows.Forms.TextBox();
      this.labelName = new System.Windows.Forms.Label();
      this.textBoxName = new System.Windows.Forms.TextBox();
      this.buttonNew = new System.Windows.Forms.Button();
      this.buttonDelete = new System.Windows.Forms.Button();
      this.labelBitmaps = new System.Windows.Forms.Label();
      this.buttonBitmap = new System.Windows.Forms.Button();
      this.buttonDuplicate = new System.Windows.Forms.Button();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.listBoxMacros = new Rhino.UI.Controls.MacroListBox();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // labelScript
      // 
      resources.ApplyResources(this.labelScript, "labelScript");
      this.labelScript.Name = "labelScript";
      // 
      // textBoxScript
      // 
      resources.ApplyResources(this.textBoxScript, "textBoxScript");
      this.textBoxScript.Name = "textBoxScript";
      this.textBoxScript.Leave += new System.EventHandler(this.MacroTextBox_Leave);
      // 
      // labelButtonText
      // 
      resources.ApplyResources(this.labelButtonText, "labelButtonText");
      this.labelButtonText.Name = "labelButtonText";
      // 
      // textBoxButtonText
      // 
      resources.ApplyResources(this.textBoxButtonText, "textBoxButtonText");
      this.textBoxButtonText.Name = "textBoxButtonText";
      this.textBoxButtonText.Leave += new System.EventHandler(this.MacroTextBox_Leave);
      // 
      // labelMenuText
      // 
      resources.ApplyResources(this.labelMenuText, "labelMenuText");
      this.labelMenuText.Name = "labelMenuText";
      // 
      // textBoxMenuText
      // 
      resources.ApplyResources(this.textBoxMenuText, "textBoxMenuText");
      this.textBoxMenuText.Name = "textBoxMenuText";
      this.textBoxMenuText.Leave += new System.EventHandler(this.MacroTextBox_Leave);
      // 
      // labelHelpText
      // 
      resources.ApplyResources(this.labelHelpText, "labelHelpText");
      this.labelHelpText.Name = "labelHelpText";
      // 
      // textBoxHelpText
      // 
      resources.ApplyResources(this.textBoxHelpText, "textBoxHelpText");
      this.textBoxHelpText.Name = "textBoxHelpText";
      this.textBoxHelpText.Leave += new System.EventHandler(this.MacroTextBox_Leave);
      // 
      // labelTooltip
      // 
      resources.ApplyResources(this.labelTooltip, "labelTooltip");
      this.labelTooltip.Name = "labelTooltip";
      // 
      // textBoxTooltip
      // 
      resources.ApplyResources(this.textBoxTooltip, "textBoxTooltip");
      this.textBoxTooltip.Name = "textBoxTooltip";
      this.textBoxTooltip.Leave += new System.EventHandler(this.MacroTextBox_Leave);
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
      this.textBoxName.Leave += new System.EventHandler(this.MacroTextBox_Leave);
      // 
      // buttonNew
      // 
      resources.ApplyResources(this.buttonNew, "buttonNew");
      this.buttonNew.Name = "buttonNew";
      this.buttonNew.UseVisualStyleBackColor = true;
      this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
      // 
      // buttonDelete
      // 
      resources.ApplyResources(this.buttonDelete, "buttonDelete");
      this.buttonDelete.Name = "buttonDelete";
      this.buttonDelete.UseVisualStyleBackColor = true;
      this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
      // 
      // labelBitmaps
      // 
      resources.ApplyResources(this.labelBitmaps, "labelBitmaps");
      this.labelBitmaps.Name = "labelBitmaps";
      // 
      // buttonBitmap
      // 
      resources.ApplyResources(this.buttonBitmap, "buttonBitmap");
      this.buttonBitmap.Name = "buttonBitmap";
      this.buttonBitmap.UseVisualStyleBackColor = true;
      this.buttonBitmap.Click += new System.EventHandler(this.pictureBox_Click);
      // 
      // buttonDuplicate
      // 
      resources.ApplyResources(this.buttonDuplicate, "buttonDuplicate");
      this.buttonDuplicate.Name = "buttonDuplicate";
      this.buttonDuplicate.UseVisualStyleBackColor = true;
      this.buttonDuplicate.Click += new System.EventHandler(this.buttonDuplicate_Click);
      // 
      // splitContainer1
      // 
      resources.ApplyResources(this.splitContainer1, "splitContainer1");
      this.splitContainer1.Name = "splitContainer1";
      // 
      // splitContainer1.Panel1
      // 
      this.splitContainer1.Panel1.Controls.Add(this.listBoxMacros);
      this.splitContainer1.Panel1.Controls.Add(this.buttonNew);
      this.splitContainer1.Panel1.Controls.Add(this.buttonDuplicate);
      this.splitContainer1.Panel1.Controls.Add(this.buttonDelete);
      // 
      // splitContainer1.Panel2
      // 
      this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel1);
      // 
      // listBoxMacros
      // 
      resources.ApplyResources(this.listBoxMacros, "listBoxMacros");
      this.listBoxMacros.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.listBoxMacros.FormattingEnabled = true;
      this.listBoxMacros.Name = "listBoxMacros";
      this.listBoxMacros.SelectedIndexChanged += new System.EventHandler(this.listBoxMacros_SelectedIndexChanged);
      this.listBoxMacros.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listBoxMacros_MouseDown);
      this.listBoxMacros.MouseLeave += new System.EventHandler(this.listBoxMacros_MouseLeave);
      this.listBoxMacros.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listBoxMacros_MouseMove);
      this.listBoxMacros.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listBoxMacros_MouseUp);
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.buttonBitmap, 1, 1);
      this.tableLayoutPanel1.Controls.Add(this.textBoxName, 1, 0);
      this.tableLayoutPanel1.Controls.Add(this.labelTooltip, 0, 6);
      this.tableLayoutPanel1.Controls.Add(this.textBoxTooltip, 1, 6);
      this.tableLayoutPanel1.Controls.Add(this.labelName, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.labelHelpText, 0, 5);
      this.tableLayoutPanel1.Controls.Add(this.textBoxHelpText, 1, 5);
      this.tableLayoutPanel1.Controls.Add(this.labelScript, 0, 2);
      this.tableLayoutPanel1.Controls.Add(this.textBoxScript, 1, 2);
      this.tableLayoutPanel1.Controls.Add(this.labelMenuText, 0, 4);
      this.tableLayoutPanel1.Controls.Add(this.textBoxButtonText, 1, 3);
      this.tableLayoutPanel1.Controls.Add(this.textBoxMenuText, 1, 4);
      this.tableLayoutPanel1.Controls.Add(this.labelButtonText, 0, 3);
      this.tableLayoutPanel1.Controls.Add(this.labelBitmaps, 0, 1);
      this.tableLayoutPanel1.MinimumSize = new System.Drawing.Size(263, 251);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // MacroBrowserUserControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.splitContainer1);
      this.Name = "MacroBrowserUserControl";
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
      this.splitContainer1.ResumeLayout(false);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);
    }
    #endregion
  }
}
