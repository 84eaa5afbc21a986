/*
 * Holds six nullable parameters of the selected Perlin marble textures (size, levels, two color
 * saturations, blur and noise) for a UI section. DisplayData loads each parameter from the
 * selection into its property while control events are unhooked. UpdateDataSource receives the
 * name of one changed property, writes that value to each selected content of the Perlin marble
 * type under a localized undo label, and then commits the selection. Each setter raises a change
 * notification only when its value changes by the same rule.
 */
using RDK.Utilities;
using Rhino.Commands;
using Rhino.Render;
using Rhino.UI;
using System;
using System.Runtime.InteropServices;
using Rhino.UI.Controls;

namespace RDK.RenderContent
{
  [Guid("4A74641C-E41C-4AF2-B03A-05D7F8D7D9BC")]
  class RdkPerlinMarbleTextureViewModel : RdkSectionViewModel
  {
    #region members

    /// <summary>
    /// These are the cached parameter values. Levels is kept as a double here but is read and
    /// written as an int.
    /// </summary>
    private double? m_size;
    private double? m_levels;
    private double? m_col_one_sat;
    private double? m_col_two_sat;
    private double? m_blur;
    private double? m_noise;

    #endregion

    #region properties

    public double? Size
    {
      get { return m_size; }
      set
      {
        // When both the old and the new value exist, Equals4DigitPrecision decides whether they
        // differ, and no notification is raised if it reports them equal. A switch between null
        // and a value always notifies. Setting null over null does not.
        if (value.HasValue && m_size.HasValue) {
          if (!value.Value.Equals4DigitPrecision(m_size.Value)) {
            m_size = value;
            OnPropertyChanged("Size");
          }
        }
        else if (m_size != value) {
          m_size = value;
          OnPropertyChanged("Size");
        }
      }
    }

    /// <summary>
    /// This property uses the same change rule as Size.
    /// </summary>
    public double? Levels
    {
      get { return m_levels; }
      set
      {
        if (value.HasValue && m_levels.HasValue) {
          if (!value.Value.Equals4DigitPrecision(m_levels.Value)) {
            m_levels = value;
            OnPropertyChanged("Levels");
          }
        }
        else if (m_levels != value) {
          m_levels = value;
          OnPropertyChanged("Levels");
        }
      }
    }

    /// <summary>
    /// This property uses the same change rule as Size.
    /// </summary>
    public double? Blur
    {
      get { return m_blur; }
      set
      {
        if (value.HasValue && m_blur.HasValue) {
          if (!value.Value.Equals4DigitPrecision(m_blur.Value)) {
            m_blur = value;
            OnPropertyChanged("Blur");
          }
        }
        else if (m_blur != value) {
          m_blur = value;
          OnPropertyChanged("Blur");
        }
      }
    }

    /// <summary>
    /// This property uses the same change rule as Size.
    /// </summary>
    public double? Noise
    {
      get { return m_noise; }
      set
      {
        if (value.HasValue && m_noise.HasValue) {
          if (!value.Value.Equals4DigitPrecision(m_noise.Value)) {
            m_noise = value;
            OnPropertyChanged("Noise");
          }
        }
        else if (m_noise != value) {
          m_noise = value;
          OnPropertyChanged("Noise");
        }
      }
    }

    /// <summary>
    /// This property uses the same change rule as Size.
    /// </summary>
    public double? ColorOneSat
    {
      get { return m_col_one_sat; }
      set
      {
        if (value.HasValue && m_col_one_sat.HasValue) {
          if (!value.Value.Equals4DigitPrecision(m_col_one_sat.Value)) {
            m_col_one_sat = value;
            OnPropertyChanged("ColorOneSat");
          }
        }
        else if (m_col_one_sat != value) {
          m_col_one_sat = value;
          OnPropertyChanged("ColorOneSat");
        }
      }
    }

    /// <summary>
    /// This property uses the same change rule as Size.
    /// </summary>
    public double? ColorTwoSat
    {
      get { return m_col_two_sat; }
      set
      {
        if (value.HasValue && m_col_two_sat.HasValue) {
          if (!value.Value.Equals4DigitPrecision(m_col_two_sat.Value)) {
            m_col_two_sat = value;
            OnPropertyChanged("ColorTwoSat");
          }
        }
        else if (m_col_two_sat != value) {
          m_col_two_sat = value;
          OnPropertyChanged("ColorTwoSat");
        }
      }
    }

    #endregion

    #region constructors

    public RdkPerlinMarbleTextureViewModel()
    {
      m_type_id = ContentUuids.PerlinMarbleTextureType;
    }
    #endregion

    #region methods

    public override void DisplayData()
    {
      // Control events are unhooked during the reload, and the finally block hooks them again even
      // if a read throws partway through. In that case only the properties set before the failure
      // are updated.
      UnRegisterControlEvents();
      try {
        Size = (double?)GetValue<double>("size", false, "", true);
        // The int read is cast to int? and then widened to the double? property. For example, 4
        // becomes 4.0.
        Levels = (int?)GetValue<int>("levels", false, "", true);
        ColorOneSat = (double?)GetValue<double>("color-1-saturation", false, "", true);
        ColorTwoSat = (double?)GetValue<double>("color-2-saturation", false, "", true);
        Blur = (double?)GetValue<double>("blur", false, "", true);
        Noise = (double?)GetValue<double>("noise", false, "", true);
      }
      catch {}
      finally {
        RegisterControlEvents();
      }
    }

    protected override void UpdateDataSource(string memberName)
    {
      // One iterator serves all six branches. Each branch restarts it with First(), and only the
      // branch that matches memberName runs.
      RenderContentCollection render_content = ContentSelectionForSetParamsWriter;
      using (var iterator = render_content.Iterator()) {
        if (memberName.ToString().Equals("Size")) {
          var rc = iterator.First();
          // Each change becomes one undo step covering every matching content. Commit runs even
          // when Size is null, in which case no parameter is written.
          using (NewUndoHelper(Localization.LocalizeString("Perlin Marble Texture size value changed", 163))) {
            while (null != rc) {
              // Other content types in a mixed selection are skipped.
              if (rc.TypeId.Equals(m_type_id)) {
                if(Size.HasValue)
                  rc.SetParameter("size", Size.Value);
              }
              rc = iterator.Next();
            }
            Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
          }
        }
        if (memberName.ToString().Equals("Levels")) {
          var rc = iterator.First();
          using (NewUndoHelper(Localization.LocalizeString("Perlin Marble Texture vein width value changed", 164))) {
            while (null != rc) {
              if (rc.TypeId.Equals(m_type_id)) {
                // Levels is truncated back to an int for the parameter. Because the control allows
                // no decimals, a value such as 4.0 is written as 4.
                if (Levels.HasValue)
                  rc.SetParameter("levels", (int)Levels.Value);
              }
              rc = iterator.Next();
            }
            Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
          }
        }

      // The blur, noise and saturation branches follow the same pattern as size. Each writes its
      // own parameter name under its own undo label.
      if (memberName.ToString().Equals("Blur")) {
          var rc = iterator.First();
          using (NewUndoHelper(Localization.LocalizeString("Perlin Marble Texture blur value changed", 165))) {
            while (null != rc) {
              if (rc.TypeId.Equals(m_type_id)) {
                if (Blur.HasValue)
                  rc.SetParameter("blur", Blur.Value);
              }
              rc = iterator.Next();
            }
            Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
          }
        }
        if (memberName.ToString().Equals("Noise")) {
          var rc = iterator.First();
          using (NewUndoHelper(Localization.LocalizeString("Perlin Marble Texture noise value changed", 166))) {
            while (null != rc) {
              if (rc.TypeId.Equals(m_type_id)) {
                if (Noise.HasValue)
                  rc.SetParameter("noise", Noise.Value);
              }
              rc = iterator.Next();
            }
            Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
          }
        }

      if (memberName.ToString().Equals("ColorOneSat")) {
          var rc = iterator.First();
          using (NewUndoHelper(Localization.LocalizeString("Perlin Marble Texture Color 1 sat changed", 167))) {
            while (null != rc) {
              if (rc.TypeId.Equals(m_type_id)) {
                if (ColorOneSat.HasValue)
                  rc.SetParameter("color-1-saturation", ColorOneSat.Value);
              }
              rc = iterator.Next();
            }
            Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
          }
        }
        if (memberName.ToString().Equals("ColorTwoSat")) {
          var rc = iterator.First();
          using (NewUndoHelper(Localization.LocalizeString("Perlin Marble Texture Color 2 sat changed", 168))) {
            while (null != rc) {
              if (rc.TypeId.Equals(m_type_id)) {
                if (ColorTwoSat.HasValue)
                  rc.SetParameter("color-2-saturation", ColorTwoSat.Value);
              }
              rc = iterator.Next();
            }
            Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
          }
        }
      }
    }

    #endregion
  }
}
