/*
 * Tracks the floating preview windows it opens for render contents and finds them again by window
 * Id. Opening builds a window for the content, adds it to the list, subscribes
 * OnPreviewWindowClosing to its Closing event, shows it and returns its Id. A window the user
 * closes removes itself from the list through that handler. CloseFloatingPreview unsubscribes
 * before calling Close, so the window is removed only once.
 */
using System;
using System.Collections.Generic;

using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Render;
using Eto.Forms;

namespace RDK.FloatingPreview
{
  using RenderContent = Rhino.Render.RenderContent;
  internal class FloatingPreviewManager : FloatingPreviewManagerBase
  {
    /// <summary>
    /// Open windows, added on opening and removed by whichever closing path runs first.
    /// </summary>
    private IList<FloatingPreviewWindow> m_preview_list;
		public FloatingPreviewManager()
		{
      m_preview_list = new List<FloatingPreviewWindow>();
    }

    public override Guid OpenFloatingPreview(RenderContent content, int screenX, int screenY)
    {
      FloatingPreviewWindow window = new FloatingPreviewWindow(content);
      window.Owner = RhinoEtoApp.MainWindow;
      if (window != null)
      {
        m_preview_list.Add(window);
        window.Closing += OnPreviewWindowClosing;

        window.Show();

        return window.Id;
      }
      return Guid.Empty;
    }

    public override Guid OpenFloatingPreviewAtMouse(RenderContent content, int offsetX, int offsetY)
    {
      FloatingPreviewWindow window = new FloatingPreviewWindow(content);
      if (window != null)
      {
        m_preview_list.Add(window);
        window.Closing += OnPreviewWindowClosing;

        window.Show();

        return window.Id;
      }
      return Guid.Empty;
    }

    public override bool ResizeFloatingPreview(Guid uuidPreviewWindow, int width, int height)
    {
      return true;
    }

    public override bool CloseFloatingPreview(Guid uuidPreviewWindow)
    {
      var window = FindFloatingPreviewWindow(uuidPreviewWindow);
      if (window != null)
      {
        m_preview_list.Remove(window);
        window.Closing -= OnPreviewWindowClosing;
        window.Close();
      }
      // Reports success even when no window has the given Id.
      return true;
    }

    private void OnPreviewWindowClosing(object sender, EventArgs e)
    {
      if(sender is FloatingPreviewWindow window)
      {
        m_preview_list.Remove(window);
      }
    }

    /// <summary>
    /// Linear search by Id; returns null when nothing matches.
    /// </summary>
    private FloatingPreviewWindow FindFloatingPreviewWindow(Guid uuidPreview)
    {
      foreach(var preview in m_preview_list)
      {
        if (preview.Id == uuidPreview)
          return preview;
      }

      return null;
    }
  }
}
