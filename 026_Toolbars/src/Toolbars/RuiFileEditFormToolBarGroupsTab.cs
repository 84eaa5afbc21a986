/*
 * A Windows Forms panel for editing the toolbar groups and toolbars of one RuiFile. A tree lists
 * the groups, with their toolbar tabs as child nodes. A list shows every toolbar in the file, and
 * a preview panel above it shows the toolbar selected in that list. Initialize must be called with
 * the file before the views show anything; later actions (add, copy, delete, rename, properties,
 * drag and drop) change both the file's collections and the tree and list. Child order under each
 * group node follows the group's item order, so node indices are used as group item indices.
 * Toolbar bitmaps are cached in the shared image list under each toolbar's ID string, and a
 * right-button drop keeps its state in a helper object until the copy/move menu is answered.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Rhino.Runtime;
using Rhino.UI.Generic;
using Rhino.UI.Controls;
using RhinoWindows.Controls;
using RhinoWindows.WindowsLocalization;

namespace Toolbars
{
  /// <summary>
  /// Group add and group copy call Parent.BringToFront and Parent.Focus, so they expect the tab to
  /// sit inside a parent control when they run.
  /// </summary>
  class RuiFileEditFormToolBarGroupsTab : UserControl
  {
    #region members
    /// <summary>
    /// File being edited; null until Initialize is given one, so the actions that read it directly
    /// check for null first or reach the file through a selected item's File.
    /// </summary>
    protected RuiFile m_File;
    /// <summary>
    /// Position passed to Float for the next new group's dock bar; toolStripMenuItemGroupAdd_Click
    /// shifts it 25 pixels right and down after each use, so new groups cascade at (100,100),
    /// (125,125), (150,150) and so on.
    /// </summary>
    protected System.Drawing.Point m_ptFloatNewDockBar = new System.Drawing.Point(100, 100);
    protected int m_iListBoxToolBars_MouseDownOn = -1;
    /// <summary>
    /// Pending move-or-copy state for a tree drag dropped with the right mouse button; created once
    /// by Initialize and then reused, and registered in components so it is disposed with the tab.
    /// </summary>
    DragAndDropContextMenuClick m_DragAndDropContextMenuClick;
    /// <summary>
    /// Indices of the five fixed images at the start of imageList1, whose key names are set in
    /// InitializeComponent. Any image past ToolBar is a toolbar bitmap added at run time under the
    /// toolbar's ID string, which is why Initialize trims and UpdateTreeToolBar tests indices above
    /// ToolBar.
    /// </summary>
    private enum NodeImageIndex
    {
      Expanded = 0
      , Collapsed
      , DetailView
      , ListView
      , ToolBar
    }

    private System.ComponentModel.IContainer components;
    private ToolBarControl panelToolBarControl;
    private System.Windows.Forms.Label labelGroup;
    private System.Windows.Forms.Label labelSelectedToolBar;
    private System.Windows.Forms.Label labelToolBars;
    private Rhino.UI.Controls.FlickerFreeTreeView treeViewGroups;
    private System.Windows.Forms.SplitContainer splitContainer1;
    private System.Windows.Forms.ToolStrip toolStripGroups;
    private System.Windows.Forms.ToolStripButton toolStripButtonGroupAdd;
    private System.Windows.Forms.SplitContainer splitContainer2;
    private System.Windows.Forms.ToolStrip toolStripToolBars;
    private System.Windows.Forms.ToolStripButton toolStripButtonToolBarsAdd;
    private System.Windows.Forms.ToolStripButton toolStripButtonToolBarsDelete;
    private System.Windows.Forms.ToolStrip toolStripToolBar;
    private System.Windows.Forms.ToolStripButton toolStripButtonToolBarAddItem;
    private System.Windows.Forms.ToolStripButton toolStripButtonGroupRename;
    private System.Windows.Forms.ToolStripButton toolStripButtonToolBarsProperties;
    private System.Windows.Forms.ToolStripButton toolStripButtonToolBarsCopy;
    private System.Windows.Forms.ContextMenuStrip contextMenuStripGroup;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemGroupAdd;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemGroupCopy;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemGroupDelete;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemGroupRename;
    private System.Windows.Forms.ContextMenuStrip contextMenuStripToolBar;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemToolBarAdd;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemToolBarCopy;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemToolBarDelete;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemToolBarProperties;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ContextMenuStrip contextMenuStripGroupToolBar;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemGroupTBDelete;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemToolBarRename;
    private System.Windows.Forms.ToolStripButton toolStripButtonGroupCopy;
    private System.Windows.Forms.ImageList imageList1;
    private System.Windows.Forms.ContextMenuStrip contextMenuStripDragDrop;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDragDropCopyToolbar;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDragDropMoveToolbar;
    private Rhino.UI.Controls.ToolBarListView listViewToolBars;
    private System.Windows.Forms.ColumnHeader columnHeaderToolBars;
    private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButtonSetView;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSingleColumn;
    private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemMultipleColumns;
    private System.Windows.Forms.ToolStripButton toolStripButtonGroupAndTBDelete;
    private System.Windows.Forms.ToolTip toolTip1;
    private Rhino.UI.Help.HelpEventHelper toolTipHelp;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
    private System.Windows.Forms.ToolStripButton toolStripButtonToolBarHelp;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripButton toolStripButtonToolBarsHelp;

    #endregion

    #region constructor
    public RuiFileEditFormToolBarGroupsTab()
    {
      InitializeComponent();
      // Each split panel resize refits that panel's main child so it keeps its left margin on both
      // sides and a 2-pixel gap at the bottom.
      splitContainer1.Panel1.SizeChanged += new System.EventHandler(Panel1_SizeChanged);
      splitContainer2.Panel1.SizeChanged += new System.EventHandler(Container2Panel1_SizeChanged);
      splitContainer2.Panel2.SizeChanged += new System.EventHandler(Container2Panel2_SizeChanged);
    }
    #endregion

    // Disable control have flicker using completing painting before begin show
    protected override CreateParams CreateParams
    {
      get
      {
        // WS_EX_COMPOSITED makes Windows paint this window and all its child windows bottom to top
        // with double buffering.
        CreateParams Param = base.CreateParams;
        Param.ExStyle |= RhInteropServices.WS_EX_COMPOSITED;
        return Param;
      }
    }

    private void Container2Panel1_SizeChanged(object sender, System.EventArgs e)
    {
      // For example, with the preview at X = 4, Y = 20 in a 300 x 120 client area, it becomes 300
      // - 8 = 292 wide and 120 - 22 = 98 tall.
      panelToolBarControl.Width = splitContainer2.Panel1.ClientRectangle.Width - panelToolBarControl.Location.X * 2;
      panelToolBarControl.Height = splitContainer2.Panel1.ClientRectangle.Height - (panelToolBarControl.Location.Y + 2);
    }

    private void Container2Panel2_SizeChanged(object sender, System.EventArgs e)
    {
      listViewToolBars.Width = splitContainer2.Panel2.ClientRectangle.Width - listViewToolBars.Location.X * 2;
      listViewToolBars.Height = splitContainer2.Panel2.ClientRectangle.Height - (listViewToolBars.Location.Y + 2);
    }

    private void Panel1_SizeChanged(object sender, System.EventArgs e)
    {
      treeViewGroups.Width = splitContainer1.Panel1.ClientRectangle.Width - treeViewGroups.Location.X * 2;
      treeViewGroups.Height = splitContainer1.Panel1.ClientRectangle.Height - (treeViewGroups.Location.Y + 2);
    }

    protected override void OnLoad(System.EventArgs e)
    {
      base.OnLoad(e);

      // DesignMode is true inside the forms designer, and there the setup below, which reads
      // RuiSettings and hooks run-time events, is skipped.
      if (!this.DesignMode)
        OnLoadOutsideDesigner(e);
    }

    protected void OnLoadOutsideDesigner(System.EventArgs e)
    {
      this.LocalizeControl();

      // Restores the list view mode saved by toolStripMenuItemSingleOrMultipleColumn_Click. The
      // designer default is Details with the details icon, so only List needs its icon swapped.
      listViewToolBars.View = RuiSettings.WorkspaceEditorDefaultToolBarListVew;
      if (listViewToolBars.View == View.List)
        this.toolStripDropDownButtonSetView.Image = global::Toolbars.Properties.Resources.list_view_list;
      ListViewToolBarsSetColumnWidths();

      // Keeps the preview panel tall enough for one toolbar bitmap height as reported by
      // RuiSettings.ToolBarBitmapSize(true), plus 8 pixels. Keeps the list area at least 24 pixels
      // taller than the list's top.
      splitContainer2.Panel1MinSize = panelToolBarControl.Top + RuiSettings.ToolBarBitmapSize(true).Height + 8;
      splitContainer2.Panel2MinSize = listViewToolBars.Top + 24;

      splitContainer1.BackColor = System.Drawing.SystemColors.Control;
      splitContainer2.BackColor = System.Drawing.SystemColors.Control;

      panelToolBarControl.BackColor = RhUiColors.ControlCollectionStartGradient;

      panelToolBarControl.ToolBarItemClickedInForm += new ToolBarControl.ToolBarItemClickedEvent(panelToolBarControl_ToolBarItemClickedInForm);

      // DragAndDropContextMenuClick adds itself to components in its constructor, so the container
      // must exist before Initialize creates it.
      if (components == null)
        components = new System.ComponentModel.Container();
      panelToolBarControl.AllowDrop = true;
    }

    protected override void OnHandleCreated(System.EventArgs e)
    {
      base.OnHandleCreated(e);

      // Renderer can be the shared ToolStripManager renderer, so these handlers may be raised for
      // tool strips outside this control; ShouldRenderThisToolStrip filters those out. The
      // matching removals in OnHandleDestroyed keep a recreated handle from attaching the handlers
      // twice.
      this.toolStripGroups.Renderer.RenderToolStripBackground += Renderer_RenderToolStripBackground;
      this.toolStripToolBar.Renderer.RenderToolStripBackground += Renderer_RenderToolStripBackground;
      this.toolStripToolBars.Renderer.RenderToolStripBackground += Renderer_RenderToolStripBackground;

      this.toolStripGroups.Renderer.RenderToolStripBorder += Renderer_RenderToolStripBorder;
      this.toolStripToolBar.Renderer.RenderToolStripBorder += Renderer_RenderToolStripBorder;
      this.toolStripToolBars.Renderer.RenderToolStripBorder += Renderer_RenderToolStripBorder;
    }

    protected override void OnHandleDestroyed(System.EventArgs e)
    {
      base.OnHandleDestroyed(e);

      this.toolStripGroups.Renderer.RenderToolStripBackground -= Renderer_RenderToolStripBackground;
      this.toolStripToolBar.Renderer.RenderToolStripBackground -= Renderer_RenderToolStripBackground;
      this.toolStripToolBars.Renderer.RenderToolStripBackground -= Renderer_RenderToolStripBackground;

      this.toolStripGroups.Renderer.RenderToolStripBorder -= Renderer_RenderToolStripBorder;
      this.toolStripToolBar.Renderer.RenderToolStripBorder -= Renderer_RenderToolStripBorder;
      this.toolStripToolBars.Renderer.RenderToolStripBorder -= Renderer_RenderToolStripBorder;
    }

    /// <summary>
    /// Re-raises a click on a button in the preview panel as this control's
    /// ToolBarItemClickedInForm; nothing is raised when no handler is attached.
    /// </summary>
    void panelToolBarControl_ToolBarItemClickedInForm(ToolBarControl sender, ToolBarItem item, MouseButtons button)
    {
      if (ToolBarItemClickedInForm != null)
        ToolBarItemClickedInForm(sender, item, button);
    }

    /// <summary>
    /// Hidden from the property grid and from designer serialization, so handlers can only be
    /// attached in code.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public event ToolBarControl.ToolBarItemClickedEvent ToolBarItemClickedInForm;

    /// <summary>
    /// Rebuilds both views from file and may be called again with another file or with null. The
    /// tree and list are cleared and the run-time bitmaps dropped first, and with null everything
    /// stays empty. Groups go into the tree in the collection's sorted order, each with its toolbar
    /// tabs. The list gets every toolbar with the generic toolbar icon. The wait cursor stays on
    /// for the whole rebuild.
    /// </summary>
    public void Initialize(RuiFile file)
    {
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
      this.Cursor = Cursors.WaitCursor;
      if (m_DragAndDropContextMenuClick == null)
        m_DragAndDropContextMenuClick = new DragAndDropContextMenuClick(this);

      // clear everything out!
      treeViewGroups.Nodes.Clear();
      listViewToolBars.Items.Clear();

      // remove all added bitmaps
      for (int i = imageList1.Images.Count - 1; i > (int)NodeImageIndex.ToolBar; i--)
        imageList1.Images.RemoveAt(i);

      // With 12 images, the loop above removes indices 11 down to 5 and keeps the five fixed
      // images at 0 through 4.
      m_File = file;
      if (m_File != null)
      {
        // GetSortedList may return null, and then the tree stays empty. BeginUpdate and EndUpdate
        // hold back tree redraws while the nodes are added.
        List<ToolBarGroup> sorted = m_File.ToolBarGroups.GetSortedList();
        treeViewGroups.BeginUpdate();
        if (sorted != null)
        {
          for (int i = 0; i < sorted.Count; i++)
            AddGroupToTree(sorted[i], null);
        }
        treeViewGroups.EndUpdate();

        // An empty toolbar collection skips the list setup and leaves the list as cleared above.
        // List items all use the generic toolbar image; per-toolbar bitmaps appear only in the
        // tree.
        if (m_File.ToolBars.Count > 0)
        {
          listViewToolBars.Initialize(m_File.ToolBars, System.Guid.Empty);
          for (int i = 0; i < listViewToolBars.Items.Count; i++)
            listViewToolBars.Items[i].ImageIndex = (int)NodeImageIndex.ToolBar;
          ListViewToolBarsSetColumnWidths();
        }
      }

      this.Cursor = DefaultCursor;
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
    }

    /// <summary>
    /// Adds a root node for group in front of nodeInsertAt. When nodeInsertAt is null or not a root
    /// node, IndexOf gives -1 and the node is appended. The node's Tag holds the group, which is
    /// how the handlers tell group nodes from tab nodes. Children are added in the group's item
    /// order, which later code relies on when it maps a child's Index back through ItemFrom.
    /// Returns null for a null group.
    /// </summary>
    private TreeNode AddGroupToTree(ToolBarGroup group, TreeNode nodeInsertAt)
    {
      TreeNode nodeBar = null;
      if (group != null)
      {
        int iInsertAt = treeViewGroups.Nodes.IndexOf(nodeInsertAt);
        if (iInsertAt >= treeViewGroups.Nodes.Count)
          iInsertAt = -1;

        nodeBar = iInsertAt < 0
          ? treeViewGroups.Nodes.Add(group.TextString)
          : treeViewGroups.Nodes.Insert(iInsertAt, group.TextString);

        nodeBar.Tag = group;
        nodeBar.SelectedImageIndex = nodeBar.ImageIndex = (int)NodeImageIndex.Collapsed;

        for (int i = 0; i < group.Count; i++)
        {
          Rhino.UI.ToolBarGroupItem bitem = group.ItemFrom(i);
          if (bitem != null)
            AddToolBarToGroup(nodeBar, -1, bitem.ToolBar());
        }
      }
      return nodeBar;
    }

    /// <summary>
    /// Adds a toolbar node under nodeGroup at iInsert, or appends it when iInsert is negative or
    /// past the end. For example, with 3 children, iInsert 1 makes it the second node, while
    /// iInsert 3 or -1 appends it. Uses the toolbar's bitmap if imageList1 already holds it under
    /// the ID, otherwise the generic toolbar image; this method never loads bitmaps itself. Returns
    /// null when either argument is null.
    /// </summary>
    private TreeNode AddToolBarToGroup(TreeNode nodeGroup, int iInsert, ToolBar tb)
    {
      TreeNode node = null;
      if (nodeGroup != null && tb != null)
      {
        if (nodeGroup.Nodes.Count < 1 || iInsert < 0 || iInsert >= nodeGroup.Nodes.Count)
          node = nodeGroup.Nodes.Add(tb.TextString);
        else
          node = nodeGroup.Nodes.Insert(iInsert, tb.TextString);

        node.Tag = tb;

        string strKey = tb.ID.ToString();
        if (imageList1.Images.ContainsKey(strKey))
        {
          node.ImageKey = strKey;
          node.SelectedImageKey = strKey;
        }
        else
        {
          node.SelectedImageIndex = node.ImageIndex = (int)NodeImageIndex.ToolBar;
        }
      }
      return node;
    }

    /// <summary>
    /// In Details view the single column fills the client width less one pixel, for example 240 for
    /// a 241-pixel client area. In List view its width is fixed at 125.
    /// </summary>
    private void ListViewToolBarsSetColumnWidths()
    {
      if (listViewToolBars.View == View.Details && listViewToolBars.Columns.Count == 1)
        listViewToolBars.Columns[0].Width = listViewToolBars.ClientRectangle.Width - 1;
      else if (listViewToolBars.Columns.Count == 1)
        listViewToolBars.Columns[0].Width = 125;
    }

    // Tough to give the desired rendering, but hopefully this will work for our needs
    private bool ShouldRenderThisToolStrip(ToolStrip toolStrip)
    {
      // Only direct children of this control, of either split container, or of their panels pass;
      // the three tool strips here sit in those panels. A null strip never passes.
      if (toolStrip == null) return false;

      // is it one we actually created? Or are we in the form designer?
      return this.Controls.Contains(toolStrip) ||
        splitContainer1.Controls.Contains(toolStrip) ||
        splitContainer1.Panel1.Controls.Contains(toolStrip) ||
        splitContainer1.Panel2.Controls.Contains(toolStrip) ||
        splitContainer2.Controls.Contains(toolStrip) ||
        splitContainer2.Panel1.Controls.Contains(toolStrip) ||
        splitContainer2.Panel2.Controls.Contains(toolStrip);

    }

    // because we want extra light borders on the right edge of containers that demarcate two collections
    private void Renderer_RenderToolStripBorder(object sender, ToolStripRenderEventArgs e)
    {
      // Drawn on top of the renderer's own border. With BorderThickness 3, the loop paints columns
      // Right-1 and Right-2 in the control colour. Then dark lines go along the left and top
      // edges, and the light pen redraws column Right-1, leaving a one-pixel edge with a
      // control-coloured column inside it.
      if (!ShouldRenderThisToolStrip(e.ToolStrip)) return;

      const int BorderThickness = 3;

      Rectangle r = e.ToolStrip.ClientRectangle;

      for (int iBorder = 1; iBorder < BorderThickness; iBorder++)
      {
        e.Graphics.DrawLine(SystemPens.Control, r.Right - iBorder, r.Top, r.Right - iBorder, r.Bottom);
      }

      e.Graphics.DrawLine(EdgePenDark, r.Left, r.Top, r.Left, r.Bottom);
      e.Graphics.DrawLine(EdgePenDark, r.Left, r.Top, r.Right, r.Top);

      e.Graphics.DrawLine(EdgePenLight, r.Right - 1, r.Top, r.Right - 1, r.Bottom);
    }

    private void Renderer_RenderToolStripBackground(object sender, ToolStripRenderEventArgs e)
    {
    }


    private void splitContainer1_Paint(object sender, PaintEventArgs e)
    {
    }

    private void splitContainer1_Panel1_Paint(object sender, PaintEventArgs e)
    {
      PaintSplitContainerPanel(splitContainer1.Panel1.ClientRectangle, e);
    }


    private void splitContainer2_Paint(object sender, PaintEventArgs e)
    {
    }

    private void splitContainer2_Panel1_Paint(object sender, PaintEventArgs e)
    {
      PaintSplitContainerPanel(splitContainer2.Panel1.ClientRectangle, e);
    }

    private void splitContainer2_Panel2_Paint(object sender, PaintEventArgs e)
    {
      PaintSplitContainerPanel(splitContainer2.Panel2.ClientRectangle, e);
    }

    /// <summary>
    /// Frames a panel with dark lines on the top and left and light lines on the bottom and right.
    /// Right and Bottom lie one past the last pixel, hence the -1 on those edges: a 200 x 100
    /// rectangle at 0,0 gets its light lines on row 99 and column 199.
    /// </summary>
    private void PaintSplitContainerPanel(Rectangle r, PaintEventArgs e)
    {
      e.Graphics.DrawLine(EdgePenDark, r.Left, r.Top, r.Right, r.Top);
      e.Graphics.DrawLine(EdgePenDark, r.Left, r.Top, r.Left, r.Bottom);

      e.Graphics.DrawLine(EdgePenLight, r.Left, r.Bottom - 1, r.Right, r.Bottom - 1);
      e.Graphics.DrawLine(EdgePenLight, r.Right - 1, r.Top, r.Right - 1, r.Bottom);
    }

    /// <summary>
    /// Both edge pens are cached system pens shared by the process, so callers must not dispose
    /// them.
    /// </summary>
    Pen EdgePenDark
    {
      get
      {
        return SystemPens.ButtonShadow;
      }
    }

    Pen EdgePenLight
    {
      get
      {
        return SystemPens.ButtonShadow;
      }
    }

    /// <summary>
    /// Returns the group only when a group node is selected; a selected tab node has a ToolBar Tag
    /// and gives null.
    /// </summary>
    private ToolBarGroup SelectedToolBarGroup()
    {
      if (treeViewGroups.SelectedNode != null)
        return treeViewGroups.SelectedNode.Tag as ToolBarGroup;
      return null;
    }

    private ToolBar SelectedToolBar()
    {
      return listViewToolBars.SelectedToolBar;
    }

    /// <summary>
    /// Updates the tree after tb was renamed or edited. The cached bitmap is replaced only if one
    /// was already cached past the fixed images; an uncached toolbar is left for
    /// treeViewGroups_BeforeExpand to load. Every group node is then scanned, and each child whose
    /// Tag has tb's ID gets the new name and icon.
    /// </summary>
    private void UpdateTreeToolBar(ToolBar tb)
    {
      if (tb != null)
      {
        string key = tb.ID.ToString();
        // IndexOfKey returns -1 for a missing key, so a toolbar that was never cached fails this
        // test and no bitmap is extracted here.
        if (imageList1.Images.IndexOfKey(key) > (int)NodeImageIndex.ToolBar)
        {
          Bitmap bm = null;
          if (tb.File != null)
            bm = tb.File.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Small, tb.BitmapId);
          if (bm != null)
          {
            imageList1.Images.RemoveByKey(key);
            imageList1.Images.Add(key, bm);
          }
        }
        bool bImageListHasKey = imageList1.Images.ContainsKey(key);

        // bFoundGroup starts false for each group. After the first match in a group, the later
        // children in that group get their own icons reapplied in the second branch.
        for (int i = 0; i < treeViewGroups.Nodes.Count; i++)
        {
          TreeNode groupNode = treeViewGroups.Nodes[i];
          ToolBarGroup group = groupNode.Tag as ToolBarGroup;
          bool bFoundGroup = false;
          for (int j = 0; j < groupNode.Nodes.Count; j++)
          {
            TreeNode groupToolBarNode = groupNode.Nodes[j];
            ToolBar groupToolBar = groupToolBarNode.Tag as ToolBar;
            if (groupToolBar != null && groupToolBar.ID == tb.ID)
            {
              groupToolBarNode.Text = tb.TextString;
              if (bImageListHasKey)
              {
                groupToolBarNode.SelectedImageKey = key;
                groupToolBarNode.ImageKey = key;
              }
              else
              {
                groupToolBarNode.ImageIndex = (int)NodeImageIndex.ToolBar;
                groupToolBarNode.StateImageIndex = (int)NodeImageIndex.ToolBar;
              }
              bFoundGroup = true;
              if (group != null)
              {
                // The group item at the same index j as the matching child is cloned and written
                // back under its own ID through ModifyItem, and the clone is then disposed.
                Rhino.UI.ToolBarGroupItem gitem = group.ItemFrom(j);
                if (gitem != null)
                {
                  Rhino.UI.ToolBarGroupItem gitemClone = gitem.Clone();
                  if (gitemClone != null)
                  {
                    group.ModifyItem(gitem.ID, gitemClone);
                    gitemClone.Dispose();
                  }
                }
              }
            }
            else if (groupToolBar != null & bFoundGroup)
            {
              string keyDefaultToolBar = groupToolBar.ID.ToString();
              if (imageList1.Images.ContainsKey(keyDefaultToolBar))
              {
                groupToolBarNode.SelectedImageKey = keyDefaultToolBar;
                groupToolBarNode.ImageKey = keyDefaultToolBar;
              }
              else
              {
                groupToolBarNode.ImageIndex = (int)NodeImageIndex.ToolBar;
                groupToolBarNode.StateImageIndex = (int)NodeImageIndex.ToolBar;
              }
            }
          }
        }
      }
    }


    #region events
    /// <summary>
    /// Tool strip buttons forward to the matching context menu handlers, so both entry points share
    /// one code path.
    /// </summary>
    private void toolStripButtonGroupAdd_Click(object sender, EventArgs e)
    {
      toolStripMenuItemGroupAdd_Click(sender, e);
    }
    /// <summary>
    /// One delete button serves both node kinds: a group node deletes the whole group, and a tab
    /// node deletes only that tab from its group.
    /// </summary>
    private void toolStripButtonGroupAndTBDelete_Click(object sender, EventArgs e)
    {
      if (treeViewGroups.SelectedNode != null)
      {
        if (treeViewGroups.SelectedNode.Tag is ToolBarGroup)
          toolStripMenuItemGroupDelete_Click(sender, e);
        else if (treeViewGroups.SelectedNode.Tag is ToolBar)
          toolStripMenuItemGroupTBDelete_Click(sender, e);
      }
    }
    private void toolStripButtonGroupCopy_Click(object sender, EventArgs e)
    {
      toolStripMenuItemGroupCopy_Click(sender, e);
    }
    /// <summary>
    /// Starts in-place editing. treeViewGroups_BeforeLabelEdit cancels it unless the node is a
    /// group, and treeViewGroups_AfterLabelEdit applies the new name.
    /// </summary>
    private void toolStripButtonGroupRename_Click(object sender, EventArgs e)
    {
      if (treeViewGroups.SelectedNode != null)
        treeViewGroups.SelectedNode.BeginEdit();
    }
    /// <summary>
    /// Appends a new default ToolBarItem to the toolbar selected in the list, and disposes the
    /// local item once AddItem returns. Without a selection nothing happens.
    /// </summary>
    private void toolStripButtonToolBarAddItem_Click(object sender, EventArgs e)
    {
      ToolBar tb = SelectedToolBar();
      if (tb != null)
      {
        ToolBarItem item = new ToolBarItem();
        tb.AddItem(item);
        item.Dispose();
      }
    }
    private void toolStripButtonToolBarsAdd_Click(object sender, EventArgs e)
    {
      toolStripMenuItemToolBarAdd_Click(sender, e);
    }
    private void toolStripButtonToolBarsDelete_Click(object sender, EventArgs e)
    {
      toolStripMenuItemToolBarDelete_Click(sender, e);
    }
    private void toolStripButtonToolBarsCopy_Click(object sender, EventArgs e)
    {
      toolStripMenuItemToolBarCopy_Click(sender, e);
    }
    private void toolStripButtonToolBarsProperties_Click(object sender, EventArgs e)
    {
      toolStripMenuItemToolBarProperties_Click(sender, e);
    }



    /// <summary>
    /// CreateNewToolBar returns an index into the collection, and ItemFrom turns it into the stored
    /// toolbar. The new list item is selected and put straight into label editing, so
    /// listViewToolBars_AfterLabelEdit names it. A null file or a failed creation does nothing.
    /// </summary>
    private void toolStripMenuItemToolBarAdd_Click(object sender, EventArgs e)
    {
      ToolBarCollection coll = m_File == null ? null : m_File.ToolBars;
      ToolBar tb = coll == null ? null : coll.ItemFrom(coll.CreateNewToolBar());
      if (tb != null)
      {
        ListViewItem item = listViewToolBars.AddToolBar(tb);
        if (item != null)
        {
          listViewToolBars.SelectedItem = item;
          item.BeginEdit();
        }
      }
    }
    /// <summary>
    /// Clones the selected toolbar and gives the clone a new ID so it becomes a separate toolbar.
    /// Its name is the source name plus the localized copy suffix, passed through NewItemName. The
    /// list gets the toolbar read back from the collection at the returned index, and the local
    /// clone is disposed.
    /// </summary>
    private void toolStripMenuItemToolBarCopy_Click(object sender, EventArgs e)
    {
      ToolBar tbSrc = SelectedToolBar();
      if (tbSrc != null)
      {
        ToolBar tbClone = tbSrc.Clone();
        if (tbClone != null)
        {
          tbClone.CreateID();
          tbClone.TextString = tbSrc.File.ToolBars.NewItemName(tbSrc.TextString + Rhino.UI.Localization.LocalizeString(" - Copy", 154));
          int iAt = tbSrc.File.ToolBars.AddItem(tbClone);
          ToolBar atb = tbSrc.File.ToolBars.ItemFrom(iAt);
          if (atb != null)
          {
            ListViewItem item = listViewToolBars.AddToolBar(atb);
            if (item != null)
              listViewToolBars.SelectedItem = item;
          }
          tbClone.Dispose();
        }
      }
    }
    /// <summary>
    /// After confirmation, with No as the default answer, removes the toolbar from the list, from
    /// every group node in the tree and from the file. Then every group item in the file that
    /// refers to its ID is removed.
    /// </summary>
    private void toolStripMenuItemToolBarDelete_Click(object sender, EventArgs e)
    {
      ToolBar tb = SelectedToolBar();
      if (tb != null && tb.File != null)
      {
        if (MessageBox.Show(this,
          string.Format(Rhino.UI.Localization.LocalizeString("Do you want to delete the \"{0}\" toolbar?\n\nDeleting cannot be undone.", 155), tb.TextString),
          Rhino.UI.Localization.LocalizeString("Delete Toolbar", 156),
          MessageBoxButtons.YesNo,
          MessageBoxIcon.Question,
          MessageBoxDefaultButton.Button2) == DialogResult.Yes)
        {
          // delete from list box
          int selected = listViewToolBars.SelectedIndex;
          // change the selection to something before doing the actual delete
          if (selected >= 0 && selected >= (listViewToolBars.Items.Count - 1))
            selected--;
          // If the last item was selected, the index was moved back by one. With 5 items and index
          // 4 selected, selected becomes 3, item 4 is removed, and the new last item is selected.
          // With index 2 selected it stays 2, which after the removal is the item that followed.
          if (listViewToolBars.SelectedIndex >= 0)
            listViewToolBars.Items.RemoveAt(listViewToolBars.SelectedIndex);
          if (selected >= 0)
            listViewToolBars.SelectedIndex = selected;

          // remove all of the group contents which had this toolbar
          for (int i = 0; i < treeViewGroups.Nodes.Count; i++)
          {
            TreeNode selectedNode = treeViewGroups.Nodes[i];
            // Children are scanned from the end, so RemoveAt never shifts an unvisited node into
            // the index being checked.
            for (int j = selectedNode.Nodes.Count - 1; j >= 0; j--)
            {
              ToolBar groupToolBar = selectedNode.Nodes[j].Tag as ToolBar;
              if (groupToolBar != null && groupToolBar.ID == tb.ID)
                selectedNode.Nodes.RemoveAt(j);
            }
          }

          // in case you have a large number of toolbar group objects, we should
          // speed up removing the many deleted ones... still should be complete..
          this.Cursor = Cursors.WaitCursor;
          try
          {
            System.Guid id = tb.ID; //save for removing items referencing it... below
            RuiFile file = tb.File;// just in case
            // Group items are purged only when the file actually deleted the toolbar.
            if (file.ToolBars.DeleteItem(tb.ID))
            {
              // Matching items are gathered first and deleted after both loops, so no group or
              // collection changes while it is being enumerated. Each item is deleted through its
              // ParentItem.
              List<Rhino.UI.ToolBarGroupItem> removalList = new List<Rhino.UI.ToolBarGroupItem>();
              foreach (ToolBarGroup g in file.ToolBarGroups)
              {
                foreach (Rhino.UI.ToolBarGroupItem gitem in g)
                {
                  if (gitem.ToolBarID == id)
                    removalList.Add(gitem);
                }
              }
              foreach (Rhino.UI.ToolBarGroupItem gitem in removalList)
                gitem.ParentItem.DeleteItem(gitem.ID);
            }
          }
          catch (Exception ex)
          {
            // Any exception is reported, and the wait cursor is still reset below.
            HostUtils.ExceptionReport(ex);
          }
          this.Cursor = DefaultCursor;
        }
      }
    }
    /// <summary>
    /// Opens the properties dialog for the selected toolbar. On OK the list is re-sorted, since the
    /// name may have changed. The previous selection index is restored and scrolled into view, and
    /// the toolbar's tree nodes are updated.
    /// </summary>
    private void toolStripMenuItemToolBarProperties_Click(object sender, EventArgs e)
    {
      ToolBar tb = SelectedToolBar();
      if (tb != null)
      {
        DialogResult res = ToolBarGroupItemPropertiesForm.Edit(null, tb);

        if (res == DialogResult.OK)
        {
          int selected = listViewToolBars.SelectedIndex;
          listViewToolBars.Sort();
          if (selected >= 0)
            listViewToolBars.EnsureVisible(selected);
          listViewToolBars.SelectedIndex = selected;
          UpdateTreeToolBar(tb);
        }
      }
    }
    private void toolStripMenuItemToolBarRename_Click(object sender, EventArgs e)
    {
      EditListBoxToolBarName(listViewToolBars.SelectedItem);
    }

    /// <summary>
    /// Checks the entry that matches the current view each time the drop-down opens.
    /// </summary>
    private void toolStripDropDownButtonSetView_DropDownOpening(object sender, System.EventArgs e)
    {
      this.toolStripMenuItemSingleColumn.Checked = listViewToolBars.View == View.Details;
      this.ToolStripMenuItemMultipleColumns.Checked = listViewToolBars.View == View.List;
    }

    /// <summary>
    /// Both view entries share this handler, and the sender decides the view. The choice is saved
    /// to RuiSettings, so OnLoadOutsideDesigner restores it next time, and the button icon and
    /// column width follow it.
    /// </summary>
    private void toolStripMenuItemSingleOrMultipleColumn_Click(object sender, EventArgs e)
    {
      listViewToolBars.View = sender == toolStripMenuItemSingleColumn ? View.Details : View.List;
      RuiSettings.WorkspaceEditorDefaultToolBarListVew = listViewToolBars.View;
      if (listViewToolBars.View == View.List)
        this.toolStripDropDownButtonSetView.Image = global::Toolbars.Properties.Resources.list_view_list;
      else if (listViewToolBars.View == View.Details)
        this.toolStripDropDownButtonSetView.Image = global::Toolbars.Properties.Resources.list_view_details;
      ListViewToolBarsSetColumnWidths();
    }



    /// <summary>
    /// Uses the node under the mouse, not the selected node. Copy, delete and rename need a group
    /// node there, while Add stays enabled even over empty space.
    /// </summary>
    private void contextMenuStripGroup_Opening(object sender, CancelEventArgs e)
    {
      TreeViewHitTestInfo info = treeViewGroups.HitTest(treeViewGroups.PointToClient(System.Windows.Forms.Cursor.Position));
      ToolBarGroup group = info.Node == null ? null : info.Node.Tag as ToolBarGroup;
      bool bEnable = group != null;

      toolStripMenuItemGroupDelete.Enabled = bEnable;
      toolStripMenuItemGroupCopy.Enabled = bEnable;
      toolStripMenuItemGroupRename.Enabled = bEnable;
    }

    /// <summary>
    /// Ends any open label edit, discarding its text, before adding. The new group gets a fresh ID
    /// and a name from NewItemName(empty), is added to the file, and gets a dock bar that is
    /// floated and shown. Its tree node goes where the group falls in the sorted order, and is then
    /// selected and put into label editing.
    /// </summary>
    private void toolStripMenuItemGroupAdd_Click(object sender, EventArgs e)
    {
      if (treeViewGroups.SelectedNode != null && treeViewGroups.SelectedNode.IsEditing)
        treeViewGroups.SelectedNode.EndEdit(true);

      // The EndEdit may have deleted everything, so the m_file may again be null
      if (m_File != null)
      {
        ToolBarGroup tbgTemplate = new ToolBarGroup();
        tbgTemplate.CreateID();
        tbgTemplate.TextString = m_File.ToolBarGroups.NewItemName(string.Empty);
        ToolBarGroup tbgClone = m_File.ToolBarGroups.ItemFrom(m_File.ToolBarGroups.AddItem(tbgTemplate));
        tbgTemplate.Dispose();

        if (tbgClone != null)
        {
          ToolBarGroupDockBar dockbar = tbgClone.CreateDockBar();
          if (dockbar != null)
          {
            dockbar.Float(m_ptFloatNewDockBar);
            dockbar.Show();
            m_ptFloatNewDockBar.Offset(25, 25);
          }

          TreeNode nodeInsert = null;
          List<ToolBarGroup> tbgs = tbgClone.File.ToolBarGroups.GetSortedList();
          if (tbgs != null)
          {
            // SortedIndexFrom gives the group's position in the sorted list, and the node now at
            // that position becomes the insertion point, so the new node lands just before it. A
            // position at or past the node count leaves nodeInsert null, and the node is appended.
            int iInsert = Rhino.UI.Generic.Collection<ToolBarGroup>.SortedIndexFrom(tbgClone.ID, tbgs);
            if (iInsert >= 0 && iInsert < treeViewGroups.Nodes.Count)
              nodeInsert = treeViewGroups.Nodes[iInsert];
          }

          // Focus returns to the parent and then to the tree after the dock bar is shown, before
          // the new node is selected and edited.
          Parent.BringToFront();
          Parent.Focus();
          treeViewGroups.Focus();

          TreeNode newNode = AddGroupToTree(tbgClone, nodeInsert);
          if (newNode != null)
          {
            treeViewGroups.SelectedNode = newNode;
            treeViewGroups.SelectedNode.BeginEdit();
          }
        }
      }
    }

    /// <summary>
    /// Duplicates the selected group under a new ID and a copy name. ClearDockBarPointer keeps the
    /// clone from pointing at the source's dock bar. When the source has a dock bar, the copy gets
    /// its own with the same bar info; if floating, it is placed 25 pixels right and down from the
    /// source's last float position, so (300,200) becomes (325,225). The copy's node goes in sorted
    /// position and is selected but not edited.
    /// </summary>
    private void toolStripMenuItemGroupCopy_Click(object sender, EventArgs e)
    {
      if (treeViewGroups.SelectedNode != null && treeViewGroups.SelectedNode.IsEditing)
        treeViewGroups.SelectedNode.EndEdit(true);

      ToolBarGroup tbgSrc = SelectedToolBarGroup();
      if (tbgSrc != null && tbgSrc.File != null)
      {
        ToolBarGroup tbgClone = tbgSrc.Clone();
        if (tbgClone != null)
        {
          tbgClone.CreateID();
          tbgClone.ClearDockBarPointer();
          // force sorted order
          tbgClone.TextString = tbgSrc.File.ToolBarGroups.NewItemName(tbgSrc.TextString + Rhino.UI.Localization.LocalizeString(" - Copy ", 157));
          ToolBarGroup copiedTbg = tbgSrc.File.ToolBarGroups.ItemFrom(tbgSrc.File.ToolBarGroups.AddItem(tbgClone));

          if (copiedTbg != null)
          {
            ToolBarGroupDockBar dockbar = tbgSrc.DockBar;
            if (dockbar != null)
            {
              copiedTbg.CreateDockBar();
              ToolBarGroupDockBar newDockBar = copiedTbg.DockBar;
              if (newDockBar != null)
              {
                DockBarInfo info = new DockBarInfo();
                dockbar.GetBarInfo(ref info);
                newDockBar.SetBarInfo(info);
                if (info.Floating)
                  newDockBar.Float(new Point(info.MruFloatPos.X + 25, info.MruFloatPos.Y + 25));
                // Recomputes the application window layout now that the new dock bar is set up.
                DockBar.RecalcRhinoLayout();
              }
            }

            TreeNode nodeInsert = null;
            List<ToolBarGroup> tbgs = copiedTbg.File.ToolBarGroups.GetSortedList();
            if (tbgs != null)
            {
              int iInsert = Rhino.UI.Generic.Collection<ToolBarGroup>.SortedIndexFrom(copiedTbg.ID, tbgs);
              if (iInsert >= 0 && iInsert < treeViewGroups.Nodes.Count)
                nodeInsert = treeViewGroups.Nodes[iInsert];
            }

            Parent.BringToFront();
            Parent.Focus();
            treeViewGroups.Focus();

            TreeNode newNode = AddGroupToTree(copiedTbg, nodeInsert);
            if (newNode != null)
              treeViewGroups.SelectedNode = newNode;
          }
        }
      }
    }

    /// <summary>
    /// Deletes the selected group after confirmation. Its dock bar is hidden before the group
    /// leaves the file, and the tree node is removed only when DeleteItem succeeds. Selection moves
    /// to the node at the same index, or to the previous one when the last node went: deleting
    /// index 3 of 4 nodes selects the new index 2.
    /// </summary>
    private void toolStripMenuItemGroupDelete_Click(object sender, EventArgs e)
    {
      ToolBarGroup tbg = SelectedToolBarGroup();
      if (tbg != null && tbg.File != null)
      {
        if (MessageBox.Show(this,
          string.Format(Rhino.UI.Localization.LocalizeString("Do you want to delete the \"{0}\" toolbar group?\n\nDeleting cannot be undone.", 158), tbg.TextString),
          Rhino.UI.Localization.LocalizeString("Delete Toolbar Group", 159),
          MessageBoxButtons.YesNo,
          MessageBoxIcon.Question,
          MessageBoxDefaultButton.Button2) == DialogResult.Yes)
        {
          DockBar.Hide(tbg.ID); // this assures the sorting order of mru will still be correct (bugid=92734)
          if (tbg.File.ToolBarGroups.DeleteItem(tbg.ID))
          {
            int at = treeViewGroups.Nodes.IndexOf(treeViewGroups.SelectedNode);
            if (at >= 0 && at >= (treeViewGroups.Nodes.Count - 1))
              at--;
            treeViewGroups.Nodes.Remove(treeViewGroups.SelectedNode);
            if (at >= 0)
              treeViewGroups.SelectedNode = treeViewGroups.Nodes[at];
          }
        }
      }
    }

    private void toolStripMenuItemGroupRename_Click(object sender, EventArgs e)
    {
      if (treeViewGroups.SelectedNode != null)
        treeViewGroups.SelectedNode.BeginEdit();
    }

    /// <summary>
    /// Delete is enabled only when the node under the mouse is a toolbar tab.
    /// </summary>
    private void contextMenuStripGroupToolBar_Opening(object sender, CancelEventArgs e)
    {
      TreeViewHitTestInfo info = treeViewGroups.HitTest(treeViewGroups.PointToClient(System.Windows.Forms.Cursor.Position));
      ToolBar tb = info.Node == null ? null : info.Node.Tag as ToolBar;
      bool bEnable = tb != null;

      toolStripMenuItemGroupTBDelete.Enabled = bEnable;
    }

    /// <summary>
    /// Removes one toolbar tab from its group after confirmation; the toolbar itself stays in the
    /// file and in the list. The tab's node index serves as its group item index. Afterwards the
    /// next tab is selected, or the previous one when the last tab went, or the group node when
    /// none remain: removing index 2 of 3 selects index 1.
    /// </summary>
    private void toolStripMenuItemGroupTBDelete_Click(object sender, EventArgs e)
    {
      if (treeViewGroups.SelectedNode != null)
      {
        ToolBar tb = treeViewGroups.SelectedNode.Tag as ToolBar;
        if (tb != null)
        {
          TreeNode nodeParent = treeViewGroups.SelectedNode.Parent;
          if (nodeParent != null)
          {
            ToolBarGroup tbg = nodeParent.Tag as ToolBarGroup;
            if (tbg != null)
            {
              Rhino.UI.ToolBarGroupItem tbgi = tbg.ItemFrom(treeViewGroups.SelectedNode.Index);
              if (tbgi != null)
              {
                if (MessageBox.Show(this, Rhino.UI.Localization.LocalizeString("Delete toolbar tab?", 160), Rhino.UI.Localization.LocalizeString("Delete Toolbar Tab", 161), MessageBoxButtons.YesNo,
                  MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                  int selected = treeViewGroups.SelectedNode.Index;
                  nodeParent.Nodes.RemoveAt(selected);
                  if (selected >= nodeParent.Nodes.Count)
                    selected--;
                  treeViewGroups.SelectedNode = selected < 0 ? nodeParent : nodeParent.Nodes[selected];
                  tbg.DeleteItem(tbgi.ID);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Copy, delete and properties need a toolbar under the mouse, while Add and Rename stay
    /// enabled.
    /// </summary>
    private void contextMenuStripToolBar_Opening(object sender, CancelEventArgs e)
    {
      ListViewItem item = listViewToolBars.HitTest(listViewToolBars.PointToClient(System.Windows.Forms.Cursor.Position)).Item;
      ToolBar tb = item == null ? null : item.Tag as ToolBar;
      bool bEnable = tb != null;

      toolStripMenuItemToolBarCopy.Enabled = bEnable;
      toolStripMenuItemToolBarDelete.Enabled = bEnable;
      toolStripMenuItemToolBarProperties.Enabled = bEnable;
    }

    /// <summary>
    /// Matches the buttons and context menu to the selected node's kind. Rename and copy apply only
    /// to groups, and the delete button handles both kinds. Selecting a tab also selects that
    /// toolbar in the list, which puts it in the preview panel through
    /// listViewToolBars_SelectedIndexChanged.
    /// </summary>
    private void treeViewGroups_AfterSelect(object sender, TreeViewEventArgs e)
    {
      ToolBarGroup tbg = treeViewGroups.SelectedNode == null ? null : treeViewGroups.SelectedNode.Tag as ToolBarGroup;
      ToolBar tb = treeViewGroups.SelectedNode == null ? null : treeViewGroups.SelectedNode.Tag as ToolBar;
      bool bEnableGroup = tbg != null;
      toolStripButtonGroupAndTBDelete.Enabled = bEnableGroup || (tb != null);
      toolStripButtonGroupRename.Enabled = bEnableGroup;
      toolStripButtonGroupCopy.Enabled = bEnableGroup;

      if (tbg != null)
        treeViewGroups.ContextMenuStrip = this.contextMenuStripGroup;
      else if (tb != null)
      {
        treeViewGroups.ContextMenuStrip = this.contextMenuStripGroupToolBar;
        ListViewItem item = listViewToolBars.ListViewItemFromToolBar(tb);
        if (item != null)
          listViewToolBars.SelectedItem = item;
      }
      else
        treeViewGroups.ContextMenuStrip = null;
    }

    /// <summary>
    /// Shared by AfterExpand and AfterCollapse to swap a group node's open or closed image; tab
    /// nodes keep their own icons.
    /// </summary>
    private void treeViewGroups_AfterExpandOrCollapse(object sender, TreeViewEventArgs e)
    {
      if (e.Node != null)
      {
        ToolBarGroup tbg = e.Node.Tag as ToolBarGroup;
        if (tbg != null)
          e.Node.SelectedImageIndex = e.Node.ImageIndex = e.Node.IsExpanded ? (int)NodeImageIndex.Expanded : (int)NodeImageIndex.Collapsed;
      }
    }

    /// <summary>
    /// Loads toolbar bitmaps lazily, the first time a group is expanded, and caches them in
    /// imageList1 under the toolbar ID, so later expansions and other groups reuse them. Toolbars
    /// with an empty ID are skipped. A failed extraction is reported and leaves the generic icon in
    /// place.
    /// </summary>
    private void treeViewGroups_BeforeExpand(object sender, TreeViewCancelEventArgs e)
    {
      if (e.Node != null && e.Node.Nodes.Count > 0)
      {
        ToolBarGroup tbg = e.Node.Tag as ToolBarGroup;
        if (tbg != null)
        {
          foreach (TreeNode node in e.Node.Nodes)
          {
            ToolBar tb = node.Tag as ToolBar;
            if (tb != null && tb.ID != System.Guid.Empty)
            {
              string key = tb.ID.ToString();
              if (!imageList1.Images.ContainsKey(key))
              {
                try
                {
                  Bitmap bm = null;
                  if (tb.File != null)
                    bm = tb.File.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Small, tb.BitmapId);
                  if (bm != null)
                  {
                    imageList1.Images.Add(key, bm);
                    node.SelectedImageKey = key;
                    node.ImageKey = key;
                  }
                }
                catch (Exception ex)
                {
                  HostUtils.ExceptionReport(ex);
                }
              }
              else
              {
                node.SelectedImageKey = key;
                node.ImageKey = key;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// A right click selects the node under the mouse, so menu actions that read SelectedNode act
    /// on the clicked node.
    /// </summary>
    private void treeViewGroups_MouseClick(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Right)
      {
        TreeViewHitTestInfo info = treeViewGroups.HitTest(e.Location);
        if (info.Node != null)
          treeViewGroups.SelectedNode = info.Node;
      }
    }

    /// <summary>
    /// Only group names are edited in the tree; toolbars are renamed in the list.
    /// </summary>
    private void treeViewGroups_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
    {
      bool bAllow = false;
      if (e.Node != null)
        bAllow = e.Node.Tag is ToolBarGroup;

      if (!bAllow)
        e.CancelEdit = true;
    }

    /// <summary>
    /// Applies a new group name. e.Label is null when the edit was cancelled, and a name that trims
    /// to empty is refused. The name must not belong to another group; IndexOf by name may find
    /// this same group, so changing only the case, for example tools to Tools, is accepted. The
    /// rename goes through a modified clone and ModifyItem. Any refusal or exception cancels the
    /// edit and keeps the old text.
    /// </summary>
    private void treeViewGroups_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
    {
      try
      {

        bool bAllow = false;

        string label = e.Label;
        if (!string.IsNullOrEmpty(label))
          label = label.Trim();
        if (e.Node != null && !string.IsNullOrEmpty(label))
        {
          ToolBarGroup tbg = e.Node.Tag as ToolBarGroup;
          if (tbg != null && tbg.File != null)
          {
            string strOldTextString = tbg.TextString;
            // An unchanged name leaves bAllow false, so the edit is cancelled and the text stays
            // as it was.
            if (string.Compare(strOldTextString, label, false) != 0)
            {
              int iInCollAlready = tbg.File.ToolBarGroups.IndexOf(tbg.ID);
              int iFoundWithNewText = tbg.File.ToolBarGroups.IndexOf(label);
              if (iFoundWithNewText >= 0 && iFoundWithNewText != iInCollAlready)
              {
                MessageBox.Show(this, Rhino.UI.Localization.LocalizeString("Toolbar group name in use", 162), Rhino.UI.Localization.LocalizeString("Rename Toolbar Group", 163), MessageBoxButtons.OK, MessageBoxIcon.Information);
              }
              else
                bAllow = true;
            }

            if (bAllow)
            {
              ToolBarGroup tbgClone = tbg.Clone();
              if (tbgClone == null)
                bAllow = false;
              else
              {
                // get sorted position of clone
                List<ToolBarGroup> tbgs = m_File.ToolBarGroups.GetSortedList();
                int iSortedIndex = Rhino.UI.Generic.Collection<ToolBarGroup>.SortedIndexFrom(tbg.ID, tbgs);
                // now modify the item
                tbgClone.TextString = label;
                tbg.File.ToolBarGroups.ModifyItem(tbg.ID, tbgClone);
                // if the new index is different, remove the node and insert it again
                tbgs = m_File.ToolBarGroups.GetSortedList();
                int iNewSortedIndex = Rhino.UI.Generic.Collection<ToolBarGroup>.SortedIndexFrom(tbg.ID, tbgs);
                // For example, renaming the group at sorted index 0 to a name that sorts last
                // removes its node and re-adds it at the new index, or at the end when that index
                // is past the node count. The rebuilt node, with all its tabs, is selected.
                if (iNewSortedIndex != iSortedIndex && iSortedIndex >= 0 && iNewSortedIndex >= 0)
                {
                  treeViewGroups.Nodes.Remove(e.Node);
                  TreeNode nodeInsertAfter = iNewSortedIndex < treeViewGroups.Nodes.Count ? treeViewGroups.Nodes[iNewSortedIndex] : null;
                  treeViewGroups.SelectedNode = AddGroupToTree(m_File.ToolBarGroups.ItemFrom(tbg.ID), nodeInsertAfter);
                }
              }
            }
          }
        }

        if (!bAllow)
          e.CancelEdit = true;
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
        e.CancelEdit = true;
      }
    }

    private void listViewToolBars_SizeChanged(object sender, System.EventArgs e)
    {
      ListViewToolBarsSetColumnWidths();
    }

    /// <summary>
    /// CancelEdit starts true and is cleared only after ModifyItem succeeds, so every other path
    /// keeps the old label: an empty name, a name used by another toolbar, or a failed clone. The
    /// tree is then updated from the renamed clone, which carries the same ID.
    /// </summary>
    private void listViewToolBars_AfterLabelEdit(object sender, LabelEditEventArgs e)
    {
      e.CancelEdit = true;

      string label = e.Label;
      if (!string.IsNullOrEmpty(label))
        label = label.Trim();
      if (!string.IsNullOrEmpty(label) &&
          e.Item >= 0 && e.Item < listViewToolBars.Items.Count)
      {
        ToolBar tb = listViewToolBars.Items[e.Item].Tag as ToolBar;
        if (tb != null && tb.File != null)
        {
          if (string.Compare(label, tb.TextString, false) != 0)
          {
            int iInCollAlready = tb.File.ToolBars.IndexOf(tb.ID);
            int iFoundWithNewText = tb.File.ToolBars.IndexOf(label);
            if (iFoundWithNewText >= 0 && iFoundWithNewText != iInCollAlready)
              MessageBox.Show(this, Rhino.UI.Localization.LocalizeString("Toolbar name in use", 166), Rhino.UI.Localization.LocalizeString("Rename Toolbar", 167), MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
            {
              ToolBar tbClone = tb.Clone();
              if (tbClone != null)
              {
                tbClone.TextString = label;
                if (tb.File.ToolBars.ModifyItem(tb.ID, tbClone))
                {
                  e.CancelEdit = false;
                  UpdateTreeToolBar(tbClone);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Shows the selected toolbar in the preview panel and its name in the caption, and enables the
    /// toolbar buttons only while one is selected. With nothing selected the preview is emptied.
    /// </summary>
    private void listViewToolBars_SelectedIndexChanged(object sender, EventArgs e)
    {
      ToolBar tb = null;
      ListViewItem item = listViewToolBars.SelectedItems.Count > 0 ? listViewToolBars.SelectedItems[0] : null;
      if (item != null)
        tb = item.Tag as ToolBar;

      labelSelectedToolBar.Text = tb == null
        ? Rhino.UI.Localization.LocalizeString("Toolbar:", 168)
        : string.Format(Rhino.UI.Localization.LocalizeString("Toolbar: {0}", 169), tb.TextString);

      ToolBarControl tbc = this.panelToolBarControl;
      if (tbc != null)
      {
        tbc.EmbeddedToolBar = tb;
        tbc.Refresh();
      }

      bool bEnable = tb != null;
      toolStripButtonToolBarsDelete.Enabled = bEnable;
      toolStripButtonToolBarsCopy.Enabled = bEnable;
      toolStripButtonToolBarsProperties.Enabled = bEnable;

      toolStripButtonToolBarAddItem.Enabled = bEnable;
    }

    private void EditListBoxToolBarName(ListViewItem item)
    {
      if (item != null)
        item.BeginEdit();
    }
    #endregion




    #region drag and drop
    /// <summary>
    /// Only toolbar tabs can be dragged from the tree. The payload records the mouse button, so a
    /// right-button drag can show the copy/move menu on drop. It also records the source node,
    /// which marks the drag as coming from the tree. Both copy and move are allowed.
    /// </summary>
    private void treeViewGroups_ItemDrag(object sender, ItemDragEventArgs e)
    {
      TreeNode node = e.Item as TreeNode;
      if (node != null)
      {
        ToolBar tb = node.Tag as ToolBar;
        if (tb != null)
        {
          DataObject data = new DataObject();
          data.SetData(new DragAndDropToolBar(e.Button, tb, node));
          this.DoDragDrop(data, DragDropEffects.Copy | DragDropEffects.Move);
        }
      }
    }

    /// <summary>
    /// Drag payload: m_Node is the source tree node, or null when the toolbar was dragged from the
    /// list.
    /// </summary>
    private class DragAndDropToolBar
    {
      public readonly MouseButtons m_Button;
      public readonly TreeNode m_Node;
      public readonly ToolBar m_ToolBar;

      public DragAndDropToolBar(MouseButtons button, ToolBar tb, TreeNode node)
      {
        m_Button = button;
        m_ToolBar = tb;
        m_Node = node;
      }
    }

    /// <summary>
    /// Holds a tree drop's source and destination between treeViewGroups_DragDrop and the click on
    /// the copy/move menu. The drop handler sets the public fields one by one; MoveOrCopyNow needs
    /// all of them set, and ZeroOut resets them. It adds itself to the tab's components, so it is
    /// disposed with the tab, and disposing also resets the fields.
    /// </summary>
    private class DragAndDropContextMenuClick : System.ComponentModel.Component
    {
      readonly RuiFileEditFormToolBarGroupsTab m_Tab;
      public DragAndDropToolBar data = null;
      public int iDropIndex = -1;
      public bool bCopy = true;
      public ToolBarGroup tbgSrc = null;
      public Rhino.UI.ToolBarGroupItem tbgiSrc = null;
      public TreeNode nodeSrcGroup = null;
      public ToolBarGroup tbgDest = null;
      public TreeNode nodeDestGroup = null;
      public DragAndDropContextMenuClick(RuiFileEditFormToolBarGroupsTab tab)
      {
        m_Tab = tab;
        m_Tab.components.Add(this);
      }

      protected override void Dispose(bool disposing)
      {
        base.Dispose(disposing);
        ZeroOut();
      }

      /// <summary>
      /// Clones the source group item and inserts the clone into the destination group at
      /// iDropIndex. For a move, the source item is first deleted by the dragged node's index and
      /// that node is removed. If the destination was empty, the new item becomes its active one. A
      /// matching node is added and selected, and the clone is disposed.
      /// </summary>
      public void MoveOrCopyNow()
      {
        Rhino.UI.ToolBarGroupItem gitemClone = tbgiSrc.Clone();
        if (gitemClone != null)
        {
          if (!bCopy)
          {
            tbgSrc.DeleteItem(data.m_Node.Index);
            nodeSrcGroup.Nodes.Remove(data.m_Node);
          }

          tbgDest.AddItemAtIndex(gitemClone, iDropIndex);
          if (tbgDest.Count == 1)
            tbgDest.ActiveGroupItem = gitemClone.ID;

          TreeNode newNode = m_Tab.AddToolBarToGroup(nodeDestGroup, iDropIndex, data.m_ToolBar);
          if (newNode != null)
            m_Tab.treeViewGroups.SelectedNode = newNode;

          gitemClone.Dispose();
        }
      }

      public void ZeroOut()
      {
        data = null;
        iDropIndex = -1;
        bCopy = true;
        tbgSrc = null;
        tbgiSrc = null;
        nodeSrcGroup = null;
        tbgDest = null;
        nodeDestGroup = null;
      }
    }

    /// <summary>
    /// Handles drops of DragAndDropToolBar payloads on the tree. A drop on a group node inserts at
    /// index 0, and a drop on a tab inserts at that tab's index in its parent group. A toolbar from
    /// the list becomes a new group item; a tab from the tree is moved or copied through
    /// m_DragAndDropContextMenuClick. Drops that hit no node do nothing.
    /// </summary>
    private void treeViewGroups_DragDrop(object sender, DragEventArgs e)
    {
      if (m_DragAndDropContextMenuClick != null) m_DragAndDropContextMenuClick.ZeroOut();

      if (e.Data.GetDataPresent(typeof(DragAndDropToolBar)))
      {
        // DragEventArgs gives screen coordinates, hence PointToClient before the hit test.
        TreeViewHitTestInfo info = treeViewGroups.HitTest(treeViewGroups.PointToClient(new Point(e.X, e.Y)));
        if (info.Node != null)
        {
          bool bPopupContextMenu = false;
          ToolBarGroup tbgDest = info.Node.Tag as ToolBarGroup;
          TreeNode nodeDestGroup = tbgDest == null ? null : info.Node;
          if (tbgDest == null && info.Node.Parent != null)
          {
            tbgDest = info.Node.Parent.Tag as ToolBarGroup;
            if (tbgDest != null)
              nodeDestGroup = info.Node.Parent;
          }
          if (tbgDest != null)
          {
            DragAndDropToolBar data = e.Data.GetData(typeof(DragAndDropToolBar)) as DragAndDropToolBar;
            if (data != null && data.m_Node == null && data.m_ToolBar != null)
            {
              // from the toolbar list
              Rhino.UI.ToolBarGroupItem tbgi = new Rhino.UI.ToolBarGroupItem();
              tbgi.CreateID();
              tbgi.ToolBarID = data.m_ToolBar.ID;
              if (tbgi.Text != null)
                tbgi.Text.CopyFrom(data.m_ToolBar.Text); // since label refers to this!
              // 0 when dropped on the group node itself; otherwise the index of the tab dropped
              // on, so the new tab goes in front of it.
              int iInsertIndex = nodeDestGroup == info.Node ? 0 : info.Node.Index;
              tbgDest.AddItemAtIndex(tbgi, iInsertIndex);
              if (tbgDest.Count == 1)
                tbgDest.ActiveGroupItem = tbgi.ID;

              // The tab's bitmap is cached now, so AddToolBarToGroup can give the new node its
              // icon without waiting for an expand.
              string NewKeyStr = data.m_ToolBar.ID.ToString();
              if (!imageList1.Images.ContainsKey(NewKeyStr))
              {
                Bitmap bm = data.m_ToolBar.File.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Small, data.m_ToolBar.BitmapId);
                if(bm != null)
                  imageList1.Images.Add(NewKeyStr, bm);
              }

              TreeNode newNode = AddToolBarToGroup(nodeDestGroup, iInsertIndex, data.m_ToolBar);
              if (newNode != null)
                treeViewGroups.SelectedNode = newNode;

              tbgi.Dispose();
            }
            else if (data != null && data.m_Node != null && data.m_Node.Parent != null && m_DragAndDropContextMenuClick != null)
            {
              m_DragAndDropContextMenuClick.data = data;
              m_DragAndDropContextMenuClick.tbgSrc = data.m_Node.Parent.Tag as ToolBarGroup;
              if (m_DragAndDropContextMenuClick.tbgSrc != null)
              {
                // The dragged node's index selects the source group item, relying on child order
                // matching item order.
                m_DragAndDropContextMenuClick.tbgiSrc = m_DragAndDropContextMenuClick.tbgSrc.ItemFrom(data.m_Node.Index);
                if (m_DragAndDropContextMenuClick.tbgiSrc != null)
                {
                  ToolBar tbsrc = data.m_ToolBar;
                  if (tbsrc != null)
                  {
                    m_DragAndDropContextMenuClick.nodeSrcGroup = data.m_Node.Parent;
                    m_DragAndDropContextMenuClick.iDropIndex = nodeDestGroup == info.Node ? 0 : info.Node.Index;
                    // Copy is the starting value. Within one group, no modifier gives a move (a
                    // reorder), and a modifier turns it into a copy. Across groups, no modifier
                    // gives a copy, and bShift turns it into a move.
                    m_DragAndDropContextMenuClick.bCopy = true;
                    m_DragAndDropContextMenuClick.nodeDestGroup = nodeDestGroup;
                    m_DragAndDropContextMenuClick.tbgDest = tbgDest;
                    // the group and index being moved from and to get the default drag/drop behavior
                    bool bShift = (e.KeyState & (1 << 2)) == (1 << 2);
                    // KeyState flag 4 is Shift, tested just above, and flag 8 is Ctrl.
                    bool bCtrl = (e.KeyState & (1 << 3)) == (1 << 3);
                    // A right-button drag keeps the pending state and shows the copy/move menu at
                    // the drop point, and toolStripMenuItemDragDropCopyOrMoveToolbar_Click
                    // finishes it. If the menu closes without a choice, the state stays until the
                    // next drop clears it at the top of this handler.
                    if (data.m_Button == MouseButtons.Right)
                    {
                      bPopupContextMenu = true;
                      contextMenuStripDragDrop.Show(e.X, e.Y);
                    }
                    else if (m_DragAndDropContextMenuClick.tbgSrc == tbgDest)
                      m_DragAndDropContextMenuClick.bCopy = bShift || bCtrl;
                    else
                      if (bShift) m_DragAndDropContextMenuClick.bCopy = false;

                    if (!bPopupContextMenu)
                    {
                      m_DragAndDropContextMenuClick.MoveOrCopyNow();
                      m_DragAndDropContextMenuClick.ZeroOut();
                    }
                  }
                }
              }
            }
          }
          // Clears the pending state on every path except an open copy/move menu.
          if (m_DragAndDropContextMenuClick != null && !bPopupContextMenu)
            m_DragAndDropContextMenuClick.ZeroOut();
        }
      }
    }

    /// <summary>
    /// Sets only the cursor feedback; the drop handler decides copy or move on its own. When the
    /// source allows Move: Shift and Ctrl together show both effects, Shift alone shows move, and
    /// Ctrl alone shows copy. With no key, hovering the dragged node or a child of it shows move,
    /// and anywhere else shows copy. List drags allow only Copy, so they always show copy.
    /// </summary>
    private void treeViewGroups_DragOver(object sender, DragEventArgs e)
    {
      if (e.Data.GetDataPresent(typeof(DragAndDropToolBar)))
      {
        TreeViewHitTestInfo info = treeViewGroups.HitTest(treeViewGroups.PointToClient(new Point(e.X, e.Y)));
        if (info.Node != null)
        {
          DragAndDropToolBar data = e.Data.GetData(typeof(DragAndDropToolBar)) as DragAndDropToolBar;
          if (data != null)
          {
            if ((e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move)
            {
              bool bCtrl = (e.KeyState & (1 << 3)) == (1 << 3);
              bool bShift = (e.KeyState & (1 << 2)) == (1 << 2);
              if (bShift & bCtrl) e.Effect = DragDropEffects.Copy | DragDropEffects.Move;
              else if (bShift) e.Effect = DragDropEffects.Move;
              else if (bCtrl) e.Effect = DragDropEffects.Copy;
              else if (data.m_Node != null &&
                (info.Node == data.m_Node ||
                  info.Node.Parent == data.m_Node))
                e.Effect = DragDropEffects.Move;
              else
                e.Effect = DragDropEffects.Copy;
            }
            else
              e.Effect = DragDropEffects.Copy;
          }
        }
      }
    }

    /// <summary>
    /// Both drag menu entries share this handler: the Copy entry copies and the Move entry moves,
    /// and the pending state is cleared afterwards.
    /// </summary>
    private void toolStripMenuItemDragDropCopyOrMoveToolbar_Click(object sender, EventArgs e)
    {
      if (m_DragAndDropContextMenuClick != null)
      {
        m_DragAndDropContextMenuClick.bCopy = sender == toolStripMenuItemDragDropCopyToolbar;

        m_DragAndDropContextMenuClick.MoveOrCopyNow();

        m_DragAndDropContextMenuClick.ZeroOut();
      }
    }

    private void listViewToolBars_DragDrop(object sender, DragEventArgs e)
    {
    }

    private void listViewToolBars_DragOver(object sender, DragEventArgs e)
    {
    }



    /// <summary>
    /// Selects the dragged toolbar in the list and starts a copy-only drag with no source node, so
    /// a drop on the tree adds a new tab instead of moving one.
    /// </summary>
    private void listViewToolBars_ItemDrag(object sender, ItemDragEventArgs e)
    {
      ListViewItem item = e.Item as ListViewItem;
      ToolBar tb = item == null ? null : item.Tag as ToolBar;
      if (tb != null)
      {
        DataObject data = new DataObject();
        data.SetData(new DragAndDropToolBar(e.Button, tb, null));
        listViewToolBars.SelectedItem = item;
        this.DoDragDrop(data, DragDropEffects.Copy);
      }
    }
    #endregion

    /// <summary>
    /// Shows a help tip below the clicked help button. Its y is the larger of the button's bottom
    /// plus 4 and the mouse's y pushed below the cursor image. For example, a button at y 0 that is
    /// 22 tall gives 26, while a mouse at y 10 with a 32-pixel cursor whose hotspot is at y 0 gives
    /// 42, so 42 is used. Other senders show nothing.
    /// </summary>
    private void HelpToolStripButton_Click(object sender, EventArgs e) 
    {
      ToolStripButton button = sender as ToolStripButton;
      if (button != null)
      {
        string tooltip = string.Empty;

        if (this.toolStripButtonToolBarsHelp == button)
        {
          tooltip = Rhino.UI.Localization.LocalizeString("Move or copy buttons from this toolbar to a toolbar in the list below."
            + "\n\nTo COPY, press Ctrl and drag.\nTo MOVE, press Shift and drag.\nTo DELETE, press Shift and drag outside the panel.", 319);
        }
        else if (this.toolStripButtonToolBarHelp == button)
        {
          tooltip = Rhino.UI.Localization.LocalizeString("Move or copy buttons from the toolbar above to a toolbar in this list."
            + "\n\nTo COPY, press Ctrl and drag.\nTo MOVE, press Shift and drag.", 320);
        }

        if (!string.IsNullOrEmpty(tooltip))
        {
          Point tipLoc = button.Bounds.Location;
          tipLoc.Offset(0, button.Bounds.Height + 4);

          Point mouseLoc = button.GetCurrentParent().PointToClient(System.Windows.Forms.Cursor.Position);

          if (null != System.Windows.Forms.Cursor.Current)
          {
            mouseLoc.Offset(-System.Windows.Forms.Cursor.Current.HotSpot.X, System.Windows.Forms.Cursor.Current.Size.Height - System.Windows.Forms.Cursor.Current.HotSpot.Y);
          }

          this.toolTipHelp.ShowToolTip(button.GetCurrentParent(), tooltip, tipLoc.X, Math.Max(tipLoc.Y, mouseLoc.Y));
        }
      }
    }

    /// <summary>
    /// Disposing components also disposes everything created with it: the image list, the context
    /// menus, both tool tip helpers and the drag-drop state helper.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    #region designer
    /// <summary>
    /// Creates and lays out the child controls, applies localized resources and wires the event
    /// handlers. The image list's first five key names line up with NodeImageIndex. The tree and
    /// the list both use imageList1, so bitmaps added at run time are available to either.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RuiFileEditFormToolBarGroupsTab));
      this.labelGroup = new System.Windows.Forms.Label();
      this.labelSelectedToolBar = new System.Windows.Forms.Label();
      this.labelToolBars = new System.Windows.Forms.Label();
      this.imageList1 = new System.Windows.Forms.ImageList(this.components);
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.toolStripGroups = new System.Windows.Forms.ToolStrip();
      this.toolStripButtonGroupAdd = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonGroupCopy = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonGroupAndTBDelete = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonGroupRename = new System.Windows.Forms.ToolStripButton();
      this.treeViewGroups = new Rhino.UI.Controls.FlickerFreeTreeView();
      this.splitContainer2 = new System.Windows.Forms.SplitContainer();
      this.toolStripToolBar = new System.Windows.Forms.ToolStrip();
      this.toolStripButtonToolBarAddItem = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripButtonToolBarHelp = new System.Windows.Forms.ToolStripButton();
      this.panelToolBarControl = new ToolBarControl();
      this.listViewToolBars = new Rhino.UI.Controls.ToolBarListView();
      this.columnHeaderToolBars = new System.Windows.Forms.ColumnHeader();
      this.contextMenuStripToolBar = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.toolStripMenuItemToolBarAdd = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemToolBarCopy = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemToolBarDelete = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripMenuItemToolBarRename = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemToolBarProperties = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripToolBars = new System.Windows.Forms.ToolStrip();
      this.toolStripButtonToolBarsAdd = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonToolBarsCopy = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonToolBarsDelete = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonToolBarsProperties = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripDropDownButtonSetView = new System.Windows.Forms.ToolStripDropDownButton();
      this.toolStripMenuItemSingleColumn = new System.Windows.Forms.ToolStripMenuItem();
      this.ToolStripMenuItemMultipleColumns = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripButtonToolBarsHelp = new System.Windows.Forms.ToolStripButton();
      this.contextMenuStripGroup = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.toolStripMenuItemGroupAdd = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemGroupCopy = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemGroupDelete = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripMenuItemGroupRename = new System.Windows.Forms.ToolStripMenuItem();
      this.contextMenuStripGroupToolBar = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.toolStripMenuItemGroupTBDelete = new System.Windows.Forms.ToolStripMenuItem();
      this.contextMenuStripDragDrop = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.toolStripMenuItemDragDropCopyToolbar = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemDragDropMoveToolbar = new System.Windows.Forms.ToolStripMenuItem();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.toolTipHelp = new Rhino.UI.Help.HelpEventHelper(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.toolStripGroups.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
      this.splitContainer2.Panel1.SuspendLayout();
      this.splitContainer2.Panel2.SuspendLayout();
      this.splitContainer2.SuspendLayout();
      this.toolStripToolBar.SuspendLayout();
      this.contextMenuStripToolBar.SuspendLayout();
      this.toolStripToolBars.SuspendLayout();
      this.contextMenuStripGroup.SuspendLayout();
      this.contextMenuStripGroupToolBar.SuspendLayout();
      this.contextMenuStripDragDrop.SuspendLayout();
      this.SuspendLayout();
      // 
      // labelGroup
      // 
      resources.ApplyResources(this.labelGroup, "labelGroup");
      this.labelGroup.Name = "labelGroup";
      // 
      // labelSelectedToolBar
      // 
      resources.ApplyResources(this.labelSelectedToolBar, "labelSelectedToolBar");
      this.labelSelectedToolBar.Name = "labelSelectedToolBar";
      // 
      // labelToolBars
      // 
      resources.ApplyResources(this.labelToolBars, "labelToolBars");
      this.labelToolBars.Name = "labelToolBars";
      // 
      // imageList1
      // 
      this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
      this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
      this.imageList1.Images.SetKeyName(0, "group.png");
      this.imageList1.Images.SetKeyName(1, "group.png");
      this.imageList1.Images.SetKeyName(2, "list_view_details.png");
      this.imageList1.Images.SetKeyName(3, "list_view_list.png");
      this.imageList1.Images.SetKeyName(4, "toolbar_group_tree_toolbar.png");
      // 
      // splitContainer1
      // 
      resources.ApplyResources(this.splitContainer1, "splitContainer1");
      this.splitContainer1.Name = "splitContainer1";
      this.splitContainer1.Panel1.Controls.Add(this.toolStripGroups);
      this.splitContainer1.Panel1.Controls.Add(this.labelGroup);
      this.splitContainer1.Panel1.Controls.Add(this.treeViewGroups);
      this.splitContainer1.Panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer1_Panel1_Paint);
      this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
      this.splitContainer1.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer1_Paint);
      // 
      // toolStripGroups
      // 
      this.toolStripGroups.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStripGroups.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.toolStripButtonGroupAdd,
        this.toolStripButtonGroupCopy,
        this.toolStripButtonGroupAndTBDelete,
        this.toolStripButtonGroupRename});
      this.toolStripGroups.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
      resources.ApplyResources(this.toolStripGroups, "toolStripGroups");
      this.toolStripGroups.Name = "toolStripGroups";
      // 
      // toolStripButtonGroupAdd
      // 
      this.toolStripButtonGroupAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButtonGroupAdd.Image = global::Toolbars.Properties.Resources.add;
      resources.ApplyResources(this.toolStripButtonGroupAdd, "toolStripButtonGroupAdd");
      this.toolStripButtonGroupAdd.Name = "toolStripButtonGroupAdd";
      this.toolStripButtonGroupAdd.Click += new System.EventHandler(this.toolStripButtonGroupAdd_Click);
      // 
      // toolStripButtonGroupCopy
      // 
      this.toolStripButtonGroupCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonGroupCopy, "toolStripButtonGroupCopy");
      this.toolStripButtonGroupCopy.Image = global::Toolbars.Properties.Resources.menu_copy_group;
      this.toolStripButtonGroupCopy.Name = "toolStripButtonGroupCopy";
      this.toolStripButtonGroupCopy.Click += new System.EventHandler(this.toolStripButtonGroupCopy_Click);
      // 
      // toolStripButtonGroupAndTBDelete
      // 
      this.toolStripButtonGroupAndTBDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonGroupAndTBDelete, "toolStripButtonGroupAndTBDelete");
      this.toolStripButtonGroupAndTBDelete.Image = global::Toolbars.Properties.Resources.delete;
      this.toolStripButtonGroupAndTBDelete.Name = "toolStripButtonGroupAndTBDelete";
      this.toolStripButtonGroupAndTBDelete.Click += new System.EventHandler(this.toolStripButtonGroupAndTBDelete_Click);
      // 
      // toolStripButtonGroupRename
      // 
      this.toolStripButtonGroupRename.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonGroupRename, "toolStripButtonGroupRename");
      this.toolStripButtonGroupRename.Image = global::Toolbars.Properties.Resources.properties;
      this.toolStripButtonGroupRename.Name = "toolStripButtonGroupRename";
      this.toolStripButtonGroupRename.Click += new System.EventHandler(this.toolStripButtonGroupRename_Click);
      // 
      // treeViewGroups
      // 
      this.treeViewGroups.AllowDrop = true;
      resources.ApplyResources(this.treeViewGroups, "treeViewGroups");
      this.treeViewGroups.FullRowSelect = true;
      this.treeViewGroups.HideSelection = false;
      this.treeViewGroups.ImageList = this.imageList1;
      this.treeViewGroups.ItemHeight = 18;
      this.treeViewGroups.LabelEdit = true;
      this.treeViewGroups.Name = "treeViewGroups";
      this.treeViewGroups.ShowNodeToolTips = true;
      this.treeViewGroups.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewGroups_BeforeLabelEdit);
      this.treeViewGroups.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewGroups_AfterLabelEdit);
      this.treeViewGroups.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeViewGroups_AfterExpandOrCollapse);
      this.treeViewGroups.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewGroups_BeforeExpand);
      this.treeViewGroups.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeViewGroups_AfterExpandOrCollapse);
      this.treeViewGroups.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeViewGroups_ItemDrag);
      this.treeViewGroups.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewGroups_AfterSelect);
      this.treeViewGroups.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeViewGroups_DragDrop);
      this.treeViewGroups.DragOver += new System.Windows.Forms.DragEventHandler(this.treeViewGroups_DragOver);
      this.treeViewGroups.MouseClick += new System.Windows.Forms.MouseEventHandler(this.treeViewGroups_MouseClick);
      // 
      // splitContainer2
      // 
      resources.ApplyResources(this.splitContainer2, "splitContainer2");
      this.splitContainer2.Name = "splitContainer2";
      this.splitContainer2.Panel1.Controls.Add(this.toolStripToolBar);
      this.splitContainer2.Panel1.Controls.Add(this.labelSelectedToolBar);
      this.splitContainer2.Panel1.Controls.Add(this.panelToolBarControl);
      this.splitContainer2.Panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer2_Panel1_Paint);
      this.splitContainer2.Panel2.Controls.Add(this.listViewToolBars);
      this.splitContainer2.Panel2.Controls.Add(this.toolStripToolBars);
      this.splitContainer2.Panel2.Controls.Add(this.labelToolBars);
      this.splitContainer2.Panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer2_Panel2_Paint);
      this.splitContainer2.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer2_Paint);
      // 
      // toolStripToolBar
      // 
      this.toolStripToolBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStripToolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.toolStripButtonToolBarAddItem,
        this.toolStripSeparator5,
        this.toolStripButtonToolBarHelp});
      resources.ApplyResources(this.toolStripToolBar, "toolStripToolBar");
      this.toolStripToolBar.Name = "toolStripToolBar";
      // 
      // toolStripButtonToolBarAddItem
      // 
      this.toolStripButtonToolBarAddItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonToolBarAddItem, "toolStripButtonToolBarAddItem");
      this.toolStripButtonToolBarAddItem.Image = global::Toolbars.Properties.Resources.add;
      this.toolStripButtonToolBarAddItem.Name = "toolStripButtonToolBarAddItem";
      this.toolStripButtonToolBarAddItem.Click += new System.EventHandler(this.toolStripButtonToolBarAddItem_Click);
      // 
      // toolStripSeparator5
      // 
      this.toolStripSeparator5.Name = "toolStripSeparator5";
      resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
      // 
      // toolStripButtonToolBarHelp
      // 
      this.toolStripButtonToolBarHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButtonToolBarHelp.Image = global::Toolbars.Properties.Resources.help16x16;
      resources.ApplyResources(this.toolStripButtonToolBarHelp, "toolStripButtonToolBarHelp");
      this.toolStripButtonToolBarHelp.Name = "toolStripButtonToolBarHelp";
      this.toolStripButtonToolBarHelp.Click += new System.EventHandler(this.HelpToolStripButton_Click);
      // 
      // panelToolBarControl
      // 
      resources.ApplyResources(this.panelToolBarControl, "panelToolBarControl");
      this.panelToolBarControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.panelToolBarControl.DelayRecalc = false;
      this.panelToolBarControl.EmbeddedToolBar = null;
      this.panelToolBarControl.InMouseOverTabMode = false;
      this.panelToolBarControl.IsVertical = false;
      this.panelToolBarControl.MenuShown = false;
      this.panelToolBarControl.Name = "panelToolBarControl";
      // 
      // listViewToolBars
      // 
      this.listViewToolBars.AllowDrop = true;
      resources.ApplyResources(this.listViewToolBars, "listViewToolBars");
      this.listViewToolBars.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.columnHeaderToolBars});
      this.listViewToolBars.ContextMenuStrip = this.contextMenuStripToolBar;
      this.listViewToolBars.FullRowSelect = true;
      this.listViewToolBars.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this.listViewToolBars.HideSelection = false;
      this.listViewToolBars.LabelEdit = true;
      this.listViewToolBars.MultiSelect = false;
      this.listViewToolBars.Name = "listViewToolBars";
      this.listViewToolBars.OwnerDraw = true;
      this.listViewToolBars.SelectedIndex = -1;
      this.listViewToolBars.SelectedItem = null;
      this.listViewToolBars.SmallImageList = this.imageList1;
      this.listViewToolBars.Sorting = System.Windows.Forms.SortOrder.Ascending;
      this.listViewToolBars.UseCompatibleStateImageBehavior = false;
      this.listViewToolBars.View = System.Windows.Forms.View.Details;
      this.listViewToolBars.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listViewToolBars_AfterLabelEdit);
      this.listViewToolBars.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listViewToolBars_ItemDrag);
      this.listViewToolBars.SelectedIndexChanged += new System.EventHandler(this.listViewToolBars_SelectedIndexChanged);
      this.listViewToolBars.SizeChanged += new System.EventHandler(this.listViewToolBars_SizeChanged);
      this.listViewToolBars.DragDrop += new System.Windows.Forms.DragEventHandler(this.listViewToolBars_DragDrop);
      this.listViewToolBars.DragOver += new System.Windows.Forms.DragEventHandler(this.listViewToolBars_DragOver);
      // 
      // columnHeaderToolBars
      // 
      resources.ApplyResources(this.columnHeaderToolBars, "columnHeaderToolBars");
      // 
      // contextMenuStripToolBar
      // 
      this.contextMenuStripToolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.toolStripMenuItemToolBarAdd,
        this.toolStripMenuItemToolBarCopy,
        this.toolStripMenuItemToolBarDelete,
        this.toolStripSeparator2,
        this.toolStripMenuItemToolBarRename,
        this.toolStripMenuItemToolBarProperties});
      this.contextMenuStripToolBar.Name = "contextMenuStripGroup";
      resources.ApplyResources(this.contextMenuStripToolBar, "contextMenuStripToolBar");
      this.contextMenuStripToolBar.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripToolBar_Opening);
      // 
      // toolStripMenuItemToolBarAdd
      // 
      this.toolStripMenuItemToolBarAdd.Image = global::Toolbars.Properties.Resources.add;
      this.toolStripMenuItemToolBarAdd.Name = "toolStripMenuItemToolBarAdd";
      resources.ApplyResources(this.toolStripMenuItemToolBarAdd, "toolStripMenuItemToolBarAdd");
      this.toolStripMenuItemToolBarAdd.Click += new System.EventHandler(this.toolStripMenuItemToolBarAdd_Click);
      // 
      // toolStripMenuItemToolBarCopy
      // 
      this.toolStripMenuItemToolBarCopy.Image = global::Toolbars.Properties.Resources.menu_copy_group;
      this.toolStripMenuItemToolBarCopy.Name = "toolStripMenuItemToolBarCopy";
      resources.ApplyResources(this.toolStripMenuItemToolBarCopy, "toolStripMenuItemToolBarCopy");
      this.toolStripMenuItemToolBarCopy.Click += new System.EventHandler(this.toolStripMenuItemToolBarCopy_Click);
      // 
      // toolStripMenuItemToolBarDelete
      // 
      this.toolStripMenuItemToolBarDelete.Image = global::Toolbars.Properties.Resources.delete;
      this.toolStripMenuItemToolBarDelete.Name = "toolStripMenuItemToolBarDelete";
      resources.ApplyResources(this.toolStripMenuItemToolBarDelete, "toolStripMenuItemToolBarDelete");
      this.toolStripMenuItemToolBarDelete.Click += new System.EventHandler(this.toolStripMenuItemToolBarDelete_Click);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
      // 
      // toolStripMenuItemToolBarRename
      // 
      this.toolStripMenuItemToolBarRename.Name = "toolStripMenuItemToolBarRename";
      resources.ApplyResources(this.toolStripMenuItemToolBarRename, "toolStripMenuItemToolBarRename");
      this.toolStripMenuItemToolBarRename.Click += new System.EventHandler(this.toolStripMenuItemToolBarRename_Click);
      // 
      // toolStripMenuItemToolBarProperties
      // 
      this.toolStripMenuItemToolBarProperties.Image = global::Toolbars.Properties.Resources.properties;
      this.toolStripMenuItemToolBarProperties.Name = "toolStripMenuItemToolBarProperties";
      resources.ApplyResources(this.toolStripMenuItemToolBarProperties, "toolStripMenuItemToolBarProperties");
      this.toolStripMenuItemToolBarProperties.Click += new System.EventHandler(this.toolStripMenuItemToolBarProperties_Click);
      // 
      // toolStripToolBars
      // 
      this.toolStripToolBars.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStripToolBars.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.toolStripButtonToolBarsAdd,
        this.toolStripButtonToolBarsCopy,
        this.toolStripButtonToolBarsDelete,
        this.toolStripButtonToolBarsProperties,
        this.toolStripSeparator4,
        this.toolStripDropDownButtonSetView,
        this.toolStripSeparator3,
        this.toolStripButtonToolBarsHelp});
      this.toolStripToolBars.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
      resources.ApplyResources(this.toolStripToolBars, "toolStripToolBars");
      this.toolStripToolBars.Name = "toolStripToolBars";
      // 
      // toolStripButtonToolBarsAdd
      // 
      this.toolStripButtonToolBarsAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButtonToolBarsAdd.Image = global::Toolbars.Properties.Resources.add;
      resources.ApplyResources(this.toolStripButtonToolBarsAdd, "toolStripButtonToolBarsAdd");
      this.toolStripButtonToolBarsAdd.Name = "toolStripButtonToolBarsAdd";
      this.toolStripButtonToolBarsAdd.Click += new System.EventHandler(this.toolStripButtonToolBarsAdd_Click);
      // 
      // toolStripButtonToolBarsCopy
      // 
      this.toolStripButtonToolBarsCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonToolBarsCopy, "toolStripButtonToolBarsCopy");
      this.toolStripButtonToolBarsCopy.Image = global::Toolbars.Properties.Resources.menu_copy_group;
      this.toolStripButtonToolBarsCopy.Name = "toolStripButtonToolBarsCopy";
      this.toolStripButtonToolBarsCopy.Click += new System.EventHandler(this.toolStripButtonToolBarsCopy_Click);
      // 
      // toolStripButtonToolBarsDelete
      // 
      this.toolStripButtonToolBarsDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonToolBarsDelete, "toolStripButtonToolBarsDelete");
      this.toolStripButtonToolBarsDelete.Image = global::Toolbars.Properties.Resources.delete;
      this.toolStripButtonToolBarsDelete.Name = "toolStripButtonToolBarsDelete";
      this.toolStripButtonToolBarsDelete.Click += new System.EventHandler(this.toolStripButtonToolBarsDelete_Click);
      // 
      // toolStripButtonToolBarsProperties
      // 
      this.toolStripButtonToolBarsProperties.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonToolBarsProperties, "toolStripButtonToolBarsProperties");
      this.toolStripButtonToolBarsProperties.Image = global::Toolbars.Properties.Resources.properties;
      this.toolStripButtonToolBarsProperties.Name = "toolStripButtonToolBarsProperties";
      this.toolStripButtonToolBarsProperties.Click += new System.EventHandler(this.toolStripButtonToolBarsProperties_Click);
      // 
      // toolStripSeparator4
      // 
      this.toolStripSeparator4.Name = "toolStripSeparator4";
      resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
      // 
      // toolStripDropDownButtonSetView
      // 
      this.toolStripDropDownButtonSetView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripDropDownButtonSetView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.toolStripMenuItemSingleColumn,
        this.ToolStripMenuItemMultipleColumns});
      this.toolStripDropDownButtonSetView.Image = global::Toolbars.Properties.Resources.list_view_details;
      resources.ApplyResources(this.toolStripDropDownButtonSetView, "toolStripDropDownButtonSetView");
      this.toolStripDropDownButtonSetView.Name = "toolStripDropDownButtonSetView";
      this.toolStripDropDownButtonSetView.DropDownOpening += new System.EventHandler(this.toolStripDropDownButtonSetView_DropDownOpening);
      // 
      // toolStripMenuItemSingleColumn
      // 
      this.toolStripMenuItemSingleColumn.Image = global::Toolbars.Properties.Resources.list_view_details;
      this.toolStripMenuItemSingleColumn.Name = "toolStripMenuItemSingleColumn";
      resources.ApplyResources(this.toolStripMenuItemSingleColumn, "toolStripMenuItemSingleColumn");
      this.toolStripMenuItemSingleColumn.Click += new System.EventHandler(this.toolStripMenuItemSingleOrMultipleColumn_Click);
      // 
      // ToolStripMenuItemMultipleColumns
      // 
      this.ToolStripMenuItemMultipleColumns.Image = global::Toolbars.Properties.Resources.list_view_list;
      this.ToolStripMenuItemMultipleColumns.Name = "ToolStripMenuItemMultipleColumns";
      resources.ApplyResources(this.ToolStripMenuItemMultipleColumns, "ToolStripMenuItemMultipleColumns");
      this.ToolStripMenuItemMultipleColumns.Click += new System.EventHandler(this.toolStripMenuItemSingleOrMultipleColumn_Click);
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
      // 
      // toolStripButtonToolBarsHelp
      // 
      this.toolStripButtonToolBarsHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButtonToolBarsHelp.Image = global::Toolbars.Properties.Resources.help16x16;
      resources.ApplyResources(this.toolStripButtonToolBarsHelp, "toolStripButtonToolBarsHelp");
      this.toolStripButtonToolBarsHelp.Name = "toolStripButtonToolBarsHelp";
      this.toolStripButtonToolBarsHelp.Click += new System.EventHandler(this.HelpToolStripButton_Click);
      // 
      // contextMenuStripGroup
      // 
      this.contextMenuStripGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.toolStripMenuItemGroupAdd,
        this.toolStripMenuItemGroupCopy,
        this.toolStripMenuItemGroupDelete,
        this.toolStripSeparator1,
        this.toolStripMenuItemGroupRename});
      this.contextMenuStripGroup.Name = "contextMenuStripGroup";
      resources.ApplyResources(this.contextMenuStripGroup, "contextMenuStripGroup");
      this.contextMenuStripGroup.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripGroup_Opening);
      // 
      // toolStripMenuItemGroupAdd
      // 
      this.toolStripMenuItemGroupAdd.Image = global::Toolbars.Properties.Resources.add;
      this.toolStripMenuItemGroupAdd.Name = "toolStripMenuItemGroupAdd";
      resources.ApplyResources(this.toolStripMenuItemGroupAdd, "toolStripMenuItemGroupAdd");
      this.toolStripMenuItemGroupAdd.Click += new System.EventHandler(this.toolStripMenuItemGroupAdd_Click);
      // 
      // toolStripMenuItemGroupCopy
      // 
      this.toolStripMenuItemGroupCopy.Image = global::Toolbars.Properties.Resources.menu_copy_group;
      this.toolStripMenuItemGroupCopy.Name = "toolStripMenuItemGroupCopy";
      resources.ApplyResources(this.toolStripMenuItemGroupCopy, "toolStripMenuItemGroupCopy");
      this.toolStripMenuItemGroupCopy.Click += new System.EventHandler(this.toolStripMenuItemGroupCopy_Click);
      // 
      // toolStripMenuItemGroupDelete
      // 
      this.toolStripMenuItemGroupDelete.Image = global::Toolbars.Properties.Resources.delete;
      this.toolStripMenuItemGroupDelete.Name = "toolStripMenuItemGroupDelete";
      resources.ApplyResources(this.toolStripMenuItemGroupDelete, "toolStripMenuItemGroupDelete");
      this.toolStripMenuItemGroupDelete.Click += new System.EventHandler(this.toolStripMenuItemGroupDelete_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      // 
      // toolStripMenuItemGroupRename
      // 
      this.toolStripMenuItemGroupRename.Image = global::Toolbars.Properties.Resources.properties;
      this.toolStripMenuItemGroupRename.Name = "toolStripMenuItemGroupRename";
      resources.ApplyResources(this.toolStripMenuItemGroupRename, "toolStripMenuItemGroupRename");
      this.toolStripMenuItemGroupRename.Click += new System.EventHandler(this.toolStripMenuItemGroupRename_Click);
      // 
      // contextMenuStripGroupToolBar
      // 
      this.contextMenuStripGroupToolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.toolStripMenuItemGroupTBDelete});
      this.contextMenuStripGroupToolBar.Name = "contextMenuStripGroup";
      resources.ApplyResources(this.contextMenuStripGroupToolBar, "contextMenuStripGroupToolBar");
      this.contextMenuStripGroupToolBar.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripGroupToolBar_Opening);
      // 
      // toolStripMenuItemGroupTBDelete
      // 
      this.toolStripMenuItemGroupTBDelete.Image = global::Toolbars.Properties.Resources.delete;
      this.toolStripMenuItemGroupTBDelete.Name = "toolStripMenuItemGroupTBDelete";
      resources.ApplyResources(this.toolStripMenuItemGroupTBDelete, "toolStripMenuItemGroupTBDelete");
      this.toolStripMenuItemGroupTBDelete.Click += new System.EventHandler(this.toolStripMenuItemGroupTBDelete_Click);
      // 
      // contextMenuStripDragDrop
      // 
      this.contextMenuStripDragDrop.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.toolStripMenuItemDragDropCopyToolbar,
        this.toolStripMenuItemDragDropMoveToolbar});
      this.contextMenuStripDragDrop.Name = "contextMenuStripDragDrop";
      resources.ApplyResources(this.contextMenuStripDragDrop, "contextMenuStripDragDrop");
      // 
      // toolStripMenuItemDragDropCopyToolbar
      // 
      this.toolStripMenuItemDragDropCopyToolbar.Image = global::Toolbars.Properties.Resources.menu_copy_group;
      this.toolStripMenuItemDragDropCopyToolbar.Name = "toolStripMenuItemDragDropCopyToolbar";
      resources.ApplyResources(this.toolStripMenuItemDragDropCopyToolbar, "toolStripMenuItemDragDropCopyToolbar");
      this.toolStripMenuItemDragDropCopyToolbar.Click += new System.EventHandler(this.toolStripMenuItemDragDropCopyOrMoveToolbar_Click);
      // 
      // toolStripMenuItemDragDropMoveToolbar
      // 
      this.toolStripMenuItemDragDropMoveToolbar.Name = "toolStripMenuItemDragDropMoveToolbar";
      resources.ApplyResources(this.toolStripMenuItemDragDropMoveToolbar, "toolStripMenuItemDragDropMoveToolbar");
      this.toolStripMenuItemDragDropMoveToolbar.Click += new System.EventHandler(this.toolStripMenuItemDragDropCopyOrMoveToolbar_Click);
      // 
      // toolTip1
      // 
      this.toolTip1.IsBalloon = true;
      // 
      // RuiFileEditFormToolBarGroupsTab
      // 
      this.Controls.Add(this.splitContainer1);
      this.DoubleBuffered = true;
      this.Name = "RuiFileEditFormToolBarGroupsTab";
      resources.ApplyResources(this, "$this");
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel1.PerformLayout();
      this.splitContainer1.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
      this.splitContainer1.ResumeLayout(false);
      this.toolStripGroups.ResumeLayout(false);
      this.toolStripGroups.PerformLayout();
      this.splitContainer2.Panel1.ResumeLayout(false);
      this.splitContainer2.Panel1.PerformLayout();
      this.splitContainer2.Panel2.ResumeLayout(false);
      this.splitContainer2.Panel2.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
      this.splitContainer2.ResumeLayout(false);
      this.toolStripToolBar.ResumeLayout(false);
      this.toolStripToolBar.PerformLayout();
      this.contextMenuStripToolBar.ResumeLayout(false);
      this.toolStripToolBars.ResumeLayout(false);
      this.toolStripToolBars.PerformLayout();
      this.contextMenuStripGroup.ResumeLayout(false);
      this.contextMenuStripGroupToolBar.ResumeLayout(false);
      this.contextMenuStripDragDrop.ResumeLayout(false);
      this.ResumeLayout(false);
    }
    #endregion
  }
}
