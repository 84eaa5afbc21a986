/*
 * Backs the advanced dot texture's section in the render content editor with a nullable property
 * for each dot texture parameter the section edits. DisplayData reads the parameters from the
 * content into these properties, turning fractional parameters into percentages, with control
 * events switched off during the load. When a property changes, UpdateDataSource writes that one
 * value back to every selected content whose type id matches m_type_id and then commits the
 * selection. Some of these writes are wrapped in a named undo record. The property setters raise
 * PropertyChanged only on a real change, which keeps repeated loads from producing notifications.
 */
using Rhino.Render;
using static Rhino.UI.Controls.DataSource;
using RDK.Utilities;
using System.Runtime.InteropServices;
using System.Linq;
using Rhino.UI;

#pragma warning disable 1591
namespace RDK.RenderContent
{
  using RenderContent = Rhino.Render.RenderContent;

  /// <summary>
  /// The GUID attribute gives this view model class a fixed identifier; the class extends
  /// RdkSectionViewModel, whose data access, undo and commit members are used throughout.
  /// </summary>
  [Guid("F5098538-24C6-4524-9567-4CCE28E5CB06")]
  class RdkDotTextureViewModel : RdkSectionViewModel
  {
    #region Constructor
    public RdkDotTextureViewModel()
    {
      // m_type_id is the filter UpdateDataSource applies to the selection, so in a mixed selection
      // only advanced dot textures receive parameter writes.
      m_type_id = ContentUuids.AdvancedDotTextureType;
    }
    #endregion

    #region Dot pattern data

    #region Data properties

    #region Rings
    /// <summary>
    /// Every int and bool property here uses the same setter pattern: store the value and raise
    /// PropertyChanged only when it differs from the stored one. A value stays null until
    /// DisplayData assigns it.
    /// </summary>
    public bool? Rings
    {
      get { return m_rings; }
      set
      {
        if (m_rings != value)
        {
          m_rings = value;
          OnPropertyChanged(nameof(Rings));
        }
      }
    }
    private bool? m_rings;
    #endregion

    #region FallOfType
    /// <summary>
    /// Integer code read from and written to the "fall-off-type" parameter.
    /// </summary>
    public int? FallOfType
    {
      get { return m_fall_of_type; }
      set
      {
        if (m_fall_of_type != value)
        {
          m_fall_of_type = value;
          OnPropertyChanged(nameof(FallOfType));
        }
      }
    }
    private int? m_fall_of_type;
    #endregion

    #region Composition
    /// <summary>
    /// Integer code read from and written to the "composition" parameter.
    /// </summary>
    public int? Composition
    {
      get { return m_composition; }
      set
      {
        if (m_composition != value)
        {
          m_composition = value;
          OnPropertyChanged(nameof(Composition));
        }
      }
    }
    private int? m_composition;
    #endregion

    #region Radius
    /// <summary>
    /// Every double property uses this two-branch setter. When both old and new values exist, they
    /// are compared with Equals4DigitPrecision, so a change the helper counts as equal raises no
    /// notification. Otherwise plain nullable inequality decides, so a move from null to 2.5 (or
    /// back to null) always stores and notifies.
    /// </summary>
    public double? Radius
    {
      get { return m_radius; }
      set
      {
        if (value != null && m_radius != null)
        {
          if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_radius.Value))
          {
            m_radius = value;
            OnPropertyChanged(nameof(Radius));
          }
        }
        else if (m_radius != value)
        {
          m_radius = value;
          OnPropertyChanged(nameof(Radius));
        }
      }
    }
    private double? m_radius;
    #endregion

    #region SamplerType
    public int? SamplerType
    {
      get { return m_sampler_type; }
      set
      {
        if (m_sampler_type != value)
        {
          m_sampler_type = value;
          OnPropertyChanged(nameof(SamplerType));
        }
      }
    }
    private int? m_sampler_type;
    #endregion

    #region NumberOfDots
    public int? NumberOfDots
    {
      get { return m_number_of_dots; }
      set
      {
        if (m_number_of_dots != value)
        {
          m_number_of_dots = value;
          OnPropertyChanged(nameof(NumberOfDots));
        }
      }
    }
    private int? m_number_of_dots;
    #endregion

    #region PatternSize
    public int? PatternSize
    {
      get { return m_pattern_size; }
      set
      {
        if (m_pattern_size != value)
        {
          m_pattern_size = value;
          OnPropertyChanged(nameof(PatternSize));
        }
      }
    }
    private int? m_pattern_size;
    #endregion

    #region Jitter
    /// <summary>
    /// Held as a percentage: a stored "stratified-jitter" of 0.35 appears here as 35.
    /// </summary>
    public double? Jitter
    {
      get { return m_jitter; }
      set
      {
        if (value != null && m_jitter != null)
        {
          if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_jitter.Value))
          {
            m_jitter = value;
            OnPropertyChanged(nameof(Jitter));
          }
        }
        else if (m_jitter != value)
        {
          m_jitter = value;
          OnPropertyChanged(nameof(Jitter));
        }
      }
    }
    private double? m_jitter;
    #endregion

    #region DotProbability
    /// <summary>
    /// Held as a percentage of the stored "stratified-dot-probability" fraction.
    /// </summary>
    public double? DotProbability
    {
      get { return m_dot_probability; }
      set
      {
        if (value != null && m_dot_probability != null)
        {
          if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_dot_probability.Value))
          {
            m_dot_probability = value;
            OnPropertyChanged(nameof(DotProbability));
          }
        }
        else if (m_dot_probability != value)
        {
          m_dot_probability = value;
          OnPropertyChanged(nameof(DotProbability));
        }
      }
    }
    private double? m_dot_probability;
    #endregion

    #region RadiusVary
    public double? RadiusVary
    {
      get { return m_radius_vary; }
      set
      {
        if (value != null && m_radius_vary != null)
        {
          if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_radius_vary.Value))
          {
            m_radius_vary = value;
            OnPropertyChanged(nameof(RadiusVary));
          }
        }
        else if (m_radius_vary != value)
        {
          m_radius_vary = value;
          OnPropertyChanged(nameof(RadiusVary));
        }
      }
    }
    private double? m_radius_vary;
    #endregion

    #region RingRadiusVary
    public double? RingRadiusVary
    {
      get { return m_ring_radius_vary; }
      set
      {
        if (value != null && m_ring_radius_vary != null)
        {
          if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_ring_radius_vary.Value))
          {
            m_ring_radius_vary = value;
            OnPropertyChanged(nameof(RingRadiusVary));
          }
        }
        else if (m_ring_radius_vary != value)
        {
          m_ring_radius_vary = value;
          OnPropertyChanged(nameof(RingRadiusVary));
        }
      }
    }
    private double? m_ring_radius_vary;
    #endregion

    #region RingRadius
    /// <summary>
    /// Also a percentage, unlike Radius, which is kept in the content's own units.
    /// </summary>
    public double? RingRadius
    {
      get { return m_ring_radius; }
      set
      {
        if (value != null && m_ring_radius != null)
        {
          if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_ring_radius.Value))
          {
            m_ring_radius = value;
            OnPropertyChanged(nameof(RingRadius));
          }
        }
        else if (m_ring_radius != value)
        {
          m_ring_radius = value;
          OnPropertyChanged(nameof(RingRadius));
        }
      }
    }
    private double? m_ring_radius;
    #endregion

    #region Amplitude
    /// <summary>
    /// Amplitude is not scaled, while AmplitudeVary, HueVary and SaturationVary are.
    /// </summary>
    public double? Amplitude
    {
      get { return m_amplitude; }
      set
      {
        if (value != null && m_amplitude != null)
        {
          if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_amplitude.Value))
          {
            m_amplitude = value;
            OnPropertyChanged(nameof(Amplitude));
          }
        }
        else if (m_amplitude != value)
        {
          m_amplitude = value;
          OnPropertyChanged(nameof(Amplitude));
        }
      }
    }
    private double? m_amplitude;
    #endregion

    #region AmplitudeVary
    public double? AmplitudeVary
    {
      get { return m_amplitude_vary; }
      set
      {
        if (value != null && m_amplitude_vary != null)
        {
          if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_amplitude_vary.Value))
          {
            m_amplitude_vary = value;
            OnPropertyChanged(nameof(AmplitudeVary));
          }
        }
        else if (m_amplitude_vary != value)
        {
          m_amplitude_vary = value;
          OnPropertyChanged(nameof(AmplitudeVary));
        }
      }
    }
    private double? m_amplitude_vary;
    #endregion

    #region HueVary
    public double? HueVary
    {
      get { return m_hue_vary; }
      set
      {
        if (value != null && m_hue_vary != null)
        {
          if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_hue_vary.Value))
          {
            m_hue_vary = value;
            OnPropertyChanged(nameof(HueVary));
          }
        }
        else if (m_hue_vary != value)
        {
          m_hue_vary = value;
          OnPropertyChanged(nameof(HueVary));
        }
      }
    }
    private double? m_hue_vary;
    #endregion

    #region SaturationVary
    public double? SaturationVary
    {
      get { return m_saturation_vary; }
      set 
      {
        if (value != null && m_saturation_vary != null)
        {
          if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_saturation_vary.Value))
          {
            m_saturation_vary = value;
            OnPropertyChanged(nameof(SaturationVary));
          }
        }
        else if (m_saturation_vary != value)
        {
          m_saturation_vary = value;
          OnPropertyChanged(nameof(SaturationVary));
        }
      }
    }
    private double? m_saturation_vary;
    #endregion

    #endregion

    #region Data methods
    /// <summary>
    /// Loads every property from the current content so the section's controls show its values.
    /// </summary>
    public override void DisplayData()
    {
      // This load is superfluous
      if (LoadedEarlierInThisBroadcast())
        return; // saves doing LoadProfileFromFile() for every child on every section.

      // Events are switched off while values are assigned, and the finally block switches them
      // back on even when a read throws.
      UnRegisterControlEvents();

      try
      {
        // If any GetValue throws, the empty catch skips the rest of the assignments, and the later
        // properties keep their previous values.
        SamplerType = this.GetValue<int>("sampler-type");
        NumberOfDots = this.GetValue<int>("best-candidate-number-of-dots");
        PatternSize = this.GetValue<int>("sample-area-size");
        // Fractional parameters are multiplied by 100 for display. For example, 0.35 becomes 35,
        // and UpdateDataSource divides by 100 before writing back.
        Jitter = this.GetValue<double>("stratified-jitter") * 100;
        DotProbability = this.GetValue<double>("stratified-dot-probability") * 100;
        FallOfType = this.GetValue<int>("fall-off-type");
        // Radius and Amplitude are copied unscaled, matching the unscaled writes in
        // UpdateDataSource.
        Radius = this.GetValue<double>("radius");
        RadiusVary = this.GetValue<double>("radius-vary") * 100;
        RingRadiusVary = this.GetValue<double>("ring-radius-vary") * 100;
        RingRadius = this.GetValue<double>("ring-radius") * 100;
        Rings = this.GetValue<bool>("rings");
        Composition = this.GetValue<int>("composition");
        Amplitude = this.GetValue<double>("amplitude");
        AmplitudeVary = this.GetValue<double>("amplitude-vary") * 100;
        HueVary = this.GetValue<double>("hue-vary") * 100;
        SaturationVary = this.GetValue<double>("saturation-vary") * 100;
      }
      catch { }
      finally
      {
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// Called with the name of the property that changed. Each name block walks the selection and
    /// sets one parameter on matching contents, then commits. The property names are distinct, so
    /// at most one block does work per call.
    /// </summary>
    protected override void UpdateDataSource(string memberName)
    {
      // When the base flag for a model-to-view-model update is set, nothing is written back.
      if (m_model_to_viewmodel_update) return;
      RenderContentCollection rcc = ContentSelectionForSetParamsWriter; // Create once. (Expensive)
      // Each block restarts the iteration with ri.First(), and the loop ends when Next returns
      // null. An empty selection therefore sets nothing but still reaches Commit.
      ContentCollectionIterator ri = rcc.Iterator();

      if (memberName.ToString().Equals(nameof(SamplerType)))
      {
        RenderContent rc = ri.First();
        // The using scope closes after Commit, so the committed parameter change falls inside this
        // named undo record.
        using (NewUndoHelper(Localization.LocalizeString("Dot Texture SamplerType change", 727)))
        {
          while (rc != null)
          {
            // Contents of any other type in the selection are skipped.
            if (rc.TypeId.Equals(m_type_id))
              rc.SetParameter("sampler-type", SamplerType.Value);

            rc = ri.Next();
          }

          Commit(ProviderIds.ContentSelectionForSetParams);
        }
        ri?.Dispose();
      }

      if (memberName.ToString().Equals(nameof(DotProbability)))
      {
        // Converts the displayed percentage back into a fraction. For example, 40 becomes 0.4.
        // This parameter is written without its own undo record.
        double dp = (double) DotProbability.Value /  100;
        
        RenderContent rc = ri.First();
        while (rc != null)
        {
          if (rc.TypeId.Equals(m_type_id))
            rc.SetParameter("stratified-dot-probability", dp);

          rc = ri.Next();
        }

        Commit(ProviderIds.ContentSelectionForSetParams);
        ri?.Dispose();
      }

      if (memberName.ToString().Equals(nameof(Jitter)))
      {
        // Jitter percentage back to a fraction, for example 35 becomes 0.35.
        double j = (double) Jitter.Value / 100;
        
        RenderContent rc = ri.First();
        while (rc != null)
        {
          if (rc.TypeId.Equals(m_type_id))
            rc.SetParameter("stratified-jitter", j);

          rc = ri.Next();
        }

        Commit(ProviderIds.ContentSelectionForSetParams);
        ri?.Dispose();
      }

      // Integer parameters are written as they are, with no scaling.
      if (memberName.ToString().Equals(nameof(NumberOfDots)))
      {
        RenderContent rc = ri.First();
        while (rc != null)
        {
          if (rc.TypeId.Equals(m_type_id))
            rc.SetParameter("best-candidate-number-of-dots", NumberOfDots.Value);

          rc = ri.Next();
        }

        Commit(ProviderIds.ContentSelectionForSetParams);
        ri?.Dispose();
      }

      if (memberName.ToString().Equals(nameof(PatternSize)))
      {
        RenderContent rc = ri.First();
        while (rc != null)
        {
          if (rc.TypeId.Equals(m_type_id))
            rc.SetParameter("sample-area-size", PatternSize.Value);

          rc = ri.Next();
        }

        Commit(ProviderIds.ContentSelectionForSetParams);
        ri?.Dispose();
      }

      if (memberName.ToString().Equals(nameof(FallOfType)))
      {
        RenderContent rc = ri.First();
        // The fall-off type change gets its own named undo record that wraps the writes and the
        // commit.
        using (NewUndoHelper(Localization.LocalizeString("Dot Texture Fall Off Type change", 789)))
        {
          while (rc != null)
          {
            if (rc.TypeId.Equals(m_type_id))
              rc.SetParameter("fall-off-type", FallOfType.Value);

            rc = ri.Next();
          }

          Commit(ProviderIds.ContentSelectionForSetParams);
        }
        ri?.Dispose();
      }

      if (memberName.ToString().Equals(nameof(Radius)))
      {
        // Radius is written unscaled because DisplayData did not multiply it.
        RenderContent rc = ri.First();
        while (rc != null)
        {
          if (rc.TypeId.Equals(m_type_id))
            rc.SetParameter("radius", Radius.Value);

          rc = ri.Next();
        }

        Commit(ProviderIds.ContentSelectionForSetParams);
        ri?.Dispose();
      }

      if (memberName.ToString().Equals(nameof(RadiusVary)))
      {
        double rv = (double)RadiusVary.Value / 100;

        RenderContent rc = ri.First();
        while (rc != null)
        {
          if (rc.TypeId.Equals(m_type_id))
            rc.SetParameter("radius-vary", rv);

          rc = ri.Next();
        }

        Commit(ProviderIds.ContentSelectionForSetParams);
        ri?.Dispose();
      }

      if (memberName.ToString().Equals(nameof(RingRadius)))
      {
        // RingRadius is divided by 100, the inverse of the *100 applied in DisplayData.
        double rr = (double) RingRadius.Value / 100;

        RenderContent rc = ri.First();
        while (rc != null)
        {
          if (rc.TypeId.Equals(m_type_id))
            rc.SetParameter("ring-radius", rr);

          rc = ri.Next();
        }

        Commit(ProviderIds.ContentSelectionForSetParams);
        ri?.Dispose();
      }

      if (memberName.ToString().Equals(nameof(Rings)))
      {
        RenderContent rc = ri.First();
        using (NewUndoHelper(Localization.LocalizeString("Dot Texture Rings ON/Off", 797)))
        {
          // A null Rings writes nothing and skips Commit, though the undo scope is still opened
          // and closed.
          if (Rings != null)
          {
            while (rc != null)
            {
              if (rc.TypeId.Equals(m_type_id))
                rc.SetParameter("rings", Rings.Value);

              rc = ri.Next();
            }

            Commit(ProviderIds.ContentSelectionForSetParams);
          }
        }
        ri?.Dispose();
      }

      if (memberName.ToString().Equals(nameof(RingRadiusVary)))
      {
        double vr = (double)RingRadiusVary.Value / 100;
        
        RenderContent rc = ri.First();
        while (rc != null)
        {
          if (rc.TypeId.Equals(m_type_id))
            rc.SetParameter("ring-radius-vary", vr);

          rc = ri.Next();
        }

        Commit(ProviderIds.ContentSelectionForSetParams);
        ri?.Dispose();
      }

      if (memberName.ToString().Equals(nameof(Composition)))
      {
        RenderContent rc = ri.First();
        // The composition change is recorded as one undoable step that covers all matching
        // contents.
        using (NewUndoHelper(Localization.LocalizeString("Dot Texture composition changed", 799)))
        {
          while (rc != null)
          {
            if (rc.TypeId.Equals(m_type_id))
              rc.SetParameter("composition", Composition.Value);

            rc = ri.Next();
          }

          Commit(ProviderIds.ContentSelectionForSetParams);
        }
        ri?.Dispose();
      }

      if (memberName.ToString().Equals(nameof(Amplitude)))
      {
        // Amplitude goes back unscaled, like Radius.
        RenderContent rc = ri.First();
        while (rc != null)
        {
          if (rc.TypeId.Equals(m_type_id))
            rc.SetParameter("amplitude", Amplitude.Value);

          rc = ri.Next();
        }

        Commit(ProviderIds.ContentSelectionForSetParams);
        ri?.Dispose();
      }

      if (memberName.ToString().Equals(nameof(AmplitudeVary)))
      {
        // AmplitudeVary percentage back to a fraction, for example 50 becomes 0.5.
        double av = (double)AmplitudeVary.Value / 100;
        
        RenderContent rc = ri.First();
        while (rc != null)
        {
          if (rc.TypeId.Equals(m_type_id))
            rc.SetParameter("amplitude-vary", av);

          rc = ri.Next();
        }

        Commit(ProviderIds.ContentSelectionForSetParams);
        ri?.Dispose();
      }

      if (memberName.ToString().Equals(nameof(HueVary)))
      {
        // Hue and saturation variations follow the same percentage-to-fraction conversion.
        double hv = (double)HueVary.Value / 100;
        
        RenderContent rc = ri.First();
        while (rc != null)
        {
          if (rc.TypeId.Equals(m_type_id))
            rc.SetParameter("hue-vary", hv);

          rc = ri.Next();
        }

        Commit(ProviderIds.ContentSelectionForSetParams);
        ri?.Dispose();
      }

      if (memberName.ToString().Equals(nameof(SaturationVary)))
      {
        double sv = (double)SaturationVary.Value / 100;

        RenderContent rc = ri.First();
        while (rc != null)
        {
          if (rc.TypeId.Equals(m_type_id))
            rc.SetParameter("saturation-vary", sv);

          rc = ri.Next();
        }

        Commit(ProviderIds.ContentSelectionForSetParams);
        ri?.Dispose();
      }
    }
    #endregion

    #endregion
  }
}
#pragma warning restore 1591
