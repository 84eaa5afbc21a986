/*
 * Shows a toolbar list inside a pop-up drop-down. With no group, it lists every loaded file's
 * toolbars and groups, and a click toggles visibility. With a group, a click adds a toolbar to
 * that group or removes it. The constructor sets the click mode, sizes the control to 25 rows and
 * wraps it in a PopupUserControl. The list is filled lazily, on the first Opened event only.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Rhino.UI;
using MIROZO.WinForms;

namespace Toolbars
{
  /// <summary>
  /// PopUp window contained inside a Windows.Forms.ToolStripDropDown.
  /// </summary>
  internal class ToolBarPopUpListUserControl : UserControl
  {
    private readonly ToolBarGroup Group;
    private IContainer components;
    private ImageList imageListSmall;
    protected ToolBarsAndGroupsListView listViewToolBars;

    /// <summary>
    /// PopUp toolbar list.
    /// </summary>
    public ToolBarPopUpListUserControl(ToolBarGroup group)
    {
      Group = group;
      InitializeComponent();

      // No group means visibility toggling across all files; a group means adding and removing
      // toolbars for that group.
      listViewToolBars.MouseClickAction = group == null ? ToolBarsAndGroupsListView.MouseClickActionType.ToggleVisibleState : ToolBarsAndGroupsListView.MouseClickActionType.AddOrRemove;
      listViewToolBars.MouseOverSelect = true;
      listViewToolBars.Font = SystemFonts.MenuFont;
      // Sizes the list to 25 rows after the menu font is set, because row height follows the font;
      // the control's own height is then taken from the list.
      listViewToolBars.SetHeightToNumberOfItems(25);
      listViewToolBars.Location = ClientRectangle.Location;
      Height = listViewToolBars.Location.Y + listViewToolBars.Height;
      listViewToolBars.Width = ClientRectangle.Width - listViewToolBars.Location.X;

      ToolStripDropDown = new PopupUserControl(this, true);
      ToolStripDropDown.Opened += ToolStripDropDown_Opened;

      // Defers filling the list until the drop-down first opens.
      CallLoadToolBars = true;
    }

    private bool CallLoadToolBars
    {
      get;
      set;
    }

    public PopupUserControl ToolStripDropDown
    {
      get;
      private set;
    }

    private void ToolStripDropDown_Opened(object sender, EventArgs e)
    {
      var menuItem = ToolStripDropDown.OwnerItem;

      if (menuItem != null && menuItem.Visible)
      {
        menuItem.Select();
      }

      Focus();
      ActiveControl = listViewToolBars;
      // Loads on the first open only; later opens reuse the rows already built.
      if (CallLoadToolBars)
      {
        if (Group == null)
          listViewToolBars.LoadShowFiles(RuiEnvironment.FileCollection.GetSortedList());
        else
          listViewToolBars.LoadAddOrRemoveToGroup(Group);

        CallLoadToolBars = false;
      }
    }

    /// <summary>
    /// Reselects the owning menu item whenever the mouse enters or moves over the list, so the item
    /// stays selected while the pointer is in the pop-up.
    /// </summary>
    private void listViewToolBars_MouseEvent(object sender, EventArgs e)
    {
      var menuItem = ToolStripDropDown.OwnerItem;

      if (menuItem != null && menuItem.Visible)
      {
        if (!menuItem.Selected)
        {
          menuItem.Select();
        }
      }
    }

    /// <summary>
    /// If the drop-down belongs to an item of a ContextMenuStrip, closing that strip closes the
    /// whole menu; otherwise only this drop-down is closed.
    /// </summary>
    protected void CloseMenus()
    {
      var menuItem = ToolStripDropDown.OwnerItem;

      var contextMenuStrip = menuItem == null ? null : menuItem.Owner as ContextMenuStrip;
      if (null == contextMenuStrip)
      {
        ToolStripDropDown.Close();
        return;
      }

      contextMenuStrip.Close();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      components = new Container();
      var resources = new ComponentResourceManager(typeof(ToolBarPopUpListUserControl));
      imageListSmall = new ImageList(components);
      listViewToolBars = new ToolBarsAndGroupsListView();

      SuspendLayout();

      imageListSmall.ColorDepth = ColorDepth.Depth32Bit;
      imageListSmall.ImageSize = new Size(16, 16);
      imageListSmall.TransparentColor = Color.Transparent;

      listViewToolBars.BackgroundImage = (Image)resources.GetObject("listViewToolBars.BackgroundImage");
      listViewToolBars.BorderStyle = BorderStyle.None;
      listViewToolBars.Font = new Font("Segoe UI", 9F);
      listViewToolBars.FullRowSelect = true;
      listViewToolBars.HeaderStyle = ColumnHeaderStyle.None;
      listViewToolBars.HideSelection = false;
      listViewToolBars.Location = new Point(0, 0);
      listViewToolBars.MouseClickAction = ToolBarsAndGroupsListView.MouseClickActionType.Nothing;
      listViewToolBars.MouseOverSelect = false;
      listViewToolBars.MultiSelect = false;
      listViewToolBars.Name = "listViewToolBars";
      listViewToolBars.OwnerDraw = true;
      listViewToolBars.Size = new Size(230, 418);
      listViewToolBars.TabIndex = 0;
      listViewToolBars.TabStop = false;
      listViewToolBars.UseCompatibleStateImageBehavior = false;
      listViewToolBars.View = View.Details;
      listViewToolBars.MouseEnter += listViewToolBars_MouseEvent;
      listViewToolBars.MouseMove += listViewToolBars_MouseEvent;

      AutoScaleDimensions = new SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      BackColor = Color.Transparent;
      Controls.Add(listViewToolBars);
      Name = "ToolBarPopUpListUserControl";
      Size = new Size(230, 418);

      ResumeLayout(false);
    }
  }
}
