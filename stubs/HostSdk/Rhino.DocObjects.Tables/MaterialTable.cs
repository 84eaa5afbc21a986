// Stand-in for the host SDK's table of a document's display materials: an in-memory list; a material's index is its place.
using System.Collections.Generic;

namespace Rhino.DocObjects.Tables
{
  public class MaterialTable
  {
    readonly List<Material> m_materials = new List<Material>();

    public int Count => m_materials.Count;

    public Material this[int index] => index >= 0 && index < m_materials.Count ? m_materials[index] : null;

    /// <summary>Adds the material and answers its index; -1 for none.</summary>
    public int Add(Material material)
    {
      if (material == null)
        return -1;
      m_materials.Add(material);
      return m_materials.Count - 1;
    }
  }
}
