/*
 * Supplies the block-definition tab of the object manager, deciding which block definition nodes
 * appear at the top level and which definition node appears under a block instance, using a set of
 * boolean filter flags. Flags are toggled through small command objects that a borderless popup
 * turns into checkboxes; each toggle flips a flag and asks the view model to query its data again.
 * A per-document cache from definition id to node is filled while children are provided, between
 * BeginViewModelChanged and EndViewModelChanged, and FindDefinitonNode reads it first. The toolbar
 * offers a create menu that runs block commands and then starts renaming a newly added definition,
 * while the status bar shows definition and selection counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.ObjectManager;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Resources;

namespace RDK.Panels.ObjectManager
{
  using ObjectManagerViewModel = Rhino.UI.ObjectManager.ObjectManagerViewModel;
  /// <summary>
  /// The fixed Guid gives this panel type a stable identity that does not change between builds.
  /// </summary>
  [Guid("6B6FFD64-C279-4B45-9959-E7E5A8EEF806")]
  public class ObjectManagerBlocksPanel : ObjectManagerPanel, IHelp
  {
    /// <summary>
    /// These filter flags are plain fields that default to shown; ProvideChildren reads them on
    /// every query, so a change takes effect only after the view model calls QueryData again.
    /// </summary>
    public bool ShowUnusedBlockDefinitions { get; set; } = true;
    public bool ShowBlockInstanceDetails { get; set; } = true;
    public bool ShowEmbeddedBlockDefinitions { get; set; } = true;
    public bool ShowEmbeddedAndLinkedBlockDefinitions { get; set; } = true;
    public bool ShowLinkedBlockDefinitions { get; set; } = true;
    public bool ShowClippingDrawingBlockDefinitions { get; set; } = true;
    public bool ShowNestedBlockDefinitions { get; set; } = true;

    /// <summary>
    /// The document serial goes to the base panel; the two toolbar buttons are field instances, so
    /// the handlers here are attached once per panel.
    /// </summary>
    public ObjectManagerBlocksPanel(uint doc_serial)
     : base(doc_serial)
    {
      m_addButton.Click += OnAddButtonClicked;
      m_addButton.UseOverlayIcon = true;
      // The filter popup opens on MouseDown rather than Click, so it appears as soon as the button
      // is pressed.
      m_filterButtton.MouseDown += OnFilterButtonClicked;
    }

    /// <summary>
    /// Opens the cache window for a document: ProvideChildren writes through the outer indexer, so
    /// the per-document dictionary must exist before children are provided, or that write throws
    /// KeyNotFoundException. An existing dictionary is kept, so nested Begin calls share one cache.
    /// </summary>
    internal override void BeginViewModelChanged(uint idDoc)
    {
      if (!m_cachedObjectMangerNodes.ContainsKey(idDoc))
      {
        m_cachedObjectMangerNodes[idDoc] = new Dictionary<Guid, ObjectManagerNode>();
      }

      // The tooltip is cleared while the view model changes, so status refreshes in the meantime
      // show no breakdown.
      m_statusTooltip = "";
    }

    /// <summary>
    /// Closes the cache window by dropping the whole per-document dictionary, so lookups after this
    /// point walk the node tree again. The tooltip and status text are then recomputed from the
    /// rebuilt tree.
    /// </summary>
    internal override void EndViewModelChanged(uint idDoc)
    {
      if (m_cachedObjectMangerNodes.ContainsKey(idDoc))
      {
        m_cachedObjectMangerNodes.Remove(idDoc);
      }

      m_statusTooltip = Tooltip;
      SetStatusText(this.StatusText, m_statusTooltip);
    }

    public override bool SupportsStatusBar
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Selection changes alter only the selected count, so the stored tooltip is reused instead of
    /// recounting definitions by update type.
    /// </summary>
    internal override void OnRowSelectionChanged()
    {
      base.OnRowSelectionChanged();
      SetStatusText(this.StatusText, m_statusTooltip);
    }

    /// <summary>
    /// Counts the definition nodes by update type. Linked and LinkedAndEmbedded have their own
    /// counters and every other update type counts as embedded; children with no block definition
    /// fall into no counter. Example: two Static definitions and one Linked gives "2 embedded", "0
    /// embedded and linked" and "1 linked" on three lines.
    /// </summary>
    private string Tooltip
    {
      get
      {
        var node = BlockDefinitionsNode;
        if (node == null)
        {
          return "";
        }

        ObjectManagerNode[] defNodes = node.Children;
        int BlockDefinitionCount = defNodes.Count();
        int updateCountLinked = 0;
        int updateCountEmbeddedAndLinked = 0;
        int updateCountEmbedded = 0;
        foreach (ObjectManagerNode defNode in defNodes)
        {
          InstanceDefinition blockDefinition = defNode.GetBlockDefinition();
          if (blockDefinition != null)
          {
            if (InstanceDefinitionUpdateType.Linked == blockDefinition.UpdateType)
            {
              updateCountLinked++;
            }
            else if (InstanceDefinitionUpdateType.LinkedAndEmbedded == blockDefinition.UpdateType)
            {
              updateCountEmbeddedAndLinked++;
            }
            else
            {
              updateCountEmbedded++;
            }
          }
        }

        string result = string.Format("{0} embedded\r\n{1} embedded and linked\r\n{2} linked", updateCountEmbedded, updateCountEmbeddedAndLinked, updateCountLinked);
        return result;
      }
    }


    /// <summary>
    /// Builds the status line from the number of children under the block definitions node and the
    /// number of selected tree rows whose node has a block definition. Example: five definition
    /// nodes with two such rows selected gives "5 block definitions in document | 2 selected". Rows
    /// of other kinds, such as instances, are not counted as selected.
    /// </summary>
    string StatusText
    {
      get
      {
        var node = BlockDefinitionsNode;
        if (node == null)
        {
          return "";
        }

        int BlockDefinitionCount = node.Children.Count();
        int SelectedCount = 0;
        foreach (object obj in m_tree_grid_view?.SelectedItems)
        {
          ObjectManagerTreeGridItem TreeItem = obj as ObjectManagerTreeGridItem;
          if (TreeItem != null)
          {
            InstanceDefinition blockDefinition = TreeItem.Node.GetBlockDefinition();
            if (blockDefinition != null)
            {
              SelectedCount++;
            }
          }
        }

        string result = string.Format(Localization.LocalizeString("{0} block definitions in document | {1} selected", 2072), BlockDefinitionCount, SelectedCount);
        return result;
      }
    }


    /// <summary>
    /// Holds the fully qualified id of the most recently added definition; the rename timer reads
    /// it when it fires, not when it starts.
    /// </summary>
    string m_renameFullyQualifiedPath = "";
    UITimer m_renameTimer;

    string m_statusTooltip = "";

    /// <summary>
    /// Builds a two-item menu each time the add button is clicked. Both items capture the document
    /// found here, so their scripts run against the document that was shown when the menu opened.
    /// </summary>
    void OnAddButtonClicked(object sender, EventArgs args)
    {
      if (ViewModel == null)
      {
        return;
      }
      RhinoDoc doc = RhinoDoc.FromRuntimeSerialNumber(ViewModel.DocumentId);
      if (doc == null)
      {
        return;
      }

      ContextMenu menu = new ContextMenu();

      var fromSelectedItem = new Eto.Forms.ButtonMenuItem
      {
        Text = Localization.LocalizeString("From selected objects", 1502),
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(ResourceIds.BlockSvg, new Size(16, 16))
      };
      ((Eto.Forms.MenuItem)fromSelectedItem).Click += (object s, EventArgs e) =>
      {
        // The table event is subscribed only while RunScript runs, so only definitions added
        // during this scripted command set up a rename; additions from other sources leave the
        // tree alone.
        RhinoDoc.InstanceDefinitionTableEvent += RhinoDoc_InstanceDefinitionTableEvent;
        RhinoApp.RunScript(doc.RuntimeSerialNumber, "-_Block _Pause _Pause _Enter _Enter _Enter _Enter", true);
        RhinoDoc.InstanceDefinitionTableEvent -= RhinoDoc_InstanceDefinitionTableEvent;
      };
      menu.Items.Add(fromSelectedItem);

      var fromFileItem = new Eto.Forms.ButtonMenuItem
      {
        Text = Localization.LocalizeString("From file...", 1970),
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(ResourceIds.Svg_BlockManagerTaskInsertSvg, new Size(16, 16))
      };
      ((Eto.Forms.MenuItem)fromFileItem).Click += (object s, EventArgs e) =>
      {
        RhinoApp.RunScript(doc.RuntimeSerialNumber, "-_InsertFile", true);
      };
      menu.Items.Add(fromFileItem);

      menu.Show(this);
    }

    /// <summary>
    /// Handles a definition being added by remembering its node and restarting a half-second timer,
    /// which gives the tree time to show the new row. Because the timer is stopped and started
    /// again, several additions in quick succession end up renaming only the last one recorded.
    /// </summary>
    void RhinoDoc_InstanceDefinitionTableEvent(object sender, Rhino.DocObjects.Tables.InstanceDefinitionTableEventArgs e)
    {
      if (e.EventType == InstanceDefinitionTableEventType.Added)
      {
        InstanceDefinition idef = e.NewState;
        if (idef != null)
        {
          // FindDefinitonNode may fail to find the new definition if the tree has not yet been
          // rebuilt to include it; in that case no rename is set up.
          ObjectManagerNode node = FindDefinitonNode(e.Document.RuntimeSerialNumber, idef.Id);
          if (node != null)
          {
            m_renameFullyQualifiedPath = node.FullyQualifiedId;
            if (m_renameTimer == null)
            {
              // The timer and its handler are created once and reused; the handler reads the
              // current field values each time it fires.
              m_renameTimer = new UITimer();
              m_renameTimer.Interval = 0.5;
              m_renameTimer.Elapsed += (object s, EventArgs ea) =>
              {
                // Stopping first makes the timer fire once per restart rather than repeatedly.
                m_renameTimer.Stop();
                TreeGridItemCollection data_store = m_tree_grid_view.DataStore as TreeGridItemCollection;
                if (data_store != null)
                {
                  // Only the top-level items of the data store are searched, which matches where
                  // ProvideChildren places definition nodes.
                  foreach (var item in data_store)
                  {
                    ObjectManagerTreeGridItem treeItem = item as ObjectManagerTreeGridItem;
                    if (treeItem != null)
                    {
                      var result = string.Compare(treeItem.Node.FullyQualifiedId, m_renameFullyQualifiedPath);
                      if (result == 0)
                      {
                        int rowIndex = RowIndex(treeItem.Node);
                        if (rowIndex >= 0)
                        {
                          // Starts in-place editing of the first column in the matching row, then
                          // stops searching.
                          m_tree_grid_view.BeginEdit(rowIndex, 0);
                          break;
                        }
                      }
                    }
                  }
                }
              };
            }
            m_renameTimer.Stop();
            m_renameTimer.Start();
          }
        }
      }
    }


    /// <summary>
    /// Opens the filter popup with its top-left corner at the bottom-left of the button in screen
    /// coordinates; nothing opens when the sender is not an ImageButton or there is no view model.
    /// </summary>
    void OnFilterButtonClicked(object sender, EventArgs e)
    {
      Rhino.UI.Controls.ImageButton button = sender as Rhino.UI.Controls.ImageButton;
      if (button == null)
      {
        return;
      }
      if (ViewModel == null)
      {
        return;
      }

      PointF buttonPoint = button.PointToScreen(new PointF { X = 0, Y = button.Height });
      FiltersPopUpForm popup = new FiltersPopUpForm(this) { Location = new Point(buttonPoint) };
      popup.Show();
    }


    /// <summary>
    /// These two flags default to false, unlike the other filters, so hidden and reference
    /// definitions start out filtered away.
    /// </summary>
    public bool ShowHiddenBlockDefinitions { get; set; }
    public bool ShowReferenceBlockDefinitions { get; set; }


    /// <summary>
    /// A definition counts as a clipping drawing when its "SectionTools" user string is present and
    /// not empty; null definitions never count.
    /// </summary>
    private static bool IsClippingDrawingBlockDefinition(InstanceDefinition blockDefinition)
    {
      return blockDefinition != null && !string.IsNullOrEmpty(blockDefinition.GetUserString("SectionTools"));
    }

    /// <summary>
    /// Stored as a parameter on the block definitions node rather than in a field. The getter
    /// returns true when there is no node or the stored value is not a Variant, and the setter does
    /// nothing without a node.
    /// </summary>
    public bool ShowBlockDefinitionObjects
    {
      get
      {
        ObjectManagerNode node = BlockDefinitionsNode;
        if (node == null) return true;
        object value = node.GetParameter("blocks-show-all-objects");
        return value is Rhino.Render.Variant variant ? variant.ToBoolean(null) : true;
      }
      set
      {
        ObjectManagerNode node = BlockDefinitionsNode;
        if (node == null) return;
        node.SetParameter("blocks-show-all-objects", value);
      }
    }


    /// <summary>
    /// The label and enabled state are read once in the constructor from the node's hidden count,
    /// so a command reflects the counts at the moment the popup builds its menu.
    /// </summary>
    class ShowHiddenBlockDefinitionsCommand : ObjectManagerNodeCommand
    {
      static readonly Guid m_commandId = new Guid("4A708C4C-C6A7-42A4-8CE6-0D060DA4EE0A");

      bool m_showHiddenBlockDefinitions;
      ObjectManagerBlocksPanel m_panel;
      string m_commandName = "";

      public ShowHiddenBlockDefinitionsCommand(ObjectManagerBlocksPanel panel)
      {
        m_panel = panel;
        int hiddenBlocksCount = 0;
        int referenceBlocksCount = 0;
        string hiddenBlocksLabel = "";
        string referenceBlocksLabel = "";
        // Only the hidden values are used here; the reference values are computed by the same call
        // and discarded.
        panel.UiStateForBlockDefinitions(ref hiddenBlocksCount, ref referenceBlocksCount, ref hiddenBlocksLabel, ref referenceBlocksLabel);
        m_commandName = hiddenBlocksLabel;
        m_showHiddenBlockDefinitions = hiddenBlocksCount > 0;
      }
      public override Guid Id { get { return m_commandId; } }
      public override string EnglishName { get { return m_commandName; } }
      public override string LocalizedName { get { return m_commandName; } }
      public override bool State
      {
        get
        {
          // When no hidden definitions exist, the box shows unchecked even if the panel flag is
          // set.
          if (!m_showHiddenBlockDefinitions)
            return false;
          return m_panel.ShowHiddenBlockDefinitions;
        }
      }
      public override bool IsEnabled { get { return m_showHiddenBlockDefinitions; } }
      public override bool IsSeparator { get { return false; } }
      public override bool IsDefault { get { return false; } }
      public override bool IsCheckbox { get { return true; } }
      public override bool IsRadioButton { get { return false; } }
      public override bool SupportsMultipleSelection { get { return false; } }
      public override int MenuOrder { get { return 0; } }
      public override ObjectManagerNodeCommand[] SubCommands { get { return null; } }
      /// <summary>
      /// Each filter command's Execute flips the panel flag, then asks the view model to query its
      /// data again so ProvideChildren runs with the new value; it returns true even without a view
      /// model.
      /// </summary>
      public override bool Execute()
      {
        bool state = m_panel.ShowHiddenBlockDefinitions;
        m_panel.ShowHiddenBlockDefinitions = !state;
        m_panel.ViewModel?.QueryData(false);
        return true;
      }
      public override System.Drawing.Bitmap Image(System.Drawing.Size sz, ObjectManagerImageUsage usage)
      {
        return null;
      }
    }

    /// <summary>
    /// Works the same way as the hidden command but uses the reference count and label returned in
    /// the second pair of values.
    /// </summary>
    class ShowReferenceBlockDefinitionsCommand : ObjectManagerNodeCommand
    {
      static readonly Guid m_commandId = new Guid("BA25F568-5E28-424B-A67F-A643651A21EB");

      bool m_showReferenceBlockDefinitions;
      ObjectManagerBlocksPanel m_panel;
      string m_commandName = "";

      public ShowReferenceBlockDefinitionsCommand(ObjectManagerBlocksPanel panel)
      {
        m_panel = panel;
        int hiddenBlocksCount = 0;
        int referenceBlocksCount = 0;
        string hiddenBlocksLabel = "";
        string referenceBlocksLabel = "";
        panel.UiStateForBlockDefinitions(ref hiddenBlocksCount, ref referenceBlocksCount, ref hiddenBlocksLabel, ref referenceBlocksLabel);
        m_commandName = referenceBlocksLabel;
        m_showReferenceBlockDefinitions = referenceBlocksCount > 0;
      }
      public override Guid Id { get { return m_commandId; } }
      public override string EnglishName { get { return m_commandName; } }
      public override string LocalizedName { get { return m_commandName; } }
      public override bool State
      {
        get
        {
          if (!m_showReferenceBlockDefinitions)
            return false;
          return m_panel.ShowReferenceBlockDefinitions;
        }
      }
      public override bool IsEnabled { get { return m_showReferenceBlockDefinitions; } }
      public override bool IsSeparator { get { return false; } }
      public override bool IsDefault { get { return false; } }
      public override bool IsCheckbox { get { return true; } }
      public override bool IsRadioButton { get { return false; } }
      public override bool SupportsMultipleSelection { get { return false; } }
      public override int MenuOrder { get { return 0; } }
      public override ObjectManagerNodeCommand[] SubCommands { get { return null; } }
      public override bool Execute()
      {
        bool state = m_panel.ShowReferenceBlockDefinitions;
        m_panel.ShowReferenceBlockDefinitions = !state;
        m_panel.ViewModel?.QueryData(false);
        return true;
      }
      public override System.Drawing.Bitmap Image(System.Drawing.Size sz, ObjectManagerImageUsage usage)
      {
        return null;
      }
    }


    /// <summary>
    /// Controls whether definitions for which InUse(1) is false are still listed.
    /// </summary>
    class ShowUnusedBlockDefinitionsCommand : ObjectManagerNodeCommand
    {
      static readonly Guid m_commandId = new Guid("4791EB8E-AD8F-436D-AE6C-FC3847A5E349");
      ObjectManagerBlocksPanel m_panel;
      public ShowUnusedBlockDefinitionsCommand(ObjectManagerBlocksPanel panel) { m_panel = panel; }
      public override Guid Id { get { return m_commandId; } }
      public override string EnglishName { get { return "Unused block definitions"; } }
      public override string LocalizedName { get { return Localization.LocalizeString("Unused block definitions", 1952); } }
      public override bool State { get { return m_panel.ShowUnusedBlockDefinitions; } }
      public override bool IsEnabled { get { return true; } }
      public override bool IsSeparator { get { return false; } }
      public override bool IsDefault { get { return false; } }
      public override bool IsCheckbox { get { return true; } }
      public override bool IsRadioButton { get { return false; } }
      public override bool SupportsMultipleSelection { get { return false; } }
      public override int MenuOrder { get { return 0; } }
      public override ObjectManagerNodeCommand[] SubCommands { get { return null; } }
      public override bool Execute()
      {
        bool state = m_panel.ShowUnusedBlockDefinitions;
        m_panel.ShowUnusedBlockDefinitions = !state;
        m_panel.ViewModel?.QueryData(false);
        return true;
      }
      public override System.Drawing.Bitmap Image(System.Drawing.Size sz, ObjectManagerImageUsage usage)
      {
        return null;
      }
    }

    /// <summary>
    /// Toggles the node parameter behind ShowBlockDefinitionObjects rather than a panel field.
    /// </summary>
    class ShowBlockDefinitionObjectsCommand : ObjectManagerNodeCommand
    {
      static readonly Guid m_commandId = new Guid("0D744212-8C32-4E93-8D16-9D13DBD06F31");
      ObjectManagerBlocksPanel m_panel;
      public ShowBlockDefinitionObjectsCommand(ObjectManagerBlocksPanel panel) { m_panel = panel; }
      public override Guid Id { get { return m_commandId; } }
      public override string EnglishName { get { return "All objects in block definitions"; } }
      public override string LocalizedName { get { return Localization.LocalizeString("All objects in block definitions", 1953); } }
      public override bool State { get { return m_panel.ShowBlockDefinitionObjects; } }
      public override bool IsEnabled { get { return true; } }
      public override bool IsSeparator { get { return false; } }
      public override bool IsDefault { get { return false; } }
      public override bool IsCheckbox { get { return true; } }
      public override bool IsRadioButton { get { return false; } }
      public override bool SupportsMultipleSelection { get { return false; } }
      public override int MenuOrder { get { return 0; } }
      public override ObjectManagerNodeCommand[] SubCommands { get { return null; } }
      public override bool Execute()
      {
        bool state = m_panel.ShowBlockDefinitionObjects;
        m_panel.ShowBlockDefinitionObjects = !state;
        m_panel.ViewModel?.QueryData(false);
        return true;
      }
      public override System.Drawing.Bitmap Image(System.Drawing.Size sz, ObjectManagerImageUsage usage)
      {
        return null;
      }
    }

    /// <summary>
    /// Controls whether ProvideChildren adds the definition node under an instance node.
    /// </summary>
    class ShowBlockInstanceDetailsCommand : ObjectManagerNodeCommand
    {
      static readonly Guid m_commandId = new Guid("71F618A4-BBC1-4A82-8B70-3E24897010CA");
      ObjectManagerBlocksPanel m_panel;
      public ShowBlockInstanceDetailsCommand(ObjectManagerBlocksPanel panel) { m_panel = panel; }
      public override Guid Id { get { return m_commandId; } }
      public override string EnglishName { get { return "Children of nested blocks"; } }
      public override string LocalizedName { get { return Localization.LocalizeString("Children of nested blocks", 1954); } }
      public override bool State { get { return m_panel.ShowBlockInstanceDetails; } }
      public override bool IsEnabled { get { return true; } }
      public override bool IsSeparator { get { return false; } }
      public override bool IsDefault { get { return false; } }
      public override bool IsCheckbox { get { return true; } }
      public override bool IsRadioButton { get { return false; } }
      public override bool SupportsMultipleSelection { get { return false; } }
      public override int MenuOrder { get { return 0; } }
      public override ObjectManagerNodeCommand[] SubCommands { get { return null; } }
      public override bool Execute()
      {
        bool state = m_panel.ShowBlockInstanceDetails;
        m_panel.ShowBlockInstanceDetails = !state;
        m_panel.ViewModel?.QueryData(false);
        return true;
      }
      public override System.Drawing.Bitmap Image(System.Drawing.Size sz, ObjectManagerImageUsage usage)
      {
        return null;
      }
    }


    /// <summary>
    /// The Id is rebuilt from the same literal on each call, so it keeps a constant value.
    /// </summary>
    class ShowEmbeddedBlockDefinitionsCommand : ObjectManagerNodeCommand
    {
      ObjectManagerBlocksPanel m_panel;
      public ShowEmbeddedBlockDefinitionsCommand(ObjectManagerBlocksPanel panel) { m_panel = panel; }
      public override Guid Id { get { return new Guid("EF6A3015-1194-44C6-A266-2672472935FC"); } }
      public override string EnglishName { get { return "Embedded block definitions"; } }
      public override string LocalizedName { get { return Localization.LocalizeString("Embedded block definitions", 1955); } }
      public override bool State { get { return m_panel.ShowEmbeddedBlockDefinitions; } }
      public override bool IsEnabled { get { return true; } }
      public override bool IsSeparator { get { return false; } }
      public override bool IsDefault { get { return false; } }
      public override bool IsCheckbox { get { return true; } }
      public override bool IsRadioButton { get { return false; } }
      public override bool SupportsMultipleSelection { get { return false; } }
      public override int MenuOrder { get { return 0; } }
      public override ObjectManagerNodeCommand[] SubCommands { get { return null; } }
      public override bool Execute()
      {
        bool state = m_panel.ShowEmbeddedBlockDefinitions;
        m_panel.ShowEmbeddedBlockDefinitions = !state;
        m_panel.ViewModel?.QueryData(false);
        return true;
      }
      public override System.Drawing.Bitmap Image(System.Drawing.Size sz, ObjectManagerImageUsage usage)
      {
        return null;
      }
    }

    /// <summary>
    /// Governs definitions whose update type is LinkedAndEmbedded, unless they are clipping
    /// drawings.
    /// </summary>
    class ShowEmbeddedAndLinkedBlockDefinitionsCommand : ObjectManagerNodeCommand
    {
      ObjectManagerBlocksPanel m_panel;
      public ShowEmbeddedAndLinkedBlockDefinitionsCommand(ObjectManagerBlocksPanel panel) { m_panel = panel; }
      public override Guid Id { get { return new Guid("60287701-9A21-4DD9-B476-9B6DC3DC67E8"); } }
      public override string EnglishName { get { return "Embedded and linked block definitions"; } }
      public override string LocalizedName { get { return Localization.LocalizeString("Embedded and linked block definitions", 1956); } }
      public override bool State { get { return m_panel.ShowEmbeddedAndLinkedBlockDefinitions; } }
      public override bool IsEnabled { get { return true; } }
      public override bool IsSeparator { get { return false; } }
      public override bool IsDefault { get { return false; } }
      public override bool IsCheckbox { get { return true; } }
      public override bool IsRadioButton { get { return false; } }
      public override bool SupportsMultipleSelection { get { return false; } }
      public override ObjectManagerNodeCommand[] SubCommands { get { return null; } }
      public override int MenuOrder { get { return 0; } }
      public override bool Execute()
      {
        m_panel.ShowEmbeddedAndLinkedBlockDefinitions = !m_panel.ShowEmbeddedAndLinkedBlockDefinitions;
        m_panel.ViewModel?.QueryData(false);
        return true;
      }
      public override System.Drawing.Bitmap Image(System.Drawing.Size sz, ObjectManagerImageUsage usage)
      {
        return null;
      }
    }

    /// <summary>
    /// Governs definitions whose update type is Linked, unless they are clipping drawings.
    /// </summary>
    class ShowLinkedBlockDefinitionsCommand : ObjectManagerNodeCommand
    {
      ObjectManagerBlocksPanel m_panel;
      public ShowLinkedBlockDefinitionsCommand(ObjectManagerBlocksPanel panel) { m_panel = panel; }
      public override Guid Id { get { return new Guid("F0B9198C-3C15-479D-9359-18143F209866"); } }
      public override string EnglishName { get { return "Linked block definitions"; } }
      public override string LocalizedName { get { return Localization.LocalizeString("Linked block definitions", 1959); } }
      public override bool State { get { return m_panel.ShowLinkedBlockDefinitions; } }
      public override bool IsEnabled { get { return true; } }
      public override bool IsSeparator { get { return false; } }
      public override bool IsDefault { get { return false; } }
      public override bool IsCheckbox { get { return true; } }
      public override bool IsRadioButton { get { return false; } }
      public override bool SupportsMultipleSelection { get { return false; } }
      public override int MenuOrder { get { return 0; } }
      public override ObjectManagerNodeCommand[] SubCommands { get { return null; } }
      public override bool Execute()
      {
        m_panel.ShowLinkedBlockDefinitions = !m_panel.ShowLinkedBlockDefinitions;
        m_panel.ViewModel?.QueryData(false);
        return true;
      }
      public override System.Drawing.Bitmap Image(System.Drawing.Size sz, ObjectManagerImageUsage usage)
      {
        return null;
      }
    }

    /// <summary>
    /// Clipping drawing definitions are judged only by this flag and bypass the three update-type
    /// filters.
    /// </summary>
    class ShowClippingDrawingBlockDefinitionsCommand : ObjectManagerNodeCommand
    {
      static readonly Guid m_commandId = new Guid("83AE9A1E-5D3F-4F66-9E24-CA08BD5AA0E8");
      ObjectManagerBlocksPanel m_panel;
      public ShowClippingDrawingBlockDefinitionsCommand(ObjectManagerBlocksPanel panel) { m_panel = panel; }
      public override Guid Id { get { return m_commandId; } }
      public override string EnglishName { get { return "Clipping drawing block definitions"; } }
      public override string LocalizedName { get { return Localization.LocalizeString("Clipping drawing block definitions", 1419); } }
      public override bool State { get { return m_panel.ShowClippingDrawingBlockDefinitions; } }
      public override bool IsEnabled { get { return true; } }
      public override bool IsSeparator { get { return false; } }
      public override bool IsDefault { get { return false; } }
      public override bool IsCheckbox { get { return true; } }
      public override bool IsRadioButton { get { return false; } }
      public override bool SupportsMultipleSelection { get { return false; } }
      public override int MenuOrder { get { return 0; } }
      public override ObjectManagerNodeCommand[] SubCommands { get { return null; } }
      public override bool Execute()
      {
        m_panel.ShowClippingDrawingBlockDefinitions = !m_panel.ShowClippingDrawingBlockDefinitions;
        m_panel.ViewModel?.QueryData(false);
        return true;
      }
      public override System.Drawing.Bitmap Image(System.Drawing.Size sz, ObjectManagerImageUsage usage)
      {
        return null;
      }
    }

    /// <summary>
    /// Toggles the node parameter behind GroupSimilarBlockInstances.
    /// </summary>
    class GroupSimilarBlockInstancesCommand : ObjectManagerNodeCommand
    {
      static readonly Guid m_commandId = new Guid("7AFC5A14-F10F-4717-9197-49FA1EC11330");
      ObjectManagerBlocksPanel m_panel;
      public GroupSimilarBlockInstancesCommand(ObjectManagerBlocksPanel panel) { m_panel = panel; }
      public override Guid Id { get { return m_commandId; } }
      public override string EnglishName { get { return "Group similar block instances"; } }
      public override string LocalizedName { get { return Localization.LocalizeString("Group similar block instances", 1825); } }
      public override bool State { get { return m_panel.GroupSimilarBlockInstances; } }
      public override bool IsEnabled { get { return true; } }
      public override bool IsSeparator { get { return false; } }
      public override bool IsDefault { get { return false; } }
      public override bool IsCheckbox { get { return true; } }
      public override bool IsRadioButton { get { return false; } }
      public override bool SupportsMultipleSelection { get { return false; } }
      public override int MenuOrder { get { return 0; } }
      public override ObjectManagerNodeCommand[] SubCommands { get { return null; } }
      public override bool Execute()
      {
        bool state = m_panel.GroupSimilarBlockInstances;
        m_panel.GroupSimilarBlockInstances = !state;
        m_panel.ViewModel?.QueryData(false);
        return true;
      }
      public override System.Drawing.Bitmap Image(System.Drawing.Size sz, ObjectManagerImageUsage usage)
      {
        return null;
      }
    }

    /// <summary>
    /// Feeds the nesting test at the start of the top-level filter in ProvideChildren.
    /// </summary>
    class ShowNestedBlockDefinitionsCommand : ObjectManagerNodeCommand
    {
      static readonly Guid m_commandId = new Guid("90C857B5-1F5F-4131-A751-3CB2B51DFC9F");
      ObjectManagerBlocksPanel m_panel;
      public ShowNestedBlockDefinitionsCommand(ObjectManagerBlocksPanel panel) { m_panel = panel; }
      public override Guid Id { get { return m_commandId; } }
      public override string EnglishName { get { return "Nested block definitions"; } }
      public override string LocalizedName { get { return Localization.LocalizeString("Nested block definitions", 2187); } }
      public override bool State { get { return m_panel.ShowNestedBlockDefinitions; } }
      public override bool IsEnabled { get { return true; } }
      public override bool IsSeparator { get { return false; } }
      public override bool IsDefault { get { return false; } }
      public override bool IsCheckbox { get { return true; } }
      public override bool IsRadioButton { get { return false; } }
      public override bool SupportsMultipleSelection { get { return false; } }
      public override int MenuOrder { get { return 0; } }
      public override ObjectManagerNodeCommand[] SubCommands { get { return null; } }
      public override bool Execute()
      {
        bool state = m_panel.ShowNestedBlockDefinitions;
        m_panel.ShowNestedBlockDefinitions = !state;
        m_panel.ViewModel?.QueryData(false);
        return true;
      }
      public override System.Drawing.Bitmap Image(System.Drawing.Size sz, ObjectManagerImageUsage usage)
      {
        return null;
      }
    }

    /// <summary>
    /// Marks a divider in the command list; its Id is a new Guid on each call, so no two separators
    /// share an identifier.
    /// </summary>
    class SeperatorCommand : ObjectManagerNodeCommand
    {
      public override Guid Id { get { return Guid.NewGuid(); } }
      public override string EnglishName { get { return ""; } }
      public override string LocalizedName { get { return ""; } }
      public override bool State { get { return false; } }
      public override bool IsEnabled { get { return true; } }
      public override bool IsSeparator { get { return true; } }
      public override bool IsDefault { get { return false; } }
      public override bool IsCheckbox { get { return true; } }
      public override bool IsRadioButton { get { return false; } }
      public override bool SupportsMultipleSelection { get { return false; } }
      public override int MenuOrder { get { return 0; } }
      public override ObjectManagerNodeCommand[] SubCommands { get { return null; } }
      /// <summary>
      /// Does nothing and returns false.
      /// </summary>
      public override bool Execute()
      {
        return false;
      }
      public override System.Drawing.Bitmap Image(System.Drawing.Size sz, ObjectManagerImageUsage usage)
      {
        return null;
      }
    }

    /// <summary>
    /// Lays out the filter commands as a column of checkboxes inside a one-pixel border panel. The
    /// commands are built again each time the popup is created, so counts and checked states are
    /// current when it opens.
    /// </summary>
    internal class FiltersPopUpForm : BorderlessPopUpForm
    {
      public FiltersPopUpForm(ObjectManagerBlocksPanel blocksPanel)
        : base(false)
      {
        this.UseRhinoStyle();

        TableLayout tlFilters = new TableLayout()
        {
          Padding = RhinoLayout.Padding(RhinoLayout.PaddingType.Comfortable),
          Spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Comfortable),
        };

        ContextMenu menu = CreateMenu(blocksPanel);
        if (menu != null)
        {
          // Items that come back as SeparatorMenuItem become LabelSeparator rows; check items
          // whose command is not a MenuCommand, and any other items, are left out.
          foreach (var menuItem in menu.Items)
          {
            if (menuItem is SeparatorMenuItem)
            {
              tlFilters.Rows.Add(new LabelSeparator());
            }
            else if (menuItem is CheckMenuItem checkItem)
            {
              if (checkItem.Command is ObjectManagerPanel.MenuCommand menuCmd)
              {
                CheckBox chbxItem = new CheckBox
                {
                  Text = checkItem.Text,
                  ID = checkItem.ID,
                  ThreeState = false,
                  Checked = checkItem.Checked
                };

                // Each change in the checkbox runs the command, which flips the panel flag. The
                // box's own checked state is not read, so the box and the flag stay in step only
                // while the flag is not changed elsewhere with the popup open.
                chbxItem.CheckedChanged += (object s, EventArgs e) =>
                {
                  menuCmd.Execute();
                };

                tlFilters.Rows.Add(chbxItem);
              }
            }
          }
        }

        Panel panel = new Panel
        {
          Content = tlFilters,
          BackgroundColor = TabPanelColors.BackgroundColor
        };

        // The outer panel uses the edge color and a one-pixel padding, so that color shows as a
        // thin border around the inner panel.
        var container = new Panel()
        {
          BackgroundColor = TabPanelColors.EdgeColor,
          Content = panel,
          Padding = 1,
        };

        Content = container;
      }


      /// <summary>
      /// Returns null when there is no view model or document, and the popup then stays empty.
      /// </summary>
      Eto.Forms.ContextMenu CreateMenu(ObjectManagerBlocksPanel blocksPanel)
      {
        ObjectManagerViewModel viewModel = blocksPanel.ViewModel;
        if (viewModel == null)
        {
          return null;
        }
        RhinoDoc doc = viewModel.Document;
        if (doc == null)
        {
          return null;
        }

        ContextMenu menu = new ContextMenu();
        List<ObjectManagerNodeCommand> commands = new List<ObjectManagerNodeCommand>();

        // List order sets row order in the popup: the visibility filters, a separator, the
        // update-type and clipping filters, another separator, then grouping.
        commands.Add(new ShowHiddenBlockDefinitionsCommand(blocksPanel));
        commands.Add(new ShowReferenceBlockDefinitionsCommand(blocksPanel));
        commands.Add(new ShowNestedBlockDefinitionsCommand(blocksPanel));
        commands.Add(new ShowUnusedBlockDefinitionsCommand(blocksPanel));
        commands.Add(new ShowBlockDefinitionObjectsCommand(blocksPanel));
        commands.Add(new ShowBlockInstanceDetailsCommand(blocksPanel));
        commands.Add(new SeperatorCommand());
        commands.Add(new ShowEmbeddedBlockDefinitionsCommand(blocksPanel));
        commands.Add(new ShowEmbeddedAndLinkedBlockDefinitionsCommand(blocksPanel));
        commands.Add(new ShowLinkedBlockDefinitionsCommand(blocksPanel));
        commands.Add(new ShowClippingDrawingBlockDefinitionsCommand(blocksPanel));
        commands.Add(new SeperatorCommand());
        commands.Add(new GroupSimilarBlockInstancesCommand(blocksPanel));

        if (commands.Count() > 0)
        {
          List<ObjectManagerNodeCommand> cmds = new List<ObjectManagerNodeCommand>(commands);
          // Each command is passed to the panel's CreateMenu on its own, in a one-element list,
          // and adds its items to the same shared menu collection.
          foreach (var cmd in cmds)
          {
            List<ObjectManagerNodeCommand> rhino_nodes = new List<ObjectManagerNodeCommand>();
            rhino_nodes.Add(cmd);
            blocksPanel.CreateMenu(doc, rhino_nodes, menu.Items, null);
          }
        }

        return menu;
      }
    }

    /// <summary>
    /// Like ShowBlockDefinitionObjects, this value lives as a node parameter and defaults to true
    /// when there is no node or no Variant value.
    /// </summary>
    public bool GroupSimilarBlockInstances
    {
      get
      {
        ObjectManagerNode node = BlockDefinitionsNode;
        if (node == null) return true;
        object value = node.GetParameter("blocks-group-similar-block-instances");
        return value is Rhino.Render.Variant variant ? variant.ToBoolean(null) : true;
      }
      set
      {
        ObjectManagerNode node = BlockDefinitionsNode;
        if (node == null) return;
        node.SetParameter("blocks-group-similar-block-instances", value);
      }
    }


    /// <summary>
    /// Depth-first search for the document node whose document has the given runtime serial. With a
    /// null start it searches from each head node in turn; otherwise it checks the current node and
    /// then recurses into its children. The first match wins, and null means none was found.
    /// </summary>
    ObjectManagerNode DocumentNode(uint documentId, ObjectManagerNode nodeCurrent)
    {
      if (nodeCurrent == null)
      {
        ObjectManagerNode[] heads = Rhino.ObjectManager.ObjectManager.HeadNodes;
        foreach (ObjectManagerNode head in heads)
        {
          ObjectManagerNode docNode = DocumentNode(documentId, head);
          if (docNode != null)
          {
            return docNode;
          }
        }
      }
      else
      {
        if (Rhino.ObjectManager.ObjectManager.NodeIds.Document == nodeCurrent.TypeId)
        {
          RhinoDoc doc = nodeCurrent.GetDoc();
          if (doc != null && documentId == doc.RuntimeSerialNumber)
          {
            return nodeCurrent;
          }
        }
        foreach (ObjectManagerNode child in nodeCurrent.Children)
        {
          ObjectManagerNode node = DocumentNode(documentId, child);
          if (node != null)
          {
            return node;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Returns the first direct child of the document node with the Objects type id, or null.
    /// </summary>
    ObjectManagerNode ObjectsNode(uint documentId)
    {
      ObjectManagerNode docNode = DocumentNode(documentId, null);
      if (docNode != null)
      {
        foreach (ObjectManagerNode node in docNode.Children)
        {
          if (Rhino.ObjectManager.ObjectManager.NodeIds.Objects == node.TypeId)
          {
            return node;
          }
        }
      }
      return null;
    }
    /// <summary>
    /// Resolves on each access by searching the document tree for the view model's document and
    /// returning the first direct child with the BlockDefinitions type id; it is null when there is
    /// no view model or no such node.
    /// </summary>
    ObjectManagerNode BlockDefinitionsNode
    {
      get
      {
        if (ViewModel != null)
        {
          ObjectManagerNode docNode = DocumentNode(ViewModel.DocumentId, null);
          if (docNode != null)
          {
            foreach (ObjectManagerNode node in docNode.Children)
            {
              if (Rhino.ObjectManager.ObjectManager.NodeIds.BlockDefinitions == node.TypeId)
              {
                return node;
              }
            }
          }
        }
        return null;
      }
    }

    /// <summary>
    /// Collects the direct children of the Objects node that are instance references to the given
    /// definition id. Nodes without an object and instances with no definition are skipped, and the
    /// result is an empty array when nothing matches or there is no Objects node.
    /// </summary>
    ObjectManagerNode[] FindAllInstancesForDefinitonId(uint documentId, Guid idBlockDefiniton)
    {
      List<ObjectManagerNode> nodesToReturn = new List<ObjectManagerNode>();

      ObjectManagerNode node = ObjectsNode(documentId);
      if (node != null)
      {
        foreach (ObjectManagerNode obj_node in node.Children)
        {
          RhinoObject obj = obj_node.GetObject();
          if (obj != null)
          {
            if (obj.ObjectType == ObjectType.InstanceReference)
            {
              Rhino.DocObjects.InstanceObject ipObject = obj as InstanceObject;
              if (ipObject != null)
              {
                if (ipObject.InstanceDefinition != null)
                {
                  if (ipObject.InstanceDefinition.Id == idBlockDefiniton)
                  {
                    nodesToReturn.Add(obj_node);
                  }
                }
              }
            }
          }
        }
      }
      ObjectManagerNode[] nodes = nodesToReturn.ToArray();
      return nodes;
    }
    /// <summary>
    /// Tries the per-document cache first, which is filled only while children are being provided.
    /// Otherwise it walks the block definitions nodes and reads each definition id through a native
    /// call; the walk stops and returns null as soon as that call reports failure, without trying
    /// the remaining nodes.
    /// </summary>
    ObjectManagerNode FindDefinitonNode(uint documentId, Guid idBlockDefiniton)
    {
      ObjectManagerNode nodeToReturn = null;
      if (m_cachedObjectMangerNodes.ContainsKey(documentId) && m_cachedObjectMangerNodes[documentId].TryGetValue(idBlockDefiniton, out nodeToReturn))
        return nodeToReturn;

      ObjectManagerNode docNode = DocumentNode(documentId, null);
      if (docNode != null)
      {
        foreach (ObjectManagerNode subNode in docNode.Children)
        {
          if (subNode.TypeId == Rhino.ObjectManager.ObjectManager.NodeIds.BlockDefinitions)
          {
            foreach (ObjectManagerNode node in subNode.Children)
            {
              if (node.TypeId == Rhino.ObjectManager.ObjectManager.NodeIds.BlockDefinition)
              {
                Guid idRhinoDefinition = Guid.Empty;
                if (false == UnsafeNativeMethods.RhinoObjectManager_INode_BlockDefinitionId(node.CppPointer, ref idRhinoDefinition))
                {
                  return null;
                }
                if (idBlockDefiniton == idRhinoDefinition)
                {
                  return node;
                }
              }
            }
          }
        }
      }
      return null;
    }


    /// <summary>
    /// With a null parent it returns the filtered top-level definition nodes; with an instance
    /// parent it may return that instance's definition node; in every other case it returns an
    /// empty array.
    /// </summary>
    internal override ObjectManagerNode[] ProvideChildren(ObjectManagerNode parentNode)
    {
      List<ObjectManagerNode> nodes = new List<ObjectManagerNode>();

      if (ViewModel == null)
      {
        return nodes.ToArray();
      }

      if (parentNode == null)
      {
        RhinoDoc doc = RhinoDoc.FromRuntimeSerialNumber(ViewModel.DocumentId);
        if (doc == null)
        {
          return nodes.ToArray();
        }

        ObjectManagerNode blockDefinitionsNode = BlockDefinitionsNode;
        if (blockDefinitionsNode != null)
        {
          foreach (ObjectManagerNode blockDefNode in blockDefinitionsNode.Children)
          {
            InstanceDefinition blockDefinition = blockDefNode.GetBlockDefinition();
            if (blockDefinition != null)
            {
              // Every definition is cached before filtering, so FindDefinitonNode can resolve
              // definitions that end up hidden from the list.
              m_cachedObjectMangerNodes[ViewModel.DocumentId][blockDefinition.Id] = blockDefNode;

              // With the nested filter off, a definition is skipped when UseCount reports zero
              // nesting parents and a positive total use count. A definition used nowhere, or one
              // with at least one nesting parent, goes on to the remaining filters.
              if (!ShowNestedBlockDefinitions)
              {
                blockDefinition.UseCount(out int nestingParentCount, out int totalUseCount);
                if (nestingParentCount == 0 && totalUseCount > 0)
                {
                  continue;
                }
              }

              if (ShowUnusedBlockDefinitions || blockDefinition.InUse(1))
              {
                // Names starting with "*" are treated as hidden definitions.
                if (ShowHiddenBlockDefinitions || !blockDefinition.Name.StartsWith("*"))
                {
                  if (ShowReferenceBlockDefinitions || !blockDefinition.IsReference)
                  {
                    // Filters apply in sequence: nesting, then use, hidden name, reference, and
                    // finally either the clipping drawing flag or the update-type flags. Example:
                    // a Linked clipping drawing definition is still listed with
                    // ShowLinkedBlockDefinitions off, as long as
                    // ShowClippingDrawingBlockDefinitions is on.
                    if (IsClippingDrawingBlockDefinition(blockDefinition))
                    {
                      if (!ShowClippingDrawingBlockDefinitions)
                      {
                        continue;
                      }
                    }
                    else if (!ShowEmbeddedBlockDefinitions && blockDefinition.UpdateType == InstanceDefinitionUpdateType.Static
                    || !ShowEmbeddedAndLinkedBlockDefinitions && blockDefinition.UpdateType == InstanceDefinitionUpdateType.LinkedAndEmbedded
                    || !ShowLinkedBlockDefinitions && blockDefinition.UpdateType == InstanceDefinitionUpdateType.Linked)
                    {
                      continue;
                    }

                    nodes.Add(blockDefNode);
                  }
                }
              }
            }
          }
        }
      }
      else
      {
        if (ShowBlockInstanceDetails)
        {
          if (Rhino.ObjectManager.ObjectManager.NodeIds.BlockInstance == parentNode.TypeId || Rhino.ObjectManager.ObjectManager.NodeIds.SimilarBlockInstances == parentNode.TypeId)
          {
            RhinoObject rhObj = parentNode.GetObject();
            if (rhObj != null)
            {
              if (rhObj.ObjectType == ObjectType.InstanceReference)
              {
                InstanceObject ipObject = rhObj as InstanceObject;
                if (ipObject != null)
                {
                  // Only instances that report IsInstanceDefinitionGeometry get their definition
                  // node as a child, and the method returns right after trying, whether or not the
                  // node was found.
                  if (ipObject.IsInstanceDefinitionGeometry)
                  {
                    ObjectManagerNode node = FindDefinitonNode(ViewModel.DocumentId, ipObject.InstanceDefinition.Id);
                    if (node != null)
                    {
                      nodes.Add(node);
                    }
                    return nodes.ToArray();
                  }
                }
              }
            }
          }
        }
      }

      return nodes.ToArray();
    }

    public override Color HighlightColor
    {
      get { return Colors.LightSteelBlue; }
    }

    /// <summary>
    /// Adds a separator followed by the block definitions node's own commands; the result is empty
    /// when that node is missing or has no commands.
    /// </summary>
    internal override ObjectManagerNodeCommand[] ProvideGearButonCommandsForMenu
    {
      get
      {
        List<ObjectManagerNodeCommand> nodes = new List<ObjectManagerNodeCommand>();

        ObjectManagerNode blockDefinitionsNode = BlockDefinitionsNode;
        if (blockDefinitionsNode != null)
        {
          ObjectManagerNodeCommand[] cmds = blockDefinitionsNode.Commands;
          if (cmds != null && cmds.Count() > 0)
          {
            nodes.Add(new SeperatorCommand());
            nodes.AddRange(cmds.ToList());
          }
        }

        return nodes.ToArray();
      }
    }

    /// <summary>
    /// The toolbar buttons are created along with the panel, so the constructor can attach handlers
    /// and ProvideToolbarControls returns the same instances on every call.
    /// </summary>
    Rhino.UI.Controls.ImageButton m_addButton = new Rhino.UI.Controls.ImageButton(ResourceIds.Svg_ObjectManagerBlocksSvg, Localization.LocalizeString("Create Block Definition", 536));
    Rhino.UI.Controls.ImageButton m_filterButtton = new Rhino.UI.Controls.ImageButton(ResourceIds.FilterMenuBlueSvg, Localization.LocalizeString("Filter", 1822));

    internal override Control[] ProvideToolbarControls
    {
      get
      {
        List<Control> nodes = new List<Control>();
        nodes.Add(m_addButton);
        nodes.Add(m_filterButtton);
        return nodes.ToArray();
      }
    }

    /// <summary>
    /// A relative help path; Help returns the same string.
    /// </summary>
    public string HelpUrl
    {
      get { return "commands/blockdefinitions.htm"; }
    }

    public override string Help
    {
      get { return HelpUrl; }
    }

    /// <summary>
    /// Reads the hidden and reference counts from the X and Y components of a Vector2d stored on
    /// the block definitions node, with Convert.ToInt32 rounding each double to the nearest
    /// integer. If the node or a Variant value is missing, the caller's counts stay as passed in.
    /// Labels depend on each count: below one a generic plural, exactly one the singular, otherwise
    /// the count formatted in, e.g. 3 gives "3 hidden block definitions".
    /// </summary>
    public void UiStateForBlockDefinitions(ref int hiddenBlocksCount, ref int referenceBlocksCount, ref string hiddenBlocksLabel, ref string referenceBlocksLabel)
    {
      {
        ObjectManagerNode blockDefinitionsNode = BlockDefinitionsNode;
        if (blockDefinitionsNode != null)
        {
          object value = blockDefinitionsNode.GetParameter("blocks-hidden-block-count");
          if (value is Rhino.Render.Variant variant)
          {
            Rhino.Geometry.Vector2d v = variant.ToVector2d();
            hiddenBlocksCount = Convert.ToInt32(v.X);
            referenceBlocksCount = Convert.ToInt32(v.Y);
          }
        }
      }
      if (hiddenBlocksCount < 1)
        hiddenBlocksLabel = Localization.LocalizeString("Hidden block definitions", 1946);
      else if (hiddenBlocksCount == 1)
        hiddenBlocksLabel = Localization.LocalizeString("Hidden block definition", 1947);
      else
        hiddenBlocksLabel = string.Format(Localization.LocalizeString("{0} hidden block definitions", 1948), hiddenBlocksCount);
      if (referenceBlocksCount < 1)
        referenceBlocksLabel = Localization.LocalizeString("Reference block definitions", 1949);
      else if (referenceBlocksCount == 1)
        referenceBlocksLabel = Localization.LocalizeString("Reference block definition", 1950);
      else
        referenceBlocksLabel = string.Format(Localization.LocalizeString("{0} reference block definitions", 1951), referenceBlocksCount);
    }


    /// <summary>
    /// The cache is static, so every blocks panel shares it, keyed by document runtime serial and
    /// then by definition id. An entry exists only between BeginViewModelChanged and
    /// EndViewModelChanged for that document.
    /// </summary>
    private static Dictionary<uint, Dictionary<Guid, ObjectManagerNode>> m_cachedObjectMangerNodes =
      new Dictionary<uint, Dictionary<Guid, ObjectManagerNode>>();
  }
}
