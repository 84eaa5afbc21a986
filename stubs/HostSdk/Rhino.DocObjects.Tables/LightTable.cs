// Stand-in for the host SDK's light table: a document's lights (by index; a deleted light keeps its index) and its sun.
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
  public class LightTable
  {
    readonly List<Light> m_lights = new List<Light>();

    internal LightTable() { }

    public Render.Sun Sun { get; } = new Render.Sun();

    /// <summary>The number of lights added (deleted ones included).</summary>
    public int Count => m_lights.Count;

    /// <summary>Adds the light; its index.</summary>
    public int Add(Light light)
    {
      if (light == null)
        return -1;
      m_lights.Add(light);
      return m_lights.Count - 1;
    }

    /// <summary>Deletes the light of that index; false when there is none.</summary>
    public bool Delete(int index, bool quiet)
    {
      if (index < 0 || index >= m_lights.Count || m_lights[index] == null)
        return false;
      m_lights[index] = null;
      return true;
    }
  }
}
