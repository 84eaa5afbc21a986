// Stand-in for the host SDK's RdkContentLookup: finds a content of the active document by its id.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RdkContentLookup
  {
    /// <summary>The content of that id in the active document's materials, environments or textures; null for none.</summary>
    public Rhino.Render.RenderContent LookUpContent(Guid content_id)
    {
      var doc = RhinoDoc.ActiveDoc;
      return doc == null ? null : System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Concat(System.Linq.Enumerable.Concat<RenderContent>(doc.RenderMaterials, doc.RenderEnvironments), doc.RenderTextures), c => c.Id == content_id);
    }

    public Rhino.Render.RenderContent LookUpContent(object id) => id is Guid guid ? LookUpContent(guid) : null;
  }
}
