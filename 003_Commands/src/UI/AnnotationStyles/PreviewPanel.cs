/*
 * Shows the view model's PreviewBitmap in an ImageView and asks the view model for a new bitmap
 * whenever the panel's width in physical pixels changes. SyncPreviewSize runs on data context
 * changes and size changes, and on Windows also when loading completes. It returns early until the
 * panel is loaded.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Runtime;
using Rhino.UI;

namespace Commands.UI.AnnotationStyles
{
  class PreviewPanel : StyleBasePanel
  {
    private readonly ImageView m_preview_image;

    public PreviewPanel() : base(false)
    {
      m_preview_image = new ImageView();
      m_preview_image.BindDataContext(c => c.Image, (StyleViewModel m) => m.PreviewBitmap, DualBindingMode.TwoWay);
      Content = m_preview_image;

      DataContextChanged += (s, args) =>
      {
        SyncPreviewSize();
      };
      SizeChanged += (s, args) =>
      {
        SyncPreviewSize();
      };
      if (HostUtils.RunningOnWindows)
      {
        LoadComplete += (s, args) =>
        {
          SyncPreviewSize();
        };
      }
    }

    void SyncPreviewSize()
    {
      try
      {
        if (!Loaded)
          return;

        var scale = 1.0f;
        var screen = Screen.FromPoint(PointToScreen(Location));
        if (screen != null)
          scale = screen.LogicalPixelSize;
        // ClientSize is in logical units, and multiplying by the screen's LogicalPixelSize gives
        // physical pixels: a width of 400 at a scale of 1.5 gives 600. The scale stays 1 when no
        // screen is found.
        var width = (int) (ClientSize.Width * scale);
        // Make sure the layout matches the preview
        if (m_preview_image.Size != ClientSize)
          m_preview_image.Size = ClientSize;
        // Generate a new preview image only if the width has changed (new width in pixels)
        if (StyleViewModel == null || width < 1)
          return;
        var preview_width = StyleViewModel.PreviewWidth;
        if (preview_width == width)
          return;
        StyleViewModel.CreatePreviewBitmap(width);
        if (preview_width < 1) // Force the updated bitmap the first time
          StyleViewModel.RaisePreviewBitmapChangedEvent();
      }
      catch (Exception)
      {
      }
    }

  }
}
