/*
 * Builds the Stucco texture panel from three labelled sliders for size, thickness and threshold,
 * and keeps them in step with RdkStuccoTextureViewModel in both directions. DisplayData asks the
 * view model to reload, then pushes each value into its slider through the Set helpers. Those
 * helpers drop the control event subscriptions while writing, so the write does not echo back.
 * Slider changes flow the other way through the three Changed handlers, which write the view model
 * at immediate event priority and bracket a drag with one undo record kept in a shared field.
 * ViewModelChanged refreshes a single slider when the view model reports that its property
 * changed.
 */
using Eto.Drawing;
using Eto.Forms;
using RDK.Controls;
using RDK.Utilities;
using Rhino.UI;
using static Rhino.UI.Controls.InternalRdkViewModel;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RDK.RenderContent
{
  [Guid("A284DB2D-AEA7-4C19-BF94-0FC013A2857C")]
  class RdkStuccoTextureSection : StuccoTextureSection
  {
    #region control variables
    private RDK.Controls.Slider m_thickness_stepper;
    private RDK.Controls.Slider m_threshold_stepper;
    private RDK.Controls.Slider m_size_stepper;
    private Label m_thickness_lb;
    private Label m_threshold_lb;
    private Label m_size_lb;

    /// <summary>
    /// This field is shared by all three slider handlers. It is created on OnBeginChange and
    /// disposed on OnEndChanged, so one undo record spans one drag.
    /// </summary>
    private NewUndoRecord m_stucco_undo;

    #endregion

    #region Layout and controls properties
    public override LocalizeStringPair Caption => new LocalizeStringPair("Stucco Texture Settings", Localization.LocalizeString("Stucco Texture Settings", 632));

    public override Guid ViewModelId => typeof(RdkStuccoTextureViewModel).GUID;

    public override int SectionHeight
    {
      // The height follows the laid-out table plus padding above and below. For a content height
      // of 90 and a padding value of 6, this gives 90 + 12 = 102.
      get { return Content.Height + 2 * Section.m_table_padding_int_value; }
    }
    #endregion

    public RdkStuccoTextureSection()
    {
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    #region Layout and controls methods
    private void InitializeComponents()
    {
      // Size runs from 0 to 2 with two decimals, and this slider also carries a MaxValue2 of
      // 1000000 with AllowValuesToCrossRange set. Thickness and threshold below run from 0 to 1
      // with one decimal.
      m_size_stepper = new RDK.Controls.Slider("StuccoTextureSizeSlider")
                       {
                         AllowValuesToCrossRange = true,
                         UsePercentageSign = false,
                         MinValue = 0.0d,
                         MaxValue = 2.0d,
                         MaxValue2 = 1000000.0d,
                         Decimals = 2
                       };
      m_thickness_stepper = new RDK.Controls.Slider("StuccoTextureThicknessSlider")
                            {
                              UsePercentageSign = false,
                              MinValue = 0.0d,
                              MaxValue = 1.0d,
                              Decimals = 1
                            };
      m_threshold_stepper = new RDK.Controls.Slider("StuccoTextureThresholdSlider")
                            {
                              UsePercentageSign = false,
                              MinValue = 0.0d,
                              MaxValue = 1.0d,
                              Decimals = 1
                            };
      m_thickness_lb = new Label {Text = Localization.LocalizeString("Thickness", 633), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center};
      m_threshold_lb = new Label {Text = Localization.LocalizeString("Threshold", 636), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center};
      m_size_lb = new Label {Text = Localization.LocalizeString("Size", 643), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center};
    }

    private void InitializeLayout()
    {
      // Each slider gets one row. The label cell keeps its natural width, while the slider cell,
      // which scales, takes the rest of the row.
      var table = new TableLayout
                  {
                    Padding = m_table_padding,
                    Spacing = new Size(5, 5),
                    Rows =
                    {
                      new TableRow(new TableCell(m_size_lb, false), new TableCell(m_size_stepper, true)),
                      new TableRow(new TableCell(m_thickness_lb, false), new TableCell(m_thickness_stepper, true)),
                      new TableRow(new TableCell(m_threshold_lb, false), new TableCell(m_threshold_stepper, true)),
                      null
                    }
                  };
      Content = table;
    }
    #endregion

    #region Methods
    /// <summary>
    /// Nothing is hooked here. Control events get registered as a side effect of DisplayData,
    /// because its Set helpers call RegisterControlEvents at the end.
    /// </summary>
    private void OnLoadComplete(object sender, EventArgs e)
    {
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Register the control events
    /// </summary>
    public override void RegisterControlEvents()
    {
      // m_control_hook keeps the three subscriptions from being added twice, since the Set helpers
      // call this repeatedly.
      if (!m_control_hook)
      {
        m_thickness_stepper.PropertyChanged += ThicknessChanged;
        m_threshold_stepper.PropertyChanged += ThresholdChanged;
        m_size_stepper.PropertyChanged += StuccoSizeChanged;
        m_control_hook = true;
      }
    }

    /// <summary>
    /// UnRegister the control events
    /// </summary>
    public override void UnRegisterControlEvents()
    {
      // This does nothing when the handlers are not hooked, so the Set helpers can call it
      // unconditionally.
      if (m_control_hook)
      {
        m_thickness_stepper.PropertyChanged -= ThicknessChanged;
        m_threshold_stepper.PropertyChanged -= ThresholdChanged;
        m_size_stepper.PropertyChanged -= StuccoSizeChanged;
        m_control_hook = false;
      }
    }
    #endregion

    #region Control Events
    private void ThicknessChanged(object sender, PropertyChangedEventArgs e)
    {
      // With no view model there is nothing to write or to record undo against, so the event is
      // ignored.
      if (ViewModel == null)
        return;

      // ViewPortUpdate receives every property change, before the name is checked.
      ViewPortUpdate(e);
      if (e.PropertyName.CompareTo("Value") == 0)
      {
        // The previous priority is captured and restored, so only this Thickness assignment runs
        // at immediate priority.
        var prev_priority = ViewModel.SetEventPriority(EventPriority.Immediate);
        ViewModel.Thickness = m_thickness_stepper.Value;
        ViewModel.SetEventPriority(prev_priority);
      }

      // The undo record opened here stays in m_stucco_undo until OnEndChanged disposes it,
      // bracketing the value writes of one drag.
      if (e.PropertyName.Equals("OnBeginChange"))
        m_stucco_undo = new NewUndoRecord(Localization.LocalizeString("Thickness changed", 653), ViewModel);
      if (e.PropertyName.Equals("OnEndChanged") && m_stucco_undo != null)
        m_stucco_undo.Dispose();
    }

    private void ThresholdChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null)
        return;

      // Same flow as ThicknessChanged, writing Threshold and reusing m_stucco_undo.
      ViewPortUpdate(e);
      if (e.PropertyName.CompareTo("Value") == 0)
      {
        var prev_priority = ViewModel.SetEventPriority(EventPriority.Immediate);
        ViewModel.Threshold = m_threshold_stepper.Value;
        ViewModel.SetEventPriority(prev_priority);
      }

      if (e.PropertyName.Equals("OnBeginChange"))
        m_stucco_undo = new NewUndoRecord(Localization.LocalizeString("Threshold changed", 654), ViewModel);
      if (e.PropertyName.Equals("OnEndChanged") && m_stucco_undo != null)
        m_stucco_undo.Dispose();
    }

    private void StuccoSizeChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null)
        return;

      // Same flow as ThicknessChanged, writing Size under its own undo caption.
      ViewPortUpdate(e);
      if (e.PropertyName.CompareTo("Value") == 0)
      {
        var prev_priority = ViewModel.SetEventPriority(EventPriority.Immediate);
        ViewModel.Size = m_size_stepper.Value;
        ViewModel.SetEventPriority(prev_priority);
      }

      if (e.PropertyName.Equals("OnBeginChange"))
        m_stucco_undo = new NewUndoRecord(Localization.LocalizeString("Size changed", 655), ViewModel);
      if (e.PropertyName.Equals("OnEndChanged") && m_stucco_undo != null)
        m_stucco_undo.Dispose();
    }
    #endregion

    #region Overrides of WindowsFormsSectionBase

    /// <summary>
    /// OnViewModelActivated is called when the RdkWindows gets new data. This is called a few
    /// times depending on whats happening in the UI. Need to reset the data window to display
    /// the corret data.
    ///
    /// Use this function to fire off a DisplayData() function call. Do not call freq as
    /// this will slow down the rendering of the data window. Only call when a new view model
    /// is presented to the section.
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      // The base call comes first, and DisplayData then reloads and pushes all three values into
      // the sliders.
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    /// <summary>
    /// Use this function to monitor property changes in the view models and update the
    /// section. Example can be SectionVisible, Lock. This function is not called as
    /// often as DisplayData() so you can use this to catch data changes that you
    /// cannot catch in DisplayData()
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);
      // Each property name refreshes only its own slider and leaves the others untouched.
      if (e.PropertyName.Equals("Thickness"))
        SetThickness();
      if (e.PropertyName.Equals("Threshold"))
        SetThreshold();
      if (e.PropertyName.Equals("Size"))
        SetSize();
    }
    #endregion

    #region Helper functions

    private void SetThickness()
    {
      // Writing the slider Value with events unhooked keeps ThicknessChanged from firing and
      // writing the same value back to the view model.
      UnRegisterControlEvents();
      // A null thickness leaves the slider value as it was and only sets Varies. For a thickness
      // of 0.5, the slider gets 0.5f and Varies is cleared.
      if (ViewModel.Thickness != null)
      {
        m_thickness_stepper.Value = (float) ViewModel.Thickness;
        m_thickness_stepper.Varies = false;
      }
      else
      {
        m_thickness_stepper.Varies = true;
      }
      RegisterControlEvents();
    }

    private void SetThreshold()
    {
      // Same pattern as SetThickness, applied to the threshold slider.
      UnRegisterControlEvents();
      if (ViewModel.Threshold != null)
      {
        m_threshold_stepper.Value = (float)ViewModel.Threshold;
        m_threshold_stepper.Varies = false;
      }
      else
      {
        m_threshold_stepper.Varies = true;
      }
      RegisterControlEvents();
    }

    private void SetSize()
    {
      // Same pattern as SetThickness for size, with the double narrowed to float for the slider.
      UnRegisterControlEvents();
      if (ViewModel.Size != null)
      {
        m_size_stepper.Value = (float)ViewModel.Size;
        m_size_stepper.Varies = false;
      }
      else
      {
        m_size_stepper.Varies = true;
      }
      RegisterControlEvents();
    }
    #endregion

    /// <summary>
    /// This does nothing; a mixed value is shown through each slider's Varies flag in the Set
    /// helpers instead.
    /// </summary>
    public override void CanVaries(bool can)
    {
    }

    /// <summary>
    /// Display Data
    /// </summary>
    public override void DisplayData()
    {
      // The view model reloads first so the Set helpers read fresh values. The order of the
      // helpers among themselves does not matter, since each one touches a single slider.
      ViewModel.DisplayData();
      SetThickness();
      SetThreshold();
      SetSize();
    }
  }
}
