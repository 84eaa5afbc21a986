// Stand-in for the host SDK's named layer states: for each name, the document's layers as they were (current, visible,
// locked, colour, linetype), put back by restore. Layer states are read from no file here (a .3dm is not read). A change
// of the states is a change of the document's properties (RhinoDoc.DocumentPropertiesChanged).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
  public class NamedLayerStateTable
  {
    class State
    {
      public string Name;
      public int CurrentLayerIndex;
      public List<(Guid Id, bool Visible, bool Locked, System.Drawing.Color Color, int Linetype)> Layers;
    }

    readonly List<State> m_states = new List<State>();
    readonly RhinoDoc m_doc;

    internal NamedLayerStateTable(RhinoDoc doc) { m_doc = doc; }

    public int Count => m_states.Count;

    public string[] Names => m_states.Select(s => s.Name).ToArray();

    /// <summary>The index of the state of that name (names compared ignoring case); -1 when there is none.</summary>
    public int FindName(string name) => m_states.FindIndex(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>Keeps the layers as they are under the name (replacing a state of that name); its index.</summary>
    public int Save(string name, Guid viewportId)
    {
      if (string.IsNullOrWhiteSpace(name))
        return -1;
      var state = new State
      {
        Name = name,
        CurrentLayerIndex = m_doc.Layers.CurrentLayerIndex,
        Layers = m_doc.Layers.Select(l => (l.Id, l.IsVisible, l.IsLocked, l.Color, l.LinetypeIndex)).ToList()
      };
      var index = FindName(name);
      if (index >= 0)
        m_states[index] = state;
      else
        m_states.Add(state);
      m_doc.OnDocumentPropertiesChanged();
      return FindName(name);
    }

    /// <summary>Puts back the properties of the layers the state knows; false when there is no such state.</summary>
    public bool Restore(string name, RestoreLayerProperties properties, Guid viewportId)
    {
      var index = FindName(name);
      if (index < 0)
        return false;
      var state = m_states[index];
      foreach (var saved in state.Layers)
      {
        var layer = m_doc.Layers.FindId(saved.Id);
        if (layer == null)
          continue;
        if ((properties & RestoreLayerProperties.Visible) != 0)
          layer.IsVisible = saved.Visible;
        if ((properties & RestoreLayerProperties.Locked) != 0)
          layer.IsLocked = saved.Locked;
        if ((properties & RestoreLayerProperties.Color) != 0)
          layer.Color = saved.Color;
        if ((properties & RestoreLayerProperties.Linetype) != 0)
          layer.LinetypeIndex = saved.Linetype;
      }
      if ((properties & RestoreLayerProperties.Current) != 0 && m_doc.Layers.FindIndex(state.CurrentLayerIndex) != null)
        m_doc.Layers.CurrentLayerIndex = state.CurrentLayerIndex;
      m_doc.OnChanged();
      m_doc.OnDocumentPropertiesChanged();
      return true;
    }

    public bool Delete(string name)
    {
      var index = FindName(name);
      if (index < 0)
        return false;
      m_states.RemoveAt(index);
      m_doc.OnDocumentPropertiesChanged();
      return true;
    }

    /// <summary>Renames the state; false when there is no such state, or the new name is empty or taken.</summary>
    public bool Rename(string oldName, string newName)
    {
      var index = FindName(oldName);
      if (index < 0 || string.IsNullOrWhiteSpace(newName) || (FindName(newName) >= 0 && FindName(newName) != index))
        return false;
      m_states[index].Name = newName;
      m_doc.OnDocumentPropertiesChanged();
      return true;
    }

    /// <summary>The layer states of a model file (.3dm), which this host does not read: none.</summary>
    public int Import(string filename) => 0;
  }
}
