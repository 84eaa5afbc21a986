/*
 * Edits the depth-of-field post effect's settings in a render panel section: blur strength, max
 * blurring, focal distance and a blur-background flag. DisplayData reads each parameter from the
 * controller's PostEffectsReader into the controls, and any control change writes all four back
 * through PostEffectsWriter and commits them. Control events are hooked on LoadComplete and
 * unhooked on UnLoad, and DisplayData unhooks them while it fills the controls. A pick button lets
 * the user click a point on the rendered image or viewport, and the depth found there becomes the
 * focal distance.
 */
using System;
using Rhino;
using Rhino.Render;
using Rhino.Render.PostEffects;
using Rhino.UI;
using Rhino.UI.Controls;
using Eto.Forms;
using Eto.Drawing;

namespace RDK.Panels.Render
{
  class PostEffectDofSection : PostEffectSection
  {
    /// <summary>
    /// Parameter names passed to the reader and writer together with PepId(); the first one is also
    /// returned by BuiltInName as the effect's built-in name.
    /// </summary>
    private static readonly string SS_PEP_DOF = "depth-of-field";
    private static readonly string SS_PEP_DOF_BLUR_BACKGROUND = "blur-background";
    private static readonly string SS_PEP_DOF_BLUR_FOCAL_DISTANCE = "focal-distance";
    private static readonly string SS_PEP_DOF_BLUR_BLUR_AMOUNT = "blur-amount";
    private static readonly string SS_PEP_DOF_BLUR_MAX_BLURRING = "max-blurring";

    private NumericUpDownWithUnitParsing m_editBlurStrength;
    private NumericUpDownWithUnitParsing m_editMaxBlurring;
    private NumericUpDownWithUnitParsing m_editFocalDistance;
    private Button                       m_buttonPickFocalDistance;
    private CheckBox                     m_checkBlurBackground;
    /// <summary>
    /// Tracks whether handlers are attached, so repeated register or unregister calls never add or
    /// remove a handler twice.
    /// </summary>
    private bool                         m_events_enabled;

    #region --constructor / deconstructor--
    /// <summary>
    /// Controls must exist before InitializeLayout, because the layout places the fields directly;
    /// handlers are attached later, when loading completes.
    /// </summary>
    public PostEffectDofSection() : base()
    {
      InitializeComponents();

      InitializeLayout();

      // Register Eto events.
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }
    #endregion

    #region --PostEffectSection overrides--
    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Depth of Field Properties", Localization.LocalizeString("Depth of Field Properties", 1395)); } // RDK_DOF_PANEL_NAME
    }
    public override int SectionHeight
    {
      get { return base.Content.Height + 2; } // Provides a slightly tighter fit for the user interface.
    }
    public override string BuiltInName()
    {
      return SS_PEP_DOF;
    }
    public override PostEffectType Type()
    {
      return PostEffectType.Early;
    }
    #endregion

    #region --initialization--
    void InitializeComponents()
    {
      // All three editors share the same update mode and left alignment; blur strength and focal
      // distance show two decimal places, while max blurring keeps the control's default.
      m_editBlurStrength = new NumericUpDownWithUnitParsing(true)
      {
        DecimalPlaces = 2,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Lost_focus_and_enter_key_or_Delayed_value_change,
        HideAlternateTextWhenValueChanges = true,
        TextAlignment = TextAlignment.Left,
      };

      m_editMaxBlurring = new NumericUpDownWithUnitParsing(true)
      {
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Lost_focus_and_enter_key_or_Delayed_value_change,
        HideAlternateTextWhenValueChanges = true,
        TextAlignment = TextAlignment.Left,
      };

      m_editFocalDistance = new NumericUpDownWithUnitParsing(true)
      {
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Lost_focus_and_enter_key_or_Delayed_value_change,
        DecimalPlaces = 2,
        HideAlternateTextWhenValueChanges = true,
        TextAlignment = TextAlignment.Left,
      };

      // A 16-pixel icon inside a 20-pixel square button leaves a 2-pixel margin on each side.
      int picker_side = 20, picker_image_side = 16;
      m_buttonPickFocalDistance = new Button()
      {
        Image = Icon.FromResource("RDK.Resources.Pick_Start_End_Distance.ico").WithSize(picker_image_side, picker_image_side),
        Size = new Size(picker_side, picker_side),
      };

      m_checkBlurBackground = new CheckBox() { Text = Localization.LocalizeString("Blur background", 1402) }; // RDK_WANT_BLURRED_BACKGROUND
    }

    void InitializeLayout()
    {
      var spacing = Rhino.UI.Controls.RhinoLayout.Spacing(Rhino.UI.Controls.RhinoLayout.SpacingType.Standard);

      // Each row is label, stretching editor, then a fixed third cell; the third cell is empty
      // except beside focal distance, where it holds the pick button, so the editors line up in
      // one column.
      var items_layout = new TableLayout()
      {
        Spacing = spacing,
        Rows =
        {
          new TableRow(new TableCell(new Label() { Text = Localization.LocalizeString("Blurring strength:", 1404) /* RDK_DOF_BLUR_STRENGTH_LABEL */, VerticalAlignment = VerticalAlignment.Center }), new TableCell(m_editBlurStrength, true), new TableCell(null, false)),
          new TableRow(new TableCell(new Label() { Text = Localization.LocalizeString("Max blurring:", 1405) /* RDK_DOF_MAX_BLURRING_LABEL */, VerticalAlignment = VerticalAlignment.Center }), new TableCell(m_editMaxBlurring, true), new TableCell(null, false)),
          new TableRow(new TableCell(new Label() { Text = Localization.LocalizeString("Focal distance:", 1406) /* RDK_DOF_FOCAL_DISTANCE_LABEL */, VerticalAlignment = VerticalAlignment.Center }), new TableCell(m_editFocalDistance, true), new TableCell(m_buttonPickFocalDistance, false)),
        },
      };

      // The trailing null row takes up spare vertical space, keeping the controls packed at the
      // top.
      var layout = new TableLayout()
      {
        Spacing = spacing,
        Rows =
        {
          items_layout,
          new TableRow(new TableCell(m_checkBlurBackground)),
          null,
        },
      };

      Content = layout;
    }
    #endregion

    #region --event handling overrides--
    /// <summary>
    /// Handlers are attached only after load, so values assigned earlier do not trigger
    /// ApplyDataChange.
    /// </summary>
    void OnLoadComplete(object sender, EventArgs e)
    {
      EnableDisableControls();
      RegisterControlEvents();
    }
    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }
    void RegisterControlEvents()
    {
      if (!m_events_enabled)
      {
        m_buttonPickFocalDistance.Click += OnBnClickedPickFocalDistance;
        m_editBlurStrength.ValueChanged += OnChangeAnything;
        m_editFocalDistance.ValueChanged += OnChangeAnything;
        m_editMaxBlurring.ValueChanged += OnChangeAnything;
        m_checkBlurBackground.CheckedChanged += OnChangeAnything;
        // KeyDown is hooked on the section itself, so F1 pressed anywhere in it opens help for
        // this effect.
        KeyDown += OnKeyDown;
        m_events_enabled = true;
      }
    }
    void UnRegisterControlEvents()
    {
      if (m_events_enabled)
      {
        m_buttonPickFocalDistance.Click -= OnBnClickedPickFocalDistance;
        m_editBlurStrength.ValueChanged -= OnChangeAnything;
        m_editFocalDistance.ValueChanged -= OnChangeAnything;
        m_editMaxBlurring.ValueChanged -= OnChangeAnything;
        m_checkBlurBackground.CheckedChanged -= OnChangeAnything;
        KeyDown -= OnKeyDown;
        m_events_enabled = false;
      }
    }
    /// <summary>
    /// A change in any one of the four controls rewrites every parameter, not just the one that
    /// changed.
    /// </summary>
    void OnChangeAnything(object sender, EventArgs e)
    {
      ApplyDataChange();
    }
    void OnKeyDown(object sender, KeyEventArgs e)
    {
      if (Keys.F1 == e.Key)
      {
        OnHelpClick(sender, e);
      }
    }
    /// <summary>
    /// If there is no controller or no reader, help silently does nothing.
    /// </summary>
    void OnHelpClick(object sender, EventArgs e)
    {
      var controller = Controller();
      if (null == controller)
      {
        return;
      }

      var reader = controller.PostEffectsReader;
      if (null == reader)
      {
        return;
      }

      reader.DisplayHelp(PepId());
    }
    #endregion


    /// <summary>
    /// Flow: pick a pixel, read its depth, then store that depth as the focal distance and commit,
    /// or discard if the write is refused.
    /// </summary>
    void OnBnClickedPickFocalDistance(object sender, EventArgs e)
    {
      var controller = Controller();
      if (null == controller)
      {
        return;
      }

      var post_effect_reader = controller.PostEffectsReader;

      // Pixel coordinates filled in by the pick; if both readers are missing, no pick is made and
      // the depth lookup is skipped too.
      int u = 0, v = 0;
      // The rendering reader takes priority, so the pick happens on that document's render frame;
      // the viewport is used only when there is no rendering reader.
      var rendering_reader = controller.RenderingReader;
      if (null != rendering_reader)
      {
        if (!UnsafeNativeMethods.Rdk_RenderFrame_PickPointOnImage(rendering_reader.RhinoDocumentId(), UnsafeNativeMethods.RdkRendering_PickTypes.Use_distance_only, ref u, ref v))
        {
          return; // User messed up.
        }
      }
      else if (null != post_effect_reader)
      {
        if (!UnsafeNativeMethods.Rdk_Viewport_PickPointOnImage(UnsafeNativeMethods.RdkRendering_PickTypes.Use_distance_only, ref u, ref v))
        {
          return; // User messed up.
        }
      }

      // Stays 0 unless GetDepth fills it; success stays false when there is no post-effect reader.
      float distance = 0.0f;
      bool success = false;
      if (null != post_effect_reader)
      {
        success = post_effect_reader.GetDepth(u, v, ref distance);
      }

      if (success)
      {
        // Zero is accepted as a focal distance; only a negative depth shows the error box.
        if (distance >= 0.0)
        {
          var writer = controller.PostEffectsWriter;
          if(null != writer)
          {
            var variant = new Rhino.Render.Variant(distance);
            // Commit keeps the new value when SetParameter succeeds; otherwise Discard drops the
            // pending change for the post-effects provider.
            if (writer.SetParameter(PepId(), SS_PEP_DOF_BLUR_FOCAL_DISTANCE, variant))
            {
              controller.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
            }
            else
            {
              controller.Discard(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
            }
          }
        }
        else
        {
          var invalid_distance_message = Localization.LocalizeString("The chosen distance is invalid or too far away", 1407); // RDK_IMAGE_FRAME_UI_INVALID_DISTANCE

          MessageBox.Show(this, invalid_distance_message, Localization.LocalizeString("Focal distance", 1408), MessageBoxType.Error); // RDK_IMAGE_FRAME_UI_INVALID_DISTANCE_TITLE
        }
      }
    }

    /// <summary>
    /// Refreshes the controls from stored parameters. If the controller or reader is missing, it
    /// returns before touching the handlers.
    /// </summary>
    public override void DisplayData()
    {
      base.DisplayData();

      var controller = Controller();
      if (null == controller)
      {
        return;
      }

      var reader = controller.PostEffectsReader;
      if (null == reader)
      {
        return; // Should not happen.
      }


      // Unhooking first stops the value assignments below from firing OnChangeAnything and writing
      // the values straight back.
      UnRegisterControlEvents();

      // One Variant is reused for every read; a parameter whose GetParameter fails leaves its
      // control showing its previous value.
      var value = new Rhino.Render.Variant();
      if (reader.GetParameter(PepId(), SS_PEP_DOF_BLUR_BLUR_AMOUNT, ref value))
      {
        m_editBlurStrength.Value = value.ToDouble(null);
      }
      if (reader.GetParameter(PepId(), SS_PEP_DOF_BLUR_FOCAL_DISTANCE, ref value))
      {
        m_editFocalDistance.Value = value.ToDouble(null);
      }
      if (reader.GetParameter(PepId(), SS_PEP_DOF_BLUR_MAX_BLURRING, ref value))
      {
        m_editMaxBlurring.Value = value.ToDouble(null);
      }
      if (reader.GetParameter(PepId(), SS_PEP_DOF_BLUR_BACKGROUND, ref value))
      {
        m_checkBlurBackground.Checked = value.ToBoolean(null);
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// Nothing to toggle here; every control stays in its default enabled state.
    /// </summary>
    public override void EnableDisableControls()
    {
      /* Default enabled state */
    }


    /// <summary>
    /// Writes the current value of every control and ignores each SetParameter result, then commits
    /// whether or not any write succeeded.
    /// </summary>
    void ApplyDataChange()
    {
      var controller = Controller();
      if (null == controller)
      {
        return;
      }

      var writer = controller.PostEffectsWriter;
      if (null == writer)
      {
        return;
      }

      writer.SetParameter(PepId(), SS_PEP_DOF_BLUR_BLUR_AMOUNT, new Rhino.Render.Variant(m_editBlurStrength.Value));
      writer.SetParameter(PepId(), SS_PEP_DOF_BLUR_FOCAL_DISTANCE, new Rhino.Render.Variant(m_editFocalDistance.Value));
      writer.SetParameter(PepId(), SS_PEP_DOF_BLUR_MAX_BLURRING, new Rhino.Render.Variant(m_editMaxBlurring.Value));
      // Casting the bool to object makes the call bind to the Variant constructor that takes
      // object.
      writer.SetParameter(PepId(), SS_PEP_DOF_BLUR_BACKGROUND, new Rhino.Render.Variant((object)m_checkBlurBackground.Checked));

      controller.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
    }
  }
}
