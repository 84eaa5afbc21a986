// Stand-in for the host SDK's NamedItems: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class NamedItems
  {
    public enum CommandFilters
    {
      Context,
      Option,
      None,
    }

    public bool Rename(string old_name, string new_name) => default;

    public void ToggleSortMode() { }

    public void OnDeleteKey() { }

    public void PanelHidden() { }

    public void PanelShown() { }

    public void SetSelection(IEnumerable<string> items)
    {
      m_selection.Clear();
      m_selection.AddRange(items);
    }

    public Rhino.UI.NamedItemCommand GetDefaultCommand() => default;

    public bool Renaming { get; set; }

    /// <summary>The items the host's native list holds: none here.</summary>
    public NamedItemIterator Iterator() => new NamedItemIterator(new NamedItem[0]);

    public enum DisplayModes
    {
      List,
    }

    /// <summary>The names of the selected items.</summary>
    public string[] GetSelection() => m_selection.ToArray();

    readonly List<string> m_selection = new List<string>();

    public Rhino.Render.DataSources.NamedItems.DisplayModes DisplayMode { get; set; }

    /// <summary>The commands the named items offer: the host's native list has none here.</summary>
    public Rhino.UI.NamedItemCommandArray GetCommands(CommandFilters filter, bool includeSubCommands) => new Rhino.UI.NamedItemCommandArray();

    public void ImageSizes(out System.Drawing.Size icon_size, out System.Drawing.Size thumb_size) { icon_size = default; thumb_size = default; }

    public bool AllowDragAndDrop { get; set; }

    public string NoItemsText() => default;
  }
}
