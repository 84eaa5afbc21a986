/*
 * Builds a single content editor from a content array. The first item becomes the edited content
 * and decides the kind, and all items are copied into a new collection before the components and
 * layout are set up.
 */
using System;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Render;
using Rhino.Render.UICommands;
using Rhino.UI;
using RDK.Controls;
using Rhino.Render.DataSources;
using RDK.DataSources;
using Rhino.UI.Controls;
using RDK.DragDrop;

namespace RDK.Panels.ContentEditor
{
  using RenderContent = Rhino.Render.RenderContent;
  class SingleContentEditor : SingleContentEditorForm
  {
    public SingleContentEditor(SimpleContentArray collection)
    {
      // An empty array leaves the content null, which GetKindFromContent turns into None.
      Rhino.Render.RenderContent rc = null; if (collection.Count() > 0) rc = collection.At(0);
      m_content = rc;

      m_kind = GetKindFromContent(m_content);
      m_collection=new RenderContentCollection();
      for(int i=0; i<collection.Count();i++)
         m_collection.Append(collection.At(i));

      // InitializeComponents runs before InitializeLayout; it is virtual and empty here, so a
      // derived class can create its controls before layout.
      InitializeComponents();
      InitializeLayout();
    }

    protected virtual void InitializeComponents() { }

    /// <summary>
    /// Checks texture, then material, then environment; null or any other type gives None.
    /// </summary>
    private RenderContentKind GetKindFromContent(RenderContent content)
    {
      if (content as Rhino.Render.RenderTexture != null) return RenderContentKind.Texture;
      if (content as Rhino.Render.RenderMaterial != null)     return RenderContentKind.Material;
      if (content as Rhino.Render.RenderEnvironment != null)  return RenderContentKind.Environment;
      return RenderContentKind.None;
    }
  }
}
