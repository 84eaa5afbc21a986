// Stand-in for the host SDK's ContentFactory: makes new contents of one type and tells their kind.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class ContentFactory
  {
    readonly Guid m_type_id;
    readonly Type m_type;

    internal ContentFactory(Guid typeId, Type type)
    {
      m_type_id = typeId;
      m_type = type;
    }

    public RenderContentKind Kind()
    {
      var content = NewContent();
      return content is RenderMaterial ? RenderContentKind.Material : content is RenderEnvironment ? RenderContentKind.Environment : content is RenderTexture ? RenderContentKind.Texture : RenderContentKind.None;
    }

    public Rhino.Render.RenderContent NewContent() => RenderContent.NewRenderContent(m_type_id, m_type);
  }
}
