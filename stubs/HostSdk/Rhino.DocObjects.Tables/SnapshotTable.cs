// Stand-in for the host's table of the document's snapshots: an in-memory list; each snapshot keeps the active
// viewport's projection and every layer's on/off and lock state, which restoring puts back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
  internal class SnapshotTable
  {
    internal class Snapshot
    {
      public string Name;
      public ViewportInfo Viewport;
      public Dictionary<Guid, (bool Visible, bool Locked)> Layers;
    }

    readonly RhinoDoc m_doc;
    readonly List<Snapshot> m_snapshots = new List<Snapshot>();

    internal SnapshotTable(RhinoDoc doc) { m_doc = doc; }

    public int Count => m_snapshots.Count;

    public Snapshot this[int index] => m_snapshots[index];

    /// <summary>Keeps the viewport's projection and the layers' states under the name (a new snapshot); its index.</summary>
    internal int Add(string name, Display.RhinoViewport viewport)
    {
      m_snapshots.Add(new Snapshot { Name = name, Viewport = new ViewportInfo(viewport), Layers = m_doc.Layers.ToDictionary(l => l.Id, l => (l.IsVisible, l.IsLocked)) });
      return m_snapshots.Count - 1;
    }

    /// <summary>Puts the snapshot's projection on the viewport and its states on the layers still in the document.</summary>
    internal bool Restore(int index, Display.RhinoViewport viewport)
    {
      var snapshot = m_snapshots[index];
      foreach (var layer in m_doc.Layers.Where(l => snapshot.Layers.ContainsKey(l.Id)))
        (layer.IsVisible, layer.IsLocked) = snapshot.Layers[layer.Id];
      return viewport.SetProjection(snapshot.Viewport);
    }

    internal void Delete(int index) => m_snapshots.RemoveAt(index);
  }
}
