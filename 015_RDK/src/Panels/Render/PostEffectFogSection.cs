/*
 * Provides the settings section for the fog post effect: it builds Eto controls for strength,
 * colour, start and end distance, noise, feathering, a selectable image area and a background
 * flag, and exchanges their values with the post effect through the controller's reader and
 * writer. DisplayData copies stored parameters into the controls, and ApplyDataChange writes every
 * control value back and commits under the RdkRenderingPostEffects provider id. Control handlers
 * are attached after load, detached on unload, and detached around DisplayData, so filling
 * controls in code does not write back. The pick buttons ask native code for a point or rectangle
 * on the render frame image, or on the viewport when no rendering reader exists, then store a
 * picked colour, depth or normalized area.
 */
using System;

using Rhino.Render.PostEffects;
using Rhino.UI.Controls;
using Rhino.UI;

using Eto.Drawing;
using Eto.Forms;

using Rhino.Runtime;
using RDK.Controls;
using Rhino.Display;

namespace RDK.Panels.Render
{
  /// <summary>
  /// Panel section for the post effect whose built-in name is "fog"; each value goes through
  /// Controller() and PepId(), which come from PostEffectSection.
  /// </summary>
  class PostEffectFogSection : PostEffectSection
  {
    /// <summary>
    /// Components are created before the layout because InitializeLayout places the fields they
    /// assign; handlers are not attached here but in OnLoadComplete, after the control exists on
    /// screen.
    /// </summary>
    public PostEffectFogSection()
    {
      InitializeComponents();
      InitializeLayout();

      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;
    }

    protected override void OnLostFocus(EventArgs e)
    {
      base.OnLostFocus(e);
    }

    public override LocalizeStringPair Caption => new LocalizeStringPair("Fog Properties", Localization.LocalizeString("Fog Properties", 1369));

    /// <summary>
    /// Reported height is the laid-out content height plus two pixels of margin.
    /// </summary>
    public override int SectionHeight => Content.Height + 2;

    public override string BuiltInName() => SS_PEP_FOG;

    /// <summary>
    /// Declares the effect as an Early post effect type.
    /// </summary>
    public override PostEffectType Type() => PostEffectType.Early;

    private void InitializeComponents()
    {
      // Create the controls.
      m_sliderStrength = new Rhino.UI.Controls.Slider(this);

      // Noise accepts values from zero upward and shows one decimal place.
      m_editNoise = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0.0,
        DecimalPlaces = 1,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Default,
        HideAlternateTextWhenValueChanges = true,
        TextAlignment = TextAlignment.Left
      };

      m_editStartDistance = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0.0,
        DecimalPlaces = 1,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Default,
        HideAlternateTextWhenValueChanges = true,
        TextAlignment = TextAlignment.Left
      };

      m_editEndDistance = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0.0,
        DecimalPlaces = 1,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Default,
        HideAlternateTextWhenValueChanges = true,
        TextAlignment = TextAlignment.Left
      };

      // Feathering is edited more finely than the distances, with three decimals and steps of
      // 0.01.
      m_editFeathering = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0.0,
        DecimalPlaces = 3,
        Increment = 0.01,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Default,
        HideAlternateTextWhenValueChanges = true,
        TextAlignment = TextAlignment.Left
      };

      // Icons are 16 pixels inside 20-pixel buttons; each resource path switches to its dark-mode
      // variant when the host runs in dark mode.
      const int button_size = 20, icon_size = 16;
      var pick_start_end_distance_icon_path = HostUtils.RunningInDarkMode ? "RDK.Resources.Pick_Start_End_Distance_darkmode.ico" : "RDK.Resources.Pick_Start_End_Distance.ico";
      var pick_start_distance_icon_path = HostUtils.RunningInDarkMode ? "RDK.Resources.Pick_Start_Distance_darkmode.ico" : "RDK.Resources.Pick_Start_Distance.ico";
      var pick_fog_color_icon_path = HostUtils.RunningInDarkMode ? "RDK.Resources.Pick_Fog_Color_darkmode.ico" : "RDK.Resources.Pick_Fog_Color.ico";

      m_area_control = new AreaControl { Size = new Size(200, 100) };
      m_colorFog = new ColorButton();
      m_btPick = new Button { Image = Icon.FromResource(pick_fog_color_icon_path).WithSize(icon_size, icon_size), Size = new Size(button_size, button_size) };
      // The start and end distance buttons share the same icon; the area button uses the
      // start-distance icon with its text underneath.
      m_btPickStartDistance = new Button { Image = Icon.FromResource(pick_start_end_distance_icon_path).WithSize(icon_size, icon_size), Size = new Size(button_size, button_size) };
      m_btPickEndDistance = new Button { Image = Icon.FromResource(pick_start_end_distance_icon_path).WithSize(icon_size, icon_size), Size = new Size(button_size, button_size) };
      m_btPickArea = new Button { Text = Localization.LocalizeString("Select Area", 1379), Image = Icon.FromResource(pick_start_distance_icon_path).WithSize(icon_size, icon_size), ImagePosition = ButtonImagePosition.Above };
      m_checkFogBackground = new CheckBox { Text = Localization.LocalizeString("Fog background", 1380) };
    }

    private void InitializeLayout()
    {
      // Lay them out.
      var spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Medium);
      // The first table holds label rows: a top-aligned label, a control that takes the spare
      // width, and an optional pick button in the third cell (empty for strength).
      TableLayout layout;

      layout = new TableLayout { Spacing = spacing };
      layout.Rows.Add(new TableRow(new Label { Text = Localization.LocalizeString("Strength:", 1382), VerticalAlignment = VerticalAlignment.Top }, new TableCell(m_sliderStrength, true), null));
      layout.Rows.Add(new TableRow(new Label { Text = Localization.LocalizeString("Fog Color:", 1384), VerticalAlignment = VerticalAlignment.Top }, new TableCell(m_colorFog, true), new TableCell(m_btPick)));
      layout.Rows.Add(new TableRow(new Label { Text = Localization.LocalizeString("Start distance:", 1389), VerticalAlignment = VerticalAlignment.Top }, new TableCell(m_editStartDistance, true), new TableCell(m_btPickStartDistance)));
      layout.Rows.Add(new TableRow(new Label { Text = Localization.LocalizeString("End distance:", 1390), VerticalAlignment = VerticalAlignment.Top }, new TableCell(m_editEndDistance, true), new TableCell(m_btPickEndDistance)));
      var dist_group = layout;

      // The outer table nests the labelled group as its first row, then the area preview, the area
      // button, the checkbox and the feathering row.
      layout = new TableLayout { Spacing = spacing };
      layout.Rows.Add(dist_group);
      layout.Rows.Add(new TableRow(new TableCell(m_area_control, true)));
      layout.Rows.Add(new TableRow(new TableCell(m_btPickArea, true)));
      layout.Rows.Add(new TableRow(new TableCell(m_checkFogBackground, true)));
      // Feathering is a horizontal strip whose label and edit box keep their natural widths
      // instead of stretching.
      layout.Rows.Add(TableLayout.Horizontal(spacing.Width, new TableCell(new Label { Text = Localization.LocalizeString("Feathering:", 1391), VerticalAlignment = VerticalAlignment.Top }, false), new TableCell(m_editFeathering, false)));
      // The trailing null row absorbs leftover height so the rows above stay packed at the top.
      layout.Rows.Add(null);

      Content = layout;
    }

    /// <summary>
    /// Controls are first synced, then the handlers are attached, so user edits start writing
    /// parameters only after load.
    /// </summary>
    private void OnLoadComplete(object sender, EventArgs e)
    {
      EnableDisableControls();
      RegisterControlEvents();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    void RegisterControlEvents()
    {
      // m_enable_events guards against subscribing twice, which would write each change twice.
      if (!m_enable_events)
      {
        m_sliderStrength.PropertyChanged += OnFogStrengthSliderValueChanged;
        m_editNoise.ValueChanged += OnChangeAnything;
        m_editStartDistance.ValueChanged += OnChangeAnything;
        m_editEndDistance.ValueChanged += OnChangeAnything;
        m_area_control.OnAreaChangedEvent += OnChangeAnything;
        m_editFeathering.ValueChanged += OnChangeAnything;
        m_colorFog.PropertyChanged += OnBnClickedColor;
        m_btPick.Click += OnBnClickedPick;
        m_btPickStartDistance.Click += OnBnClickedStartDistance;
        m_btPickEndDistance.Click += OnBnClickedEndDistance;
        m_btPickArea.Click += OnBnClickedPickArea;
        m_checkFogBackground.CheckedChanged += OnBnClickedBackground;
        KeyDown += OnKeyDown;

        m_enable_events = true;
      }
    }

    /// <summary>
    /// Mirrors RegisterControlEvents and only detaches when handlers are attached.
    /// </summary>
    void UnRegisterControlEvents()
    {
      if (m_enable_events)
      {
        m_sliderStrength.PropertyChanged -= OnFogStrengthSliderValueChanged;
        m_editNoise.ValueChanged -= OnChangeAnything;
        m_editStartDistance.ValueChanged -= OnChangeAnything;
        m_editEndDistance.ValueChanged -= OnChangeAnything;
        m_area_control.OnAreaChangedEvent -= OnChangeAnything;
        m_editFeathering.ValueChanged -= OnChangeAnything;
        m_colorFog.PropertyChanged -= OnBnClickedColor;
        m_btPick.Click -= OnBnClickedPick;
        m_btPickStartDistance.Click -= OnBnClickedStartDistance;
        m_btPickEndDistance.Click -= OnBnClickedEndDistance;
        m_btPickArea.Click -= OnBnClickedPickArea;
        m_checkFogBackground.CheckedChanged -= OnBnClickedBackground;
        KeyDown -= OnKeyDown;

        m_enable_events = false;
      }
    }

    /// <summary>
    /// The slider raises PropertyChanged for several properties; only the "OnEndChanged"
    /// notification writes parameters, so other notifications during a drag write nothing.
    /// </summary>
    private void OnFogStrengthSliderValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName.Equals("OnEndChanged"))
      {
        OnChangeAnything(sender, e);
      }
    }

    void OnBnClickedColor(object sender, EventArgs e)
    {
      var c = m_colorFog.Color;
      SetFogColor(c.Value);
    }

    // onBnClickedPick
    void OnBnClickedPick(object sender, EventArgs e)
    {
      var controller = Controller();
      if (null == controller)
        return;

      var reader = controller.PostEffectsReader;
      int x = 0, y = 0;
      // A render frame takes precedence; the viewport pick is used only when no rendering reader
      // exists but a post-effects reader does.
      var render_frame = controller.RenderingReader;
      if (null != render_frame)
      {
        if (!UnsafeNativeMethods.Rdk_RenderFrame_PickPointOnImage(render_frame.RhinoDocumentId(), UnsafeNativeMethods.RdkRendering_PickTypes.POINT_COLOR, ref x, ref y))
          return;
      }
      else if (null != reader)
      {
        if (!UnsafeNativeMethods.Rdk_Viewport_PickPointOnImage(UnsafeNativeMethods.RdkRendering_PickTypes.POINT_COLOR, ref x, ref y))
          return;
      }

      var color = new Rhino.Display.Color4f();
      var got_it = false;
      if (null != reader)
        got_it = reader.GetColor(x, y, false, ref color);

      if (got_it)
      {
        var writer_to_use = controller.PostEffectsWriter;
        if (null != writer_to_use)
        {
          var value = new Rhino.Render.Variant(color);
          // A successful write is committed; a failed one is discarded so the writer holds no
          // pending change.
          if (writer_to_use.SetParameter(PepId(), SS_PEP_FOG_COLOR, value))
          {
            controller.Commit(DataSource.ProviderIds.RdkRenderingPostEffects);
          }
          else
          {
            controller.Discard(DataSource.ProviderIds.RdkRenderingPostEffects);
          }
        }
      }
    }

    void OnBnClickedStartDistance(object sender, EventArgs e)
    {
      GetDistance(true);
    }
    void OnBnClickedEndDistance(object sender, EventArgs e)
    {
      GetDistance(false);
    }

    // getDistance
    bool GetDistance(bool bStart)
    {
      // Gets the distance to the closest surface at the picked point.
      var controller = Controller();
      if (null == controller)
        return false;

      var reader = controller.PostEffectsReader;
      int x = 0, y = 0;
      var render_frame = controller.RenderingReader;
      if (null != render_frame)
      {
        if (!UnsafeNativeMethods.Rdk_RenderFrame_PickPointOnImage(render_frame.RhinoDocumentId(), UnsafeNativeMethods.RdkRendering_PickTypes.POINT_DEPTH, ref x, ref y))
          return false;
      }
      else if (null != reader)
      {
        if (!UnsafeNativeMethods.Rdk_Viewport_PickPointOnImage(UnsafeNativeMethods.RdkRendering_PickTypes.POINT_DEPTH, ref x, ref y))
          return false;
      }

      var dist = 0.0f;
      var rc = false;
      var got_it = false;
      if (null != reader)
        got_it = reader.GetDepth(x, y, ref dist);

      if (got_it)
      {
        // A negative depth is rejected with an error box titled by which distance was being
        // picked.
        if (dist >= 0.0)
        {
          var writer_to_use = controller.PostEffectsWriter;
          if (null != writer_to_use)
          {
            var name = bStart ? SS_PEP_FOG_START_DISTANCE : SS_PEP_FOG_END_DISTANCE;
            var value = new Rhino.Render.Variant(dist);
            if (writer_to_use.SetParameter(PepId(), name, value))
            {
              controller.Commit(DataSource.ProviderIds.RdkRenderingPostEffects);
              rc = true;
            }
            else
            {
              controller.Discard(DataSource.ProviderIds.RdkRenderingPostEffects);
            }
          }
        }
        else
        {
          var caption = bStart ? Localization.LocalizeString("Start distance", 1392) : Localization.LocalizeString("End distance", 1393);
          var message = Localization.LocalizeString("The chosen distance is invalid or too far away", 1394);

          Eto.Forms.MessageBox.Show(this, message, caption, MessageBoxType.Error);
        }
      }

      return rc;
    }

    /// <summary>
    /// Picks a pixel rectangle and stores it as fractions of the image size. For example, with a
    /// 400 by 200 image, l = 100 and t = 50 become Left 0.25 and Top 0.25.
    /// </summary>
    void OnBnClickedPickArea(object sender, EventArgs e)
    {
      // This lets the user use the mouse to select the sub-rectangle of the image that
      // will be filtered.
      var controller = Controller();
      if (null == controller)
        return;

      var reader = controller.PostEffectsReader;
      int l = 0, t = 0, r = 0, b = 0, w = 0, h = 0;
      var render_frame = controller.RenderingReader;
      if (null != render_frame)
      {
        if (!UnsafeNativeMethods.Rdk_RenderFrame_PickRectangleOnImage(render_frame.RhinoDocumentId(), ref l, ref t, ref r, ref b))
          return;

        // On the render-frame path the native pick returns no size, so width and height come from
        // the render window. If no window is found they stay zero and the size check below rejects
        // the pick.
        var wnd = Rhino.Render.RenderWindow.FromSessionId(render_frame.SessionId());
        if (null != wnd)
        {
          var wnd_size = wnd.Size();
          w = wnd_size.Width;
          h = wnd_size.Height;
        }
      }
      else if (null != reader)
      {
        if (!UnsafeNativeMethods.Rdk_Viewport_PickRectangleOnImage(ref l, ref t, ref r, ref b, ref w, ref h))
          return;
      }

      var severity = MessageBoxType.Error;

      var invalid_message = Localization.LocalizeString("The chosen distance is invalid or too far away", 1407);

      var sz = new Size(w, h);
      // The size check also keeps the divisions below from dividing by zero.
      if (sz.IsEmpty || sz.IsZero)
      {
        Eto.Forms.MessageBox.Show(this, invalid_message, Localization.LocalizeString("Focal distance", 1408), severity);
        return;
      }

      var rect = new RectangleF
      {
        Left = l / (float)sz.Width,
        Top = t / (float)sz.Height, 
        Right = r / (float)sz.Width,
        Bottom = b / (float)sz.Height
      };

      // A rectangle that Eto reports as empty or zero after normalization is rejected with the
      // same error.
      if (rect.IsEmpty || rect.IsZero)
      {
        Eto.Forms.MessageBox.Show(this, invalid_message, Localization.LocalizeString("Focal distance", 1408), severity);
        return;
      }

      var writer_to_use = controller.PostEffectsWriter;
      if (null != writer_to_use)
      {
        // The && chain stops at the first failed SetParameter; any failure discards the change so
        // no partly written rectangle is committed.
        var all_good =
          writer_to_use.SetParameter(PepId(), SS_PEP_FOG_LEFT, new Rhino.Render.Variant(rect.Left)) &&
          writer_to_use.SetParameter(PepId(), SS_PEP_FOG_TOP, new Rhino.Render.Variant(rect.Top)) &&
          writer_to_use.SetParameter(PepId(), SS_PEP_FOG_RIGHT, new Rhino.Render.Variant(rect.Right)) &&
          writer_to_use.SetParameter(PepId(), SS_PEP_FOG_BOTTOM, new Rhino.Render.Variant(rect.Bottom));

        if (all_good)
        {
          controller.Commit(DataSource.ProviderIds.RdkRenderingPostEffects);
        }
        else
        {
          controller.Discard(DataSource.ProviderIds.RdkRenderingPostEffects);
        }
      }
    }

    void OnBnClickedBackground(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Every value-type control shares this handler, which rewrites all parameters at once rather
    /// than just the one that changed.
    /// </summary>
    void OnChangeAnything(object sender, EventArgs e)
    {
      ApplyDataChange();
    }

    /// <summary>
    /// Pressing Escape in the section shows the post effect's help.
    /// </summary>
    void OnKeyDown(object sender, KeyEventArgs e)
    {
      if (Keys.Escape == e.Key)
      {
        OnHelpClick(sender, e);
      }
    }

    /// <summary>
    /// Help is shown by the post-effects reader for this effect's id; nothing happens without a
    /// controller or reader.
    /// </summary>
    void OnHelpClick(object sender, EventArgs e)
    {
      // display help
      var controller = Controller();
      if (null == controller)
        return;

      var reader = controller.PostEffectsReader;
      if (null == reader) return;
      reader.DisplayHelp(PepId());
    }

    // All our own functions ===========

    public override void DisplayData()
    {
      // Handlers are detached only after controller and reader are confirmed; the early returns
      // leave them attached and touch no controls.
      base.DisplayData();

      var controller = Controller();
      if (null == controller)
        return;

      var reader = controller.PostEffectsReader;
      if (null == reader)
        return;

      UnRegisterControlEvents();

      // One Variant is reused for each scalar read; a control is updated only when its parameter
      // was read successfully.
      var value = new Rhino.Render.Variant();
      if (reader.GetParameter(PepId(), SS_PEP_FOG_BACKGROUND, ref value))
        m_checkFogBackground.Checked = value.ToBoolean();

      m_colorFog.Color = FogColor();

      var id = PepId();
      var t = new Rhino.Render.Variant();
      var l = new Rhino.Render.Variant();
      var b = new Rhino.Render.Variant();
      var r = new Rhino.Render.Variant();
      // The area preview is updated only when all four sides are read; otherwise it keeps its
      // previous rectangle and aspect ratio.
      if (reader.GetParameter(id, SS_PEP_FOG_TOP, ref t) &&
          reader.GetParameter(id, SS_PEP_FOG_LEFT, ref l) &&
          reader.GetParameter(id, SS_PEP_FOG_BOTTOM, ref b) &&
          reader.GetParameter(id, SS_PEP_FOG_RIGHT, ref r))
      {
        var fraction = RectangleF.FromSides((float)l.ToDouble(), (float)t.ToDouble(), (float)r.ToDouble(), (float)b.ToDouble());

        // The size stays empty unless a render window is found, which makes the aspect ratio fall
        // back to 1 below.
        var sz = Size.Empty; // Invalid.

        var render_frame = controller.RenderingReader;
        if (null != render_frame)
        {
          var wnd = Rhino.Render.RenderWindow.FromSessionId(render_frame.SessionId());
          if (null != wnd)
          {
            var s = wnd.Size();
            sz = new Size(s.Width, s.Height);

            // The rendering window in the render frame holds the original image,
            // not the post processed one, so get the post processed one and
            // display that in the image that the user can select the area on.
            var bmp = render_frame.GetRenderedImage();
            if (null != bmp)
            {
              var b1 = bmp.ToEto();
              // The preview bitmap is scaled to the window size so the fractions map onto the same
              // pixel grid the user picks on.
              if (bmp.Size != s)
              {
                // Sizes don't match so scale to fit.
                b1 = new Bitmap(b1, sz.Width, sz.Height, ImageInterpolation.Default);
              }
              m_area_control.Image = b1;
            }
          }
        }

        // For example, an 800 by 600 window gives an aspect ratio of about 1.333.
        var aspect_ratio = sz.IsEmpty ? 1f : (sz.Width / (float)sz.Height);

        m_area_control.AreaAsFraction = fraction;
        m_area_control.AspectRation = aspect_ratio;
      }

      if (reader.GetParameter(id, SS_PEP_FOG_END_DISTANCE, ref value))
        m_editEndDistance.Value = value.ToDouble();

      if (reader.GetParameter(id, SS_PEP_FOG_FEATHERING, ref value))
        m_editFeathering.Value = value.ToDouble();

      if (reader.GetParameter(id, SS_PEP_FOG_NOISE, ref value))
        m_editNoise.Value = value.ToDouble();

      if (reader.GetParameter(id, SS_PEP_FOG_START_DISTANCE, ref value))
        m_editStartDistance.Value = value.ToDouble();

      if (reader.GetParameter(id, SS_PEP_FOG_STRENGTH, ref value))
      {
        // Stored strength is a fraction; values above 1 are clamped, so 0.35 shows as 35 and 1.7
        // shows as 100 on the slider. ApplyDataChange divides by 100 on the way back.
        var v = Math.Min(1.0, value.ToDouble());   // better not be too big.
        m_sliderStrength.Value1 = v * 100.0; // value is 0..1. slider is 0..100
      }

      // Reattaching here resumes writing user edits once every control holds the stored value.
      RegisterControlEvents();
    }

    public override void EnableDisableControls()
    {
    }

    /// <summary>
    /// Returns the stored fog colour as an Eto colour. The fallback below is returned when there is
    /// no controller, no reader or no stored colour.
    /// </summary>
    Color FogColor()
    {
      var rc = new Color(217f, 217f, 217f, 1f);  // default color.

      var controller = Controller();
      if (null == controller)
        return rc;

      var reader = controller.PostEffectsReader;
      if (null == reader)
        return rc;

      var value = new Rhino.Render.Variant();
      if (!reader.GetParameter(PepId(), SS_PEP_FOG_COLOR, ref value))
        return rc;

      return value.ToColor4f().ToEto();
    }

    /// <summary>
    /// Converts the Eto colour through its byte channels into a System.Drawing colour, then into a
    /// Color4f, writes it, and commits or discards depending on whether the write succeeded.
    /// </summary>
    void SetFogColor(Color c)
    {
      var controller = Controller();
      if (null == controller)
        return;

      var writer = controller.PostEffectsWriter;
      if (null == writer)
        return;

      var col = new Rhino.Display.Color4f(System.Drawing.Color.FromArgb(c.Ab, c.Rb, c.Gb, c.Bb));
      var value = new Rhino.Render.Variant(col);

      if (writer.SetParameter(PepId(), SS_PEP_FOG_COLOR, value))
      {
        controller.Commit(DataSource.ProviderIds.RdkRenderingPostEffects);
      }
      else
      {
        controller.Discard(DataSource.ProviderIds.RdkRenderingPostEffects);
      }
    }

    /// <summary>
    /// Writes every parameter from the current control values and then commits. The individual
    /// SetParameter results are not checked, so the commit happens even if some writes fail.
    /// </summary>
    void ApplyDataChange()
    {
      var controller = Controller();
      if (null == controller)
        return;

      var writer = controller.PostEffectsWriter;
      if (null == writer)
        return;

      writer.SetParameter(PepId(), SS_PEP_FOG_BACKGROUND, new Rhino.Render.Variant(m_checkFogBackground.Checked));

      writer.SetParameter(PepId(), SS_PEP_FOG_START_DISTANCE, new Rhino.Render.Variant(m_editStartDistance.Value));
      writer.SetParameter(PepId(), SS_PEP_FOG_END_DISTANCE, new Rhino.Render.Variant(m_editEndDistance.Value));
      // The slider works in 0..100 and the parameter in 0..1, so a slider value of 35 is stored as
      // 0.35.
      writer.SetParameter(PepId(), SS_PEP_FOG_STRENGTH, new Rhino.Render.Variant(m_sliderStrength.Value1 / 100.0));
      writer.SetParameter(PepId(), SS_PEP_FOG_NOISE, new Rhino.Render.Variant(m_editNoise.Value));
      writer.SetParameter(PepId(), SS_PEP_FOG_FEATHERING, new Rhino.Render.Variant(m_editFeathering.Value));

      // The area control already holds fractions, so they are written without further scaling.
      var rect = m_area_control.AreaAsFraction;

      writer.SetParameter(PepId(), SS_PEP_FOG_TOP, new Rhino.Render.Variant(rect.Top));
      writer.SetParameter(PepId(), SS_PEP_FOG_LEFT, new Rhino.Render.Variant(rect.Left));
      writer.SetParameter(PepId(), SS_PEP_FOG_BOTTOM, new Rhino.Render.Variant(rect.Bottom));
      writer.SetParameter(PepId(), SS_PEP_FOG_RIGHT, new Rhino.Render.Variant(rect.Right));

      // Process the actions just performed.
      controller.Commit(DataSource.ProviderIds.RdkRenderingPostEffects);
    }

    // Fog parameters
    static readonly string SS_PEP_FOG = "fog";
    /// <summary>
    /// Parameter names passed to GetParameter and SetParameter for this effect; SS_PEP_FOG is the
    /// name returned by BuiltInName.
    /// </summary>
    static readonly string SS_PEP_FOG_LEFT = "left";
    static readonly string SS_PEP_FOG_TOP = "top";
    static readonly string SS_PEP_FOG_RIGHT = "right";
    static readonly string SS_PEP_FOG_BOTTOM = "bottom";
    static readonly string SS_PEP_FOG_START_DISTANCE = "start-distance";
    static readonly string SS_PEP_FOG_END_DISTANCE = "end-distance";
    static readonly string SS_PEP_FOG_STRENGTH = "strength";
    static readonly string SS_PEP_FOG_FEATHERING = "feathering";
    static readonly string SS_PEP_FOG_NOISE = "noise";
    static readonly string SS_PEP_FOG_BACKGROUND = "background";
    static readonly string SS_PEP_FOG_COLOR = "color";

    Rhino.UI.Controls.Slider m_sliderStrength;
    NumericUpDownWithUnitParsing m_editNoise;
    ColorButton m_colorFog;
    Button m_btPick;
    NumericUpDownWithUnitParsing m_editStartDistance;
    Button m_btPickStartDistance;
    NumericUpDownWithUnitParsing m_editEndDistance;
    Button m_btPickEndDistance;
    AreaControl m_area_control;
    Button m_btPickArea;
    CheckBox m_checkFogBackground;
    NumericUpDownWithUnitParsing m_editFeathering;
    /// <summary>
    /// True while the control handlers are attached; read and flipped only by RegisterControlEvents
    /// and UnRegisterControlEvents.
    /// </summary>
    bool m_enable_events;
  }
}
