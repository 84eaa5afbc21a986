using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Rhino.PlugIns;

namespace Rhino.UI.Controls
{
  /// <summary>
  /// Provides a ComboBox derived class that contains an item
  /// for all plug-ins installed in the Rhino.
  /// </summary>
  internal class PlugInComboBox : ComboBox
  {
    private System.ComponentModel.IContainer components;
    protected bool m_bIncludeSelectPlugInItem = true;

    public PlugInComboBox()
    {
      // Unsorted so the optional "Select plug-in" entry stays at index 0 above the name-ordered
      // list.
      Sorted = false;
      DropDownStyle = ComboBoxStyle.DropDownList;
      InitializeComponent();
    }

    protected override void InitLayout()
    {
      base.InitLayout();

      // No plug-in list in the designer, where installed plug-ins aren't available.
      if (!DesignMode)
        InitializePlugInList();
    }

    /// <summary>
    /// Initializes the ComboBox with all plug-ins. No need to call this after this object
    /// is instantiated - this method will get called automatically.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public void InitializePlugInList()
    {
      Items.Clear();
      Sorted = false;

      // When included, the placeholder with Guid.Empty is always the first item.
      if (IncludeSelectPlugInItem)
        Items.Add(new PlugInListControlItem(Guid.Empty, "Select plug-in"));
      var sorted_plug_ins = PlugIn
        .GetInstalledPlugIns()
        .OrderBy(item => item.Value)
        .Select(item => new PlugInListControlItem(item.Key, item.Value)).ToArray();
      Items.AddRange(sorted_plug_ins);
    }

    /// <summary>
    /// The currently selected plug-in.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public PlugInListControlItem SelectedPlugIn
    {
      get { return SelectedItem as PlugInListControlItem; }
      set
      {
        int iSelIndex = -1;
        // The loop stops at the first match; -1 means not found.
        for (int i = 0; -1 == iSelIndex && i < Items.Count; i++)
        {
          PlugInListControlItem plcItem = Items[i] as PlugInListControlItem;
          // Compared by reference, so only an instance from this list's own items will match.
          if (null != plcItem && plcItem == value)
            iSelIndex = i;
        }

        // default to empty item
        if ((-1 == iSelIndex) && m_bIncludeSelectPlugInItem && Items.Count > 0)
        {
          SelectedIndex = 0;
          return;
        }

        SelectedIndex = iSelIndex;
      }
    }

    /// <summary>
    /// A unique ID that identifies the plug-in in this plug-in/version pair.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Guid SelectedPlugInID
    {
      get
      {
        PlugInListControlItem plugin = SelectedPlugIn;
        if (null != plugin)
          return plugin.PlugInId;

        return Guid.Empty;
      }
      set
      {
        int iSelIndex = -1;
        for (int i = 0; -1 == iSelIndex && i < Items.Count; i++)
        {
          PlugInListControlItem plcItem = Items[i] as PlugInListControlItem;
          // Guid.Empty selects the placeholder when it is present.
          if (null != plcItem && plcItem.PlugInId == value)
            iSelIndex = i;
        }

        // No placeholder fallback here: an unknown ID clears the selection.
        SelectedIndex = iSelIndex;
      }
    }

    /// <summary>
    /// Flags if select plug-in item will be visible.
    /// Default = true.
    /// </summary>
    public bool IncludeSelectPlugInItem
    {
      get { return m_bIncludeSelectPlugInItem; }
      set
      {
        if (m_bIncludeSelectPlugInItem != value)
        {
          m_bIncludeSelectPlugInItem = value;
          // Changing the flag rebuilds the list, which drops the current selection.
          if (!DesignMode)
          {
            InitializePlugInList();
          }
        }
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.ResumeLayout(false);
    }

  }

  /// <summary>
  /// Item used in plug-in combo box.
  /// </summary>
  internal class PlugInListControlItem : IComparable
  {
    public PlugInListControlItem(Guid plugInId, String plugInName)
    {
      PlugInId = plugInId;
      PlugInName = plugInName;
    }

    public Guid PlugInId
    {
      get;
      private set;
    }

    private String PlugInName
    {
      get;
      set;
    }

    public int CompareTo(object obj)
    {
      PlugInListControlItem plcItem = obj as PlugInListControlItem;
      // Non-items sort before this item.
      if (null == plcItem)
        return -1;
      // Case-insensitive ordinal order by name.
      return String.Compare(PlugInName, plcItem.PlugInName, StringComparison.OrdinalIgnoreCase);
    }

    public override string ToString()
    {
      return PlugInName;
    }
  }
}
