// Stand-in for the host SDK's layer table: the document's layers in memory; a new document has the layer "Default".
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rhino.DocObjects.Tables
{
  public class LayerTable : IEnumerable<Layer>
  {
    readonly List<Layer> m_layers = new List<Layer>();

    internal LayerTable() { Add(new Layer { Name = "Default" }); }

    public int Count => m_layers.Count;

    public int Add(Layer layer)
    {
      layer.Index = m_layers.Count;
      layer.SortIndex = layer.Index;
      m_layers.Add(layer);
      return layer.Index;
    }

    public Layer FindIndex(int index) => index >= 0 && index < m_layers.Count ? m_layers[index] : null;

    /// <summary>The layer new objects go on: the first, "Default", here.</summary>
    public Layer CurrentLayer => m_layers[0];

    public Layer FindId(Guid id) => m_layers.Find(l => l.Id == id);

    public IEnumerator<Layer> GetEnumerator() => m_layers.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
