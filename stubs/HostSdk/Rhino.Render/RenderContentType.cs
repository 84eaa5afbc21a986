// Stand-in for the host SDK's RenderContentType: a registered render content type, by its type id.
using System;
using System.Linq;

namespace Rhino.Render
{
  public class RenderContentType
  {
    readonly Type m_type;

    RenderContentType(Type type) { m_type = type; }

    public Guid Id => m_type.GUID;

    public string InternalName => m_type.Name;

    public static RenderContentType[] GetAllAvailableTypes() => RenderContent.Registered.Select(t => new RenderContentType(t)).ToArray();

    /// <summary>A new content of the type (not in any document); null for a type nobody registered.</summary>
    public static RenderContent NewContentFromTypeId(Guid typeId) => RenderContent.NewRenderContent(typeId);

    /// <summary>A new content of the type, added to the document's table when a document is given.</summary>
    public static RenderContent NewContentFromTypeId(Guid typeId, RhinoDoc doc) => doc == null ? RenderContent.NewRenderContent(typeId) : RenderContent.Create(doc, typeId);

    /// <summary>A new content of the type (not in any document).</summary>
    public RenderContent NewRenderContent() => RenderContent.NewRenderContent(Id, m_type);
  }
}
