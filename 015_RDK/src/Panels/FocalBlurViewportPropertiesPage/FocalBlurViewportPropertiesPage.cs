/*
 * Builds the focal blur section of the view properties panel and keeps it in step with the active
 * Rhino view. FocalBlurViewportPropertiesPage creates one FocalBlurSection on the first
 * PageControl access and subscribes to RhinoView.SetActive and RhinoView.Modified at that moment.
 * Those events and UpdatePage pass a fresh ViewInfo and its RhinoView to the section. The section
 * copies the ViewInfo values into a toggle and four steppers, then hooks control events that write
 * each edit back to the ViewInfo and redraw the view. The mode and the projection decide which
 * steppers are enabled and whether the pick-distance button shows.
 */
#pragma warning disable 1591

using Eto.Forms;
using Eto.Drawing;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.PlugIns;
using Rhino.Resources;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;

using System;
using System.Drawing;
using System.Reflection;

namespace RDK.Panels.FocalBlurViewportPropertiesPage
{
  /// <summary>
  /// Panel holding the focal blur controls. ActiveViewSet supplies the ViewInfo and RhinoView it
  /// edits, and NoActiveViewSet clears them.
  /// </summary>
  class FocalBlurSection : Panel
  {
    Label m_vpi_label;
    ToggleSwitch m_on_cb;
    Button m_button;
    NumericUpDownWithUnitParsing m_focal_distance_stepper;
    NumericUpDownWithUnitParsing m_focal_aperture_stepper;
    NumericUpDownWithUnitParsing m_focal_sample_count_stepper;
    NumericUpDownWithUnitParsing m_focal_jitter_stepper;
    ViewInfo m_vpi;
    Label m_label;
    /// <summary>
    /// True while the change handlers are attached. EnableBindings checks it so that no handler is
    /// added or removed twice.
    /// </summary>
    bool m_hooks;
    RhinoView m_view;
    /// <summary>
    /// True only while OnButtonClick runs its point pick. On macOS, ShouldDisplay reads it to keep
    /// the page shown while the pick redraws the panel.
    /// </summary>
    public bool PickPoint;

		public FocalBlurSection()
		{
      // Handlers are not hooked here. The first ActiveViewSet hooks them after ReadValues has
      // filled the controls.
      m_hooks = false;
      InitializeControls();
      InitializeLayout();
		}

    void InitializeControls()
    {
      m_vpi_label = new Label
      {
        VerticalAlignment = Eto.Forms.VerticalAlignment.Center
      };

      m_on_cb = new ToggleSwitch
      {
        ToolTip = Localization.LocalizeString("Toggle focal blur", 946)
      };

      m_button = new Button
      {
        Width = 20,
        Height = 20,
        Image = RDK_EtoUI.RDK_EtoUIPlugIn.IconToEtoBitmap("focal_blur.ico", 16),
        ToolTip = Localization.LocalizeString("Focal Blur", 7)
      };

      // Focal distance ranges from 0 to 100,000,000 with one decimal place.
      m_focal_distance_stepper = new NumericUpDownWithUnitParsing(doCommit:true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 1,
        Increment = 1.0,
        MinValue = 0.0,
        MaxValue = 100000000.0,
        TextAlignment = Eto.Forms.TextAlignment.Left,
        AlternateText = Localization.LocalizeString("Varies", 354),
        EscKeyDeletesValue = false
      };

      m_focal_aperture_stepper = new NumericUpDownWithUnitParsing(doCommit:true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 1,
        Increment = 1.0,
        MinValue = 0.0,
        MaxValue = 10000.0,
        TextAlignment = Eto.Forms.TextAlignment.Left,
        AlternateText = Localization.LocalizeString("Varies", 354),
        EscKeyDeletesValue = false
      };

      // Zero decimals and a range of 1 to 1024 keep the value a whole number, which
      // OnSampleCountChanged casts to uint.
      m_focal_sample_count_stepper = new NumericUpDownWithUnitParsing(doCommit:true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 0,
        Increment = 1.0,
        MinValue = 1.0,
        MaxValue = 1024.0,
        TextAlignment = Eto.Forms.TextAlignment.Left,
        AlternateText = Localization.LocalizeString("Varies", 354),
        EscKeyDeletesValue = false
      };

      // Jitter runs from 0 to 1 in steps of 0.01. For example, going from 0 to 0.05 takes five
      // clicks.
      m_focal_jitter_stepper = new NumericUpDownWithUnitParsing(doCommit:true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 2,
        Increment = 0.01f,
        MinValue = 0.0,
        MaxValue = 1.0,
        TextAlignment = Eto.Forms.TextAlignment.Left,
        AlternateText = Localization.LocalizeString("Varies", 354),
        EscKeyDeletesValue = false
      };
    }

    void InitializeLayout()
    {
      var viewLayout = new TableLayout
      {
        Rows =
        {
        new TableRow(m_vpi_label, null)
        }
      };

      var buttonLayout = new TableLayout
      {
        Rows =
        {
        new TableRow(m_button, null)
        }
      };

      var options_list = new OptionsList(
        compact:true,
        right_margin:0,
        enable_scroll:false
        );

      m_label = new Label();
      m_label.Text = Localization.LocalizeString("Select", 856);

      options_list.AddSection(Localization.LocalizeString("Focal Blur", 4), m_on_cb);
      options_list.AddSectionItem(Localization.LocalizeString("View:", 6), viewLayout);
      options_list.AddSectionItem(Localization.LocalizeString("Focal distance:", 8), m_focal_distance_stepper);
      // The "Select" label and the focal blur button form one row. Modified and
      // EnableDisableControls show or hide the two together.
      options_list.AddSectionItem(m_label, true, buttonLayout, true);
      options_list.AddSectionItem(Localization.LocalizeString("Aperture (F-stop):", 9), m_focal_aperture_stepper);
      options_list.AddSectionItem(Localization.LocalizeString("Sample count:", 10), m_focal_sample_count_stepper);
      options_list.AddSectionItem(Localization.LocalizeString("Jitter:", 11), m_focal_jitter_stepper);

      // The trailing null row takes the leftover height, so the options list stays at the top.
      Content = new RhinoPropertiesPageTableLayout
      {
      Rows =
        {
          options_list,
          null
        }
      };
    }

    /// <summary>
    /// Shows the pick button and its label for perspective projections and hides them for parallel
    /// ones. It leaves the steppers and the toggle untouched.
    /// </summary>
    public void Modified(ViewInfo vpi, RhinoView view)
    {
      if (vpi.Viewport.IsParallelProjection)
      {
        m_button.Visible = false;
        m_label.Visible = false;
      }
      else
      {
        m_button.Visible = true;
        m_label.Visible = true;
      }
    }

    /// <summary>
    /// m_vpi must be stored before ReadValues and EnableDisableControls read it.
    /// EnableBindings(true) does nothing if the handlers are already attached, so repeated view
    /// switches do not stack handlers.
    /// </summary>
    public void ActiveViewSet(ViewInfo vpi, RhinoView view)
    {
      m_vpi = vpi;
      m_view = view;
      var fb = m_vpi.FocalBlurMode;
      ReadValues();
      EnableDisableControls(fb);
      EnableBindings(true);
    }

    /// <summary>
    /// Only None and Manual set the toggle; under Automatic the toggle keeps its previous state.
    /// The steppers are loaded from the ViewInfo whatever the mode.
    /// </summary>
    void ReadValues()
    {
      var fb = m_vpi.FocalBlurMode;
      if (fb == ViewInfoFocalBlurModes.None)
        m_on_cb.IsOn = false;
      else if (fb == ViewInfoFocalBlurModes.Manual)
        m_on_cb.IsOn = true;

      m_vpi_label.Text = m_vpi.Name;

      m_focal_distance_stepper.Value = m_vpi.FocalBlurDistance;
      m_focal_aperture_stepper.Value = m_vpi.FocalBlurAperture;
      m_focal_sample_count_stepper.Value = m_vpi.FocalBlurSampleCount;
      m_focal_jitter_stepper.Value = m_vpi.FocalBlurJitter;
    }

    /// <summary>
    /// Attaches or detaches all six handlers as a group, guarded by m_hooks. Repeating a call with
    /// the same argument changes nothing.
    /// </summary>
    void EnableBindings(bool enable)
    {
      if (enable)
      {
        if (false == m_hooks)
        {
          m_on_cb.PropertyChanged += OnChanged;
          m_focal_distance_stepper.ValueChanged += OnDistanceChanged;
          m_focal_aperture_stepper.ValueChanged += OnApertureChanged;
          m_focal_sample_count_stepper.ValueChanged += OnSampleCountChanged;
          m_focal_jitter_stepper.ValueChanged += OnJitterChanged;
          m_button.Click += OnButtonClick;
          m_hooks = true;
        }
      }
      else
      {
        if (m_hooks)
        {
          m_on_cb.PropertyChanged -= OnChanged;
          m_focal_distance_stepper.ValueChanged -= OnDistanceChanged;
          m_focal_aperture_stepper.ValueChanged -= OnApertureChanged;
          m_focal_sample_count_stepper.ValueChanged -= OnSampleCountChanged;
          m_focal_jitter_stepper.ValueChanged -= OnJitterChanged;
          m_button.Click -= OnButtonClick;
          m_hooks = false;
        }
      }
    }

    /// <summary>
    /// Runs the interactive _SetViewFocusDistance command, then reloads the controls from m_vpi so
    /// the picked distance shows. The active view is captured beforehand because on macOS it is
    /// restored afterwards and the page is reopened with -_ViewPropertiesPage.
    /// </summary>
    void OnButtonClick(object sender, EventArgs e)
    {
      PickPoint = true;

      // With no view, doc stays null and the macOS restore step is skipped.
      var doc = m_view?.Document;
      RhinoView restore_view = null;
      if (null != doc)
        restore_view = doc.Views.ActiveView;

      RhinoApp.RunScript("_SetViewFocusDistance", true);
      ReadValues();

      if (HostUtils.RunningOnOSX && (null != doc) && (null != restore_view))
      {
        // There is a bug with _SetViewFocusDistance on the Mac,
        // it changes the active view, so change it back.
        doc.Views.ActiveView = restore_view;
        // Do a "hammer" to keep the Focal Blur panel up to date.
        RhinoApp.RunScript("-_ViewPropertiesPage _F", true);
      }

      PickPoint = false;
    }

    /// <summary>
    /// Only an IsOn change switches the mode: on gives Manual and off gives None, so this handler
    /// never selects Automatic. The new mode is written to the ViewInfo, the view is redrawn, and
    /// the steppers are enabled or disabled to match.
    /// </summary>
    void OnChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName != "IsOn")
        return;

      var val = ViewInfoFocalBlurModes.None;

      EnableBindings(false);
      if (m_on_cb.IsOn)
      {
        val = ViewInfoFocalBlurModes.Manual;
      }
      EnableBindings(true);

      m_vpi.FocalBlurMode = val;
      m_view?.Redraw();
      EnableDisableControls(val);
    }

    void OnDistanceChanged(object sender, EventArgs e)
    {
      m_vpi.FocalBlurDistance = m_focal_distance_stepper.Value;
      m_view?.Redraw();
    }

    void OnApertureChanged(object sender, EventArgs e)
    {
      m_vpi.FocalBlurAperture = m_focal_aperture_stepper.Value;
      m_view?.Redraw();
    }

    void OnSampleCountChanged(object sender, EventArgs e)
    {
      // The stepper holds a double, and the cast to uint drops any fraction. For example, 3.0
      // becomes 3.
      m_vpi.FocalBlurSampleCount = (uint)m_focal_sample_count_stepper.Value;
      m_view?.Redraw();
    }

    void OnJitterChanged(object sender, EventArgs e)
    {
      m_vpi.FocalBlurJitter = m_focal_jitter_stepper.Value;
      m_view?.Redraw();
    }

    /// <summary>
    /// Maps the mode to control state. None disables all four steppers, Automatic disables distance
    /// and aperture but keeps sample count and jitter editable, and Manual enables all four. Within
    /// this method the pick button is made visible only in Manual with a perspective projection.
    /// The other modes only hide it for a parallel projection and otherwise leave it as it was.
    /// </summary>
    void EnableDisableControls(ViewInfoFocalBlurModes mode)
    {
      if (mode == ViewInfoFocalBlurModes.None)
      {
        if (m_vpi.Viewport.IsParallelProjection)
        {
          m_button.Visible = false;
          m_label.Visible = false;
        }
        m_focal_distance_stepper.Enabled = false;
        m_focal_aperture_stepper.Enabled = false;
        m_focal_sample_count_stepper.Enabled = false;
        m_focal_jitter_stepper.Enabled = false;
      }

      if (mode == ViewInfoFocalBlurModes.Automatic)
      {
        if (m_vpi.Viewport.IsParallelProjection)
        {
          m_button.Visible = false;
          m_label.Visible = false;
        }

        m_focal_distance_stepper.Enabled = false;
        m_focal_aperture_stepper.Enabled = false;
        m_focal_sample_count_stepper.Enabled = true;
        m_focal_jitter_stepper.Enabled = true;
      }

      if (mode == ViewInfoFocalBlurModes.Manual)
      {
        if (m_vpi.Viewport.IsParallelProjection)
        {
          m_button.Visible = false;
          m_label.Visible = false;
        }
        else
        {
          m_button.Visible = true;
          m_label.Visible = true;
        }
        m_focal_distance_stepper.Enabled = true;
        m_focal_aperture_stepper.Enabled = true;
        m_focal_sample_count_stepper.Enabled = true;
        m_focal_jitter_stepper.Enabled = true;
      }
    }

    /// <summary>
    /// Used when no viewport is available. Every control is disabled and the view name is blanked.
    /// The handlers are detached before m_vpi and m_view are set to null, since each handler writes
    /// through m_vpi.
    /// </summary>
    public void NoActiveViewSet()
    {
      m_on_cb.Enabled = false;
      m_button.Visible = false;
      m_label.Visible = false;
      m_focal_distance_stepper.Enabled = false;
      m_focal_aperture_stepper.Enabled = false;
      m_focal_sample_count_stepper.Enabled = false;
      m_focal_jitter_stepper.Enabled = false;
      EnableBindings(false);
      m_vpi_label.Text = "";

      m_vpi = null;
      m_view = null;
    }
  }

  /// <summary>
  /// Registers the focal blur section as a View-type properties page and routes page updates and
  /// view events to it.
  /// </summary>
  public class FocalBlurViewportPropertiesPage : ObjectPropertiesPage, IDisposable
  {
    FocalBlurSection m_page;
    uint[] m_selected_serial_numbers = new uint[0];

    readonly Assembly m_asm = typeof(FocalBlurViewportPropertiesPage).Assembly;

    public FocalBlurViewportPropertiesPage()
    {
    }

    public override string EnglishPageTitle => "Focal Blur";
    public override string LocalPageTitle => Localization.LocalizeString("Focal Blur", m_asm, 226);
    public override int Index => base.Index;
    public override string PageIconEmbeddedResourceString => ResourceIds.Svg_FocalBlurTabSvg;
    public override System.Drawing.Icon PageIcon(System.Drawing.Size sizeInPixels) => Rhino.Resources.Assets.Rhino.SystemDrawing.Icons.TryGet(PageIconEmbeddedResourceString, sizeInPixels);
    public override PropertyPageType PageType => PropertyPageType.View;

    /// <summary>
    /// The first call subscribes to the static view events and creates the section. Later calls
    /// return the same instance, so each page object subscribes only once.
    /// </summary>
    public sealed override object PageControl
    {
      get
      {
        // This property is called every time the the page is activated
        // to retrieve the UI page
        if (FocalBlurSection == null)
        {
          RhinoView.SetActive += RhinoView_SetActive;
          RhinoView.Modified += RhinoView_Modified;

          FocalBlurSection = NewPanel();
        }

        return FocalBlurSection;
      }
    }

    FocalBlurSection FocalBlurSection
    {
      get => m_page;
      set => m_page = value;
    }

    FocalBlurSection NewPanel()
    {
      return new FocalBlurSection();
    }

    /// <summary>
    /// The checks run in order. On macOS, a pick in progress keeps the page shown. Otherwise the
    /// page hides when there is no view, when the current renderer lacks the FocalBlur feature, or
    /// when the viewport type is Nonstandard. A null viewport fails the pattern test and leaves the
    /// page shown.
    /// </summary>
    public override bool ShouldDisplay(ObjectPropertiesPageEventArgs e)
    {
      // On the Mac, picking a point in the focal blur properties page
      // causes the panel to be redrawn, so keep it displayed.
      if (HostUtils.RunningOnOSX && (null != FocalBlurSection) && FocalBlurSection.PickPoint)
        return true;

      if (null == e.View)
        return false;

      if (!RenderPlugIn.CurrentRendererSupportsFeature(RenderPlugIn.RenderFeature.FocalBlur))
        return false;

      var viewport = e.Viewport;
      if (viewport is { ViewportType: ViewportType.Nonstandard })
        return false;

      return true;
    }

    public override void UpdatePage(ObjectPropertiesPageEventArgs e)
    {
      // Until PageControl has created the section, there is nothing to update.
      if (null == FocalBlurSection)
        return;

      var vpi = new ViewInfo(e.Viewport);
      if (null != vpi)
      {
        m_page.ActiveViewSet(vpi, e.View);
      }
      else
      {
        m_page.NoActiveViewSet();
      }
    }

    /// <summary>
    /// This handler is attached in the same PageControl step that assigns m_page, so m_page is set
    /// by the time the event fires.
    /// </summary>
    private void RhinoView_SetActive(object sender, ViewEventArgs e)
    {
      var vpi = new ViewInfo(e.View.ActiveViewport);
      if (null != vpi)
      {
        m_page.ActiveViewSet(vpi, e.View);
      }
      else
      {
        m_page.NoActiveViewSet();
      }
    }

    private void RhinoView_Modified(object sender, ViewEventArgs e)
    {
      // The ViewInfo is disposed when this method returns. Modified only reads its projection and
      // keeps no reference to it.
      using var vpi = new ViewInfo(e.View.ActiveViewport);
      if (null != vpi)
      {
        m_page.Modified(vpi, e.View);
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Detaches from the static RhinoView events, which would otherwise keep a reference to this
    /// page.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        RhinoView.SetActive -= RhinoView_SetActive;
        RhinoView.Modified -= RhinoView_Modified;
      }
    }
  }
}
#pragma warning restore 1591
