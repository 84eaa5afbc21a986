/*
 * Builds the dot-style panel of a dot texture editor: a fall-off drop-down, a radius slider and a
 * hole slider, each paired with a variance slider, and a rings check box, all laid out in nested
 * tables. Data moves both ways: control events write values into the view model, and view-model
 * change notifications call Set* helpers that push values back into the controls. Each Set* helper
 * detaches every control handler first and reattaches them afterwards, so an update made in code
 * does not echo back into the view model; m_control_hook records whether the handlers are
 * attached. Each slider drag is wrapped in an undo record that opens when the drag begins and
 * closes when it ends.
 */
using System;
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.InternalRdkViewModel;
using RDK.Controls;
using Slider = Rhino.UI.Controls.Slider;

// ReSharper disable LocalizableElement
// ReSharper disable once CheckNamespace
namespace RDK.RenderContent
{
  [System.Runtime.InteropServices.Guid("918478F2-E959-406A-B301-CE9832CBFE58")]
  class RdkDotStyleSection : DotTextureSection
  {
    //Controls
    private Label m_fall_of_type_text;
    private Label m_radius_text;
    private Label m_radius_variance_text;
    private Label m_hole_text;
    private Label m_hole_variance_text;
    private DropDown m_fall_of_type_dd;
    private Slider m_radius_ud;
    private Slider m_radius_variance_ud;
    private Slider m_hole_ud;
    private Slider m_hole_variance_ud;
    private CheckBox m_rings_check;

    //undo records
    private NewUndoRecord m_radius_undo;
    private NewUndoRecord m_radius_vary_undo;
    private NewUndoRecord m_ring_radius_undo;
    private NewUndoRecord m_ring_radius_vary_undo;

    /// <summary>
    /// Pairs the English caption with its localized form.
    /// </summary>
    public override LocalizeStringPair Caption { get { return new LocalizeStringPair("Dot Style", Localization.LocalizeString("Dot Style", 82)); } }
    public override int SectionHeight { get { return 125; } }

    /// <summary>
    /// Controls must exist before InitializeLayout places them in tables; both load handlers are
    /// empty.
    /// </summary>
    public RdkDotStyleSection()
    {
      InitializeComponents();
      InitializeLayout();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    /// <summary>
    /// typeof(...).GUID reads the Guid attribute of RdkDotTextureViewModel, tying this section to
    /// that view model type.
    /// </summary>
    public override Guid ViewModelId { get { return typeof(RdkDotTextureViewModel).GUID; } }

    private void InitializeComponents()
    {
      m_fall_of_type_text = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Fall off type", 614) + ":");
      m_radius_text = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Radius", 634) + ":");
      m_radius_variance_text = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Variance", 638) + ":");
      m_hole_text = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Hole", 637) + ":");
      m_hole_variance_text = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Variance", 638) + ":");

      // Item order matters because SelectedIndex is written straight to ViewModel.FallOfType: 0 is
      // Flat, 1 Linear, 2 Cubic and 3 Elliptic, so reordering these lines changes the stored
      // values.
      m_fall_of_type_dd = new DropDown();
      m_fall_of_type_dd.Items.Add(Localization.LocalizeString("Flat", 639));
      m_fall_of_type_dd.Items.Add(Localization.LocalizeString("Linear", 640));
      m_fall_of_type_dd.Items.Add(Localization.LocalizeString("Cubic", 641));
      m_fall_of_type_dd.Items.Add(Localization.LocalizeString("Elliptic", 642));

      // The radius runs from 0 to 1 with three decimals, while the other three sliders are whole
      // percentages from 0 to 100.
      m_radius_ud = new Slider("DotStyleRadiusSlider")
      {
        UsePercentageSign = false,
        MinValue = 0,
        MaxValue = 1,
        Decimals = 3
      };

      m_radius_variance_ud = new Slider("DotStyleRadiusVarianceSlider")
      {
        UsePercentageSign = true,
        MinValue = 0,
        MaxValue = 100,
        Decimals = 0,
        Width = 70
      };

      m_hole_ud = new Slider("DotStyleHoleSlider")
      {
        UsePercentageSign = true,
        MinValue = 0,
        MaxValue = 100,
        Decimals = 0,
        Width = 70
      };

      m_hole_variance_ud = new Slider("DotStyleHoleVarianceSlider")
      {
        UsePercentageSign = true,
        MinValue = 0,
        MaxValue = 100,
        Decimals = 0,
        Width = 70
      };

      // When CanVary is true the box can show an indeterminate state, which appears when SetRings
      // assigns a null ViewModel.Rings.
      m_rings_check = new CheckBox
      {
        Text = Localization.LocalizeString("Rings", 1429),
        ThreeState = CanVary
      };
    }

    private void InitializeLayout()
    {
      // The trailing null row is an Eto spacer that takes up spare vertical space, keeping the row
      // at the top.
      var fall_of_type_layout = new TableLayout { Spacing = new Size(5, 0), Rows = { new TableRow(m_fall_of_type_text, m_fall_of_type_dd), null } };

      // Marking the radius cell as scaling gives that slider all spare width, while the variance
      // slider keeps its fixed width of 70.
      var radius_layout = new TableLayout { Spacing = new Size(5, 0), Rows = { new TableRow(m_radius_text, new TableCell(m_radius_ud, true), m_radius_variance_text, m_radius_variance_ud), null } };

      // The null cell takes the remaining width, so the check box keeps its natural size.
      var rings_layout = new TableLayout { Spacing = new Size(5, 0), Rows = { new TableRow(m_rings_check, null), null } };

      var hole_layout = new TableLayout { Spacing = new Size(5, 0), Rows = { new TableRow(m_hole_text, new TableCell(m_hole_ud, true), m_hole_variance_text, m_hole_variance_ud), null } };

      // Rows appear top to bottom in this order, and m_table_padding comes from the base section.
      var layout = new TableLayout
      {
        Padding = m_table_padding,
        Spacing = new Size(5, 10),
        Rows = { fall_of_type_layout, radius_layout, rings_layout, hole_layout, null }
      };

      Content = layout;
    }

    // ReSharper disable once UnusedParameter.Local
    private void OnLoadComplete(object sender, EventArgs e)
    {
    }

    // ReSharper disable once UnusedParameter.Local
    private void OnUnLoad(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// The flag stops a second call from adding each handler twice, which would make every control
    /// change write to the view model twice.
    /// </summary>
    public override void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_rings_check.CheckedChanged += OnRingsValueChanged;
        m_fall_of_type_dd.SelectedIndexChanged += OnSamplerTypeSelectedIndexChanged;
        m_radius_ud.PropertyChanged += OnRadiusChanged;
        m_radius_variance_ud.PropertyChanged += OnRadiusVaryChanged;
        m_hole_ud.PropertyChanged += OnRingRadiusChanged;
        m_hole_variance_ud.PropertyChanged += OnRingRadiusVaryChanged;
        m_control_hook = true;
      }
    }

    /// <summary>
    /// Mirrors RegisterControlEvents and only detaches when the handlers are known to be attached.
    /// </summary>
    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_rings_check.CheckedChanged -= OnRingsValueChanged;
        m_fall_of_type_dd.SelectedIndexChanged -= OnSamplerTypeSelectedIndexChanged;
        m_radius_ud.PropertyChanged -= OnRadiusChanged;
        m_radius_variance_ud.PropertyChanged -= OnRadiusVaryChanged;
        m_hole_ud.PropertyChanged -= OnRingRadiusChanged;
        m_hole_variance_ud.PropertyChanged -= OnRingRadiusVaryChanged;
        m_control_hook = false;
      }
    }

    /// <summary>
    /// Once the base has handled activation, the controls are filled from the new view model and
    /// the hole controls are enabled or disabled to match the rings state.
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      DisplayData();
      EnableDisableControls();
    }

    private void OnSamplerTypeSelectedIndexChanged(object sender, EventArgs e)
    {
      ViewModel.FallOfType = m_fall_of_type_dd.SelectedIndex;
    }

    /// <summary>
    /// The slider raises PropertyChanged for several property names, and ViewPortUpdate sees every
    /// one of them. A "Value" change is written under EventPriority.left, and the priority returned
    /// by SetEventPriority is restored straight after, so only this write uses it.
    /// </summary>
    private void OnRadiusChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null) return;
      ViewPortUpdate(e);
      if (e.PropertyName.CompareTo("Value") == 0)
      {
        var priority = ViewModel.SetEventPriority(EventPriority.left);
        ViewModel.Radius = m_radius_ud.Value;
        ViewModel.SetEventPriority(priority);
      }
      // The OnBeginChange and OnEndChanged names must match what the slider raises exactly, or no
      // undo record is opened or closed.
      if (e.PropertyName.Equals("OnBeginChange")) m_radius_undo = new NewUndoRecord(Localization.LocalizeString("Dot Texture Radius change", 790), ViewModel);
      if (e.PropertyName.Equals("OnEndChanged") && m_radius_undo != null) m_radius_undo.Dispose();
    }

    /// <summary>
    /// Same pattern as OnRadiusChanged, applied to the radius variance percentage.
    /// </summary>
    private void OnRadiusVaryChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null) return;
      ViewPortUpdate(e);
      if (e.PropertyName.CompareTo("Value") == 0)
      {
        var priority = ViewModel.SetEventPriority(EventPriority.left);
        ViewModel.RadiusVary = m_radius_variance_ud.Value;
        ViewModel.SetEventPriority(priority);
      }
      if (e.PropertyName.Equals("OnBeginChange")) m_radius_vary_undo = new NewUndoRecord(Localization.LocalizeString("Dot Texture Radius variation changed", 791), ViewModel);
      if (e.PropertyName.Equals("OnEndChanged") && m_radius_vary_undo != null) m_radius_vary_undo.Dispose();
    }

    /// <summary>
    /// The hole slider drives RingRadius; otherwise the steps match OnRadiusChanged.
    /// </summary>
    private void OnRingRadiusChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null) return;
      ViewPortUpdate(e);
      if (e.PropertyName.CompareTo("Value") == 0)
      {
        var priority = ViewModel.SetEventPriority(EventPriority.left);
        ViewModel.RingRadius = m_hole_ud.Value;
        ViewModel.SetEventPriority(priority);
      }
      if (e.PropertyName.Equals("OnBeginChange")) m_ring_radius_undo = new NewUndoRecord(Localization.LocalizeString("Dot Texture Ring radius changed", 796), ViewModel);
      if (e.PropertyName.Equals("OnEndChanged") && m_ring_radius_undo != null) m_ring_radius_undo.Dispose();
    }

    /// <summary>
    /// Same pattern again, feeding the hole variance slider into RingRadiusVary.
    /// </summary>
    private void OnRingRadiusVaryChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null) return;
      ViewPortUpdate(e);
      if (e.PropertyName.CompareTo("Value") == 0)
      {
        var priority = ViewModel.SetEventPriority(EventPriority.left);
        ViewModel.RingRadiusVary = m_hole_variance_ud.Value;
        ViewModel.SetEventPriority(priority);
      }
      if (e.PropertyName.Equals("OnBeginChange")) m_ring_radius_vary_undo = new NewUndoRecord(Localization.LocalizeString("Dot Texture, ring variation changed", 798), ViewModel);
      if (e.PropertyName.Equals("OnEndChanged") && m_ring_radius_vary_undo != null) m_ring_radius_vary_undo.Dispose();
    }

    public override void EnableDisableControls()
    {
      // GetValueOrDefault treats the indeterminate (null) state as unchecked, so a mixed rings
      // value disables the hole controls.
      if (m_rings_check.Checked.GetValueOrDefault())
      {
        m_hole_text.Enabled = true;
        m_hole_ud.Enabled = true;
        m_hole_variance_text.Enabled = true;
        m_hole_variance_ud.Enabled = true;
      }
      else
      {
        m_hole_text.Enabled = false;
        m_hole_ud.Enabled = false;
        m_hole_variance_text.Enabled = false;
        m_hole_variance_ud.Enabled = false;
      }
    }

    /// <summary>
    /// The hole controls are re-enabled from the check box state before the nullable Checked value
    /// is written to the view model.
    /// </summary>
    private void OnRingsValueChanged(object sender, EventArgs e)
    {
      EnableDisableControls();
      ViewModel.Rings = m_rings_check.Checked;
    }

    private void SetFallOfType()
    {
      // Every Set* helper follows this detach, assign, reattach order, so the assignment does not
      // fire a handler that would write the same value back.
      UnRegisterControlEvents();
      if (!ViewModel.FallOfType.HasValue)
      {
        // UnRegisterControlEvents has detached the handler, so clearing the selection to -1 never
        // writes a fall-off type back to the view model.
        m_fall_of_type_dd.SelectedIndex = -1;
      }
      else
        m_fall_of_type_dd.SelectedIndex = ViewModel.FallOfType.Value;
      RegisterControlEvents();
    }

    private void SetRadius()
    {
      UnRegisterControlEvents();
      // A null radius means the value varies, so the slider is shown in its varies state and its
      // current value is left untouched.
      if (!ViewModel.Radius.HasValue)
        m_radius_ud.Varies = true;
      else
      {
        m_radius_ud.Varies = false;
        // The view-model value is cast to float to fit the slider; for example, 0.25 shows as
        // 0.250 with three decimals.
        m_radius_ud.Value = (float)ViewModel.Radius.Value;
      }
      RegisterControlEvents();
    }

    private void SetRadiusVary()
    {
      UnRegisterControlEvents();
      if (!ViewModel.RadiusVary.HasValue)
        m_radius_variance_ud.Varies = true;
      else
      {
        m_radius_variance_ud.Varies = false;
        m_radius_variance_ud.Value = (float)ViewModel.RadiusVary.Value;
      }
      RegisterControlEvents();
    }

    private void SetRingRadiusVary()
    {
      UnRegisterControlEvents();
      if (!ViewModel.RingRadiusVary.HasValue)
        m_hole_variance_ud.Varies = true;
      else
      {
        m_hole_variance_ud.Varies = false;
        m_hole_variance_ud.Value = (float)ViewModel.RingRadiusVary.Value;
      }
      RegisterControlEvents();
    }

    private void SetRingRadius()
    {
      UnRegisterControlEvents();
      if (!ViewModel.RingRadius.HasValue)
        m_hole_ud.Varies = true;
      else
      {
        m_hole_ud.Varies = false;
        m_hole_ud.Value = (float)ViewModel.RingRadius.Value;
      }
      RegisterControlEvents();
    }

    private void SetRings()
    {
      UnRegisterControlEvents();
      // The nullable value is assigned unchanged, so null shows the indeterminate state when
      // ThreeState is on.
      m_rings_check.Checked = ViewModel.Rings;
      RegisterControlEvents();
    }

    /// <summary>
    /// After the base handling, the notification's property name is compared with each known name,
    /// at most one matches, and any other name leaves the controls unchanged.
    /// </summary>
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);

      if (e.PropertyName.CompareTo("FallOfType") == 0) SetFallOfType();
      if (e.PropertyName.CompareTo("Radius") == 0) SetRadius();
      if (e.PropertyName.CompareTo("RadiusVary") == 0) SetRadiusVary();
      if (e.PropertyName.CompareTo("RingRadiusVary") == 0) SetRingRadiusVary();
      if (e.PropertyName.CompareTo("RingRadius") == 0) SetRingRadius();
      if (e.PropertyName.CompareTo("Rings") == 0) SetRings();

    }

    /// <summary>
    /// ThreeState is re-read from CanVary rather than taken from the argument.
    /// </summary>
    public override void CanVaries(bool can)
    {
      m_rings_check.ThreeState = CanVary;
    }

    public override void DisplayData()
    {
      // The view model refreshes its own data first, then each control is refreshed in turn, every
      // helper guarding its assignment with the detach and reattach pair.
      ViewModel.DisplayData();
      SetFallOfType();
      SetRadius();
      SetRadiusVary();
      SetRingRadiusVary();
      SetRingRadius();
      SetRings();
    }
  }
}
