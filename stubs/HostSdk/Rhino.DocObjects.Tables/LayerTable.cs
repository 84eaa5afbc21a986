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

    /// <summary>The layer new objects go on: the first until another is made current.</summary>
    public int CurrentLayerIndex { get; set; }

    public Layer CurrentLayer => FindIndex(CurrentLayerIndex);

    public Layer this[int index] => FindIndex(index);

    /// <summary>The index of the layer with that full path (compared ignoring case); notFoundReturnValue when there is none.</summary>
    public int FindByFullPath(string layerPath, int notFoundReturnValue) =>
      m_layers.Find(l => string.Equals(l.FullPath, layerPath, StringComparison.OrdinalIgnoreCase))?.Index ?? notFoundReturnValue;

    public int Add(Layer layer)
    {
      layer.Table = this;
      layer.Index = m_layers.Count;
      layer.SortIndex = layer.Index;
      m_layers.Add(layer);
      return layer.Index;
    }

    /// <summary>A new top-level layer of that name and colour; -1 when the name is not valid or a top-level layer has it.</summary>
    public int Add(string layerName, System.Drawing.Color layerColor) =>
      Layer.IsValidName(layerName) && FindName(layerName) == null ? Add(new Layer { Name = layerName, Color = layerColor }) : -1;

    /// <summary>The top-level layer of that name (compared ignoring case); null when there is none.</summary>
    public Layer FindName(string layerName) =>
      m_layers.Find(l => l.ParentLayerId == Guid.Empty && string.Equals(l.Name, layerName, StringComparison.OrdinalIgnoreCase));

    public Layer FindIndex(int index) => index >= 0 && index < m_layers.Count ? m_layers[index] : null;

    public Layer FindId(Guid id) => m_layers.Find(l => l.Id == id);

    public IEnumerator<Layer> GetEnumerator() => m_layers.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
