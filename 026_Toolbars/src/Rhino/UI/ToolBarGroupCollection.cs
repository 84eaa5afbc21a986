/*
 * Holds the toolbar groups of one RUI file, reads them from their XML node, and builds, edits and
 * tears off groups. NewToolBarAndGroup gets toolbars from a selection dialog or by creating one
 * new toolbar, then passes them to NewToolBarGroup. NewToolBarGroup builds a floating group with
 * one item per toolbar, adds it to the file's group collection and can create its dock bar.
 * ModifyItem copies new settings onto an existing group but keeps its ID, raises ItemModified with
 * before and after states, and relays out the dock bar when the caption or single-tab setting
 * changed. TearOffToolBar reuses a group that holds only the given toolbar, or creates one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Rhino.Collections;
using Rhino.UI.Generic;
using Rhino.UI.XML;
using Toolbars;
using ToolBar = Toolbars.ToolBar;

namespace Rhino.UI
{
  internal class ToolBarGroupCollection : Collection<ToolBarGroup>
  {
    #region custom serialization

    public static string RuiFileNodeName => "tool_bar_groups";

    /// <summary>
    /// Returns null unless the node name is exactly "tool_bar_groups" (ordinal, so case matters),
    /// which lets callers offer this any child node. On a match the new collection is bound to
    /// parentFile before Parse fills it.
    /// </summary>
    public static ToolBarGroupCollection CreateFromXmlNode(RuiFile parentFile, XmlNode node) {

      if (string.Compare(node.Name, RuiFileNodeName, StringComparison.Ordinal) != 0) {
        return null;
      }
      ToolBarGroupCollection xc = new ToolBarGroupCollection(parentFile);
      xc.Parse(node);
      return xc;
    }

    #endregion

    public ToolBarGroupCollection(RuiFile file) : base(file) {}
    public override string RuiTag => RuiFileNodeName;
    public override string RuiItemTag => "tool_bar_group";
    public override string DefaultNewNamePrefix => Localization.LocalizeString("Toolbar group", 212);

    /// <summary>
    /// Returns false and changes nothing when no group has guidItemToModify. Otherwise the existing
    /// group object is updated in place, so references already held to it stay valid.
    /// </summary>
    public override bool ModifyItem(Guid guidItemToModify
      , ToolBarGroup itemToModify
      ) {
      ToolBarGroup old_item = ItemFrom(guidItemToModify);
      bool rc = old_item != null;
      if (null != old_item) {
        Guid g = old_item.ID;
        // The clone is taken before CopyFrom so that the ItemModified handlers and the comparisons
        // below still see the old values.
        ToolBarGroup copy_of_old_item = old_item.Clone();
        old_item.CopyFrom(itemToModify);
        // CopyFrom also carries over the ID of itemToModify; restoring it keeps the group findable
        // under its original guid.
        old_item.m_Guid = g; // make sure we have the correct ID number
        old_item.m_ImportedFromFile = Guid.Empty;
        old_item.m_ImportedFromItem = Guid.Empty;

        if (null != ItemModified) {
          ItemModified(this, copy_of_old_item, old_item);
        }

        bool refresh = false;

        // The comparison is culture-invariant and case-sensitive, so renaming "Main" to "main"
        // also updates the dock bar caption.
        if (String.Compare(old_item.TextString, copy_of_old_item.TextString,
              StringComparison.InvariantCulture) != 0) {
          if (null != old_item.DockBar) {
            old_item.DockBar.Text = old_item.TextString;
            refresh = true;
          }
        }

        // A relayout is only asked for when the dock bar exists, is visible and has a group
        // control.
        if (copy_of_old_item.HideSingleTab != old_item.HideSingleTab) {
          if (null != old_item.DockBar && old_item.DockBar.IsVisible) {
            if (null != old_item.DockBar.GroupControl) {
              old_item.DockBar.GroupControl.RecalcLayout(true, false);
              refresh = true;
            }
          }
        }

        // refresh is set only inside branches that already found DockBar non-null.
        if (refresh) {
          old_item.DockBar.RecalcLayout();
        }
      }
      return rc;
    }

    /// <summary>
    /// Creates a new group based on user input regarding toolbar choices
    /// and initial group properties.
    /// </summary>
    public int NewToolBarAndGroup(
      IWin32Window owner,
      bool bCreateDockBar,
      bool bVisible,
      bool bDisplaySelectToolBars,
      bool bDisplayGroupProperties
      ) {
      // rc stays -1 unless NewToolBarGroup returns the index of the added group.
      int rc = -1;
      ToolBar toolbar = null;
      try {
        RuiFile file = this.File;
        if (null != file) {
          List<ToolBar> toolbars = null;
          string newGroupName = string.Empty;
          // The dialog fills both the toolbar list and the group name; a cancelled or empty pick
          // leaves the list null or empty, and no group is made.
          if (bDisplaySelectToolBars) {
            SelectToolBars.ShowSelectToolBarsDialog(
              file, out toolbars, out newGroupName, owner);
          }
          else {
            // CreateNewToolBar returns an ID, which ItemFrom turns back into the toolbar object.
            toolbar = file.ToolBars.ItemFrom(file.ToolBars.CreateNewToolBar());
            if (null != toolbar) {
              toolbars = new List<ToolBar>(1);
              toolbars.Add(toolbar);
            }
          }

          if (toolbars != null && toolbars.Count > 0) {
            rc = NewToolBarGroup(
              bCreateDockBar,
              bVisible,
              toolbars,
              newGroupName,
              bDisplayGroupProperties
              );
          }
        }
      }
      catch (Exception exception) {
        // The exception is reported and not rethrown, so the caller only sees rc.
        Runtime.HostUtils.ExceptionReport(exception);
      }

      // Remove the newly created toolbar when creating its group failed.
      if (rc < 0 && null != toolbar && null != toolbar.File) {
        // Only the branch without the dialog sets toolbar, so toolbars picked in the dialog are
        // never deleted here.
        toolbar.File.ToolBars.DeleteItem(toolbar.ID);
      }

      return rc;
    }

    /// <summary>
    /// Returns the index of the new group in the file's group collection, or -1 when the list has
    /// no toolbar, the properties dialog is cancelled, or an exception is reported.
    /// </summary>
    public int NewToolBarGroup(
      bool bCreateDockBar,
      bool bVisible,
      List<ToolBar> toolbars,
      string newGroupName,
      bool bDisplayGroupProperties
      ) {
      if (null == toolbars || toolbars.Count < 1) {
        return -1;
      }

      int rc = -1;

      ToolBar toolbar = null;
      // The empty loop finds the first non-null toolbar: the update step assigns toolbars[i] and
      // then advances i. For [null, A] it assigns null, then A, and stops with toolbar = A. When
      // every entry is null, toolbar stays null.
      for (
        int i = 0;
        (null == toolbar) && i < toolbars.Count;
        toolbar = (i < toolbars.Count) ? toolbars[i] : null, i++
        ) { }

      if (null == toolbar) {
        return -1;
      }

      ToolBarGroupItem activeGroupItem = null;

      try {
        RuiFile file = this.File;
        if (null != file) {
          ToolBarGroup group = new ToolBarGroup();
          group.CreateID();
          string newName = newGroupName;
          // A single toolbar with no name given lends its text to the group. Otherwise the name
          // comes from NewItemName, starting from the given name, which may be empty.
          if (toolbars.Count == 1 && String.IsNullOrWhiteSpace(newName)) {
            group.Text.CopyFrom(toolbars[0].Text);
          }
          else {
            group.TextString = file.ToolBarGroups.NewItemName(newName);
          }
          if (bDisplayGroupProperties) {
            // Cancelling disposes the group before it has been added anywhere and returns -1.
            if (System.Windows.Forms.DialogResult.OK !=
                ToolBarGroupPropertiesForm.Edit(null, group)) {
              group.Dispose();
              return -1;
            }
          }

          // New groups always start floating at the current cursor position, with Placement
          // mirroring the same state.
          group.Visible = bVisible;
          group.IsFloating = true;
          group.m_point_floating = Cursor.Position;
          if (null != group.Placement) {
            group.Placement.Floating = true;
            group.Placement.Visible = bVisible;
            group.Placement.MruFloatPos = group.m_point_floating;
          }

          for (int i = 0; i < toolbars.Count; i++) {
            toolbar = toolbars[i];
            if (null != toolbar) {
              // Each item gets its own new ID and refers to its toolbar only by ID, with the
              // toolbar's text as a caption. Null entries are skipped.
              ToolBarGroupItem item = new ToolBarGroupItem();
              item.CreateID();
              item.ToolBarID = toolbar.ID;
              item.TextString = toolbar.TextString;
              group.AddItem(item);
              item.Dispose();
            }
          }

          // The first item becomes the active one.
          if (group.Count > 0) {
            activeGroupItem = group.ItemFrom(0);
          }
          if (null != activeGroupItem) {
            // This will cause the group to display its first item.
            group.ActiveGroupItem = activeGroupItem.ID;
          }

          rc = file.ToolBarGroups.AddItem(group);
          // A dock bar is created only when the group was added and the caller asked for one.
          if (rc >= 0 & bCreateDockBar) {
            ToolBarGroup new_group = file.ToolBarGroups.ItemFrom(rc);
            if (null != new_group) {
              new_group.CreateDockBar();
              if (bVisible) {
                // hide then show the toolbar so the dockbar's docking state
                // matches the dockbar bitmap.
                new_group.DockBar.Hide();
                new_group.DockBar.Show();
              }
            }
          }

          // activeGroupItem is disposed once its ID has been assigned to the group.
          if (null != activeGroupItem) {
            activeGroupItem.Dispose();
          }
        }
      }
      catch (Exception exception) {
        Runtime.HostUtils.ExceptionReport(exception);
      }


      return rc;
    }

    /// <summary>
    /// Search for a compatible toolbar group containing only an item for the
    /// specified toolbar.
    ///
    /// Typically used when attempting to determine if a toolbar requires a
    /// new group to be created or if the existing toolbar can be matched with
    /// a toolbar group already created by the user.
    /// </summary>
    public ToolBarGroup TearOffToolBarExists(Guid toolbarId) {
      if (Guid.Empty != toolbarId) {
        for (int i = 0; i < this.Count; i++) {
          ToolBarGroup tbg = this.Item(i);
          // Only groups with exactly one item match. The first match in collection order is
          // returned, and an empty ID never matches.
          if (null != tbg && 1 == tbg.Count && tbg.ItemFrom(0).ToolBarID == toolbarId) {
            return tbg;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Given a toolbar id, first searches the group collection to see if we've
    /// already torn that toolbar off from its group, and if so, returns a
    /// pointer to that toolbar group. If a group isn't found, a new toolbar
    /// group is created containing only the specified toolbar.
    /// </summary>
    public ToolBarGroup TearOffToolBar(Guid toolbarId) {
      // Returns the matching or new group, or null for an empty ID, an unknown toolbar or a
      // reported exception.
      ToolBarGroup rc = null;
      try {
        if (Guid.Empty != toolbarId) {
          rc = TearOffToolBarExists(toolbarId);
          if (null == rc) {
            ToolBar toolbar = this.File.ToolBars.ItemFrom(toolbarId);
            if (null != toolbar) {
              List<ToolBar> toolbars = new List<ToolBar>(1);
              toolbars.Add(toolbar);
              // The new group gets a dock bar but stays hidden, and its empty name makes it copy
              // the toolbar's text.
              rc = this.ItemFrom(this.NewToolBarGroup(true, false, toolbars, string.Empty, false));
              if (null != rc) {
                rc.SizeToContent();
              }
            }
          }
        }
      }
      catch (Exception exception) {
        Runtime.HostUtils.ExceptionReport(exception);
      }
      return rc;
    }

    #region testing and debugging

    /// <summary>
    /// Writes each group's text, and the text of each of its items, to the command line. A null
    /// Text object is printed as "null".
    /// </summary>
    public void Dump() {
      foreach (ToolBarGroup g in this) {
        RhinoApp.WriteLine("Toolbar group <id:{0}> Text<{1}>"
          , g.TextString
          , null == g.Text ? "null" : g.Text.Text
          );
        foreach (ToolBarGroupItem i in g) {
          RhinoApp.WriteLine("\tToolbar group item <id:{0}> Text<{1}>\n"
            , i.TextString
            , null == i.Text ? "null" : i.Text.Text
            );
        }
      }
    }

    #endregion

    /// <summary>
    /// Removes the group at this position directly from m_items.
    /// </summary>
    public void RemoveAt(int index) {
      m_items.RemoveAt(index);
    }

  }
}
