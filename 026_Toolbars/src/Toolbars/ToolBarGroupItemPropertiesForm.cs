/*
 * Edits the tabs of a toolbar group, or one toolbar on its own, in a modal dialog. The static Edit
 * methods wrap clones of the live objects in EditGroupItem entries and show the form on that list.
 * On OK they write each clone back through ModifyItem. While the dialog is open, comboBoxTabs
 * chooses which working copy the controls show. Changing tabs first saves the controls into the
 * previous copy (UpdateGroupItem) and then loads the new one (InitializeGroupItem). Bitmap edits
 * go straight into the file's bitmap collection, so the constructor takes a backup and FormClosed
 * either deletes or restores it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Rhino.UI;
using MIROZO.WinForms;

namespace Toolbars
{
  /// <summary>
  /// Only the two static Edit methods create this form, because both constructors are private.
  /// </summary>
  sealed class ToolBarGroupItemPropertiesForm : Form
  {
    /// <summary>
    /// Set while code changes the comboBoxTabs selection itself, so
    /// comboBoxTabs_SelectedIndexChanged ignores the change and does not run a save-and-reload.
    /// </summary>
    bool DisableComboBoxTabs_SelectedIndexChanged;
    /// <summary>
    /// One working copy per tab. This is the same list the static Edit caller built, so the caller
    /// reads the edited values from it after the dialog closes.
    /// </summary>
    readonly List<EditGroupItem> m_items;
    /// <summary>
    /// File that owns the edited items, taken from the first item that has one. It serves bitmaps,
    /// name lookups and the sidebar list, and FormClosed sets it to null.
    /// </summary>
    RuiFile m_file;
    readonly Rhino.UI.Controls.ComboBoxKeySearchHelper m_ComboBoxSidebarSearcer;
    /// <summary>
    /// Builds one EditGroupItem for every member of the item's group and opens the dialog on the
    /// item's own tab. On OK it writes every working toolbar and item back, applies a changed group
    /// name, then looks the group up again and resets the sidebars for its active tab. Returns the
    /// form's result, or Abort when cloning fails or an exception is reported.
    /// </summary>
    static public DialogResult Edit(IWin32Window owner, ToolBarGroupItem item)
    {
      if (item == null)
        throw new ArgumentNullException("item");

      try
      {
        if (owner == null)
          owner = RhinoWindows.RhinoWinApp.MainWindow;
        // A null clone ends the call with Abort before any dialog is shown.
        ToolBarGroupItem workingItemForm = item.Clone();
        if (workingItemForm == null)
          return DialogResult.Abort;

        ToolBarGroup group = item.ParentItem;
        // The ID is kept because the group is looked up again by it after the writes, rather than
        // reusing the object held here.
        Guid groupId = group.ID;

        List<EditGroupItem> items = new List<EditGroupItem>(group.Count);
        foreach (ToolBarGroupItem i in group)
        {
          items.Add(new EditGroupItem(i));
        }

        // Passing item.ID makes the dialog open with this item's tab selected.
        ToolBarGroupItemPropertiesForm form = new ToolBarGroupItemPropertiesForm(items, item.ID);
        form.ShowDialog(owner);

        if (form.DialogResult == DialogResult.OK)
        {
          if (workingItemForm.SidebarGuid != item.SidebarGuid)
          {
            RhinoXmlUiRuiManager.Sidebar1.GroupControl.EmbeddedToolBarGroup = item.File.ToolBarGroups.ItemFrom(workingItemForm.SidebarGuid);
          }
          foreach (EditGroupItem currEditItem in items)
          {
            if (currEditItem.ToolBar != null)
            {
              // The toolbar is written into its own collection by its ID, before the group item
              // that refers to it.
              currEditItem.ToolBar.Collection.ModifyItem(currEditItem.ToolBar.ID, currEditItem.ToolBar);
            }
            currEditItem.Item.ParentItem.ModifyItem(currEditItem.Item.ID, currEditItem.Item);
            // Compares against the text of the group object captured before the dialog. A
            // non-blank new name is applied by cloning the group, renaming the clone, and
            // replacing the group by its ID.
            if (!String.IsNullOrWhiteSpace(form.GroupName) && !form.GroupName.Equals(group.TextString))
            {
              ToolBarGroup newGroup = group.Clone();
              newGroup.TextString = form.GroupName;
              newGroup.File.ToolBarGroups.ModifyItem(group.ID, newGroup);
            }
          }

          // Fetched again by the saved ID so that the sidebar refresh below uses the group as it
          // is now stored in the file.
          group = group.File.ToolBarGroups.ItemFrom(groupId);
          if (group != null)
          {
            ToolBarGroupItem groupItem = group.ActiveGroupItemObject;
            if (groupItem != null)
            {
              ToolBarGroupControl.SetSidebars(groupItem, RhinoXmlUiRuiManager.Sidebar1, groupItem.SidebarGuid);
            }
          }
        }
        // The result is read before Dispose, then returned.
        DialogResult result = form.DialogResult;
        form.Dispose();
        return result;
      }
      catch (Exception ex)
      {
        // Any exception is reported to the host, and the call falls through to return Abort.
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
      return DialogResult.Abort;
    }

    /// <summary>
    /// Edits a lone toolbar. Guid.Empty means no tab is preselected. Because the wrapper has no
    /// group item, Group stays null and the form hides its group controls.
    /// </summary>
    static public DialogResult Edit(IWin32Window owner, ToolBar toolbar)
    {
      if (toolbar == null)
        throw new ArgumentNullException("toolbar");

      try
      {
        if (owner == null)
          owner = RhinoWindows.RhinoWinApp.MainWindow;

        List<EditGroupItem> items = new List<EditGroupItem>();
        items.Add(new EditGroupItem(toolbar));

        ToolBarGroupItemPropertiesForm form = new ToolBarGroupItemPropertiesForm(items, Guid.Empty);
        form.ShowDialog(owner);

        if (form.DialogResult == DialogResult.OK)
        {
          EditGroupItem currEditItem = items[0];
          // Written back under the original toolbar's ID in the toolbar's collection.
          currEditItem.ToolBar.Collection.ModifyItem(toolbar.ID, currEditItem.ToolBar);
        }
        DialogResult result = form.DialogResult;
        form.Dispose();
        return result;
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
      return DialogResult.Abort;
    }

    /// <summary>
    /// ID of the group item whose values the controls currently show. The tab-change handler uses
    /// it to find which copy to save into. It stays Empty for a toolbar-only entry, so that save is
    /// skipped.
    /// </summary>
    Guid m_SelectedGroupItem = Guid.Empty;
    readonly Rhino.UI.InitializeFormOrUserControlComponent m_InitializeFormOrUserControlComponent = new Rhino.UI.InitializeFormOrUserControlComponent();
    private ToolBarGroupItemPropertiesForm()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Scans the items for the file, the parent group and the first toolbar, and stops once all
    /// three are found. Example: tabs [A without a toolbar, B with one] give the file and Group
    /// from A, firstToolbar from B, and the loop ends at B.
    /// </summary>
    private ToolBarGroupItemPropertiesForm(List<EditGroupItem> items, Guid groupIdToSelect)
    {
      m_items = items;
      // Initialize members and get RuiFile
      ToolBar firstToolbar = null;
      foreach (EditGroupItem item in m_items)
      {
        if (m_file == null)
        {
          if (item.Item != null)
          {
            m_file = item.Item.File;
          }
          else if (item.ToolBar != null)
          {
            m_file = item.ToolBar.File;
          }
        }

        // Group is set here, before InitializeComponent, so the control setup below can branch on
        // it.
        if (Group == null && item.Item != null)
          Group = item.Item.ParentItem;

        if (firstToolbar == null)
          firstToolbar = item.ToolBar;

        if (Group != null && m_file != null && firstToolbar != null)
          break;
      }

      InitializeComponent();
      if (m_file != null)
      {
        // The backup is taken before any bitmap can be edited. FormClosed pairs it with
        // DeleteBackup or RestoreBackup.
        m_file.Bitmaps.MakeBackup();
      }

      m_ComboBoxSidebarSearcer = new Rhino.UI.Controls.ComboBoxKeySearchHelper(components);
      m_ComboBoxSidebarSearcer.ComboBox = this.comboBoxSidebar;

      // Initialize available sidebars
      if (Group == null || m_file == null)
      {
        // A toolbar with no group, or an item with no file, has no sidebar choice.
        this.labelSidebar.Enabled = comboBoxSidebar.Enabled = false;
      }
      else
      {

        if (m_file.ToolBarGroups.Count > 0)
        {
          // The "None" entry exists only when the file has groups. Choosing it matches neither
          // ToolBarGroup nor ToolBar in UpdateGroupItem, so SidebarGuid becomes Empty.
          this.comboBoxSidebar.Items.Add(Localization.LocalizeString("None", this, 170));
          this.comboBoxSidebar.SelectedIndex = 0;
        }

        // Add toolbars and groups.
        foreach (object item in m_file.GetSortedToolbarAndGroupList())
        {
          // The group being edited is left out so it cannot be picked as its own sidebar.
          if (item != Group)
          {
            this.comboBoxSidebar.Items.Add(item);
          }
        }
      }

      foreach (EditGroupItem item in items)
      {
        int index = this.comboBoxTabs.Items.Add(item);
        // Setting SelectedIndex raises SelectedIndexChanged, which fills the controls. The
        // Guid.Empty test comes first, so toolbar-only calls never read item.Item.ID.
        if (Guid.Empty != groupIdToSelect && index >= 0 && item.Item.ID == groupIdToSelect)
        {
          this.comboBoxTabs.SelectedIndex = index;
        }
      }
      // Falls back to the first tab. With no items the selection stays -1 and the controls are not
      // filled.
      if (this.comboBoxTabs.Items.Count > 0 && this.comboBoxTabs.SelectedIndex < 0)
      {
        this.comboBoxTabs.SelectedIndex = 0;
      }
      if (Group == null)
      {
        // With the group name box disabled, buttonOK skips the group name check and GroupName
        // stays null.
        this.comboBoxTabs.Enabled = this.labelGroup.Enabled = this.textBoxGroupName.Enabled = false;
        this.comboBoxTabs.Visible = this.labelGroup.Visible = this.textBoxGroupName.Visible = false;
        this.groupBoxTabs.Text = Rhino.UI.Localization.LocalizeString("Toolbar", 460);
      }
      else
      {
        this.textBoxGroupName.Text = Group.TextString;
      }


      if (components == null)
      {
        components = new System.ComponentModel.Container();
      }
      // Both the bitmap button and its link label get the same hint, and both open the bitmap
      // editor.
      string tooltip = Localization.LocalizeString("Click to edit tab bitmap", 461);
      toolTip1.SetToolTip(buttonBitmap, tooltip);
      toolTip1.SetToolTip(labelBitmap, tooltip);

      m_InitializeFormOrUserControlComponent.AttachToForm(this, ToolbarsPlugIn.ThePlugIn);
    }

    /// <summary>
    /// Checks the group name only while its box is enabled. It then saves the current tab with
    /// closingForm true. Only if that save succeeds does it record GroupName and close with OK;
    /// otherwise the form stays open with focus on the bad field.
    /// </summary>
    void buttonOK_Click(object sender, EventArgs e)
    {
      if (this.textBoxGroupName.Enabled && String.IsNullOrWhiteSpace(this.textBoxGroupName.Text))
      {
        MessageBox.Show(this, Localization.LocalizeString("Group name can not be empty", 462), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        this.textBoxGroupName.SelectAll();
        this.textBoxGroupName.Focus();
      }
      else if (UpdateGroupItem(this.SelectedEditGroupItem, true))
      {
        if (this.textBoxGroupName.Enabled)
        {
          this.GroupName = this.textBoxGroupName.Text;
        }
        this.DialogResult = DialogResult.OK;
        this.Close();
      }
    }

    /// <summary>
    /// Control values copied back into items
    /// </summary>
    /// <returns></returns>
    bool UpdateGroupItem(EditGroupItem editGroupItem, bool closingForm)
    {
      // A null item counts as success, so leaving "no selection" never blocks a tab change.
      if (editGroupItem == null)
        return true;

      // Returning false makes the caller put the previous tab back, so the blank name can be
      // corrected.
      if (String.IsNullOrWhiteSpace(this.textBoxName.Text))
      {
        MessageBox.Show(this, Localization.LocalizeString("Name can not be empty", 246), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        this.textBoxName.SelectAll();
        this.textBoxName.Focus();
        return false;
      }

      if (editGroupItem.ToolBar != null && m_file != null)
      {
        // Looks up the name in the file's toolbars and compares IDs, so a toolbar that keeps its
        // own name passes. Example: renaming to a name held by a toolbar with a different ID is
        // rejected.
        var foundToolbar = m_file.ToolBars.ItemFrom(this.textBoxName.Text);
        if (foundToolbar != null && foundToolbar.ID != editGroupItem.ToolBar.ID)
        {
          MessageBox.Show(this, Localization.LocalizeString("Toolbar name is in use by another toolbar, use a different name.", 463), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
          this.textBoxName.SelectAll();
          this.textBoxName.Focus();
          return false;
        }
      }

      if (editGroupItem.Item != null)
      {
        editGroupItem.Item.TextString = this.textBoxName.Text;
        // A selected ToolBarGroup is used directly. A plain ToolBar is turned into a group through
        // TearOffToolBar on the file's group collection, not on a working copy, and that group's
        // ID is stored.
        ToolBarGroup sidebar = this.comboBoxSidebar.SelectedItem as ToolBarGroup;
        if (sidebar == null)
        {
          ToolBar sidebarToolbar = this.comboBoxSidebar.SelectedItem as ToolBar;
          if (sidebarToolbar != null)
          {
            sidebar = this.m_file.ToolBarGroups.TearOffToolBar(sidebarToolbar.ID);
          }
        }
        editGroupItem.Item.SidebarGuid = (sidebar == null ? Guid.Empty : sidebar.ID);
      }

      if (editGroupItem.ToolBar != null)
      {
        editGroupItem.ToolBar.TextString = this.textBoxName.Text;
        // When neither of the first two buttons is checked, the style becomes Bitmap, including
        // when no radio is checked at all.
        if (this.m_radio_image_and_text.Checked)
        {
          editGroupItem.ToolBar.ToolBarItemItemDisplayStyle = Rhino.UI.Controls.RuiSettings.ItemDisplayStyle.BitmapAndText;
        }
        else if (this.m_radio_text_only.Checked)
        {
          editGroupItem.ToolBar.ToolBarItemItemDisplayStyle = Rhino.UI.Controls.RuiSettings.ItemDisplayStyle.Text;
        }
        else
        {
          editGroupItem.ToolBar.ToolBarItemItemDisplayStyle = Rhino.UI.Controls.RuiSettings.ItemDisplayStyle.Bitmap;
        }
      }

      // Skipped when closing, since the tab list is not shown again.
      if (!closingForm)
        RefreshComboBoxTabsItem(editGroupItem);

      return true;
    }

    /// <summary>
    /// Removes the entry and puts it back at the same index so the list shows its new ToString
    /// text. Example: entry 2 of 3 is removed, leaving a count of 2, so it is added at the end and
    /// lands at index 2 again. The selection is restored with the suppress flag set so no
    /// save-and-reload runs.
    /// </summary>
    void RefreshComboBoxTabsItem(EditGroupItem item)
    {
      try
      {
        if (item != null)
        {
          int findex = this.comboBoxTabs.Items.IndexOf(item);
          if (findex >= 0)
          {
            bool isSelectedItem = findex == this.comboBoxTabs.SelectedIndex;
            this.comboBoxTabs.Items.RemoveAt(findex);
            if (findex >= this.comboBoxTabs.Items.Count)
            {
              this.comboBoxTabs.Items.Add(item);
            }
            else
            {
              this.comboBoxTabs.Items.Insert(findex, item);
            }

            if (isSelectedItem)
            {
              this.DisableComboBoxTabs_SelectedIndexChanged = true;
              this.comboBoxTabs.SelectedIndex = findex;
              this.DisableComboBoxTabs_SelectedIndexChanged = false;
            }
          }
        }
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    void buttonCancel_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
      this.Close();
    }

    /// <summary>
    /// Any close other than OK, including the window's close box, restores the bitmaps from the
    /// constructor's backup. The button image is cleared first.
    /// </summary>
    void ToolBarGroupItemPropertiesForm_FormClosed(object sender, FormClosedEventArgs e)
    {
      buttonBitmap.Image = null;
      if (m_file != null)
      {
        if (this.DialogResult == DialogResult.OK)
        {
          m_file.Bitmaps.DeleteBackup();
        }
        else
        {
          m_file.Bitmaps.RestoreBackup();
        }
      }
      m_file = null;
    }

    /// <summary>
    /// Only toolbar-backed tabs have a bitmap. If nothing is cached for the current ID at tab size,
    /// a blank bitmap is added and its ID stored on the working copy, so the editor always has an
    /// entry to open.
    /// </summary>
    void ButtonImage_Click(object sender, EventArgs e)
    {
      EditGroupItem currEditItem = SelectedEditGroupItem;
      if (currEditItem != null && currEditItem.ToolBar != null && m_file != null)
      {
        if (m_file.Bitmaps.CachedExtractedBitmap(Rhino.UI.Controls.RuiSettings.Tab, currEditItem.ToolBar.BitmapId) == null)
        {
          currEditItem.ToolBar.BitmapId = m_file.Bitmaps.AddBlankItem();
        }

        if (BitmapEditor.BitmapEditor.EditBitmap(this, m_file, currEditItem.ToolBar.BitmapId, Rhino.UI.Controls.RuiSettings.Tab) == DialogResult.OK)
        {
          // The button shows the image read back from the file's cache after the editor returns
          // OK.
          buttonBitmap.Image = m_file.Bitmaps.CachedExtractedBitmap(Rhino.UI.Controls.RuiSettings.Tab, currEditItem.ToolBar.BitmapId);
          buttonBitmap.Refresh();
        }
      }
    }

    void buttonHelp_Click(object sender, EventArgs e)
    {
      Rhino.UI.RhinoHelp.Show("ToolbarsAndMenus/Workspace_Editor.htm");
    }

    /// <summary>
    /// Fill controls based on group.
    /// <param name="groupItem">If null, clear all fields.</param>
    /// </summary>
    void InitializeGroupItem(EditGroupItem groupItem)
    {
      // Set modified group tool item
      ToolBarGroupItem item = null;
      ToolBar toolbar = null;
      // Reset first so an empty or toolbar-only selection leaves no stale ID for the next tab
      // change.
      m_SelectedGroupItem = Guid.Empty;

      if (groupItem == null)
      {
        // With no item, every appearance control is cleared and disabled.
        this.m_radio_image_only.Checked = this.m_radio_text_only.Checked = this.m_radio_image_and_text.Checked = false;
        this.textBoxName.Text = String.Empty;
        this.comboBoxSidebar.Enabled = this.labelBitmap.Enabled = this.buttonBitmap.Enabled = false;
        this.buttonBitmap.Image = null;
        return;
      }

      item = groupItem.Item;
      toolbar = groupItem.ToolBar;

      if (item != null)
      {
        m_SelectedGroupItem = item.ID;
      }

      // Set radio button items
      if (toolbar == null)
      {
        // Entries without a toolbar default to the image-only button.
        this.m_radio_image_only.Checked = true;
      }
      else if (Rhino.UI.Controls.RuiSettings.ItemDisplayStyle.Bitmap == toolbar.ToolBarItemItemDisplayStyle)
      {
        this.m_radio_image_only.Checked = true;
      }
      else if (toolbar.ToolBarItemItemDisplayStyle == Rhino.UI.Controls.RuiSettings.ItemDisplayStyle.Text)
      {
        this.m_radio_text_only.Checked = true;
      }
      else if (toolbar.ToolBarItemItemDisplayStyle == Rhino.UI.Controls.RuiSettings.ItemDisplayStyle.BitmapAndText)
      {
        this.m_radio_image_and_text.Checked = true;
      }

      // Set Name
      if (toolbar != null)
      {
        this.textBoxName.Text = toolbar.TextString;
      }
      else if (item != null)
      {
        this.textBoxName.Text = item.TextString;
      }

      // Set bitmap items
      if (toolbar == null)
      {
        labelBitmap.Enabled = buttonBitmap.Enabled = false;
      }
      else
      {
        labelBitmap.Enabled = buttonBitmap.Enabled = true;
        buttonBitmap.Image = m_file.Bitmaps.CachedExtractedBitmap(Rhino.UI.Controls.RuiSettings.Tab, toolbar.BitmapId);
        // The button is the tab bitmap size plus 10 pixels each way. Example: a 16x16 tab size
        // gives 26x26.
        buttonBitmap.Size = (BitmapCollections.BitmapSize(Rhino.UI.Controls.RuiSettings.Tab) + new System.Drawing.Size(10, 10));
      }

      // Set sidebar item
      if (item != null)
      {
        if (this.comboBoxSidebar.Items.Count > 0)
        {
          this.comboBoxSidebar.Enabled = true;
          // Index 0 stays selected unless a ToolBarGroup entry matches SidebarGuid. Only group
          // entries are compared, so toolbar entries are never preselected.
          this.comboBoxSidebar.SelectedIndex = 0;
          foreach (object sidebarItem in this.comboBoxSidebar.Items)
          {
            ToolBarGroup sidebarGroup = sidebarItem as ToolBarGroup;
            if (sidebarGroup != null && sidebarGroup.ID == item.SidebarGuid)
            {
              this.comboBoxSidebar.SelectedItem = sidebarItem;
              return;
            }
          }
        }
      }
    }

    /// <summary>
    /// Saves the tab being left before loading the new one. If the save fails, the old tab is
    /// reselected with the suppress flag set, so this handler does not run again.
    /// </summary>
    void comboBoxTabs_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this.DisableComboBoxTabs_SelectedIndexChanged)
        return;

      EditGroupItem previousItem = EditGroupItemFromId(m_SelectedGroupItem);
      if (!UpdateGroupItem(previousItem, false))
      {
        this.DisableComboBoxTabs_SelectedIndexChanged = true;
        SetSelectedGroupItem(m_SelectedGroupItem);
        this.DisableComboBoxTabs_SelectedIndexChanged = false;
      }
      else
      {
        EditGroupItem currEditItem = SelectedEditGroupItem;
        InitializeGroupItem(currEditItem);
      }
    }

    /// <summary>
    /// Linear search of m_items by group item ID. Empty IDs and toolbar-only entries never match.
    /// </summary>
    EditGroupItem EditGroupItemFromId(Guid id)
    {
      if (Guid.Empty == id)
        return null;
      foreach (EditGroupItem item in m_items)
      {
        if (item.Item != null && item.Item.ID == id)
        {
          return item;
        }
      }
      return null;
    }

    /// <summary>
    /// Selects the tab whose group item has this ID, or clears the selection when there is no
    /// match.
    /// </summary>
    void SetSelectedGroupItem(Guid itemId)
    {
      if (itemId == Guid.Empty)
      {
        this.comboBoxTabs.SelectedIndex = -1;
      }
      foreach (object item in this.comboBoxTabs.Items)
      {
        EditGroupItem editItem = item as EditGroupItem;
        if (editItem != null && itemId == editItem.Item.ID)
        {
          this.comboBoxTabs.SelectedItem = item;
          return;
        }
      }
      this.comboBoxTabs.SelectedIndex = -1;
    }

    /// <summary>
    /// Working copy of the selected tab, or null when nothing is selected.
    /// </summary>
    EditGroupItem SelectedEditGroupItem
    {
      get { return this.comboBoxTabs.SelectedItem as EditGroupItem; }
    }

    /// <summary>
    /// The group we are editing
    /// </summary>
    ToolBarGroup Group { get; set; }

    /// <summary>
    /// Set only by buttonOK while the group name box is enabled. Edit compares it with the group's
    /// current text.
    /// </summary>
    public string GroupName { get; private set; }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds and lays out the controls from resources. It also wires the click, tab-change and
    /// FormClosed handlers that drive the dialog.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolBarGroupItemPropertiesForm));
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonOK = new System.Windows.Forms.Button();
      this.textBoxName = new System.Windows.Forms.TextBox();
      this.buttonBitmap = new System.Windows.Forms.Button();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.buttonHelp = new System.Windows.Forms.Button();
      this.m_radio_text_only = new System.Windows.Forms.RadioButton();
      this.m_radio_image_and_text = new System.Windows.Forms.RadioButton();
      this.m_radio_image_only = new System.Windows.Forms.RadioButton();
      this.labelBitmap = new System.Windows.Forms.LinkLabel();
      this.comboBoxSidebar = new System.Windows.Forms.ComboBox();
      this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
      this.labelGroup = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.groupBoxTabs = new System.Windows.Forms.GroupBox();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.labelTabText = new System.Windows.Forms.Label();
      this.labelSidebar = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.comboBoxTabs = new System.Windows.Forms.ComboBox();
      this.labelAppearance = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.textBoxGroupName = new System.Windows.Forms.TextBox();
      this.tableLayoutPanelMain.SuspendLayout();
      this.groupBoxTabs.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // buttonOK
      // 
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // textBoxName
      // 
      resources.ApplyResources(this.textBoxName, "textBoxName");
      this.textBoxName.Name = "textBoxName";
      // 
      // buttonBitmap
      // 
      resources.ApplyResources(this.buttonBitmap, "buttonBitmap");
      this.buttonBitmap.Name = "buttonBitmap";
      this.buttonBitmap.UseVisualStyleBackColor = true;
      this.buttonBitmap.Click += new System.EventHandler(this.ButtonImage_Click);
      // 
      // toolTip1
      // 
      this.toolTip1.IsBalloon = true;
      this.toolTip1.ShowAlways = true;
      // 
      // buttonHelp
      // 
      resources.ApplyResources(this.buttonHelp, "buttonHelp");
      this.buttonHelp.Name = "buttonHelp";
      this.buttonHelp.UseVisualStyleBackColor = true;
      this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
      // 
      // m_radio_text_only
      // 
      resources.ApplyResources(this.m_radio_text_only, "m_radio_text_only");
      this.tableLayoutPanel1.SetColumnSpan(this.m_radio_text_only, 2);
      this.m_radio_text_only.Name = "m_radio_text_only";
      this.m_radio_text_only.TabStop = true;
      this.m_radio_text_only.UseVisualStyleBackColor = true;
      // 
      // m_radio_image_and_text
      // 
      resources.ApplyResources(this.m_radio_image_and_text, "m_radio_image_and_text");
      this.tableLayoutPanel1.SetColumnSpan(this.m_radio_image_and_text, 2);
      this.m_radio_image_and_text.Name = "m_radio_image_and_text";
      this.m_radio_image_and_text.TabStop = true;
      this.m_radio_image_and_text.UseVisualStyleBackColor = true;
      // 
      // m_radio_image_only
      // 
      resources.ApplyResources(this.m_radio_image_only, "m_radio_image_only");
      this.tableLayoutPanel1.SetColumnSpan(this.m_radio_image_only, 2);
      this.m_radio_image_only.Name = "m_radio_image_only";
      this.m_radio_image_only.TabStop = true;
      this.m_radio_image_only.UseVisualStyleBackColor = true;
      // 
      // labelBitmap
      // 
      resources.ApplyResources(this.labelBitmap, "labelBitmap");
      this.labelBitmap.LinkColor = System.Drawing.SystemColors.HotTrack;
      this.labelBitmap.Name = "labelBitmap";
      this.labelBitmap.TabStop = true;
      this.labelBitmap.Click += new System.EventHandler(this.ButtonImage_Click);
      // 
      // comboBoxSidebar
      // 
      resources.ApplyResources(this.comboBoxSidebar, "comboBoxSidebar");
      this.tableLayoutPanel1.SetColumnSpan(this.comboBoxSidebar, 2);
      this.comboBoxSidebar.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxSidebar.FormattingEnabled = true;
      this.comboBoxSidebar.Name = "comboBoxSidebar";
      // 
      // tableLayoutPanelMain
      // 
      resources.ApplyResources(this.tableLayoutPanelMain, "tableLayoutPanelMain");
      this.tableLayoutPanelMain.Controls.Add(this.buttonHelp, 4, 4);
      this.tableLayoutPanelMain.Controls.Add(this.buttonCancel, 3, 4);
      this.tableLayoutPanelMain.Controls.Add(this.buttonOK, 2, 4);
      this.tableLayoutPanelMain.Controls.Add(this.labelGroup, 0, 0);
      this.tableLayoutPanelMain.Controls.Add(this.groupBoxTabs, 0, 2);
      this.tableLayoutPanelMain.Controls.Add(this.textBoxGroupName, 0, 1);
      this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
      // 
      // labelGroup
      // 
      resources.ApplyResources(this.labelGroup, "labelGroup");
      this.labelGroup.AutoSizeMinimumWidth = true;
      this.tableLayoutPanelMain.SetColumnSpan(this.labelGroup, 5);
      this.labelGroup.Name = "labelGroup";
      this.labelGroup.RMAUI_UseSpecialColor = false;
      // 
      // groupBoxTabs
      // 
      resources.ApplyResources(this.groupBoxTabs, "groupBoxTabs");
      this.tableLayoutPanelMain.SetColumnSpan(this.groupBoxTabs, 5);
      this.groupBoxTabs.Controls.Add(this.tableLayoutPanel1);
      this.groupBoxTabs.Name = "groupBoxTabs";
      this.groupBoxTabs.TabStop = false;
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.buttonBitmap, 1, 2);
      this.tableLayoutPanel1.Controls.Add(this.labelTabText, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.labelBitmap, 0, 2);
      this.tableLayoutPanel1.Controls.Add(this.labelSidebar, 0, 7);
      this.tableLayoutPanel1.Controls.Add(this.comboBoxTabs, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.comboBoxSidebar, 0, 8);
      this.tableLayoutPanel1.Controls.Add(this.textBoxName, 1, 1);
      this.tableLayoutPanel1.Controls.Add(this.m_radio_image_and_text, 0, 6);
      this.tableLayoutPanel1.Controls.Add(this.labelAppearance, 0, 3);
      this.tableLayoutPanel1.Controls.Add(this.m_radio_text_only, 0, 5);
      this.tableLayoutPanel1.Controls.Add(this.m_radio_image_only, 0, 4);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // labelTabText
      // 
      resources.ApplyResources(this.labelTabText, "labelTabText");
      this.labelTabText.Name = "labelTabText";
      // 
      // labelSidebar
      // 
      resources.ApplyResources(this.labelSidebar, "labelSidebar");
      this.labelSidebar.AutoSizeMinimumWidth = true;
      this.tableLayoutPanel1.SetColumnSpan(this.labelSidebar, 2);
      this.labelSidebar.Name = "labelSidebar";
      this.labelSidebar.RMAUI_UseSpecialColor = false;
      // 
      // comboBoxTabs
      // 
      resources.ApplyResources(this.comboBoxTabs, "comboBoxTabs");
      this.tableLayoutPanel1.SetColumnSpan(this.comboBoxTabs, 2);
      this.comboBoxTabs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxTabs.FormattingEnabled = true;
      this.comboBoxTabs.Name = "comboBoxTabs";
      this.comboBoxTabs.SelectedIndexChanged += new System.EventHandler(this.comboBoxTabs_SelectedIndexChanged);
      // 
      // labelAppearance
      // 
      resources.ApplyResources(this.labelAppearance, "labelAppearance");
      this.labelAppearance.AutoSizeMinimumWidth = true;
      this.tableLayoutPanel1.SetColumnSpan(this.labelAppearance, 2);
      this.labelAppearance.Name = "labelAppearance";
      this.labelAppearance.RMAUI_UseSpecialColor = false;
      // 
      // textBoxGroupName
      // 
      resources.ApplyResources(this.textBoxGroupName, "textBoxGroupName");
      this.tableLayoutPanelMain.SetColumnSpan(this.textBoxGroupName, 5);
      this.textBoxGroupName.Name = "textBoxGroupName";
      // 
      // ToolBarGroupItemPropertiesForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.tableLayoutPanelMain);
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ToolBarGroupItemPropertiesForm";
      this.ShowInTaskbar = false;
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ToolBarGroupItemPropertiesForm_FormClosed);
      this.tableLayoutPanelMain.ResumeLayout(false);
      this.tableLayoutPanelMain.PerformLayout();
      this.groupBoxTabs.ResumeLayout(false);
      this.groupBoxTabs.PerformLayout();
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);
    }

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.TextBox textBoxName;
    private System.Windows.Forms.Button buttonBitmap;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.Windows.Forms.Button buttonHelp;
    private System.Windows.Forms.RadioButton m_radio_text_only;
    private System.Windows.Forms.RadioButton m_radio_image_and_text;
    private System.Windows.Forms.RadioButton m_radio_image_only;
    private MIROZO.WinForms.RMAUISeparatorLabel labelAppearance;
    private System.Windows.Forms.LinkLabel labelBitmap;
    private MIROZO.WinForms.RMAUISeparatorLabel labelSidebar;
    private System.Windows.Forms.ComboBox comboBoxSidebar;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
    private MIROZO.WinForms.RMAUISeparatorLabel labelGroup;
    private System.Windows.Forms.TextBox textBoxGroupName;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Label labelTabText;
    private System.Windows.Forms.ComboBox comboBoxTabs;
    private System.Windows.Forms.GroupBox groupBoxTabs;

    /// <summary>
    /// Holds the working copies for one tab: a cloned group item and its cloned toolbar when it has
    /// one, or just a cloned toolbar.
    /// </summary>
    class EditGroupItem
    {
      public EditGroupItem(ToolBarGroupItem item)
      {
        Item = item.Clone();
        // The toolbar is resolved from the clone, and is itself cloned so that edits stay off the
        // live toolbar until Edit writes them back.
        ToolBar toolbar = Item.ToolBar();
        if (toolbar != null)
        {
          this.ToolBar = toolbar.Clone();
        }
      }

      public EditGroupItem(ToolBar toolbar)
      {
        // Item stays null here, so code reaching Item must handle toolbar-only entries.
        ToolBar = toolbar.Clone();
      }

      public override string ToString()
      {
        // The tab list shows the toolbar name when there is one, and the group item's text
        // otherwise.
        if (this.ToolBar != null)
        {
          return this.ToolBar.TextString;
        }
        return this.Item.TextString;
      }

      public ToolBarGroupItem Item { get; private set; }

      public ToolBar ToolBar { get; private set; }
    }
  }
}
