/*
 * Shows a 100 by 100 rendered preview of one render content in an ImageView and keeps it up to
 * date. Assigning RenderContent produces a preview at once, or clears the image when the value is
 * null. The signature of the latest preview request is stored, so asynchronous PreviewRendered
 * results from older requests are dropped. The static ContentChanged event regenerates the preview
 * when the displayed content changes and refreshes the icon of the selected list item.
 * GenerateImage reads m_doc, so Doc is normally assigned before RenderContent.
 */
using System.Collections.Generic;
using Eto.Forms;
using Eto.Drawing;
using Rhino;
using Rhino.Render;
using Rhino.UI;

namespace RDK.Panels.DecalsPropertiesPage
{
  using RenderContent = Rhino.Render.RenderContent;
  internal class PreviewPanel : Panel
  {
    private RenderContent m_content;
    public RhinoDoc m_doc;
    private ImageView img;
    private DecalsList m_list;
    /// <summary>
    /// Holds the signature of the most recent preview request, which PreviewRendered compares
    /// against.
    /// </summary>
    private PreviewJobSignature m_pjs;

    public DecalsList List { set => m_list = value; }
    public RhinoDoc Doc { set => m_doc = value; }
    public RenderContent RenderContent
    {
      get
      {
        return m_content;
      }
      set
      {
        m_content = value;
        if (m_content != null)
          img.Image = GenerateImage();
        else
          img.Image = null;
      }
    }

    public PreviewPanel()
    {
      img = new ImageView();
      Content = new TableLayout
      {
        Rows = 
          {
            // main content
            new TableRow(img),
            // scale remaining space
            null 
          }
      };
      // These are static events raised for every content, so the handlers filter by signature or
      // by content id.
      RenderContent.ContentChanged += OnContentChanged;
      RenderContent.PreviewRendered += PreviewRendered;
    }

    private void PreviewRendered(object sender, PreviewRenderedEventArgs e)
    {
      // A null m_pjs means no preview has been requested yet, so nothing is accepted.
      if (m_pjs != null && e.PreviewJobSignature.Compare(m_pjs))
      {
        img.Image = e.Bitmap.ToEto();
      }
    }

    private void OnContentChanged(object sender, RenderContentChangedEventArgs e)
    {
      if (m_content == null) return;

      // Content ids are compared because the event can fire for any content in the document.
      if (e.Content.Id == m_content.Id)
      {
        img.Image = GenerateImage();

        if (m_list != null)
        {
          // The icon is refreshed at 18 pixels for list-view use on the list's current selection.
          var item = m_list.SelectedItem;
          item.Icon = Utilities.RdkUtilities.ContentDynamicIcon(m_content, 18, DynamicIconUsage.Listview);
        }
      }
    }

    /// <summary>
    /// First tries a full preview render, and on any result other than Success falls back to a
    /// quick preview built from a synchronous scene server.
    /// </summary>
    private Bitmap GenerateImage()
    {
      var pjs = new PreviewJobSignature();
      var lw = new LinearWorkflow(m_doc);
      PreviewAppearance pa = new PreviewAppearance(m_content.CppPointer);
      Rhino.Render.Utilities.PreviewRenderResult pr = Rhino.Render.Utilities.PreviewRenderResult.Canceled;

      // The signature is stored before rendering so that PreviewRendered events raised for this
      // job will match it.
      m_pjs = pjs;
      var bitmap = RenderContent.GenerateRenderContentPreview(lw, m_content, 100, 100, true, pjs, pa, ref pr);
      Bitmap ret = null;
      if (pr == Rhino.Render.Utilities.PreviewRenderResult.Success)
      {
        // Only if successful do we bother updating the panel. If it
        // wasn't, it's almost certainly because the user canceled. We
        // definitely don't want to display a "failed" image in this
        // case, because that would be really confusing.
        ret = bitmap.ToEto();
      }
      else
      {
        using (var scene_server = m_content.NewPreviewSceneServer(new SceneServerData(pa, SceneServerDataUsage.Synchronous)))
        {
          Rhino.Commands.Result r = Rhino.Commands.Result.Nothing;
          // Rotation and scale from the appearance are applied only when a scene server was
          // created; a null server is still passed to the quick preview.
          if (scene_server != null)
          {
            scene_server.ApplyRotation(pa.RotationX(), pa.RotationY(), pa.RotationType());
            scene_server.SetSceneScale(pa.Scale);
          }

          // The quick preview's bitmap is used whatever value ends up in r.
          var s_bitmap = RenderContent.GenerateQuickContentPreview(m_content, 100, 100, scene_server, true, 99, ref r);
          ret = s_bitmap.ToEto();
        }
      }

      return ret;
    }
  }
}
