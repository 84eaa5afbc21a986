// Stand-in for the host SDK's NamedItems: the named items data source the host's named item back end gives a panel's
// view model. Its items are the document's tables of named views, named construction planes, named positions and
// snapshots; add saves the active viewport's projection or construction plane (a position: where the selected objects
// are; a snapshot: the active viewport and the layers' states) under a free name (then asks for a name, as a rename),
// restore puts it back, rename refuses an empty name or one in use, delete removes the selected items. Each change
// tells the view model that the named items changed. The host's markups are kept by its native side: no list here.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.UI;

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

    // The ids of the commands; the panels know add, delete and help by these.
    const uint CmdIdAdd = 0xFFFF0001, CmdIdRestore = 0xFFFF0002, CmdIdRename = 0xFFFF0003, CmdIdDelete = 0xFFFF0004;

    readonly RhinoDoc m_doc;
    readonly UnsafeNativeMethods.NamedItemTypes m_type;
    readonly Rhino.UI.Controls.InternalRdkViewModel m_view_model;

    NamedItems(RhinoDoc doc, UnsafeNativeMethods.NamedItemTypes type, Rhino.UI.Controls.InternalRdkViewModel viewModel)
    {
      m_doc = doc;
      m_type = type;
      m_view_model = viewModel;
    }

    /// <summary>The host's named item back end: gives the view model (by its pointer) the document's list of that type,
    /// for the types the document keeps in a table.</summary>
    internal static IntPtr InitializeBackEnd(uint docSerialNumber, UnsafeNativeMethods.NamedItemTypes type, object cppPointer)
    {
      var viewModel = cppPointer is IntPtr pointer ? Rhino.UI.Controls.InternalRdkViewModel.Find(pointer) : null;
      var doc = RhinoDoc.FromRuntimeSerialNumber(docSerialNumber) ?? RhinoDoc.ActiveDoc;
      if (viewModel == null || doc == null || type == UnsafeNativeMethods.NamedItemTypes.Markups)
        return IntPtr.Zero;
      viewModel.Data[Rhino.UI.Controls.DataSource.ProviderIds.NamedItem] = new NamedItems(doc, type, viewModel);
      return IntPtr.Zero;
    }

    bool Views => m_type == UnsafeNativeMethods.NamedItemTypes.NamedViews;

    string Kind => Views ? "Named View" : m_type == UnsafeNativeMethods.NamedItemTypes.NamedCPlanes ? "Named CPlane"
      : m_type == UnsafeNativeMethods.NamedItemTypes.NamedPositions ? "Named Position" : "Snapshot";

    /// <summary>The names of the document's items, in the table's order.</summary>
    List<string> Names()
    {
      switch (m_type)
      {
        case UnsafeNativeMethods.NamedItemTypes.NamedViews:
          return m_doc.NamedViews.Select(v => v.Name).ToList();
        case UnsafeNativeMethods.NamedItemTypes.NamedCPlanes:
          return Enumerable.Range(0, m_doc.NamedConstructionPlanes.Count).Select(i => m_doc.NamedConstructionPlanes[i].Name).ToList();
        case UnsafeNativeMethods.NamedItemTypes.NamedPositions:
          return Enumerable.Range(0, m_doc.NamedPositions.Count).Select(i => m_doc.NamedPositions[i].Name).ToList();
        default:
          return Enumerable.Range(0, m_doc.Snapshots.Count).Select(i => m_doc.Snapshots[i].Name).ToList();
      }
    }

    int IndexOf(string name) => Names().FindIndex(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));

    void Changed() => m_view_model.RaiseDataChanged(new Rhino.UI.Controls.DataSource.EventInfoArgs(Rhino.UI.Controls.DataSource.ProviderIds.NamedItem));

    bool Add()
    {
      var viewport = m_doc.Views.ActiveView?.ActiveViewport;
      if (viewport == null)
        return false;
      var names = Names();
      var n = 1;
      while (names.Any(name => string.Equals(name, $"{Kind} {n}", StringComparison.OrdinalIgnoreCase)))
        n++;
      var added = $"{Kind} {n}";
      var selected = m_doc.Objects.GetSelectedObjects(false, false);
      if (m_type == UnsafeNativeMethods.NamedItemTypes.NamedPositions && selected.Length == 0)
      {
        RhinoApp.WriteLine("Select the objects whose position to save.");
        return false;
      }
      if (Views)
        m_doc.NamedViews.Add(added, new Rhino.DocObjects.ViewportInfo(viewport));
      else if (m_type == UnsafeNativeMethods.NamedItemTypes.NamedCPlanes)
        m_doc.NamedConstructionPlanes.Add(added, viewport.ConstructionPlane());
      else if (m_type == UnsafeNativeMethods.NamedItemTypes.NamedPositions)
        m_doc.NamedPositions.Add(added, selected);
      else
        m_doc.Snapshots.Add(added, viewport);
      SetSelection(new[] { added });
      Changed();
      Renaming = true;
      return true;
    }

    bool Restore()
    {
      var viewport = m_doc.Views.ActiveView?.ActiveViewport;
      var index = m_selection.Count == 1 ? IndexOf(m_selection[0]) : -1;
      if (viewport == null || index < 0)
        return false;
      switch (m_type)
      {
        case UnsafeNativeMethods.NamedItemTypes.NamedViews:
          if (!viewport.SetProjection(m_doc.NamedViews[index].Viewport))
            return false;
          break;
        case UnsafeNativeMethods.NamedItemTypes.NamedCPlanes:
          viewport.SetConstructionPlane(m_doc.NamedConstructionPlanes[index]);
          break;
        case UnsafeNativeMethods.NamedItemTypes.NamedPositions:
          RhinoApp.WriteLine($"{Kind} \"{Names()[index]}\" restored: {m_doc.NamedPositions.Restore(index)} object(s) moved back.");
          return true;
        default:
          if (!m_doc.Snapshots.Restore(index, viewport))
            return false;
          break;
      }
      RhinoApp.WriteLine($"{Kind} \"{Names()[index]}\" restored in the {m_doc.Views.ActiveView.MainViewport.Name} view.");
      return true;
    }

    bool Delete()
    {
      var deleted = false;
      foreach (var name in m_selection.ToList())
      {
        var index = IndexOf(name);
        if (index < 0)
          continue;
        if (Views)
          m_doc.NamedViews.Delete(index);
        else if (m_type == UnsafeNativeMethods.NamedItemTypes.NamedCPlanes)
          m_doc.NamedConstructionPlanes.Delete(index);
        else if (m_type == UnsafeNativeMethods.NamedItemTypes.NamedPositions)
          m_doc.NamedPositions.Delete(index);
        else
          m_doc.Snapshots.Delete(index);
        deleted = true;
      }
      m_selection.Clear();
      if (deleted)
        Changed();
      return deleted;
    }

    public bool Rename(string old_name, string new_name)
    {
      var index = IndexOf(old_name);
      if (index < 0)
        return false;
      if (string.IsNullOrWhiteSpace(new_name))
      {
        RhinoApp.WriteLine("A name can't be empty.");
        return false;
      }
      var other = IndexOf(new_name.Trim());
      if (other >= 0 && other != index)
      {
        RhinoApp.WriteLine($"The name \"{new_name.Trim()}\" is already used.");
        return false;
      }
      if (Views)
        m_doc.NamedViews[index].Name = new_name.Trim();
      else if (m_type == UnsafeNativeMethods.NamedItemTypes.NamedCPlanes)
        m_doc.NamedConstructionPlanes[index].Name = new_name.Trim();
      else if (m_type == UnsafeNativeMethods.NamedItemTypes.NamedPositions)
        m_doc.NamedPositions[index].Name = new_name.Trim();
      else
        m_doc.Snapshots[index].Name = new_name.Trim();
      m_selection.Remove(old_name);
      m_selection.Add(new_name.Trim());
      Changed();
      return true;
    }

    public void ToggleSortMode() { }

    public void OnDeleteKey() => Delete();

    public void PanelHidden() { }

    public void PanelShown() { }

    public void SetSelection(IEnumerable<string> items)
    {
      var chosen = items.ToList();
      m_selection.Clear();
      m_selection.AddRange(chosen);
    }

    public Rhino.UI.NamedItemCommand GetDefaultCommand() => Commands().Find(CmdIdRestore);

    public bool Renaming { get; set; }

    /// <summary>The items of the document's table.</summary>
    public NamedItemIterator Iterator() => new NamedItemIterator(Names().Select(n => new NamedItem(n, n)).ToArray());

    public enum DisplayModes
    {
      List,
    }

    /// <summary>The names of the selected items.</summary>
    public string[] GetSelection() => m_selection.ToArray();

    readonly List<string> m_selection = new List<string>();

    public Rhino.Render.DataSources.NamedItems.DisplayModes DisplayMode { get; set; }

    /// <summary>The commands for the selection: add, restore (one item), rename (one item), delete (any); no options.</summary>
    public Rhino.UI.NamedItemCommandArray GetCommands(CommandFilters filter, bool includeSubCommands) =>
      filter == CommandFilters.Option ? new Rhino.UI.NamedItemCommandArray() : Commands();

    Rhino.UI.NamedItemCommandArray Commands() => new Rhino.UI.NamedItemCommandArray(new[]
    {
      new Rhino.UI.NamedItemCommand(CmdIdAdd, "Add", true, Add),
      new Rhino.UI.NamedItemCommand(CmdIdRestore, "Restore", m_selection.Count == 1, Restore) { NeedsSelection = true },
      new Rhino.UI.NamedItemCommand(CmdIdRename, "Rename", m_selection.Count == 1, () => Renaming = true) { NeedsSelection = true },
      new Rhino.UI.NamedItemCommand(CmdIdDelete, "Delete", m_selection.Count > 0, Delete) { NeedsSelection = true },
    });

    public void ImageSizes(out System.Drawing.Size icon_size, out System.Drawing.Size thumb_size) { icon_size = default; thumb_size = default; }

    public bool AllowDragAndDrop { get; set; }

    public string NoItemsText() => $"The document has no {Kind.ToLowerInvariant()}s.";
  }
}
