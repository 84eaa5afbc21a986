/*
 * Backs the double-sided material section by setting its type filter to the double-sided material
 * type. Two query methods walk the render content collection and gather the "front" or "back"
 * child of each matching content.
 */
using System;
using System.Runtime.InteropServices;

using Eto;
using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.DocObjects.Custom;
using Rhino.DocObjects;

namespace RDK.RenderContent
{
  [Guid("0CC119AB-EA9E-4E05-83EB-36031D80D139")]
  class RdkDoubleSidedMaterialViewModel : RdkSectionViewModel
  {
    public RdkDoubleSidedMaterialViewModel()
    {
      // m_type_id is the filter that both content getters compare against each TypeId.
      m_type_id = ContentUuids.DoubleSidedMaterialType;
    }

    // get content of type m_type_id
    public RenderContentCollection GetFrontContents()
    {
      var doc_contents = new RenderContentCollection();
      var rc_collection = RenderContentCollectionReader;
      // The using block disposes the iterator even when the loop exits by an exception.
      using (var iterator = rc_collection.Iterator())
      {
        // front contents
        for (Rhino.Render.RenderContent content = iterator.First(); null != content; content = iterator.Next())
        {
          if (content.TypeId.Equals(m_type_id))
          {
            var content_child = content.FindChild("front");
            // Content whose type does not match, and matching content without a "front" child,
            // adds nothing. So three double-sided materials, one of them without a front child,
            // yield two entries, and an empty document yields an empty collection.
            if(null != content_child)
              doc_contents.Append(content_child);
          }
        }
      }

      return doc_contents;
    }

    // get content of type m_type_id
    public RenderContentCollection GetBackContents()
    {
      var doc_contents = new RenderContentCollection();
      var rc_collection = RenderContentCollectionReader;
      using (var iterator = rc_collection.Iterator())
      {
        // back contents
        for (Rhino.Render.RenderContent content = iterator.First(); null != content; content = iterator.Next())
        {
          if (content.TypeId.Equals(m_type_id))
          {
            // This mirrors GetFrontContents but collects the child named "back".
            var content_child = content.FindChild("back");
            if(null != content_child)
              doc_contents.Append(content_child);
          }
        }
      }

      return doc_contents;
    }

    public override void DisplayData()
    {
      UnRegisterControlEvents();
      try
      {
      }
      finally
      {
        // The finally block re-registers the control events even if the body throws.
        RegisterControlEvents();
      }
    }

    protected override void UpdateDataSource(string memberName)
    {
    }
  }
}
