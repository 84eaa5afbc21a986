using System;
using System.ComponentModel;
using System.Windows.Forms;
using Toolbars;
using ToolBar = Toolbars.ToolBar;

namespace Rhino.UI.Controls
{
  /// <summary>
  /// Provides a ComboBox derived class that contains an item
  /// for all toolbars in a file.
  /// </summary>
  internal sealed class ToolBarComboBox : ComboBox
  {
    /// <summary>
    /// Initializes the comboBox.
    /// </summary>
    /// <param name="toolbars">Collection of tools to display.</param>
    public void Initialize(ToolBarCollection toolbars, Guid guidSelected)
    {
      Items.Clear();
      // Index 0 is always the "(No link)" entry, so toolbar items start at index 1.
      Items.Add(Localization.LocalizeString("(No link)", 257));

      if (null != toolbars)
      {
        for (int i = 0; i < toolbars.Count; i++)
          Items.Add(toolbars.Item(i));
      }

      SelectedIndex = IndexFromToolBar(guidSelected);
    }

    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ToolBar SelectedToolBar
    {
      get
      {
        ToolBar tb = SelectedItem as ToolBar;
        if (null == tb && SelectedIndex >= 0)
          tb = Items[SelectedIndex] as ToolBar;
        return tb;
      }
    }

    public int IndexFromToolBar(Guid guidToolBar)
    {
      // An empty ID maps to index 0, the "(No link)" entry, not to -1.
      if (Guid.Empty == guidToolBar)
        return 0;

      for (int i = 0; i < Items.Count; i++)
      {
        ToolBar tb = Items[i] as ToolBar;
        if (null != tb && tb.ID == guidToolBar)
          return i;
      }

      // If the toolbar we sent in isn't found, then
      // select "(No link)" (Selecting it by default)
      return 0;
    }
  }
}
