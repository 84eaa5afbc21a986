/*
 * Keeps the settings of a view capture as a bindable model that lives across runs and renders a
 * small preview of the chosen view. FromSettings reads the stored values into the property
 * setters, and SaveToSettings writes them back under the same keys. Width and height are stored in
 * the current unit, so unit, DPI and preset changes rewrite both fields in place. ConvertToPixels
 * turns them into the pixel size used for the captures and the size label. A setter that affects
 * the picture calls UpdatePreview, which drops the cached image so the next ViewBitmap read
 * captures a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Display;
using Rhino.UI;

namespace Commands.Commands.ViewCaptureCommand
{
  class ViewCaptureProperties : ViewModel
  {
    SizeUnit m_unit;
    int m_view_index = 0;
    double m_width;
    double m_height;
    /// <summary>
    /// Width divided by height, taken when the lock is switched on or a preset size is applied, and
    /// used to derive one side from the other.
    /// </summary>
    double m_ratio;
    /// <summary>
    /// Gates UpdatePreview: while false, setting changes keep the current preview image.
    /// </summary>
    bool m_update;
    double m_dpi;
    double m_resolution_scale;
    string m_dpi_scale_label;
    int m_passes;
    string m_res_in_pixels;
    bool m_scale_dpi;
    bool m_draw_grid;
    bool m_draw_axes;
    bool m_draw_grid_axes;
    bool m_transparent;
    string m_extension;
    string mfilename;
    bool m_lock_aspect_ratio = false;
    Resolutions m_resolution_source = Resolutions.Viewport;
    Image m_view_bitmap;
    /// <summary>
    /// Size of the dialog's image area, which GenerateCheckerImage uses to size the checkerboard.
    /// </summary>
    Eto.Drawing.Size m_dialog_bitmap_size;
    /// <summary>
    /// Source for the pending background capture, cancelled and replaced when a newer request
    /// arrives.
    /// </summary>
    CancellationTokenSource m_cancel_source;

    ViewCaptureProperties(RhinoView[] inViews, System.Drawing.Bitmap previewImage, bool update)
    {
      m_update = update;
      if (previewImage != null)
      {
        m_width = previewImage.Width;
        m_height = previewImage.Height;
        m_view_bitmap = previewImage.ToEto();
        m_dialog_bitmap_size = m_view_bitmap.Size;
      }

      Views = inViews;

      // Names and raytrace flags are gathered together for each non-null view, so the two arrays
      // stay the same length as each other.
      List<string> a = new List<string>();
      List<bool> b = new List<bool>();

      foreach (var item in Views)
      {
        if (item == null)
          continue;
        a.Add(item.ActiveViewport.Name);
        // A view counts as raytraced when its display mode has a non-empty realtime display id.
        var id = item.DisplayPipeline.DisplayPipelineAttributes.RealtimeDisplayId;
        bool is_ray = id != System.Guid.Empty;
        b.Add(is_ray);
      }

      ViewsNames = a.ToArray();
      ViewsIsRaytrace = b.ToArray();
    }

    public static ViewCaptureProperties FromSettings(Rhino.PersistentSettings settings, RhinoView[] viewsNames, System.Drawing.Bitmap previewImage = null, bool update = false)
    {
      // The initializer runs the setters in this order after the constructor. Unit is assigned
      // while Dpi is still 0, so the Dpi > 0 guards in ConvertSize leave the loaded width and
      // height as stored. ResolutionSource comes after Dpi, so a preset source can recompute the
      // size and convert it into the loaded unit.
      ViewCaptureProperties properties = new ViewCaptureProperties(viewsNames, previewImage, update)
      {
        Width = settings.GetDouble("Width", 1),
        Height = settings.GetDouble("Height", 1),
        ScaleDpi = settings.GetBool("ScaleDpi", false),
        DrawGrid = settings.GetBool("DrawGrid", false),
        DrawAxes = settings.GetBool("DrawAxes", false),
        DrawGridAxes = settings.GetBool("DrawGridAxes", false),
        Transparent = settings.GetBool("Transparent", false),
        Extension = settings.GetString("Extension", "png"),
        Unit = settings.GetEnumValue("SizeUnit", SizeUnit.Pixels),
        Dpi = settings.GetDouble("Dpi", 72),
        ResolutionSource = settings.GetEnumValue("ResolutionSource", Resolutions.Viewport),
        LockAspectRatio = settings.GetBool("LockAspectRatio", false),
        ResolutionScale = settings.GetDouble("ResolutionScale", 1),
        Passes = settings.GetInteger("Passes", 500),
        Filename = settings.GetString("Filename", "ViewCapture")
      };
      return properties;
    }

    /// <summary>
    /// Uses the same keys as FromSettings, so a saved dialog state reloads with the same values.
    /// </summary>
    public void SaveToSettings(Rhino.PersistentSettings settings)
    {
      settings.SetDouble("Width", Width);
      settings.SetDouble("Height", Height);
      settings.SetBool("ScaleDpi", ScaleDpi);
      settings.SetBool("DrawGrid", DrawGrid);
      settings.SetBool("DrawAxes", DrawAxes);
      settings.SetBool("DrawGridAxes", DrawGridAxes);
      settings.SetBool("Transparent", Transparent);
      settings.SetString("Extension", Extension);
      settings.SetEnumValue("SizeUnit", Unit);
      settings.SetDouble("Dpi", Dpi);
      settings.SetEnumValue("ResolutionSource", ResolutionSource);
      settings.SetBool("LockAspectRatio", LockAspectRatio);
      settings.SetDouble("ResolutionScale", ResolutionScale);
      settings.SetInteger("Passes", Passes);
      settings.SetString("Filename", Filename);
    }

    RhinoView[] Views { get; set; }

    public string[] ViewsNames { get; set; }
    public bool[] ViewsIsRaytrace { get; set; }

    public SizeUnit Unit
    {
      get => m_unit;
      set
      {
        // Runs before the field changes so that the conversion starts from the old unit. For
        // example, 720 pixels at 72 DPI becomes 10 inches, 25.4 centimetres or 254 millimetres.
        ConvertSize(m_unit, value);
        SetProperty(value, ref m_unit);
        RaisePropertyChanged(nameof(Width));
        RaisePropertyChanged(nameof(Height));
        // The notices are raised even when the unit is unchanged, because every dependent label
        // reads the unit.
        RaisePropertyChanged(nameof(IsNotUnitsPixels));
        RaisePropertyChanged(nameof(DpiScaleLabel));
        RaisePropertyChanged(nameof(DpiScale));
        RaisePropertyChanged(nameof(ResolutionInPixels));
      }
    }

    public int ViewIndex
    {
      get => m_view_index;
      set
      {
        if (SetProperty(value, ref m_view_index))
        {
          RaisePropertyChanged(nameof(IsRaytrace));
          // A custom size keeps what the user typed. Otherwise the size comes again from the new
          // view or from the preset, in pixels, and is converted into the current unit.
          if (!IsCustomResolution)
          {
            CalculateSize();
            ConvertSize(SizeUnit.Pixels, m_unit);
          }
          UpdateRatio();
          RaisePropertyChanged(nameof(Width));
          RaisePropertyChanged(nameof(Height));
          UpdatePreview();
        }
      }
    }

    public double Width
    {
      get => m_width;
      set
      {
        const double tolerance = 0.001;
        // Changes of 0.001 or less are ignored and raise no notification or preview rebuild.
        if (Math.Abs(value - m_width) > tolerance && SetProperty(value, ref m_width))
        {
          // With a locked custom ratio, height follows width. For example, a ratio of 1.5 and a
          // width of 1000 give a height of 666 in pixels, after truncation, or 666.67 in other
          // units.
          if (ResolutionSource.Equals(Resolutions.Custom) && LockAspectRatio)
          {
            // The field is written directly, so the Height setter and its own ratio logic are not
            // re-entered.
            m_height = (value / m_ratio);
            if (m_unit == SizeUnit.Pixels)
              m_height = (int)m_height;
            RaisePropertyChanged(nameof(Height));

          }
          UpdatePreview();
          RaisePropertyChanged(nameof(ResolutionInPixels));
        }
      }
    }

    public double Height
    {
      get => m_height;
      set
      {
        const double tolerance = 0.001;
        if (Math.Abs(value - m_height) > tolerance && SetProperty(value, ref m_height))
        {
          if (ResolutionSource.Equals(Resolutions.Custom) && LockAspectRatio)
          {
            // The mirror of the Width setter. For example, a ratio of 1.5 and a height of 400 give
            // a width of 600.
            m_width = (value * m_ratio);
            if (m_unit == SizeUnit.Pixels)
              m_width = (int)m_width;
            RaisePropertyChanged(nameof(Width));
          }
          UpdatePreview();
          RaisePropertyChanged(nameof(ResolutionInPixels));
        }
      }
    }

    void UpdateRatio()
    {
      // A zero height leaves the previous ratio in place, so the division by zero is avoided.
      if (m_height > 0)
        m_ratio = m_width / m_height;
    }

    public bool Update
    {
      get => m_update;
      set => SetProperty(value, ref m_update);
    }

    public double Dpi
    {
      get => m_dpi;
      set => SetProperty(value, ref m_dpi);
    }

    public double ResolutionScale
    {
      get => m_resolution_scale;
      set => SetProperty(value, ref m_resolution_scale);
    }

    /// <summary>
    /// One input field serves two meanings: it is the resolution multiplier when the unit is pixels
    /// and the DPI for the physical units.
    /// </summary>
    public double DpiScale
    {
      get => (m_unit == SizeUnit.Pixels) ? m_resolution_scale : m_dpi;
      set
      {
        if (m_unit == SizeUnit.Pixels)
        {
          SetProperty(value, ref m_resolution_scale, nameof(DpiScale));
          RaisePropertyChanged(nameof(ResolutionInPixels));
        }
        else
          if (value > 0)
        {
          // The physical size is rescaled so the pixel count stays the same. For example, 10
          // inches at 72 DPI is 720 pixels, and changing to 144 DPI gives 5 inches, which is still
          // 720 pixels.
          m_width = (m_width * m_dpi) / value;
          m_height = (m_height * m_dpi) / value;
          SetProperty(value, ref m_dpi, nameof(DpiScale));
          RaisePropertyChanged(nameof(Width));
          RaisePropertyChanged(nameof(Height));
          RaisePropertyChanged(nameof(ResolutionInPixels));
        }
      }
    }

    public string DpiScaleLabel
    {
      get
      {
        // The label is rebuilt from the unit on every read, so a value set through the setter is
        // replaced at the next get.
        m_dpi_scale_label = m_unit == SizeUnit.Pixels ?
          Localization.LocalizeString("Scale:", 659) :
          Localization.LocalizeString("DPI", 726);
        return m_dpi_scale_label;
      }
      set => SetProperty(value, ref m_dpi_scale_label);
    }

    public int Passes
    {
      get => m_passes;
      set => SetProperty(value, ref m_passes);
    }

    public string ResolutionInPixels
    {
      get
      {
        // The text is built from the current pixel conversion. For example, 10 by 8 inches at 300
        // DPI shows 3000 x 2400.
        var w = GetBitmapSize();
        m_res_in_pixels = string.Format(
          Localization.LocalizeString("({0} x {1}) pixels", 727),
          w.Width, w.Height);
        return m_res_in_pixels;
      }
      set => SetProperty(value, ref m_res_in_pixels);
    }


    public bool ScaleDpi
    {
      get => m_scale_dpi;
      set
      {
        if (SetProperty(value, ref m_scale_dpi))
        {
          UpdatePreview();
        }
      }
    }

    public bool DrawGrid
    {
      get => m_draw_grid;
      set
      {
        if (SetProperty(value, ref m_draw_grid))
        {
          UpdatePreview();
        }
      }
    }

    public bool DrawAxes
    {
      get => m_draw_axes;
      set
      {
        if (SetProperty(value, ref m_draw_axes))
        {
          UpdatePreview();
        }
      }
    }

    public bool DrawGridAxes
    {
      get => m_draw_grid_axes;
      set
      {
        if (SetProperty(value, ref m_draw_grid_axes))
        {
          UpdatePreview();
        }
      }
    }

    public bool Transparent
    {
      get => m_transparent;
      set
      {
        if (SetProperty(value, ref m_transparent))
        {
          UpdatePreview();
        }
      }
    }

    public string Extension
    {
      get => m_extension;
      set => SetProperty(value, ref m_extension);
    }

    public string Filename
    {
      get => mfilename;
      set => SetProperty(value, ref mfilename);
    }

    public bool LockAspectRatio
    {
      get => m_lock_aspect_ratio;
      set
      {
        if (SetProperty(value, ref m_lock_aspect_ratio))
        {
          UpdateRatio();
        }
      }
    }

    public Resolutions ResolutionSource
    {
      get => m_resolution_source;
      set
      {
        if (SetProperty(value, ref m_resolution_source))
        {
          RaisePropertyChanged(nameof(IsCustomResolution));
          // A preset or viewport source overwrites the size and the ratio. Switching to Custom
          // keeps the current numbers so they can be edited.
          if (!IsCustomResolution)
          {
            CalculateSize();
            ConvertSize(SizeUnit.Pixels, m_unit);
            UpdateRatio();
            RaisePropertyChanged(nameof(Width));
            RaisePropertyChanged(nameof(Height));
            UpdatePreview();
          }
          RaisePropertyChanged(nameof(ResolutionInPixels));
        }
      }
    }

    public Eto.Drawing.Size BitmapSize
    {
      get => m_dialog_bitmap_size;
      set
      {
        // Only a transparent preview depends on the display size, through its checkerboard, so
        // other previews are not rebuilt.
        if (SetProperty(value, ref m_dialog_bitmap_size) && Transparent)
          UpdatePreview();
      }
    }

    public Eto.Drawing.Size GetBitmapSize()
    {
      return ConvertToPixels();
    }

    public Image ViewBitmap
    {
      get
      {
        // Read lazily: after UpdatePreview clears the image, the first read captures a new preview
        // on the calling thread.
        if (m_view_bitmap == null)
          GeneratePreview();

        return m_view_bitmap;
      }
      set
      {
        if (m_view_bitmap != value)
        {
          m_view_bitmap = value;
        }
      }
    }



    Image GenerateCheckerImage(Eto.Drawing.Size bmpSize)
    {
      // With no dialog size known, the checkerboard uses the image's own size. Otherwise it fits
      // the image into the dialog area and scales by the largest screen's logical pixel size, for
      // sharp drawing on high-density displays.
      var iSize = BitmapSize.IsEmpty ? bmpSize : Size.Round(bmpSize.FitTo(BitmapSize) * Screen.Screens.Max(s => s.LogicalPixelSize));

      var bmp = new Bitmap(iSize, PixelFormat.Format32bppRgba);
      using (var g = new Graphics(bmp))
      {
        var b = new SolidBrush(Color.FromArgb(100, 100, 100, 50));
        // Two passes of 10-pixel squares on a 20-pixel grid, the second offset by 10 in both
        // directions, make a checkerboard.
        for (int i = 0; i < iSize.Width; i += 20)
        {
          for (int j = 0; j < iSize.Height; j += 20)
          {
            g.FillRectangle(b, i, j, 10, 10);
          }
        }
        for (int i = 10; i < iSize.Width; i += 20)
        {
          for (int j = 10; j < iSize.Height; j += 20)
          {
            g.FillRectangle(b, i, j, 10, 10);
          }
        }
      }
      // The result is tagged with the dialog display size.
      return bmp.WithSize(BitmapSize);
    }

    async void ExecuteUpdateImage()
    {
      try
      {
        // Cancelling the earlier source before creating a new one makes only the last request in a
        // quick burst reach the capture.
        m_cancel_source?.Cancel();
        m_cancel_source = new CancellationTokenSource();
        var ct = m_cancel_source.Token;
        // The 500 ms wait throws OperationCanceledException, through its TaskCanceledException
        // subclass, if a newer request cancels this one during the wait.
        await Task.Delay(500, ct);

        var image = await Task.Run(() => BackgroundUpdate(ct), ct);
        if (image != null)
        {
          m_view_bitmap = image;
          RaisePropertyChanged(nameof(ViewBitmap));
        }
        // Clearing the source after success means the next request has nothing to cancel.
        m_cancel_source = null;
      }
      catch (OperationCanceledException)
      {
        // Cancelled requests are only counted. The image they would have produced is dropped.
        m_canceled_ops++;
      }
    }

    Image BackgroundUpdate(CancellationToken ct)
    {
      ct.ThrowIfCancellationRequested();
      // An index past the array or a null view yields no image rather than an exception.
      if (ViewIndex >= Views.Length || Views[ViewIndex] == null)
        return null;

      // Unlike GeneratePreview, this capture keeps the full pixel size and sets no preview flag or
      // pass limit.
      var bmpSize = GetBitmapSize();

      // Below 2 pixels on either side the capture is skipped and null is returned.
      if (bmpSize.Width < 2 || bmpSize.Height < 2)
        return null;

      var cap = new ViewCapture
      {
        Width = bmpSize.Width,
        Height = bmpSize.Height,
        DrawAxes = DrawAxes,
        DrawGrid = DrawGrid,
        DrawGridAxes = DrawGridAxes,
        TransparentBackground = Transparent,
      };
      var btmImg = cap.CaptureToBitmap(Views[ViewIndex]).ToEto();
      if (btmImg == null)
        return null;

      // Checks are placed between the expensive steps, so a request cancelled during the capture
      // stops before compositing.
      ct.ThrowIfCancellationRequested();

      if (Transparent)
      {
        var bmp = AddTransparencyMask(btmImg);
        if (bmp != null)
          btmImg = bmp;
      }

      ct.ThrowIfCancellationRequested();

      return btmImg;
    }

    private void UpdatePreview()
    {
      if (!m_update)
        return;
      // Only drops the cache. The new image is captured when a bound control rereads ViewBitmap
      // after this notice.
      m_view_bitmap = null;
      RaisePropertyChanged(nameof(ViewBitmap));
    }

    int count = 0;
    int m_canceled_ops = 0;
    /// <summary>
    /// The synchronous preview path. It shrinks the output size to at most 320 by 240 and limits
    /// realtime rendering to 10 passes, which keeps a raytraced preview short.
    /// </summary>
    void GeneratePreview()
    {
      if (ViewIndex >= Views.Length || Views[ViewIndex] == null)
        return;
      var bmpSize = GetBitmapSize();

      // Sizes under 3 pixels on a side leave the current image unchanged.
      if (bmpSize.Width < 3 || bmpSize.Height < 3)
        return;

      // The width is fitted first, then the height, keeping the ratio. 1920x1080 becomes 320x180.
      // 1080x1920 first becomes 320x568 and then 135x240.
      if (bmpSize.Width > 320 || bmpSize.Height > 240)
      {
        var ratio = (double)bmpSize.Width / (double)bmpSize.Height;
        if (bmpSize.Width > 320)
        {
          bmpSize.Width = 320;
          bmpSize.Height = (int)(320 / ratio);
          // Very wide or very tall sizes are kept at least 3 pixels on the short side.
          if (bmpSize.Height < 3)
            bmpSize.Height = 3;
        }
        if (bmpSize.Height > 240)
        {
          bmpSize.Height = 240;
          bmpSize.Width = (int)(240 * ratio);
          if (bmpSize.Width < 3)
            bmpSize.Width = 3;
        }
      }

      var cap = new ViewCapture
      {
        Width = bmpSize.Width,
        Height = bmpSize.Height,
        DrawAxes = DrawAxes,
        DrawGrid = DrawGrid,
        DrawGridAxes = DrawGridAxes,
        TransparentBackground = Transparent,
        Preview = true,
        RealtimeRenderPasses = 10
      };
      count++;
      // Raytraced views take longer to capture, so a line is written to the command window first.
      if (IsRaytrace)
        Rhino.RhinoApp.Write(Localization.LocalizeString("Generating preview\n", 604));
      var btmImg = cap.CaptureToBitmap(Views[ViewIndex]).ToEto();
      // A failed capture leaves the old image in the cache.
      if (btmImg != null)
      {
        if (Transparent)
        {
          var bmp = AddTransparencyMask(btmImg);
          if (bmp != null)
            btmImg = bmp;
        }

        m_view_bitmap = btmImg;
      }
    }

    /// <summary>
    /// Lays the capture over a checkerboard of the same size so transparent areas show as checks in
    /// the preview.
    /// </summary>
    Bitmap AddTransparencyMask(Image bmpImg)
    {
      var bmp = new Bitmap(bmpImg.Width, bmpImg.Height, PixelFormat.Format32bppRgba);
      using (var g = new Graphics(bmp))
      {
        g.DrawImage(GenerateCheckerImage(bmpImg.Size), 0, 0, bmp.Width, bmp.Height);
        g.DrawImage(bmpImg, 0, 0);
      }
      return bmp;
    }

    public bool IsRaytrace
    {
      get
      {
        // This reads the selected view directly, because the raytrace array skips null views.
        if (Views == null || ViewIndex >= Views.Length || Views[ViewIndex] == null)
          return false;
        return Views[ViewIndex].DisplayPipeline.DisplayPipelineAttributes.RealtimeDisplayId != System.Guid.Empty;
      }
    }

    public bool IsCustomResolution => m_resolution_source.Equals(Resolutions.Custom);

    /// <summary>
    /// True only for the three physical units. A SizeUnit value outside the four named here also
    /// gives false.
    /// </summary>
    public bool IsNotUnitsPixels
    {
      get => m_unit.Equals(SizeUnit.Inches) || m_unit.Equals(SizeUnit.Millimeters) || m_unit.Equals(SizeUnit.Centimeters);
    }

    // Unit conversion functions
    void ConvertSize(SizeUnit orgUnit, SizeUnit newUnit)
    {
      // convert width and height
      switch (orgUnit)
      {
        // Each target unit is handled for each source unit. A matching pair, or an unknown unit,
        // falls to a default branch and changes nothing. With Dpi at 0 or less, every case is
        // skipped.
        case SizeUnit.Pixels:
          switch (newUnit)
          {
            case SizeUnit.Inches:
              if (Dpi > 0)
              {
                m_height = m_height / Dpi;
                m_width = m_width / Dpi;
              }
              break;
            case SizeUnit.Millimeters:
              if (Dpi > 0)
              {
                m_height = 25.4 * (m_height / Dpi);
                m_width = 25.4 * (m_width / Dpi);
              }
              break;
            case SizeUnit.Centimeters:
              if (Dpi > 0)
              {
                m_height = 2.54 * (m_height / Dpi);
                m_width = 2.54 * (m_width / Dpi);
              }
              break;
            default:
              break;
          }
          break;
        case SizeUnit.Inches:
          switch (newUnit)
          {
            case SizeUnit.Pixels:
              if (Dpi > 0)
              {
                // Conversions into pixels truncate to whole numbers. For example, 2.5 inches at 96
                // DPI gives 240.
                m_height = (int)(m_height * Dpi);
                m_width = (int)(m_width * Dpi);
              }
              break;
            case SizeUnit.Millimeters:
              if (Dpi > 0)
              {
                // Conversions between physical units do not use DPI, but they still sit behind the
                // same Dpi > 0 guard.
                m_height = 25.4 * m_height;
                m_width = 25.4 * m_width;
              }
              break;
            case SizeUnit.Centimeters:
              if (Dpi > 0)
              {
                m_height = 2.54 * m_height;
                m_width = 2.54 * m_width;
              }
              break;
            default:
              break;
          }
          break;
        case SizeUnit.Millimeters:
          switch (newUnit)
          {
            case SizeUnit.Pixels:
              if (Dpi > 0)
              {
                m_height = (int)((m_height * Dpi) / 25.4);
                m_width = (int)((m_width * Dpi) / 25.4);
              }
              break;
            case SizeUnit.Inches:
              if (Dpi > 0)
              {
                m_height = m_height / 25.4;
                m_width = m_width / 25.4;
              }
              break;
            case SizeUnit.Centimeters:
              if (Dpi > 0)
              {
                m_height = m_height / 10;
                m_width = m_width / 10;
              }
              break;
            default:
              break;
          }
          break;
        case SizeUnit.Centimeters:
          switch (newUnit)
          {
            case SizeUnit.Pixels:
              if (Dpi > 0)
              {
                m_height = (int)((m_height * Dpi) / 2.54);
                m_width = (int)((m_width * Dpi) / 2.54);
              }
              break;
            case SizeUnit.Inches:
              if (Dpi > 0)
              {
                m_height = m_height / 2.54;
                m_width = m_width / 2.54;
              }
              break;
            case SizeUnit.Millimeters:
              if (Dpi > 0)
              {
                m_height = m_height * 10;
                m_width = m_width * 10;
              }
              break;
            default:
              break;
          }
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Sets the size in pixels from the source, without converting it into the current unit.
    /// Callers follow it with ConvertSize(Pixels, m_unit). Custom falls to the default branch and
    /// keeps the current values.
    /// </summary>
    void CalculateSize()
    {
      switch (m_resolution_source)
      {
        case Resolutions.Viewport:
          // This guard also skips null entries in Views, like the capture paths.
          if (Views != null && ViewIndex < Views.Length && Views[ViewIndex] != null)
          {
            m_width = Views[ViewIndex].ActiveViewport.Size.Width;
            m_height = Views[ViewIndex].ActiveViewport.Size.Height;
          }
          break;
        case Resolutions.R640X480:
          m_width = 640;
          m_height = 480;
          break;
        case Resolutions.R800X600:
          m_width = 800;
          m_height = 600;
          break;
        case Resolutions.R1024X768:
          m_width = 1024;
          m_height = 768;
          break;
        case Resolutions.R1280X960:
          m_width = 1280;
          m_height = 960;
          break;
        case Resolutions.R1600X1200:
          m_width = 1600;
          m_height = 1200;
          break;
        case Resolutions.R2048X1536:
          m_width = 2048;
          m_height = 1536;
          break;
        case Resolutions.R2560X1920:
          m_width = 2560;
          m_height = 1920;
          break;
        case Resolutions.R3200X2400:
          m_width = 3200;
          m_height = 2400;
          break;
        case Resolutions.R852X480:
          m_width = 852;
          m_height = 480;
          break;
        case Resolutions.R1280X720:
          m_width = 1280;
          m_height = 720;
          break;
        case Resolutions.R1366X768:
          m_width = 1366;
          m_height = 768;
          break;
        case Resolutions.R1920X1080:
          m_width = 1920;
          m_height = 1080;
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// In pixels the size is multiplied by the resolution scale, so 800 at scale 2 gives 1600. The
    /// physical units ignore the scale and multiply by DPI instead, so 254 mm at 72 DPI gives 720.
    /// With Dpi at 0 or less, the result is 0x0, which both capture paths treat as too small.
    /// </summary>
    public Eto.Drawing.Size ConvertToPixels()
    {
      var res = new Eto.Drawing.Size();
      switch (m_unit)
      {
        case SizeUnit.Pixels:
          res.Width = (int)(m_width * m_resolution_scale);
          res.Height = (int)(m_height * m_resolution_scale);
          break;
        case SizeUnit.Inches:
          if (Dpi > 0)
          {
            res.Height = (int)(m_height * Dpi);
            res.Width = (int)(m_width * Dpi);
          }
          break;
        case SizeUnit.Millimeters:
          if (Dpi > 0)
          {
            res.Height = (int)((m_height * Dpi) / 25.4);
            res.Width = (int)((m_width * Dpi) / 25.4);
          }
          break;
        case SizeUnit.Centimeters:
          if (Dpi > 0)
          {
            res.Height = (int)((m_height * Dpi) / 2.54);
            res.Width = (int)((m_width * Dpi) / 2.54);
          }
          break;
        default:
          break;
      }

      return res;
    }

    /// <summary>
    /// Localized display names for each size unit, one per SizeUnit case handled above.
    /// </summary>
    public static Dictionary<SizeUnit, string> units = new Dictionary<SizeUnit, string>
        {
            { SizeUnit.Pixels, Localization.LocalizeString("pixels", 900) },
            { SizeUnit.Inches, Localization.LocalizeString("inches", 901) },
            { SizeUnit.Millimeters, Localization.LocalizeString("millimeters", 902) },
            { SizeUnit.Centimeters, Localization.LocalizeString("centimeters", 903) }
        };

    /// <summary>
    /// The same four units as command-line option values, in the order pixels, inches, millimeters,
    /// centimeters.
    /// </summary>
    public static List<LocalizeStringPair> localized_units = new List<LocalizeStringPair>(4)
    {
      Localization.LocalizeCommandOptionValue("pixels", 900),
      Localization.LocalizeCommandOptionValue("inches", 901),
      Localization.LocalizeCommandOptionValue("millimeters", 902),
      Localization.LocalizeCommandOptionValue("centimeters", 903),
    };

    /// <summary>
    /// Localized display names for every resolution source. The fixed entries match the sizes that
    /// CalculateSize assigns.
    /// </summary>
    public static Dictionary<Resolutions, string> resolutions = new Dictionary<Resolutions, string>
        {
            { Resolutions.Viewport,  Localization.LocalizeString("Viewport", 936) },
            { Resolutions.Custom,  Localization.LocalizeString("Custom", 940) },
            { Resolutions.R640X480, Localization.LocalizeString("640 x 480", 945) },
            { Resolutions.R800X600, Localization.LocalizeString("800 x 600", 946) },
            { Resolutions.R1024X768, Localization.LocalizeString("1024 x 768", 947) },
            { Resolutions.R1280X960, Localization.LocalizeString("1280 x 960", 948) },
            { Resolutions.R1600X1200, Localization.LocalizeString("1600 x 1200", 949) },
            { Resolutions.R2048X1536,Localization.LocalizeString("2048 x 1536", 950) },
            { Resolutions.R2560X1920, Localization.LocalizeString("2560 x 1920", 951) },
            { Resolutions.R3200X2400, Localization.LocalizeString("3200 x 2400", 952) },
            { Resolutions.R852X480, Localization.LocalizeString("852 x 480", 953) },
            { Resolutions.R1280X720, Localization.LocalizeString("1280 x 720", 954) },
            { Resolutions.R1366X768, Localization.LocalizeString("1366 x 768", 955) },
            { Resolutions.R1920X1080, Localization.LocalizeString("1920 x 1080", 956) }
        };
  }
}
