/*
 * Lists the open UI files in a list box and shows the toolbar groups and toolbars of the selected
 * file in an owner-drawn list view. Menu and context-menu handlers create, open, save, close,
 * import, export, edit and delete items, always acting on the current list-box or list-view
 * selection. The list-box entries are RuiFile objects from the environment's FileCollection, so
 * each handler that changes that collection also adds, removes or reselects the matching list
 * entry. Changing the list-box selection clears and refills the list view. Context-menu handlers
 * forward to the main-menu handlers, and after a dialog or change the options dialog is raised
 * above other windows.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using Rhino.Commands;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using MIROZO.WinForms;
using Toolbars.MenuEditor;

using RhinoWindows;
using RhinoWindows.WindowsLocalization;

namespace Toolbars
{
  internal partial class ToolBarsUserControl : UserControl
  {
    /// <summary>
    /// Created in the constructor after InitializeComponent, so the helper is handed this control
    /// once all designer-built child controls exist.
    /// </summary>
    protected InitializeFormOrUserControlComponent m_InitializeFormOrUserControlComponent;

    public ToolBarsUserControl()
    {
      // Builds every child control and wires the event handlers before the helper below is
      // created.
      InitializeComponent();
      m_InitializeFormOrUserControlComponent = new InitializeFormOrUserControlComponent(this);
    }

    #region IToolBarsInternalAndExternal

    /// <summary>
    /// Returns 1 without reading or saving any state.
    /// </summary>
    public int OnApply()
    {
      return 1;
    }

    public void OnDefaults()
    {
      // When a toolbar reset is already pending, the user is only told to restart, and nothing in
      // the lists changes.
      if (RhinoXmlUiRuiManager.ToolbarResetPending)
      {
        System.Windows.Forms.MessageBox.Show(this,
              Localization.LocalizeString("Please close this dialog and restart Rhino to reset your toolbars.", 224),
              Localization.LocalizeString("Reset To Default", 225),
              MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return;
      }

      // The lists are cleared before the reset because LoadCollections only appends; without the
      // clear, every file would be listed twice.
      if (RhinoXmlUiRuiManager.OkToResetToolbarsMessage(this))
      {
        listBoxFiles.Items.Clear();
        listViewToolBars.Items.Clear();

        // Both the application-wide current cursor and this control's own cursor are set, so the
        // wait cursor shows while the reset and reload run.
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
        Cursor = Cursors.WaitCursor;

        RhinoXmlUiRuiManager.ToolbarReset();
        LoadCollections();

        // Restores both cursors set above, in the same pairing.
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        Cursor = DefaultCursor;
      }
    }
    #endregion // IToolBarsInternalAndExternal
    /// <summary>
    /// Localization and loading of the file list run only at runtime, never in the designer, where
    /// the environment collections are not used.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // Each time the mouse enters the menu strip, the background painter is attached to the
      // strip's renderer again.
      menuStrip1.MouseEnter += menuStrip1_MouseEnter;
      if (!DesignMode)
      {
        WinFormExtensions.LocalizeControl(this);
        InitializeComponentOutsideDesigner();
      }
    }

    /// <summary>
    /// The renderer handler is attached when the window handle exists and removed again when the
    /// handle is destroyed, tying the subscription to the handle's lifetime.
    /// </summary>
    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
      menuStrip1.Renderer.RenderToolStripBackground += Renderer_RenderToolStripBackground;
    }

    protected override void OnHandleDestroyed(EventArgs e)
    {
      base.OnHandleDestroyed(e);
      menuStrip1.Renderer.RenderToolStripBackground -= Renderer_RenderToolStripBackground;
    }

    /// <summary>
    /// True only for a non-null strip that is a direct child of this control. The two context menus
    /// are not in Controls, so their backgrounds are left to the renderer.
    /// </summary>
    private bool ShouldRenderThisToolStrip(ToolStrip toolStrip)
    {
      return (null != toolStrip && Controls.Contains(toolStrip));
    }

    /// <summary>
    /// Attaches the same background painter as OnHandleCreated each time the mouse enters the menu
    /// strip.
    /// </summary>
    void menuStrip1_MouseEnter(object sender, EventArgs e)
    {
      menuStrip1.Renderer.RenderToolStripBackground += Renderer_RenderToolStripBackground;
    }

    /// <summary>
    /// Paints the menu strip background in the plain system control color instead of the renderer's
    /// default background.
    /// </summary>
    void Renderer_RenderToolStripBackground(object sender, ToolStripRenderEventArgs e)
    {
      // only paint the background of tool strips hosted by this control
      if (ShouldRenderThisToolStrip(e.ToolStrip))
        e.Graphics.Clear(SystemColors.Control);
    }

    /// <summary>
    /// Need to bring the Options dialog forward so we see it when we 
    /// have dialogs from our controls already displayed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ChildControlMouseEvents(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // MouseEventArgs derives from EventArgs, so mouse events share the plain handler. This
      // method is wired to MouseDown on the list box, list view and control, and to MouseClick on
      // the list view.
      ChildControlEvents(sender, e);
    }

    /// <summary>
    /// Also wired to the control's SizeChanged event, so resizing raises the options dialog as
    /// well.
    /// </summary>
    private void ChildControlEvents(object sender, System.EventArgs e)
    {
      BringOptionsDialogToFront();
    }

    /// <summary>
    /// Called from OnLoad, which has already checked DesignMode; the check here repeats that guard
    /// for any other caller.
    /// </summary>
    private void InitializeComponentOutsideDesigner()
    {
      if (DesignMode)
        return;

      // open collections
      LoadCollections();
    }

    /// <summary>
    /// Brings the Rhino options parent dialog to the top of the window stack.
    /// </summary>
    private void BringOptionsDialogToFront()
    {
      // Walks the parent chain from this control's handle, stopping at the main window or at a
      // zero handle. prevHand ends as the last window before the main window. Example: control,
      // panel, dialog, main window gives prevHand = dialog, which is then brought to the top. If
      // the chain never reaches the main window, the topmost ancestor found is used.
      var handle = RhinoWinApp.MainWindow.Handle;
      var prevHand = IntPtr.Zero;
      for (var hand = Handle; hand != IntPtr.Zero; hand = RhInteropServices.GetParent(hand))
      {
        if (hand == handle)
        {
          break;
        }
        prevHand = hand;
      }
      // With no valid handle, prevHand stays zero and nothing is raised.
      if (IntPtr.Zero != prevHand)
        RhInteropServices.BringWindowToTop(prevHand);
    }

    /// <summary>
    /// Loads the in-use collection and all system collection into the
    /// listBoxCollection.
    /// </summary>
    private void LoadCollections()
    {
      // Appends every file in the environment's collection, in collection order, as the object
      // itself; the list box shows each entry's text form.
      if (RuiEnvironment.FileCollection.Count > 0)
      {
        foreach (RuiFile rf in RuiEnvironment.FileCollection)
          listBoxFiles.Items.Add(rf);
      }
      // Selecting index 0 fires SelectedIndexChanged, which fills the list view for that file.
      // With no files nothing is selected, and the list view is left unchanged.
      if (listBoxFiles.Items.Count > 0)
        listBoxFiles.SelectedIndex = 0;
    }

    /// <summary>
    /// Adds a group row, tags it so the selection helpers can recover the group, scrolls to it and
    /// selects it. A null group is ignored.
    /// </summary>
    private void InsertInGroupList(ToolBarGroup group)
    {
      if (null == group)
        return;

      ListViewItem lvi = listViewToolBars.Items.Add(group.TextString);
      lvi.Tag = group;
      // The list view sorts ascending, so the new row is not necessarily last; its index is looked
      // up after Add rather than assumed.
      listViewToolBars.EnsureVisible(listViewToolBars.Items.IndexOf(lvi));
      lvi.Selected = lvi.Focused = true;
    }

    /// <summary>
    /// Gets the <see cref="ListViewItem"/> and <see cref="ToolBarGroup"/> 
    /// selected in the <see cref="ListView"/>.
    /// </summary>
    /// <param name="group"></param>
    /// <returns></returns>
    private ListViewItem SelectedToolBarGroup(out ToolBarGroup group)
    {
      // currently we don't have a facility to multiple selections.
      ListViewItem lvi = (listViewToolBars.SelectedItems.Count > 0) ?
          listViewToolBars.SelectedItems[0] :
          null;

      // The cast yields null when the row's Tag is a ToolBar, so for any tagged row only one of
      // SelectedToolBarGroup and SelectedToolBar returns a non-null object.
      group = (null == lvi) ? null : lvi.Tag as ToolBarGroup;
      return lvi;
    }

    /// <summary>
    /// Gets the <see cref="ListViewItem"/> and <see cref="ToolBar"/> 
    /// selected in the <see cref="ListView"/>.
    /// </summary>
    /// <param name="toolbar"></param>
    /// <returns></returns>
    private ListViewItem SelectedToolBar(out ToolBar toolbar)
    {
      // currently we don't have a facility to multiple selections.
      ListViewItem lvi = (listViewToolBars.SelectedItems.Count > 0) ?
          listViewToolBars.SelectedItems[0] :
          null;

      // Mirrors SelectedToolBarGroup: a row tagged with a group gives a null toolbar while still
      // returning the row.
      toolbar = (null == lvi) ? null : lvi.Tag as ToolBar;
      return lvi;
    }

    /// <summary>
    /// Gets the matching toolbar by looking for an <see cref="ToolBar"/> 
    /// that has the ImportedFromItem set to the search id.
    /// </summary>
    /// <param name="coll"></param>
    /// <param name="id"></param>
    /// <returns></returns>
    private ToolBar ToolBarFromImportID(ToolBarCollection coll, Guid id)
    {
      // Linear search returning the first toolbar whose ImportedFromItem equals id, or null.
      // Export uses it to map a source toolbar's ID to the copy made in the destination file.
      for (int i = 0; i < coll.Count; i++)
      {
        if (id == coll.Item(i).ImportedFromItem)
          return coll.Item(i);
      }
      return null;
    }

    /// <summary>
    /// Show Form.ShowDialog and make sure to Dispose and catch exceptions.
    /// </summary>
    /// <param name="form"></param>
    private void DisplayModalForm(Form form)
    {
      // A null form is skipped. After a normal return from ShowDialog the form is disposed here,
      // so callers pass a new form and must not reuse it. Exceptions are reported to the host and
      // not rethrown.
      try
      {
        if (null != form)
        {
          form.ShowDialog(this);
          form.Dispose();
        }
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>
    /// Determine which <see cref="ToolBarGroup"/>s refer to the given
    /// <see cref="ToolBar"/>.  Returns null if <paramref name="tb"/> is null
    /// or no <see cref="ToolBarGroup"/> refers to it.
    /// </summary>
    /// <param name="tb"></param>
    /// <returns></returns>
    private List<ToolBarGroup> GroupsReferencedByToolBar(ToolBar tb)
    {
      // Every group in the toolbar's own file is scanned; groups in other files are never
      // considered.
      if (null == tb || null == tb.File)
        return null;

      List<ToolBarGroup> groups = new List<ToolBarGroup>();

      for (int i = 0; i < tb.File.ToolBarGroups.Count; i++)
      {
        ToolBarGroup group = tb.File.ToolBarGroups.Item(i);
        if (null != group)
        {
          for (int j = 0; j < group.Count; j++)
          {
            // The break stops at the first matching item, so a group that holds the toolbar twice,
            // for example items A, T, B, T, is added to the list only once.
            if (tb.ID == group.ItemFrom(j).ToolBarID)
            {
              groups.Add(group);
              break;
            }
          }
        }
      }

      // An empty result becomes null, so callers test for null and for Count, as documented above.
      if (groups.Count < 1)
        groups = null;

      return groups;
    }

    #region listBoxCollection, ListView listViewRuiFiles

    private void listBoxFiles_SelectedIndexChanged(object sender, EventArgs e)
    {
      // The list view is cleared first, so selecting nothing, or a file without groups, leaves it
      // empty.
      listViewToolBars.Items.Clear();
      RuiFile rf = listBoxFiles.SelectedItem as RuiFile;

      // The read-only path box shows the selected file's name, or empty text when nothing is
      // selected.
      textBoxFullPathToFile.Text = null == rf ? string.Empty : rf.FileName;
      // LoadShowFiles is given a one-element array, so the list view only ever shows items from
      // the single selected file.
      if (null != rf && null != rf.ToolBarGroups)
        listViewToolBars.LoadShowFiles(new RuiFile[] { rf });
    }

    #endregion

    // Everything under the file menu (new, open, save, close, etc.) works on the listBoxFiles items
    #region File Menu

    private void toolStripMenuItemFile_DropDownOpening(object sender, EventArgs e)
    {
      // Per-file items need a selected file, while Close All and Save All need only at least one
      // listed file.
      RuiFile file = listBoxFiles.SelectedItem as RuiFile;
      bool bEnable = null != file;
      toolStripMenuItemFileClose.Enabled = bEnable;
      toolStripMenuItemFileSave.Enabled = bEnable;
      toolStripMenuItemFileSaveAs.Enabled = bEnable;
      toolStripMenuItemFileProperties.Enabled = bEnable;
      toolStripMenuItemMenuEditor.Enabled = bEnable;
      toolStripMenuItemMacroEditor.Enabled = bEnable;
      // Re-evaluated for the items that act on every file rather than on the selection.
      bEnable = (listBoxFiles.Items.Count > 0);
      toolStripMenuItemFileCloseAll.Enabled = bEnable;
      toolStripMenuItemFileSaveAll.Enabled = bEnable;
    }

    private void contextMenuStripFile_Opening(object sender, CancelEventArgs e)
    {
      //select the file when context menu is opened
      int index = listBoxFiles.IndexFromPoint(listBoxFiles.PointToClient(Cursor.Position));
      // Right-clicking does not change a ListBox selection, so the item under the cursor is
      // selected first. Over empty space IndexFromPoint returns a negative value, and the current
      // selection is kept. Changing the index here also reloads the list view.
      if (index >= 0 && index != listBoxFiles.SelectedIndex)
      {
        listBoxFiles.SelectedIndex = index;
      }

      // Uses the selection as it stands after the cursor-based reselection above.
      bool bEnable = listBoxFiles.SelectedIndex >= 0;
      ToolStripMenuItemCFileClose.Enabled = bEnable;
      ToolStripMenuItemCFileSave.Enabled = bEnable;
      ToolStripMenuItemCFileSaveAs.Enabled = bEnable;
      ToolStripMenuItemCFileProperties.Enabled = bEnable;
      bEnable = (listBoxFiles.Items.Count > 0);
      ToolStripMenuItemCFileCloseAll.Enabled = bEnable;
      ToolStripMenuItemCFileSaveAll.Enabled = bEnable;
    }

    private void toolStripMenuItemFileNew_Click(object sender, EventArgs e)
    {
      string rfname;
      // Asks for a file name with false as the first argument, as Save As and Export also do; Open
      // and Import pass true. Nothing happens unless the dialog returns Success.
      if ((RuiFile.GetRuiFileName(false, this, true, string.Empty, out rfname) == Result.Success))
      {
        // NewFile returns the index of the created file in the environment collection, or a
        // negative value on failure, in which case the list box is left unchanged.
        int index = RuiEnvironment.FileCollection.NewFile(rfname, this);
        if (index >= 0)
        {
          RuiFile rf = RuiEnvironment.FileCollection.FileFrom(index);
          if (null != rf)
          {
            // The new file is appended and selected, which fills the list view through
            // SelectedIndexChanged.
            int i = listBoxFiles.Items.Add(rf);
            if (0 <= i)
              listBoxFiles.SelectedIndex = i;
            BringOptionsDialogToFront();
          }
        }
      }
    }

    private void ToolStripMenuItemCFileNew_Click(object sender, EventArgs e)
    {
      // Context-menu version; it runs the same code as the File menu item.
      toolStripMenuItemFileNew_Click(sender, e);
    }

    private void toolStripMenuItemFileOpen_Click(object sender, EventArgs e)
    {
      string rfname;
      if (RuiFile.GetRuiFileName(true, this, true, string.Empty, out rfname) == Result.Success)
      {
        System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
        Cursor = Cursors.WaitCursor;
        try
        {
          // The count taken before loading tells a newly loaded file apart from one already open.
          // LoadFile returns an index in both cases. Example: with 3 files open, a count still at
          // 3 afterwards means the file was already open.
          int prevCount = RuiEnvironment.FileCollection.Count;
          int loaded = RuiEnvironment.FileCollection.LoadFile(rfname, toolBarsSystemFile: true, verbose: true, loadFileFromPrevSession: false);
          if (loaded >= 0)
          {
            RuiFile rf = RuiEnvironment.FileCollection.FileFrom(loaded);
            if (null != rf)
            {
              // Only a grown collection gets a new list-box entry; otherwise the existing entry is
              // found and selected below.
              if (RuiEnvironment.FileCollection.Count > prevCount)
              {
                loaded = listBoxFiles.Items.Add(rf);
                if (0 <= loaded)
                  listBoxFiles.SelectedIndex = loaded;
              }
              else
              {
                // find selected
                foreach (object o in listBoxFiles.Items)
                {
                  RuiFile rf2 = o as RuiFile;
                  // Matching is by file ID, not by reference or name, to find the list entry for
                  // the file that is already open.
                  if (null != rf2 && rf2.ID == rf.ID)
                  {
                    listBoxFiles.SelectedItem = o;
                    break;
                  }
                }
                System.Windows.Forms.MessageBox.Show(this,
                    Localization.LocalizeString("The toolbar file is already open.", 474),
                    Localization.LocalizeString("File Already Open", 475),
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
              }
              BringOptionsDialogToFront();
            }
          }
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
        // The cursors are restored after the try/catch, so they are also reset when loading
        // throws.
        Cursor = DefaultCursor;
        System.Windows.Forms.Cursor.Current = Cursors.Default;
      }
    }

    private void ToolStripMenuItemCFileOpen_Click(object sender, EventArgs e)
    {
      // Context-menu version; it runs the same code as the File menu item.
      toolStripMenuItemFileOpen_Click(sender, e);
    }

    private void toolStripMenuItemFileClose_Click(object sender, EventArgs e)
    {
      RuiFile rf = listBoxFiles.SelectedItem as RuiFile;
      if (null != rf)
      {
        // The index is captured before any dialog so the same row can be removed after closing.
        int selIndex = listBoxFiles.SelectedIndex;
        DialogResult res = DialogResult.Yes;
        // An unmodified file closes without a prompt (res stays Yes). A modified one asks
        // Yes/No/Cancel with No as the default; No closes without saving.
        if (rf.IsModified)
        {
          res = System.Windows.Forms.MessageBox.Show(this,
              string.Format(Localization.LocalizeString("File: \"{0}\"\n\nFile has changed, save the changes?", 228), rf.FileName),
              Localization.LocalizeString("Save Rhino UI File", 229),
              MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
          if (DialogResult.Yes == res)
            if (!rf.SaveFile(true))
            {
              // A failed save becomes Cancel, so the file stays open and listed after the error
              // message.
              res = DialogResult.Cancel;
              System.Windows.Forms.MessageBox.Show(this,
                  string.Format(Localization.LocalizeString("Unable to save file:\n\t\"{0}\"", 230), rf.FileName),
                  Localization.LocalizeString("Error Saving File", 231),
                  MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        // CloseFile is given the index that the collection reports for the file name. The list
        // entry is removed only when closing succeeds.
        if (DialogResult.Cancel != res &&
            RuiEnvironment.FileCollection.CloseFile(RuiEnvironment.FileCollection.FileIndex(rf.FileName), false, true, false))
        {
          // Example: with three entries and index 2 closed, two remain and the selection moves to
          // index 1. Closing the only entry leaves -1, which clears the selection.
          listBoxFiles.Items.RemoveAt(selIndex);
          if (selIndex >= listBoxFiles.Items.Count)
            selIndex--;
          listBoxFiles.SelectedIndex = selIndex;
        }
      }
    }

    private void ToolStripMenuItemCFileClose_Click(object sender, EventArgs e)
    {
      // Context-menu version; it runs the same code as the File menu item.
      toolStripMenuItemFileClose_Click(sender, e);
    }

    private void toolStripMenuItemFileCloseAll_Click(object sender, EventArgs e)
    {
      // Walks the environment collection from its end, so closing a file does not shift the
      // indices of files not yet visited.
      for (int i = RuiEnvironment.FileCollection.Count - 1; i >= 0; i--)
      {
        RuiFile rf = RuiEnvironment.FileCollection.FileFrom(i);
        if (null != rf)
        {
          // The list position is found by reference because list order can differ from collection
          // order; Save As moves an entry to the end of the list.
          int selIndex = listBoxFiles.Items.IndexOf(rf);
          DialogResult res = DialogResult.Yes;
          // Same save prompt and save-failure handling as the single-file Close.
          if (rf.IsModified)
          {
            res = System.Windows.Forms.MessageBox.Show(this,
                string.Format(Localization.LocalizeString("File: \"{0}\"\n\nFile has changed, save the changes?", 232), rf.FileName),
                Localization.LocalizeString("Save Rhino UI File", 233),
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (DialogResult.Yes == res)
              if (!rf.SaveFile(true))
              {
                res = DialogResult.Cancel;
                System.Windows.Forms.MessageBox.Show(this,
                    string.Format(Localization.LocalizeString("Unable to save file:\n\t\"{0}\"", 234), rf.FileName),
                    Localization.LocalizeString("Error Saving File", 235),
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
              }
          }
          // A cancel stops the whole operation: files earlier in the collection stay open. If
          // nothing is selected at that point, the first entry is selected before returning.
          if (DialogResult.Cancel == res)
          {
            if (listBoxFiles.SelectedIndex < 0 && listBoxFiles.Items.Count >= 0)
            {
              listBoxFiles.SelectedIndex = 0;
              return;
            }
            else
              break;
          }
          else if (DialogResult.Cancel != res &&
              RuiEnvironment.FileCollection.CloseFile(RuiEnvironment.FileCollection.FileIndex(rf.FileName), false, true, false))
          {
            // The entry removed is the one for the closed file, and the selection then moves to its
            // neighbour.
            if (selIndex >= 0)
              listBoxFiles.Items.RemoveAt(selIndex);
            // Keeps the selection on a neighbouring entry, as in the single-file Close.
            if (selIndex >= listBoxFiles.Items.Count)
              selIndex--;
            listBoxFiles.SelectedIndex = selIndex;
          }
        }
      }
    }

    private void ToolStripMenuItemCFileCloseAll_Click(object sender, EventArgs e)
    {
      // Context-menu version; it runs the same code as the File menu item.
      toolStripMenuItemFileCloseAll_Click(sender, e);
    }

    private void toolStripMenuItemFileSave_Click(object sender, EventArgs e)
    {
      // Saves the selected file under its current name; with no selection nothing happens.
      RuiFile rf = listBoxFiles.SelectedItem as RuiFile;
      if (null != rf)
        rf.SaveFile(true);
    }

    private void ToolStripMenuItemCFileSave_Click(object sender, EventArgs e)
    {
      // Context-menu version; it runs the same code as the File menu item.
      toolStripMenuItemFileSave_Click(sender, e);
    }

    private void toolStripMenuItemFileSaveAs_Click(object sender, EventArgs e)
    {
      // Save As stops early on any of these: no selection, a cancelled name dialog, a failed save,
      // or an unchanged name.
      RuiFile rf = listBoxFiles.SelectedItem as RuiFile;
      if (null == rf)
        return;

      string rfname;
      string oldName = rf.FileName;
      if (RuiFile.GetRuiFileName(false, this, true, oldName, out rfname) != Result.Success)
        return;

      if (!rf.SaveFile(rfname, true))
        return;

      // The old name is compared ordinally, so it is case-sensitive, with the file's name after
      // saving. Only a real rename updates the list.
      if (0 == string.CompareOrdinal(oldName, rf.FileName))
        return;

      // The entry is removed and added again so the list box shows the new name. The file moves to
      // the end of the list and stays selected.
      listBoxFiles.Items.RemoveAt(listBoxFiles.SelectedIndex);

      int index = listBoxFiles.Items.Add(rf);
      listBoxFiles.SelectedIndex = index;
    }
    private void ToolStripMenuItemCFileSaveAs_Click(object sender, EventArgs e)
    {
      // Context-menu version; it runs the same code as the File menu item.
      toolStripMenuItemFileSaveAs_Click(sender, e);
    }

    private void toolStripMenuItemFileSaveAll_Click(object sender, EventArgs e)
    {
      // Saves every file in the environment collection, not just the listed ones. Return values
      // are not examined.
      for (int i = 0; i < RuiEnvironment.FileCollection.Count; i++)
      {
        RuiFile rf = RuiEnvironment.FileCollection.FileFrom(i);
        if (null != rf)
          rf.SaveFile(true);
      }
    }

    private void ToolStripMenuItemCFileSaveAll_Click(object sender, EventArgs e)
    {
      // Context-menu version; it runs the same code as the File menu item.
      toolStripMenuItemFileSaveAll_Click(sender, e);
    }

    private void toolStripMenuItemFileProperties_Click(object sender, EventArgs e)
    {
      RuiFile rf = listBoxFiles.SelectedItem as RuiFile;
      // The properties form is shown modally and disposed by DisplayModalForm.
      if (null != rf)
        DisplayModalForm(new RuiFilePropertiesForm(rf));
    }

    private void ToolStripMenuItemCFileProperties_Click(object sender, EventArgs e)
    {
      // Context-menu version; it runs the same code as the File menu item.
      toolStripMenuItemFileProperties_Click(sender, e);
    }

    #endregion

    // All items under the Toolbar menu work on the rui file item selected in the listBoxFiles
    #region Toolbar Menu

    /// <summary>
    /// Enables the menu options depending on whether or not there
    /// are items selected.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void toolStripMenuItemToolbar_DropDownOpening(object sender, EventArgs e)
    {
      ToolBarGroup group;
      // Both helpers read the same selected row; at most one of group and toolbar ends up
      // non-null.
      SelectedToolBarGroup(out group);

      ToolBar toolbar;
      SelectedToolBar(out toolbar);

      // shared by ToolBarGroup and ToolBar
      toolStripMenuItemToolbarDelete.Enabled =
          null != group || null != toolbar;
      toolStripMenuItemToolbarProperties.Enabled =
          null != group || null != toolbar;
      // Import and Export depend on a selected file, not on the list-view selection.
      toolStripMenuItemImportToolBars.Enabled = listBoxFiles.SelectedItem as RuiFile != null;
      toolStripMenuItemExportGroups.Enabled = listBoxFiles.SelectedItem as RuiFile != null;

      bool bEnable = listBoxFiles.SelectedIndex >= 0;
      // New only needs a selected file index, regardless of which row, if any, is selected in the
      // list view.
      toolStripMenuItemToolbarNew.Enabled = bEnable;
    }

    private void contextMenuStripGroup_Opening(object sender, CancelEventArgs e)
    {
      // select item under the cursor
      ListViewHitTestInfo info = listViewToolBars.HitTest(listViewToolBars.PointToClient(Cursor.Position));
      // A right-click does not select a row by itself, so the row under the cursor is selected.
      // MultiSelect is off, so this replaces any earlier selection. Over empty space the earlier
      // selection is kept.
      if (info.Item != null)
      {
        info.Item.Selected = true;
      }

      ToolBarGroup group;
      SelectedToolBarGroup(out group);

      ToolBar toolbar;
      SelectedToolBar(out toolbar);

      ToolStripMenuItemDeleteGroup.Enabled =
          null != group || null != toolbar;
      ToolStripMenuItemGroupProperties.Enabled =
          null != group || null != toolbar;
      bool bEnable = listBoxFiles.SelectedIndex >= 0;
      // The new item is enabled by the list-box selection alone, matching the Toolbar menu.
      ToolStripMenuItemNewGroup.Enabled = bEnable;
    }

    private void toolStripMenuItemToolbarNew_Click(object sender, EventArgs e)
    {
      RuiFile rf = listBoxFiles.SelectedItem as RuiFile;
      if (null != rf)
      {
        // NewToolBarAndGroup returns an index that ItemFrom turns into the stored group. A null
        // result means nothing was added, so the list view is left unchanged.
        ToolBarGroup group = rf.ToolBarGroups.ItemFrom(
               rf.ToolBarGroups.NewToolBarAndGroup(this, true, true, true, false));
        if (null != group)
        {
          BringOptionsDialogToFront();
          InsertInGroupList(group);
        }
      }
    }

    private void toolbarToolStripMenuItemNewToolbar_Click(object sender, EventArgs e)
    {
      // Creates a toolbar, wraps it in a new group, opens its property editor, and on OK shows the
      // group; on cancel both new objects are deleted again.
      RuiFile rf = listBoxFiles.SelectedItem as RuiFile;
      if (null != rf)
      {
        // insert a toolbar
        ToolBar tb = rf.ToolBars.ItemFrom(rf.ToolBars.CreateNewToolBar());

        // Stays false unless the editor returns OK, which drives the cleanup at the end.
        bool bCreated = false;
        if (null != tb)
        {
          // save off the id for the new item
          Guid tbID = tb.ID;
          // create a group holding the new toolbar
          var one = new List<ToolBar> { tb };
          ToolBarGroup g = rf.ToolBarGroups.ItemFrom(
                rf.ToolBarGroups.NewToolBarGroup(true, false, one,
                                        string.Empty, false));
          if (null != g)
          {
            ToolBarGroupDockBar dockBar = g.DockBar;
            if (null != dockBar)
              dockBar.ResizeFloating(new Size(dockBar.MinFloat.Width * 3, dockBar.MinFloat.Height));

            // The group's ID is kept because the group object itself may be replaced while the
            // toolbar is edited.
            Guid id = g.ID;

            bCreated = (ToolBarGroupItemPropertiesForm.Edit(this, tb) == DialogResult.OK);
            // On cancel the group is deleted here, and the toolbar is deleted below.
            if (!bCreated)
              rf.ToolBarGroups.DeleteItem(id);
            else
            {
              // At this point the item reference for tb could have been replaced
              // by ToolBarGroup.Edit returning a copy during ToolBarCollection.ModifyItem. 
              tb = rf.ToolBars.ItemFrom(tbID);

              // At this point a group edited by ToolBarGroup.Edit could have been replaced
              // by editing proccess returning a copy during ToolBarGroup.ModifyItem, 
              // get the latest version based on id
              ToolBarGroup editedGroup = rf.ToolBarGroups.ItemFrom(id).Clone();
              // The change is made on a clone and applied through ModifyItem, so the collection
              // receives it as a modification. The group takes the toolbar's edited name and
              // becomes visible.
              editedGroup.TextString = tb.TextString;
              editedGroup.Visible = true;
              rf.ToolBarGroups.ModifyItem(id, editedGroup);
              BringOptionsDialogToFront();
              // The group is fetched again by ID after ModifyItem so the list row is tagged with
              // the stored version.
              InsertInGroupList(rf.ToolBarGroups.ItemFrom(id));
            }
          }
          // Runs on cancel and also when the group could not be created; in both cases the new
          // toolbar is removed.
          if (!bCreated)
            rf.ToolBars.DeleteItem(tb.ID);
        }
      }
    }

    private void ToolStripMenuItemNewGroup_Click(object sender, EventArgs e)
    {
      // Context-menu version; it runs the same code as the Toolbar menu's New item.
      toolStripMenuItemToolbarNew_Click(sender, e);
    }

    private void toolStripMenuItemToolbarDelete_Click(object sender, EventArgs e)
    {
      try
      {
        ToolBarGroup group;
        // A selected group takes precedence. Otherwise the row is treated as a toolbar, and
        // DeleteToolBar ignores a null toolbar.
        ListViewItem lvi = SelectedToolBarGroup(out group);
        if (null != group)
        {
          DeleteGroup(lvi, group);
        }
        else
        {
          ToolBar tb;
          lvi = SelectedToolBar(out tb);
          DeleteToolBar(lvi, tb);
        }
      }
      catch (Exception ex)
      {
        // Any exception thrown while deleting is reported to the host here instead of propagating
        // to the menu.
        HostUtils.ExceptionReport(ex);
      }
    }

    private void ToolStripMenuItemDeleteGroup_Click(object sender, EventArgs e)
    {
      // Context-menu version; it runs the same code as the Toolbar menu's Delete item.
      toolStripMenuItemToolbarDelete_Click(sender, e);
    }


    private void toolStripMenuItemToolbarProperties_Click(object sender, EventArgs e)
    {
      ToolBarGroup group;
      ListViewItem lvi = SelectedToolBarGroup(out group);
      if (null != lvi && null != group)
      {
        // check for selected item
        ToolBarGroupItem tgi = group.ActiveGroupItemObject;
        // A group with no active item first has its first non-menu item made active. If it still
        // has none, the group's own properties are edited instead of an item's.
        if (null == tgi)
        {
          group.MakeFirstNonMenuItemActive();
          tgi = group.ActiveGroupItemObject;
        }

        string oldText = group.TextString;
        if (null == tgi)
          ToolBarGroupPropertiesForm.Edit(this, group);
        else
          ToolBarGroupItemPropertiesForm.Edit(this.Parent, tgi);
        // The row text is updated only when the name changed. The comparison ignores case, so
        // renaming "Main" to "MAIN" leaves the row text as it was.
        if (!oldText.Equals(group.TextString, StringComparison.InvariantCultureIgnoreCase))
          lvi.Text = group.TextString;
      }
      else
      {
        ToolBar tb;
        lvi = SelectedToolBar(out tb);
        if (null != lvi && null != tb)
        {
          string oldText = tb.TextString;
          // Toolbar rows are edited through the same item editor with the parent as owner, and the
          // text is refreshed by the same case-insensitive rule.
          ToolBarGroupItemPropertiesForm.Edit(this.Parent, tb);
          if (!oldText.Equals(tb.TextString, StringComparison.InvariantCultureIgnoreCase))
            lvi.Text = tb.TextString;
        }
      }
    }
    private void ToolStripMenuItemGroupProperties_Click(object sender, EventArgs e)
    {
      // Context-menu version; it runs the same code as the Toolbar menu's Properties item.
      toolStripMenuItemToolbarProperties_Click(sender, e);
    }

    private void toolStripMenuItemImportToolBars_Click(object sender, EventArgs e)
    {
      RuiFile rfCurrent = listBoxFiles.SelectedItem as RuiFile;
      string fileName;
      if (rfCurrent != null && RuiFile.GetRuiFileName(true, this, true, "", out fileName) == Result.Success)
      {
        RuiFile rfImportSource = null;
        bool haveExistingRfiSource = false;
        try
        {
          string fileToSearchFor = fileName;
          // A .tb name is looked up among the open files with ".rui" appended, for example
          // "tools.tb" becomes "tools.tb.rui".
          bool loadingToolBarFile = fileName.EndsWith(".tb",
                                                      StringComparison.OrdinalIgnoreCase);
          if (loadingToolBarFile)
            fileToSearchFor += ".rui";

          // An open file is used directly. Otherwise a .tb file is converted, and any other file
          // is loaded into a temporary RuiFile.
          rfImportSource = RuiEnvironment.FileCollection.File(fileToSearchFor);
          // Records whether the source belongs to the environment collection. Only a temporary
          // source is disposed at the end, never an open file.
          haveExistingRfiSource = null != rfImportSource;
          if (!haveExistingRfiSource && loadingToolBarFile)
            rfImportSource = ConvertToolBarsToRuiFile.Convert(fileName, true, false, false);
          else if (!haveExistingRfiSource)
          {
            rfImportSource = new RuiFile(false);
            rfImportSource.LoadFile(fileName, false, false);
          }

          List<ToolBar> items;
          // Nothing is imported unless the selection dialog returns OK; items then holds the
          // toolbars the user chose.
          if (DialogResult.OK == SelectToolbarsToImportOrExport.GetImportToolBarList(rfImportSource,
                                System.IO.Path.GetFileNameWithoutExtension(fileName), rfCurrent.FileAlias,
                                out items, this))
          {
            List<ToolBar> importedTB; // imported toolbars created in rfCurrent
            Guid keyID, jaggieID, overlayID, jaggieOverlayID;
            // Import toolbars and the images they use.
            rfCurrent.ImportToolBarOrItemFromOtherFile(items, null,
                                             out importedTB, out keyID, out jaggieID,
                                             out overlayID, out jaggieOverlayID);
            if (null != importedTB && importedTB.Count > 0)
            {
              // Create a new group holding the imported toolbars, named after
              // the first imported toolbar, and add it to rfCurrent.ToolBarGroups.
              var groupText = Localization.LocalizeString("Imported From ", 240) + Path.GetFileNameWithoutExtension(rfImportSource.FileName);
              if (importedTB.Count > 0)
                groupText = importedTB[0].TextString;
              // The new group is visible and floating, and its name is passed through the
              // collection's NewItemName.
              var tbGroup = new ToolBarGroup
                 {
                   TextString = rfCurrent.ToolBarGroups.NewItemName(groupText),
                   Visible = true, IsFloating = true
                 };

              foreach (ToolBar tb in importedTB)
              {
                ToolBarGroupItem tgi = new ToolBarGroupItem();
                // Each item's name goes through the group's NewItemName, and each item points at
                // an imported toolbar by ID.
                tgi.TextString = tbGroup.NewItemName(tb.TextString);
                tgi.ToolBarID = tb.ID;
                int index = tbGroup.AddItem(tgi);
                // tgi is disposed right after AddItem, so the active item's ID is read from the
                // group's stored item at the returned index.
                tgi.Dispose();
                // pick first item as active
                {
                  // ActiveGroupItem stays Guid.Empty only until the first successful add, so the
                  // first imported toolbar becomes the active tab.
                  if (index >= 0 && tbGroup.ActiveGroupItem == Guid.Empty)
                  {
                    ToolBarGroupItem item = tbGroup.ItemFrom(index);
                    tbGroup.ActiveGroupItem = item.ID;
                  }
                }
              }

              // AddItem returns an index, and ItemFrom gives the stored group that the dock bar
              // and list row are then built for.
              tbGroup = rfCurrent.ToolBarGroups.ItemFrom(
                          rfCurrent.ToolBarGroups.AddItem(tbGroup));
              if (null != tbGroup)
              {
                tbGroup.CreateDockBar();
                if (null != tbGroup.DockBar)
                {
                  // hide then show so dock onto bottom
                  tbGroup.DockBar.Hide();
                  tbGroup.DockBar.Show();
                  // The group is listed only when a dock bar was created for it.
                  InsertInGroupList(tbGroup);
                }
              }
            }
          }
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
        // Runs after the try/catch, so a temporary source is disposed even after an exception,
        // while an already open file is kept.
        if (!haveExistingRfiSource && null != rfImportSource)
          rfImportSource.Dispose();
      }
    }

    private void toolStripMenuItemExportGroups_Click(object sender, EventArgs e)
    {
      RuiFile rf = listBoxFiles.SelectedItem as RuiFile;
      string dottbfilename;
      List<ToolBarGroup> groups;
      // Export needs a selected file, a target name and an OK from the group selection dialog, in
      // that order; each step short-circuits the next.
      if (null != rf && RuiFile.GetRuiFileName(false, this, true, "", out dottbfilename) == Result.Success &&
          DialogResult.OK == SelectToolbarsToImportOrExport.GetGroupExportList(rf, rf.FileAlias,
                        System.IO.Path.GetFileNameWithoutExtension(dottbfilename), out groups))
      {
        RuiFile rfDest = null;
        try
        {
          // insert all toolbars into a new file for export
          // Only export each toolbar once. Make a local list
          // and grab all the toolbars.
          rfDest = new RuiFile(false);
          // Keyed by toolbar ID, so a toolbar used by several chosen groups is copied into the
          // export file only once.
          Dictionary<Guid, ToolBar> toolbars = new Dictionary<Guid, ToolBar>();
          foreach (ToolBarGroup tbg in groups)
          {
            foreach (ToolBarGroupItem tgi in tbg)
            {
              ToolBar tb = tgi.ToolBar();
              if (null != tb && !toolbars.ContainsKey(tb.ID))
                toolbars.Add(tb.ID, tb);
            }
          }
          if (toolbars.Count > 0)
          {
            List<ToolBar> exportedToolBars = new List<ToolBar>(toolbars.Count);
            foreach (KeyValuePair<Guid, ToolBar> kvp in toolbars)
              exportedToolBars.Add(kvp.Value);

            List<ToolBar> importedTB; // imported toolbars created in rfDest
            Guid keyID, jaggieID, overlayID, jaggieOverlayID;
            // Import toolbars and the images they use.
            rfDest.ImportToolBarOrItemFromOtherFile(exportedToolBars, null,
                                             out importedTB, out keyID, out jaggieID,
                                             out overlayID, out jaggieOverlayID);

            if (null != importedTB && importedTB.Count > 0)
            {
              foreach (ToolBarGroup group in groups)
              {
                // build a new group for each exported group, keeping its settings
                ToolBarGroup g = new ToolBarGroup();
                g.Text.CopyFrom(group.Text);
                g.Visible = true;
                g.IsFloating = true;
                g.HideSingleTab = group.HideSingleTab;
                g.m_point_floating = group.m_point_floating;
                g.Placement = null;

                // An existing placement is cloned. Without one, a placement is filled from the
                // live dock bar and forced visible and floating. With neither, Placement stays
                // null.
                if (null != group.Placement)
                  g.Placement = group.Placement.Clone();
                else if (null != group.DockBar)
                {
                  ToolBarGroupPlacement p = new ToolBarGroupPlacement();
                  group.FillInToolBarGroupPlacement(ref p, ref g.m_point_floating);
                  p.Visible = true;
                  p.Floating = true;
                  g.Placement = p;
                }

                // fill with toolbars that must have come with the set
                g.CreateID();

                int cnt = group.Count;
                for (int i = 0; i < cnt; i++)
                {
                  ToolBarGroupItem item = group[i];
                  ToolBar tb = item.ToolBar();
                  if (null != tb)
                  {
                    // Maps the source toolbar to its copy in the destination file. Items whose
                    // toolbar was not copied are skipped.
                    ToolBar itb = ToolBarFromImportID(rfDest.ToolBars, tb.ID);
                    if (null != itb)
                    {
                      ToolBarGroupItem newItem = new ToolBarGroupItem();
                      newItem.Text.CopyFrom(item.Text);   // new text
                      newItem.ToolBarID = itb.ID;
                      newItem.CreateID();
                      int newIndex = g.AddItem(newItem);
                      // The item added at index 0 becomes the group's active item.
                      if (newIndex == 0)
                        g.ActiveGroupItem = g.ItemFrom(newIndex).ID; // first item is active
                    }
                  }
                }
                // A rebuilt group is added only when at least one of its items was mapped; empty
                // groups are left out of the export.
                if (g.Count > 0)
                  rfDest.ToolBarGroups.AddItem(g);
                g.Dispose(); // not needed locally
              }

              // The file is written only when at least one toolbar was copied. rfDest is disposed
              // afterwards in every case, including after an exception.
              rfDest.SaveFile(dottbfilename, true);
            }
          }
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
        if (null != rfDest)
          rfDest.Dispose();
      }
    }

    private void DeleteToolBar(ListViewItem lvi, ToolBar toolbar)
    {
      if (null != toolbar && null != toolbar.File)
      {
        // Finds the groups in the toolbar's file that hold it, which decides both the prompt text
        // and whether group cleanup runs.
        List<ToolBarGroup> groups = GroupsReferencedByToolBar(toolbar);

        string txt = string.Format(
            Localization.LocalizeString("Deleting cannot be undone, do you want to delete the \"{0}\" toolbar?", 241), toolbar.TextString);
        bool bGroupBeDeleted = null != groups && groups.Count > 0;
        if (bGroupBeDeleted)
        {
          // With referencing groups, the prompt names the toolbar and lists one group per line,
          // for example "Main" used by A and B lists A and B.
          txt = string.Format(
              Localization.LocalizeString("The '{0}' toolbar is used by these groups:\n", 250),
              toolbar.TextString);
          foreach (ToolBarGroup group in groups)
            txt += ("\t" + group.TextString + "\n");
          txt += ("\n" +
              Localization.LocalizeString("Deleting cannot be undone, do you still want to delete?",
                                          264));
        }
        // No is the default button, so Enter does not delete.
        if (DialogResult.Yes == System.Windows.Forms.MessageBox.Show(this, txt,
            Localization.LocalizeString("Delete Toolbar", 265),
            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
          {
            // The row is removed before the data, and groups are cleaned up before the toolbar so
            // no group is left pointing at a deleted toolbar.
            listViewToolBars.Items.Remove(lvi);

            if (bGroupBeDeleted)
              // first delete groups with references and all references to the toolbar
              DeleteGroupWithTBReferences(toolbar.File, groups, toolbar.ID);

            toolbar.File.ToolBars.DeleteItem(toolbar.ID);
          }
      }
    }

    private void DeleteGroup(ListViewItem lvi, ToolBarGroup group)
    {
      if (null != group && null != group.File)
      {
        string txt = string.Format(
            Localization.LocalizeString("Deleting cannot be undone, do you want to delete the \"{0}\" toolbar group?", 368), group.TextString);
        List<ToolBarGroup> groups = null;
        // Only a group holding exactly one item also deletes that item's toolbar. For larger
        // groups, groups stays null and tbID stays empty.
        bool bLastSingleItemGroup = group.Count == 1;
        ToolBar toolbarToBeDeleted = null;
        if (bLastSingleItemGroup)
        {
          toolbarToBeDeleted = group.ItemFrom(0) == null ? null : group.ItemFrom(0).ToolBar();
          groups = GroupsReferencedByToolBar(toolbarToBeDeleted);
          // The prompt lists referencing groups only when the toolbar is used by more than one
          // group; otherwise the plain group message is kept.
          if (null != groups && groups.Count > 1)
          {
            txt = string.Format(Localization.LocalizeString("The '{0}' toolbar is used by these groups:\n", 370), group.TextString);
            foreach (ToolBarGroup g in groups)
              txt += ("\t" + g.TextString + "\n");
            txt += ("\n" +
                Localization.LocalizeString("Deleting cannot be undone, do you still want to delete?", 414));
          }
        }
        if (DialogResult.Yes == System.Windows.Forms.MessageBox.Show(this, txt,
            Localization.LocalizeString("Delete Toolbar Group", 415),
            MessageBoxButtons.YesNo, MessageBoxIcon.Question,
            MessageBoxDefaultButton.Button2))
          {
            // Computed before any deletion so the toolbar can still be removed after the group is
            // gone.
            Guid tbID = null == toolbarToBeDeleted ? Guid.Empty : toolbarToBeDeleted.ID;
            listViewToolBars.Items.Remove(lvi);
            // first make sure window is not visible
            RhinoWindows.Controls.DockBar.Hide(group.DockBarId, useShowHide: false);
            Guid id = group.ID;
            // ID and file are kept in locals before the group is removed from its collection.
            RuiFile file = group.File;

            // Removes other groups' references to the toolbar being deleted. With a null groups
            // list this does nothing.
            DeleteGroupWithTBReferences(file, groups, tbID);

            file.ToolBarGroups.DeleteItem(id);
            // The toolbar is deleted only for a single-item group, after all references to it have
            // been handled.
            if (Guid.Empty != tbID)
              file.ToolBars.DeleteItem(tbID);
          }
      }
    }

    private void DeleteGroupWithTBReferences(RuiFile file, IEnumerable<ToolBarGroup> groups, Guid toolbarId)
    {
      // Single-item groups are hidden and deleted outright. Larger groups lose only the items
      // pointing at toolbarId, and with Guid.Empty they are left unchanged.
      if (null != file && null != groups)
      {
        foreach (ToolBarGroup group in groups)
        {
          if (group.Count == 1)
          { // delete, no more references exist
            group.Visible = false;
            file.ToolBarGroups.DeleteItem(group.ID);
            continue;
          }
          // remove any refs
          if (Guid.Empty != toolbarId)
          {
            bool bActive = false;
            int cnt = group.Count;
            // Iterates backwards so deleting an item does not shift the indices still to visit.
            // Example: items A, T, B, T lose index 3, then index 1.
            for (int i = cnt - 1; i >= 0; i--)
            {
              ToolBarGroupItem tgi = group.ItemFrom(i);
              if (null != tgi && tgi.ToolBarID == toolbarId)
              {
                if (tgi.ID == group.ActiveGroupItem)
                  bActive = true;
                group.DeleteItem(tgi.ID);
              }
            }
            // If the active tab was removed, the first non-menu item becomes active, and a visible
            // dock bar recalculates its layout.
            if (bActive)
            {
              group.MakeFirstNonMenuItemActive();
              if (group.Visible && null != group.DockBar)
                group.DockBar.GroupControl.RecalcLayout(true, false);
            }
          }
        }
      }
    }

    private void toolStripMenuItemEditCollection_Click(object sender, EventArgs e)
    {
      RuiFile rf = listBoxFiles.SelectedItem as RuiFile;
      // The editor receives the selected file's name, or empty text when nothing is selected.
      DisplayModalForm(new RuiFileEditForm(null == rf ? string.Empty : rf.FileName));
      // Calls the selection handler directly so the list view and path box are rebuilt after the
      // editor closes.
      listBoxFiles_SelectedIndexChanged(this, EventArgs.Empty);
    }
   
    private void toolStripMenuItemMacroEditor_Click(object sender, EventArgs e)
    {
      try
      {
        RuiFile rf = listBoxFiles.SelectedItem as RuiFile;
        if (null != rf)
        {
          // Edits the selected file's macros in a modal editor owned by this control; errors are
          // reported to the host.
          MacroEditor m = new MacroEditor(rf.Macros, Guid.Empty, Guid.Empty, string.Empty);
          m.ShowDialog(this);
          m.Dispose();
        }
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
    }

    private void toolStripMenuItemMenuEditor_Click(object sender, EventArgs e)
    {
      try
      {
        RuiFile rf = listBoxFiles.SelectedItem as RuiFile;
        if (null != rf)
        {
          // Opens the menu editor for the selected file; any exception is reported instead of
          // propagating.
          MenuEditorFormEx.Edit(this, rf);
        }
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
    }

    #endregion

    // The items under tools work on the item selected in the listBoxFiles
    #region ToolMenu

    private void toolStripMenuItemTools_DropDownOpening(object sender, EventArgs e)
    {
      RuiFile rf = listBoxFiles.SelectedItem as RuiFile;
      // All three Tools items need a selected file.
      bool bEnable = null != rf;
      toolStripMenuItemMacroEditor.Enabled = bEnable;
      toolStripMenuItemMenuEditor.Enabled = bEnable;
      toolStripMenuItemMacroLibrary.Enabled = bEnable;
    }

    private void toolStripMenuItemMacroLibrary_Click(object sender, EventArgs e)
    {
      RuiFile rf = listBoxFiles.SelectedItem as RuiFile;
      if (null != rf)
      {
        try
        {
          MacroEditor m = new MacroEditor(rf.Macros, Guid.Empty, Guid.Empty, string.Empty);
          // Unlike the File context menu's macro editor, this dialog is owned by the main window
          // rather than by this control.
          m.ShowDialog(RhinoWinApp.MainWindow);
          m.Dispose();
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
      }
    }
    #endregion

    #region Toolbars and Groups lvi

    private void listViewToolBars_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      // Space acts like the list view's click action, which the designer sets to toggle
      // visibility, for a single selected row.
      if (Keys.Space == e.KeyCode)
      {
        if (listViewToolBars.SelectedItems.Count == 1)
        {
          ListViewItem lvi = listViewToolBars.SelectedItems[0];
          // The group and toolbar are both derived from the row, and the row is redrawn only when
          // the toggle reports a change.
          if (listViewToolBars.OnClickedOnToggleVisible(lvi, listViewToolBars.ToolBarGroupFromItem(lvi), listViewToolBars.ToolBarFromItem(lvi)))
          {
            listViewToolBars.RedrawItems(lvi.Index, lvi.Index, false);
            BringOptionsDialogToFront();
          }
        }
      }
    }
    #endregion // Toolbars and Groups lvi

    #region UI Events
    private void Menu_MouseEnter(object sender, EventArgs e)
    {
      // Repaints the control and its children, so the menu strip background is painted again
      // through the renderer handler.
      Refresh();
    }
    private void Menu_MouseLeave(object sender, EventArgs e)
    {
      // Wired to the menu items' MouseHover event; it repaints the same way.
      Refresh();
    }
    private void Menu_DropDownClosed(object sender, EventArgs e)
    {
      // Repaints after a drop-down closes so the menu area is painted again.
      Refresh();
    }
    private void On_MouseEnter(object sender, EventArgs e)
    {
      // Wired to the menu strip's MouseEnter and repaints like the other UI event handlers.
      Refresh();
    }
    #endregion // UI Events

    private void listViewToolBars_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
    {
    }
  }
}
