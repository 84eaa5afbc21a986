/*
 * Builds the turbulence texture settings panel, with sliders for roughness, maximum octaves and
 * gain beside localized labels, and keeps them in step with RdkTurbulenceTextureViewModel. Slider
 * PropertyChanged events flow into the view model at low event priority. Begin and end
 * notifications open and close an undo record. View-model notifications flow back through the Set
 * methods, which unhook the slider handlers while they write, so the update does not re-enter.
 * DisplayData asks the view model to reload and then refreshes the sliders.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RDK.Controls;
using Rhino.UI;
using Rhino.UI.Controls;

#region Usings
using Eto.Forms;
using Eto.Drawing;
using Slider = RDK.Controls.Slider;

#endregion

namespace RDK.RenderContent
{
  [Guid("A230FCAC-33DF-4924-B8B5-606F385EAE88")]
  class RdkTurbulenceTextureSection : TurbulenceTextureSection
  {
    #region Members
    private Slider m_roughness_stepper;
    private Slider m_max_octaves_stepper;
    private Slider m_gain_stepper;

    private Label m_roughness_lb;
    private Label m_max_octaves_lb;
    private Label m_gain_lb;

    /// <summary>
    /// One undo record shared by all three sliders. It is created on OnBeginChange and disposed on
    /// OnEndChanged by whichever slider handler receives those notifications.
    /// </summary>
    private InternalRdkViewModel.NewUndoRecord m_turbulence_undo;
    #endregion

    #region Properties

    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Turbulence Texture Settings", Rhino.UI.Localization.LocalizeString("Turbulence Texture Settings", 656 /* RhinoId */)); }
    }

    public override Guid ViewModelId
    {
      // Returns the view model class's GUID from its Guid attribute, which pairs this section with
      // RdkTurbulenceTextureViewModel.
      get { return typeof(RdkTurbulenceTextureViewModel).GUID; }
    }

    public override int SectionHeight
    {
      get
      {
        // Content height plus padding above and below. For example, content 120 high with a
        // padding value of 8 gives 136.
        return this.Content.Height + (2 * m_table_padding_int_value);
      }
    }
    #endregion

    #region Constructor
    public RdkTurbulenceTextureSection()
    {
      // The controls must exist before InitializeLayout places them in tables.
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    private void InitializeComponents()
    {
      // Gain runs from 0 to 4 with one decimal. It also sets MaxValue2 to 1000 and
      // AllowValuesToCrossRange, which neither of the other sliders sets.
      m_gain_stepper = new Slider("TurbulenceTextureGainSlider")
      {
        AllowValuesToCrossRange = true,
        UsePercentageSign = false,
        MinValue = 0,
        MaxValue = 4,
        MaxValue2 = 1000,
        Decimals = 1,
      };

      // Octaves run from 1 to 20 with no decimals, matching the int cast in MaxOctavesChanged and
      // the int? MaximumOctaves property.
      m_max_octaves_stepper = new Slider("TurbulenceTextureMaxOctavesSlider")
      {
        UsePercentageSign = false,
        MinValue = 1,
        MaxValue = 20,
        Decimals = 0,
      };

      // Roughness spans 0 to 2 with two decimals.
      m_roughness_stepper = new Slider("TurbulenceTextureRoughnessSlider")
      {
        UsePercentageSign = false,
        MinValue = 0,
        MaxValue = 2,
        Decimals = 2,
      };

      m_roughness_lb = new Label { Text = Rhino.UI.Localization.LocalizeString("Roughness", 660 /* RhinoId */), TextAlignment = TextAlignment.Left, VerticalAlignment = Eto.Forms.VerticalAlignment.Center };
      m_max_octaves_lb = new Label { Text = Rhino.UI.Localization.LocalizeString("Maximum octaves", 661 /* RhinoId */), TextAlignment = TextAlignment.Left, VerticalAlignment = Eto.Forms.VerticalAlignment.Center };
      m_gain_lb = new Label { Text = Rhino.UI.Localization.LocalizeString("Gain", 662 /* RhinoId */), TextAlignment = TextAlignment.Left, VerticalAlignment = Eto.Forms.VerticalAlignment.Center };
    }

    private void InitializeLayout()
    {
      // Each label sits in its own small table with a trailing null row, and the main table places
      // that table in a cell that does not scale.
      var roughness_table_layout = new TableLayout
      {
        Spacing = new Size(5, 0) /* Horizontal, Vertical */,
        Rows ={
          new TableRow(m_roughness_lb),
          null
        }
      };

      var max_oct_table_layout = new TableLayout
      {
        Spacing = new Size(5, 0) /* Horizontal, Vertical */,
        Rows ={
          new TableRow(m_max_octaves_lb),
          null
        }
      };

      var gain_table_layout = new TableLayout
      {
        Spacing = new Size(5, 0) /* Horizontal, Vertical */,
        Rows ={
          new TableRow(m_gain_lb),
          null
        }
      };

      // Label cells do not scale in width while slider cells do, so any extra width goes to the
      // sliders.
      var main_table_layout = new TableLayout
      {
        Padding = m_table_padding,
        Spacing = new Size(5, 5) /* Horizontal, Vertical */,
        Rows ={
          new TableRow(new TableCell(roughness_table_layout, scaleWidth: false), new TableCell(m_roughness_stepper, scaleWidth: true)),
          new TableRow(new TableCell(max_oct_table_layout, scaleWidth: false), new TableCell(m_max_octaves_stepper, scaleWidth: true)),
          new TableRow(new TableCell(gain_table_layout, scaleWidth: false), new TableCell(m_gain_stepper, scaleWidth: true)),
          null /* spacer row at the end */
        }
      };
      Content = main_table_layout;
    }

    #endregion

    #region Functionality

    private void OnLoadComplete(object sender, EventArgs e)
    {

    }

    private void OnUnLoad(object sender, EventArgs e)
    {

    }

    public override void RegisterControlEvents()
    {
      // m_control_hook keeps registration to one attachment, so a second call does not subscribe
      // the handlers twice.
      if (m_control_hook == false)
      {
        m_roughness_stepper.PropertyChanged += RoughnessChanged;
        m_max_octaves_stepper.PropertyChanged += MaxOctavesChanged;
        m_gain_stepper.PropertyChanged += GainChanged;

        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      // Handlers are detached only when attached, which keeps the Unregister and Register pairs in
      // the Set methods balanced.
      if (m_control_hook)
      {
        m_roughness_stepper.PropertyChanged -= RoughnessChanged;
        m_max_octaves_stepper.PropertyChanged -= MaxOctavesChanged;
        m_gain_stepper.PropertyChanged -= GainChanged;

        m_control_hook = false;
      }
    }

    void RoughnessChanged(object sender, PropertyChangedEventArgs e)
    {
      // Slider events are ignored while no view model is attached.
      if (ViewModel == null)
      {
        return;
      }

      // The viewport update runs for every slider property change, before the property name is
      // examined.
      ViewPortUpdate(e);

      if (e.PropertyName.CompareTo("Value") == 0)
      {
        // SetEventPriority returns the previous priority, which is restored right after the
        // assignment, so only this write runs at low priority.
        var priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.LO);
        ViewModel.Roughness = m_roughness_stepper.Value;
        ViewModel.SetEventPriority(priority);
      }

      // The start and end of a slider change open and dispose an undo record named with a
      // localized string.
      if (e.PropertyName.Equals("OnBeginChange"))
        m_turbulence_undo = new InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Roughness changed", 664 /* RhinoId */), ViewModel);

      if (e.PropertyName.Equals("OnEndChanged"))
        if (m_turbulence_undo != null)
          m_turbulence_undo.Dispose();
    }

    void MaxOctavesChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null)
      {
        return;
      }

      ViewPortUpdate(e);

      if (e.PropertyName.CompareTo("Value") == 0)
      {
        var priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.LO);
        // The slider's value is cast to int for the view model's int? property.
        ViewModel.MaximumOctaves = (int)m_max_octaves_stepper.Value;
        ViewModel.SetEventPriority(priority);
      }

      if (e.PropertyName.Equals("OnBeginChange"))
        m_turbulence_undo = new InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Maximum octaves changed", 665 /* RhinoId */), ViewModel);

      if (e.PropertyName.Equals("OnEndChanged"))
        if (m_turbulence_undo != null)
          m_turbulence_undo.Dispose();
    }

    void GainChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null)
      {
        return;
      }

      ViewPortUpdate(e);

      if (e.PropertyName.CompareTo("Value") == 0)
      {
        var priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.LO);
        ViewModel.Gain = m_gain_stepper.Value;
        ViewModel.SetEventPriority(priority);
      }

      if (e.PropertyName.Equals("OnBeginChange"))
        m_turbulence_undo = new InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("Gain changed", 666 /* RhinoId */), ViewModel);

      if (e.PropertyName.Equals("OnEndChanged"))
        if (m_turbulence_undo != null)
          m_turbulence_undo.Dispose();
    }

    /// <summary>
    /// Activation reloads the whole panel through DisplayData.
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);
      // Only the three turbulence properties are mirrored back to the sliders; other names get
      // only the base handling.
      if (e.PropertyName.Equals("Roughness"))
      {
        SetRoughness();
      }

      if (e.PropertyName.Equals("MaximumOctaves"))
      {
        SetMaximumOctaves();
      }

      if (e.PropertyName.Equals("Gain"))
      {
        SetGain();
      }
    }

    private void SetRoughness()
    {
      UnRegisterControlEvents();
      // A null view-model value leaves the slider's number untouched and marks it Varies. A
      // present value is written to the slider and clears Varies.
      if (ViewModel.Roughness != null)
      {
        m_roughness_stepper.Value = (float)ViewModel.Roughness;
        m_roughness_stepper.Varies = false;
      }
      else
      {
        m_roughness_stepper.Varies = true;
      }
      RegisterControlEvents();
    }

    private void SetMaximumOctaves()
    {
      UnRegisterControlEvents();
      if (ViewModel.MaximumOctaves != null)
      {
        m_max_octaves_stepper.Value = (int)ViewModel.MaximumOctaves;
        m_max_octaves_stepper.Varies = false;
      }
      else
      {
        m_max_octaves_stepper.Varies = true;
      }
      RegisterControlEvents();
    }

    private void SetGain()
    {
      UnRegisterControlEvents();
      if (ViewModel.Gain != null)
      {
        m_gain_stepper.Value = (float)ViewModel.Gain;
        m_gain_stepper.Varies = false;
      }
      else
      {
        m_gain_stepper.Varies = true;
      }
      RegisterControlEvents();
    }

    public override void CanVaries(bool can)
    {
    }

    public override void DisplayData()
    {
      // The view model reloads its properties first, so the three Set calls read fresh values.
      ViewModel.DisplayData();
      SetRoughness();
      SetMaximumOctaves();
      SetGain();
    }
    #endregion
  }
}
