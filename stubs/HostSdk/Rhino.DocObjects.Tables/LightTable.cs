// Stand-in for the host SDK's light table: a document's lights (by index; a deleted light keeps its index) and its sun.
// Each light added is also an object of the document (a LightObject), as the host's lights are.
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
  public class LightTable
  {
    readonly List<Light> m_lights = new List<Light>();

    readonly RhinoDoc m_doc;

    internal LightTable(RhinoDoc doc) { m_doc = doc; }

    public Render.Sun Sun { get; } = new Render.Sun();

    /// <summary>The number of lights added (deleted ones included).</summary>
    public int Count => m_lights.Count;

    /// <summary>Adds the light; its index.</summary>
    public int Add(Light light)
    {
      if (light == null)
        return -1;
      m_lights.Add(light);
      m_doc.Objects.Add(light);
      return m_lights.Count - 1;
    }

    /// <summary>The light with that id (a copy of the document's), null when there is none.</summary>
    public Light FindId(System.Guid id) => (Light)FindObject(id)?.LightGeometry.Duplicate();

    /// <summary>The document's object of the light with that id.</summary>
    internal LightObject FindObject(System.Guid id) => m_doc.Objects.OfType<LightObject>().FirstOrDefault(o => o.LightGeometry.Id == id);

    /// <summary>Puts the light's new values in its document object (and its table entry); false when the light is not in the document.</summary>
    public bool Modify(System.Guid id, Light light)
    {
      var obj = FindObject(id);
      if (obj == null || light == null)
        return false;
      var copy = (Light)light.Duplicate();
      copy.Id = id;
      obj.SetLightGeometry(copy);
      var i = m_lights.FindIndex(l => l != null && l.Id == id);
      if (i >= 0)
        m_lights[i] = copy;
      return true;
    }

    /// <summary>Deletes the light of that index; false when there is none.</summary>
    public bool Delete(int index, bool quiet)
    {
      if (index < 0 || index >= m_lights.Count || m_lights[index] == null)
        return false;
      var id = m_lights[index].Id;
      m_lights[index] = null;
      var obj = FindObject(id);
      if (obj != null)
        m_doc.Objects.Delete(obj.Id, quiet);
      return true;
    }
  }
}
