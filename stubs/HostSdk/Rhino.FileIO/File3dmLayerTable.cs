// Stand-in for the host SDK's layer table of a model file, in memory.
using System.Collections.Generic;
using System.Drawing;
using Rhino.DocObjects;

namespace Rhino.FileIO
{
  public class File3dmLayerTable
  {
    readonly List<Layer> m_layers = new List<Layer>();

    public int AddLayer(string name, Color color)
    {
      m_layers.Add(new Layer { Name = name, Color = color });
      return m_layers.Count - 1;
    }

    public Layer FindIndex(int index) => index >= 0 && index < m_layers.Count ? m_layers[index] : null;
  }
}
