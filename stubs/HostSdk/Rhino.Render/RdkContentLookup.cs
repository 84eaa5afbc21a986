// Stand-in for the host SDK's RdkContentLookup: finds a document's render content (material, environment, texture or
// a child of one) by its instance id.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RdkContentLookup
  {
    readonly RhinoDoc m_doc;

    /// <summary>A lookup in the document (none given: the active one).</summary>
    internal RdkContentLookup(RhinoDoc doc = null) { m_doc = doc; }

    public Rhino.Render.RenderContent LookUpContent(Guid content_id) => RenderContent.FromId(m_doc ?? RhinoDoc.ActiveDoc, content_id);

    public Rhino.Render.RenderContent LookUpContent(object id) => id is Guid guid ? LookUpContent(guid) : null;
  }
}
