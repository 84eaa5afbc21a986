/*
 * Edits the sampler settings of a dot texture through a sampler-type drop-down and four sliders
 * for probability, jitter, number of dots and pattern size. User edits travel from each control's
 * change handler into the view model under the UserModifying event priority, and a slider drag is
 * wrapped by an undo record opened at its begin notification and disposed at its end. View-model
 * changes travel back through ViewModelChanged into per-property setters, which detach the control
 * events while writing so the write does not echo back into the view model. The m_control_hook
 * flag is the shared state that keeps register and unregister from subscribing or unsubscribing
 * twice. A sampler-type index of 0 hides the jitter and dot probability rows.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Runtime;
using Rhino.UI.Controls;
using Rhino.Display;
using Rhino.UI;
using RDK.Controls;
using static Rhino.UI.Controls.InternalRdkViewModel;
using static Rhino.UI.Localization;

namespace RDK.RenderContent
{
  /// <summary>
  /// The Guid attribute gives this section type its identifier through typeof(...).GUID.
  /// </summary>
  [Guid("F11FB93F-C1B6-4F9E-96CA-B4619DD28193")]
  class RdkSamplerSection : DotTextureSection
  {
    Eto.Forms.Label m_sampler_type_text, m_pattern_size_text, m_dot_probability_text;
    Eto.Forms.Label m_jitter_text;
    Eto.Forms.DropDown m_sampler_type_dd;
    RDK.Controls.Slider m_pattern_size_ud;
    Eto.Forms.Label m_number_of_dots_text;
    RDK.Controls.Slider m_number_of_dots_ud;
    RDK.Controls.Slider m_dot_probability_ud;
    RDK.Controls.Slider m_jitter_ud;

    /// <summary>
    /// Each undo record is created on a slider's "OnBeginChange" notification and disposed on its
    /// "OnEndChanged" notification, so the value writes made in between happen while the record is
    /// open.
    /// </summary>
    Rhino.UI.Controls.InternalRdkViewModel.NewUndoRecord m_jitter_undo;
    Rhino.UI.Controls.InternalRdkViewModel.NewUndoRecord m_dot_probability_undo;
    Rhino.UI.Controls.InternalRdkViewModel.NewUndoRecord m_number_of_dots_undo;
    Rhino.UI.Controls.InternalRdkViewModel.NewUndoRecord m_pattern_size_undo;

    public override Rhino.UI.LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Sampler", LocalizeString("Sampler", 83)); }
    }

    public override int SectionHeight
    {
      // Content height plus padding on both sides, with no logical-pixel scaling. For example,
      // content 150 high with a padding value of 10 gives 170.
      get { return Content.Height + 2 * m_table_padding_int_value; }
    }

    public RdkSamplerSection() 
    {
      InitializeComponents();
      InitializeLayout();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    public override Guid ViewModelId
    {
      // The section reads and writes the dot texture view model's sampler properties.
      get { return typeof(RdkDotTextureViewModel).GUID; }
    }

    void InitializeComponents()
    {
      m_sampler_type_text = new Eto.Forms.Label { Text = LocalizeString("Sampler type", 645) + ": ", TextAlignment = Eto.Forms.TextAlignment.Left, VerticalAlignment = Eto.Forms.VerticalAlignment.Center, Width = 100 };
      m_pattern_size_text = new Eto.Forms.Label { Text = LocalizeString("Pattern size", 646) + ":", TextAlignment = Eto.Forms.TextAlignment.Left, VerticalAlignment = Eto.Forms.VerticalAlignment.Center, Width = 100 };
      m_number_of_dots_text = new Eto.Forms.Label { Text = LocalizeString("# of dots", 647) + ": ", TextAlignment = Eto.Forms.TextAlignment.Left, VerticalAlignment = Eto.Forms.VerticalAlignment.Center, Width = 100 };
      m_dot_probability_text = new Eto.Forms.Label { Text = LocalizeString("Dot probability", 648) + ": ", TextAlignment = Eto.Forms.TextAlignment.Left, VerticalAlignment = Eto.Forms.VerticalAlignment.Center, Width = 100 };
      m_jitter_text = new Eto.Forms.Label { Text = LocalizeString("Jitter", 649) + ": ", TextAlignment = Eto.Forms.TextAlignment.Left, VerticalAlignment = Eto.Forms.VerticalAlignment.Center, Width = 100 };

      m_sampler_type_dd = new Eto.Forms.DropDown();
      // The item order fixes the indexes: 0 is Best candidate and 1 is Stratified. These are the
      // values stored in ViewModel.SamplerType and tested in EnableDisableControls.
      m_sampler_type_dd.Items.Add(LocalizeString("Best candidate", 650));
      m_sampler_type_dd.Items.Add(LocalizeString("Stratified", 651));

      m_pattern_size_ud = new RDK.Controls.Slider("DotSamplerPatternSlider");
      m_pattern_size_ud.UsePercentageSign = false;
      m_pattern_size_ud.AllowValuesToCrossRange = true;
      m_pattern_size_ud.MinValue = 0;
      m_pattern_size_ud.MaxValue = 100;
      m_pattern_size_ud.MaxValue2 = 10000;
      // Pattern size and number of dots use zero decimals, and their values are cast to int before
      // being stored in the view model.
      m_pattern_size_ud.Decimals = 0;

      m_number_of_dots_ud = new RDK.Controls.Slider("DotSamplerNumberOfDotslider");
      m_number_of_dots_ud.UsePercentageSign = false;
      m_number_of_dots_ud.AllowValuesToCrossRange = true;
      m_number_of_dots_ud.MinValue = 0;
      m_number_of_dots_ud.MaxValue = 100;
      m_number_of_dots_ud.MaxValue2 = 10000;
      m_number_of_dots_ud.Decimals = 0;


      m_dot_probability_ud = new RDK.Controls.Slider("DotSamplerDotProbabilitySlider");
      m_dot_probability_ud.UsePercentageSign = true;
      m_dot_probability_ud.MinValue = 0;
      m_dot_probability_ud.MaxValue = 100;
      m_dot_probability_ud.Decimals = 0;

      m_jitter_ud = new RDK.Controls.Slider("DotSamplerJitterSlider");
      m_jitter_ud.UsePercentageSign = true;
      m_jitter_ud.MinValue = 0;
      m_jitter_ud.MaxValue = 100;
      // Jitter alone shows one decimal place; dot probability shows whole percentages.
      m_jitter_ud.Decimals = 1;
    }

    void InitializeLayout()
    {
      // The probability and jitter rows come right after the sampler type because
      // EnableDisableControls hides them for index 0.
      var table = new TableLayout
               {
                 Padding = m_table_padding,
                 Spacing = new Eto.Drawing.Size(5, 5),
                 Rows = {
                         new TableRow(m_sampler_type_text, new TableCell(m_sampler_type_dd, true)),
                         new TableRow(m_dot_probability_text, new TableCell(m_dot_probability_ud, true)),
                         new TableRow(m_jitter_text, new TableCell(m_jitter_ud, true)),
                         
                         new TableRow(m_number_of_dots_text, new TableCell(m_number_of_dots_ud, true)),
                         new TableRow(m_pattern_size_text, new TableCell(m_pattern_size_ud, true)),
                         null // scale all controls to the top
                         
                       }
               };
      Content = table;
    }

    void OnLoadComplete(object sender, System.EventArgs e)
    {
    }

    void OnUnLoad(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// The flag ensures each handler is subscribed only once, however often this is called.
    /// </summary>
    public override void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_sampler_type_dd.SelectedIndexChanged += OnSamplerTypeSelectedIndexChanged;
        m_number_of_dots_ud.PropertyChanged += OnNumberOfDotsChanged;
        m_pattern_size_ud.PropertyChanged += OnPatternSizeChanged;
        m_jitter_ud.PropertyChanged += OnJitterChanged;
        m_dot_probability_ud.PropertyChanged += OnDotProbabilityChanged;

        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_sampler_type_dd.SelectedIndexChanged -= OnSamplerTypeSelectedIndexChanged;
        m_number_of_dots_ud.PropertyChanged -= OnNumberOfDotsChanged;
        m_pattern_size_ud.PropertyChanged -= OnPatternSizeChanged;
        m_jitter_ud.PropertyChanged -= OnJitterChanged;
        m_dot_probability_ud.PropertyChanged -= OnDotProbabilityChanged;

        m_control_hook = false;
      }
    }

    void OnSamplerTypeSelectedIndexChanged(object sender, EventArgs e)
    {
      // The drop-down index is written to the view model as is, then row visibility is updated to
      // match.
      ViewModel.SamplerType = m_sampler_type_dd.SelectedIndex;
      EnableDisableControls();
    }

    public override void EnableDisableControls()
    {
      // Only index 0 hides the rows. Index 1 and any other value, including -1 for no selection,
      // shows them.
      if (m_sampler_type_dd.SelectedIndex == 0) // Best candidate
      {
        m_jitter_ud.Visible = false;
        m_jitter_text.Visible = false;
        m_dot_probability_text.Visible = false;
        m_dot_probability_ud.Visible = false;
      }
      else                                      // Stratified
      {
        m_jitter_ud.Visible = true;
        m_jitter_text.Visible = true;
        m_dot_probability_text.Visible = true;
        m_dot_probability_ud.Visible = true;
      }
    }

    public override void OnViewModelActivated(object sender, System.EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      
      // DisplayData runs before EnableDisableControls because the visibility test reads the
      // drop-down index that DisplayData has just set.
      DisplayData();
      EnableDisableControls();
    }

    void OnJitterChanged(object sender, PropertyChangedEventArgs e)
    {
      if (null == ViewModel)
        return;

      // ViewPortUpdate receives every property notification from the slider, not only value
      // changes.
      ViewPortUpdate(e);
      if (e.PropertyName.CompareTo("Value") == 0)
      {
        // The view model's previous event priority is saved and restored after the write, so the
        // UserModifying priority applies only to this single assignment.
        var old_priority = ViewModel.SetEventPriority(EventPriority.UserModifying);
        ViewModel.Jitter = m_jitter_ud.Value;
        ViewModel.SetEventPriority(old_priority);
      }

      if (e.PropertyName.Equals("OnBeginChange"))
      {
        //We do our custom undo record event
        m_jitter_undo = new NewUndoRecord(LocalizeString("Dot Texture Jitter", 729), ViewModel);
      }

      // An end notification with no record ever created does nothing.
      if (e.PropertyName.Equals("OnEndChanged") && null != m_jitter_undo)
      {
        m_jitter_undo.Dispose();
      }

    }

    void OnDotProbabilityChanged(object sender, PropertyChangedEventArgs e)
    {
      if (null == ViewModel)
        return;

      ViewPortUpdate(e);
      if (e.PropertyName.CompareTo("Value") == 0)
      {
        var old_priority = ViewModel.SetEventPriority(EventPriority.UserModifying);
        ViewModel.DotProbability = m_dot_probability_ud.Value;
        ViewModel.SetEventPriority(old_priority);
      }

      if (e.PropertyName.Equals("OnBeginChange"))
      {
        //We do our custom undo record event
        m_dot_probability_undo = new NewUndoRecord(LocalizeString("Dot Texture DotProbability", 728), ViewModel);
      }

      if (e.PropertyName.Equals("OnEndChanged") && null != m_dot_probability_undo)
      {
        m_dot_probability_undo.Dispose();
      }
    }

    void OnNumberOfDotsChanged(object sender, PropertyChangedEventArgs e)
    {
      if (null == ViewModel)
        return;

      ViewPortUpdate(e);
      if (e.PropertyName.CompareTo("Value") == 0)
      {
        var old_priority = ViewModel.SetEventPriority(EventPriority.UserModifying);
        // The slider value is truncated to an integer; for example, 12.0 becomes 12.
        ViewModel.NumberOfDots = (int)m_number_of_dots_ud.Value;
        ViewModel.SetEventPriority(old_priority);
      }

      if (e.PropertyName.Equals("OnBeginChange"))
      {
        //We do our custom undo record event
        m_number_of_dots_undo = new NewUndoRecord(LocalizeString("Dot Texture NumberOfDots", 730), ViewModel);
      }

      if (e.PropertyName.Equals("OnEndChanged") && null != m_number_of_dots_undo)
      {
        m_number_of_dots_undo.Dispose();
      }

    }

    void OnPatternSizeChanged(object sender, PropertyChangedEventArgs e)
    {
      if (null == ViewModel)
        return;

      ViewPortUpdate(e);
      if (e.PropertyName.CompareTo("Value") == 0)
      {
        var old_priority = ViewModel.SetEventPriority(EventPriority.UserModifying);
        ViewModel.PatternSize = (int)m_pattern_size_ud.Value;
        ViewModel.SetEventPriority(old_priority);
      }

      if (e.PropertyName.Equals("OnBeginChange"))
      {
        //We do our custom undo record event
        m_pattern_size_undo = new NewUndoRecord(LocalizeString("Dot Texture PatternSize", 732), ViewModel);
      }

      if (e.PropertyName.Equals("OnEndChanged") && null != m_pattern_size_undo)
      {
        m_pattern_size_undo.Dispose();
      }
    }


    void SetNumberOfDots()
    {
      // Events are detached while the slider value is set so the assignment does not run
      // OnNumberOfDotsChanged and write the same value back to the view model.
      UnRegisterControlEvents();
      // A NumberOfDots without a value puts the slider into its Varies state and leaves its Value
      // unchanged.
      if (!ViewModel.NumberOfDots.HasValue)
        m_number_of_dots_ud.Varies = true;
      else
      {
        m_number_of_dots_ud.Varies = false;
        m_number_of_dots_ud.Value = ViewModel.NumberOfDots.Value;
      }
      RegisterControlEvents();
    }

    void SetSamplerType()
    {
      UnRegisterControlEvents();
      if (!ViewModel.SamplerType.HasValue)
      {
        // Setting SelectedIndex to -1 clears the selection. The handler is detached around this
        // assignment, so no SamplerType write follows from it.
        m_sampler_type_dd.SelectedIndexChanged -= OnSamplerTypeSelectedIndexChanged;
        m_sampler_type_dd.SelectedIndex = -1;
        m_sampler_type_dd.SelectedIndexChanged += OnSamplerTypeSelectedIndexChanged;
      }
      else
      {
        m_sampler_type_dd.SelectedIndex = ViewModel.SamplerType.Value;
      }
      RegisterControlEvents();
    }

    void SetPatternSize()
    {
      UnRegisterControlEvents();
      if (!ViewModel.PatternSize.HasValue)
        m_pattern_size_ud.Varies = true;
      else
      {
        m_pattern_size_ud.Varies = false;
        m_pattern_size_ud.Value = ViewModel.PatternSize.Value;
      }
      RegisterControlEvents();
    }

    void SetJitter()
    {
      UnRegisterControlEvents();
      if (!ViewModel.Jitter.HasValue)
        m_jitter_ud.Varies = true;
      else
      {
        m_jitter_ud.Varies = false;
        m_jitter_ud.Value = (int)ViewModel.Jitter.Value;
      }
      RegisterControlEvents();
    }

    void SetDotProbability()
    {
      UnRegisterControlEvents();
      if (!ViewModel.DotProbability.HasValue)
        m_dot_probability_ud.Varies = true;
      else
      {
        m_dot_probability_ud.Varies = false;
        m_dot_probability_ud.Value = (int)ViewModel.DotProbability.Value;
      }
      RegisterControlEvents();
    }


    /// <summary>
    /// The notification is dispatched by property name to the matching setter. A SamplerType change
    /// also re-evaluates which rows are visible.
    /// </summary>
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);

      if (e.PropertyName.CompareTo("NumberOfDots") == 0)
        SetNumberOfDots();

      if (e.PropertyName.CompareTo("SamplerType") == 0)
      {
        SetSamplerType();
        EnableDisableControls();
      }

      if (e.PropertyName.CompareTo("PatternSize") == 0)
        SetPatternSize();

      if (e.PropertyName.CompareTo("Jitter") == 0)
        SetJitter();

      if (e.PropertyName.CompareTo("DotProbability") == 0)
        SetDotProbability();
    }

    public override void CanVaries(bool can)
    {

    }

    public override void DisplayData()
    {
      // The view model is refreshed first, then each control is set from it; every setter detaches
      // and re-attaches the control events around its own write.
      ViewModel.DisplayData();

      SetNumberOfDots();
      SetSamplerType();
      SetPatternSize();
      SetJitter();
      SetDotProbability();
    }

  }
}
