// Stand-in for the host SDK's light manager of a document: its lights by id, their document objects, and changes
// put back into the document's light table.
using System;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Render
{
  public class LightManagerSupportClient : IDisposable
  {
    readonly RhinoDoc m_doc;

    public LightManagerSupportClient(uint documentSerialNumber)
    {
      m_doc = RhinoDoc.FromRuntimeSerialNumber(documentSerialNumber);
    }

    /// <summary>A copy of the document's light with that id; null when there is none.</summary>
    public Light GetLightFromId(Guid id) => m_doc?.Lights.FindId(id);

    /// <summary>The document object of the light.</summary>
    public RhinoObject ObjectFromLight(Light light) => light == null ? null : m_doc?.Lights.FindObject(light.Id);

    /// <summary>Puts the light's values back into the document.</summary>
    public void ModifyLight(Light light)
    {
      if (light != null)
        m_doc?.Lights.Modify(light.Id, light);
    }

    public void Dispose() { }
  }
}
