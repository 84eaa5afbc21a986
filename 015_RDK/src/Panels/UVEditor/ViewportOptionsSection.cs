/*
 * Holds the UV editor's viewport controls: buttons that reset zoom, copy the view to the clipboard
 * or save it as an image, a slider for the texture rectangle's transparency, and a
 * highlight-selected box. As in the texture section, control changes go to the
 * MappingMeshEditorUtility and trigger a redraw. DisplayData loads the utility's values into the
 * controls with handlers detached so nothing is written back. Saving to a bitmap remembers the
 * chosen square size between uses through an integer setting.
 */
using Eto.Forms;
using SaveFileDialog = Eto.Forms.SaveFileDialog;
using Eto.Drawing;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Runtime;
using RDK;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Slider = Rhino.UI.Controls.Slider;

namespace RDK.Panels.UVEditor
{
  class ViewportOptionsSection : EtoCollapsibleSection
  {
    /// <summary>
    /// True while the handlers are attached, which makes RegisterControlEvents and
    /// UnRegisterControlEvents safe to call repeatedly.
    /// </summary>
    private bool m_control_hook;
    private RhinoDoc m_doc;
    private MappingMeshEditorUtility m_util;
    private Label m_texture_transparency_lb;
    private Slider m_slider;
    private CheckBox m_highlight_selected_cb;
    private ImageButton m_zoom_btn;
    private ImageButton m_to_clipboard_btn;
    private ImageButton m_save_to_bitmap_btn;
    /// <summary>
    /// The setting key and default size used to remember the square export resolution.
    /// </summary>
    private const string SaveToBitmapSizeSettingKey = "saveToBitmapResolution";
    private const int SaveToBitmapDefaultSize = 1024;

    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Viewport", Localization.LocalizeString("Viewport", 2008)); }
    }

    public override int SectionHeight { get { return 1; } }

    public ViewportOptionsSection(MappingMeshEditorUtility util, RhinoDoc doc)
    {
      m_util = util;
      m_doc = doc;

      InitializeComponents();
      InitializeLayout();

      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;

      RegisterControlEvents();
    }

    private void InitializeComponents()
    {
      m_zoom_btn = new ImageButton
      {
        Width = 32,
        ToolTip = Localization.LocalizeString("Reset zoom", 2014),
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_UVEditorResetZoomSvg, new Size(24, 24))
      };
      m_to_clipboard_btn = new ImageButton
      {
        Width = 32,
        ToolTip = Localization.LocalizeString("Capture to clipboard", 2015),
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_UVEditorCaptureToClipboardSvg, new Size(24, 24))
      };
      m_save_to_bitmap_btn = new ImageButton
      {
        Width = 32,
        ToolTip = Localization.LocalizeString("Save to bitmap", 2016),
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_UVEditorExportBitmapSvg, new Size(24, 24))
      };

      m_texture_transparency_lb = new Label {Text = Localization.LocalizeString("Texture transparency", 878), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center};
      m_slider = new Slider(this);
      m_highlight_selected_cb = new CheckBox { Text = Localization.LocalizeString("Highlight selected", 879), ThreeState = false };
    }

    private void InitializeLayout()
    {
      var button_layout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(m_zoom_btn, m_to_clipboard_btn, m_save_to_bitmap_btn, null),
          null
        }
      };

      var layout = new TableLayout
      {
        Padding = new Padding(0, 0, 0, 10),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(button_layout),

          new TableRow(m_texture_transparency_lb),
          new TableRow(m_slider),
          new TableRow(m_highlight_selected_cb),
          null
        }
      };

      Content = layout;
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
    }

    void OnUnLoad(object sender, EventArgs e)
    {
    }

    public void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_slider.PropertyChanged += PercentageValueChanged;
        m_highlight_selected_cb.CheckedChanged += OnHighlightSelectedChanged;
        m_zoom_btn.Click += OnZoomClick;
        m_to_clipboard_btn.Click += OnClipboardClick;
        m_save_to_bitmap_btn.Click += OnSaveAsBitmap;

        m_control_hook = true;
      }
    }

    public void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_slider.PropertyChanged -= PercentageValueChanged;
        m_highlight_selected_cb.CheckedChanged -= OnHighlightSelectedChanged;
        m_zoom_btn.Click -= OnZoomClick;
        m_to_clipboard_btn.Click -= OnClipboardClick;
        m_save_to_bitmap_btn.Click -= OnSaveAsBitmap;

        m_control_hook = false;
      }
    }

    // Handle changes to the texture transparency as the percentage slider changes
    private void PercentageValueChanged(object sender, PropertyChangedEventArgs e)
    {
      if (m_util == null || m_doc == null)
        return;

      // Only changes to Value1 matter. The value is cast to int, so a slider value of 37.8 is
      // stored as 37.
      if (e.PropertyName.CompareTo("Value1") == 0)
      {
        m_util.SetTextureRectangleTransparency((int)m_slider.Value1.Value);
        if (m_doc != null && m_doc.Views != null)
          m_doc.Views.Redraw();
      }
    }

    private void OnHighlightSelectedChanged(object sender, EventArgs e)
    {
      if (m_util == null || m_doc == null)
        return;

      m_util.SetHighlightSelected(m_highlight_selected_cb.Checked.Value);
      if (m_doc != null && m_doc.Views != null)
        m_doc.Views.Redraw();
    }

    private void OnSaveAsBitmap(object sender, EventArgs e)
    {
      // The size dialog opens at the remembered size and forces a square, so only ImageWidth is
      // read afterwards. The FPU exception status is cleared once the modal dialog closes.
      var preferredSize = LoadBitmapSizeSetting();
      var options = new RDK.Panels.ImageFileParams.ImageFileParamsDlg.Options
      {
        Title = Localization.LocalizeString("Save UV Editor to Bitmap", 2104),
        Width = preferredSize,
        Height = preferredSize,
        ForceSquare = true,
        ShowIncludeAlpha = false
      };
      var img_params = new RDK.Panels.ImageFileParams.ImageFileParamsDlg(preferredSize, preferredSize, 24, options);
      var result = img_params.ShowModal(ParentWindow);
      HostUtils.ClearFpuExceptionStatus();
      if (!result)
        return;

      var bitmapSize = img_params.ImageWidth;
      // A width of zero or less is not remembered, so the next export falls back to the stored or
      // default size.
      if (bitmapSize > 0)
        UVEditorView.SaveIntegerSetting(SaveToBitmapSizeSettingKey, bitmapSize);

      var dlg = new SaveFileDialog();
      // On Windows the filter order is jpg, png, bmp, tiff. Elsewhere only png and tiff are
      // listed, at indices 0 and 1.
      if (HostUtils.RunningOnWindows)
        dlg.Filters.Add(new FileFilter("Joint Photographic Experts Group (*.jpg)", ".jpg"));
      dlg.Filters.Add(new FileFilter("Portable Network Graphics (*.png)", ".png"));
      if (HostUtils.RunningOnWindows)
        dlg.Filters.Add(new FileFilter("Bitmap graphics (*.bmp)", ".bmp"));
      dlg.Filters.Add(new FileFilter("Tagged Image File Format(*.tiff)", ".tiff"));

      dlg.CurrentFilterIndex = 0;
      var saveResult = dlg.ShowDialog(ParentWindow) == DialogResult.Ok;
      if (!saveResult)
        return;

      var path = dlg.FileName;
      // The extension is added only on Windows, where the filter indices match the order above.
      // For example, "uv" saved with filter index 1 becomes "uv.png". A name like "uv.jpeg" is
      // left as it is.
      if (HostUtils.RunningOnWindows && !HasSupportedExtension(path))
      {
        if (dlg.CurrentFilterIndex == 0) path += ".jpg";
        else if (dlg.CurrentFilterIndex == 1) path += ".png";
        else if (dlg.CurrentFilterIndex == 2) path += ".bmp";
        else if (dlg.CurrentFilterIndex == 3) path += ".tiff";
      }

      m_util.SaveAsBitmap(path, bitmapSize);
    }

    /// <summary>
    /// These are the extensions accepted as already present on a chosen file name. Both jpeg and
    /// tiff spellings are included.
    /// </summary>
    private static readonly string[] m_supported_extensions =
      {
          ".jpg",
          ".jpeg",
          ".png",
          ".bmp",
          ".tif",
          ".tiff"
      };

    /// <summary>
    /// The check ignores case, so "map.PNG" passes. A name without any extension fails.
    /// </summary>
    private static bool HasSupportedExtension(string path)
    {
      var ext = Path.GetExtension(path);
      return !string.IsNullOrEmpty(ext) && m_supported_extensions.Contains(ext, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Falls back to 1024 when the setting cannot be loaded or holds a size that is not positive.
    /// For example, a stored value of -5 yields 1024.
    /// </summary>
    private static int LoadBitmapSizeSetting()
    {
      if (!UVEditorView.LoadIntegerSetting(SaveToBitmapSizeSettingKey, SaveToBitmapDefaultSize, out var size) || size <= 0)
        return SaveToBitmapDefaultSize;
      return size;
    }

    private void OnZoomClick(object sender, EventArgs e)
    {
      if (m_util != null)
        m_util.ResetZoom();
    }

    private void OnClipboardClick(object sender, EventArgs e)
    {
      if (m_util != null)
        m_util.CaptureToClipboard();
    }

    public void DisplayData()
    {
      SetTransparency();
      SetHighlightSelected();
    }

    private void SetTransparency()
    {
      if (m_util == null)
        return;

      UnRegisterControlEvents();

      // Handlers are detached during this assignment, so PercentageValueChanged does not write the
      // value straight back to the utility.
      m_slider.Value1 = m_util.TextureRectangleTransparency();

      RegisterControlEvents();
    }

    private void SetHighlightSelected()
    {
      if (m_util == null)
        return;

      UnRegisterControlEvents();

      // Assigning the box with handlers detached keeps OnHighlightSelectedChanged from firing a
      // redundant write and redraw.
      m_highlight_selected_cb.Checked = m_util.HighlightSelected();

      RegisterControlEvents();
    }
  }
}
