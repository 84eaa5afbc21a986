/*
 * A view model for the noise texture editor section. It holds ten noise parameters in nullable
 * fields, and each setter raises PropertyChanged only on a real change; doubles count as equal
 * when RdkUtilities.Equals4DigitPrecision says so. DisplayData reads the parameters from content
 * through GetValue while control events are unregistered. UpdateDataSource writes one named member
 * back to every selected content of noise texture type and then commits. Type, spectral synthesis
 * and the two checkbox writes are wrapped in named undo steps; the numeric writes are not wrapped
 * in this code.
 */
using System;
using Rhino;
using Rhino.Runtime;
using Rhino.UI.Controls;
using Rhino.UI;
using static Rhino.UI.Controls.DataSource;
using Eto.Forms;
using System.Runtime.InteropServices;
using Rhino.Render;
using RDK.Utilities;

namespace RDK.RenderContent
{
  [Guid("FACE6996-28A5-4969-9377-DA6917D1710E")]
  class RdkNoiseTextureViewModel : RdkSectionViewModel
  {
    #region members

    /// <summary>
    /// Compared in the setter with string !=, which is value equality, so assigning the same text
    /// raises nothing.
    /// </summary>
    private string m_type;
    private string m_spectral_synthesis_type;
    /// <summary>
    /// Null counts as its own state: changing from null to a number, or back, always raises a
    /// change.
    /// </summary>
    private double? m_octaves;
    private double? m_frequency;
    private double? m_amplitude;
    private double? m_min;
    private double? m_max;
    private double? m_gain;
    private bool? m_scale_to_clamp;
    private bool? m_invert;

    #endregion

    #region properties

    public string Type
    {
      get { return this.m_type; }
      set
      {
        if (value != m_type)
        {
          m_type = value;
          OnPropertyChanged("Type");
        }
      }
    }

    public string SpectralSynthesisType
    {
      get { return this.m_spectral_synthesis_type; }
      set
      {
        if (value != m_spectral_synthesis_type)
        {
          m_spectral_synthesis_type = value;
          OnPropertyChanged("SpectralSynthesisType");
        }
      }
    }

    /// <summary>
    /// When both the old and new values exist, a change counts only if Equals4DigitPrecision
    /// reports them unequal. Otherwise the lifted != applies: null to 2.0 is a change, and null to
    /// null is not.
    /// </summary>
    public double? Octaves
    {
      get { return this.m_octaves; }
      set
      {
        if (value.HasValue && m_octaves.HasValue)
        {
          if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_octaves.Value))
          {
            m_octaves = value;
            OnPropertyChanged("Octaves");
          }
        }
        else
        {
          if (value != m_octaves)
          {
            m_octaves = value;
            OnPropertyChanged("Octaves");
          }
        }
      }
    }

    /// <summary>
    /// Same change test as Octaves, here for the frequency multiplier.
    /// </summary>
    public double? Frequency
    {
      get { return this.m_frequency; }
      set
      {
        if (value.HasValue && m_frequency.HasValue)
        {
          if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_frequency.Value))
          {
            m_frequency = value;
            OnPropertyChanged("Frequency");
          }
        }
        else
        {
          if (value != m_frequency)
          {
            m_frequency = value;
            OnPropertyChanged("Frequency");
          }
        }
      }
    }

    /// <summary>
    /// Same change test as Octaves, here for the amplitude multiplier.
    /// </summary>
    public double? Amplitude
    {
      get { return this.m_amplitude; }
      set
      {
        if (value.HasValue && m_amplitude.HasValue)
        {
          if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_amplitude.Value))
          {
            m_amplitude = value;
            OnPropertyChanged("Amplitude");
          }
        }
        else
        {
          if (value != m_amplitude)
          {
            m_amplitude = value;
            OnPropertyChanged("Amplitude");
          }
        }
      }
    }

    /// <summary>
    /// Same change test as Octaves, here for the lower clamp.
    /// </summary>
    public double? Min
    {
      get { return this.m_min; }
      set
      {
        if (value.HasValue && m_min.HasValue)
        {
          if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_min.Value))
          {
            m_min = value;
            OnPropertyChanged("Min");
          }
        }
        else
        {
          if (value != m_min)
          {
            m_min = value;
            OnPropertyChanged("Min");
          }
        }
      }
    }

    /// <summary>
    /// Same change test as Octaves, here for the upper clamp.
    /// </summary>
    public double? Max
    {
      get { return this.m_max; }
      set
      {
        if (value.HasValue && m_max.HasValue)
        {
          if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_max.Value))
          {
            m_max = value;
            OnPropertyChanged("Max");
          }
        }
        else
        {
          if (value != m_max)
          {
            m_max = value;
            OnPropertyChanged("Max");
          }
        }
      }
    }

    /// <summary>
    /// Same change test as Octaves, here for gain.
    /// </summary>
    public double? Gain
    {
      get { return this.m_gain; }
      set
      {
        if (value.HasValue && m_gain.HasValue)
        {
          if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_gain.Value))
          {
            m_gain = value;
            OnPropertyChanged("Gain");
          }
        }
        else
        {
          if (value != m_gain)
          {
            m_gain = value;
            OnPropertyChanged("Gain");
          }
        }
      }
    }

    /// <summary>
    /// The lifted != treats null, true and false as three distinct states.
    /// </summary>
    public bool? ScaleToClamp
    {
      get { return this.m_scale_to_clamp; }
      set
      {
        if (value != m_scale_to_clamp)
        {
          m_scale_to_clamp = value;
          OnPropertyChanged("ScaleToClamp");
        }
      }
    }

    public bool? Invert
    {
      get { return this.m_invert; }
      set
      {
        if (value != m_invert)
        {
          m_invert = value;
          OnPropertyChanged("Invert");
        }
      }
    }

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="RdkNoiseTextureViewModel"/> class.
    /// </summary>
    public RdkNoiseTextureViewModel()
    {
      // The noise texture type id used in UpdateDataSource to pick matching items from the
      // selection.
      this.m_type_id = Rhino.Render.ContentUuids.NoiseTextureType;
    }

    /// <summary>
    /// Control events are unregistered for the whole read and restored in finally, even if a read
    /// throws. Any exception from GetValue is swallowed, so properties read before it keep their
    /// new values and later ones keep their old values.
    /// </summary>
    public override void DisplayData()
    {
      UnRegisterControlEvents();
      try
      {
        Type = (string)GetValue<string>("noise-type");
        SpectralSynthesisType = (string)GetValue<string>("spectral-synthesis-type");
        // this can come as double.. but always the value is an int. eg: from float 2.0 -> 2.
        Octaves = (int?)GetValue<int>("octave-count");
        Frequency = (double?)GetValue<double>("frequency-multiplier");
        Amplitude = (double?)GetValue<double>("amplitude-multiplier");
        Min = (double?)GetValue<double>("clamp-min");
        Max = (double?)GetValue<double>("clamp-max");
        Gain = (double?)GetValue<double>("gain");
        ScaleToClamp = (bool?)GetValue<bool>("scale-to-clamp");
        Invert = (bool?)GetValue<bool>("inverse");
      }
      catch
      {

      }
      finally
      {
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// Only the branch whose name equals memberName does any work. Each branch walks the iterator
    /// from First until it returns null, sets the parameter on items whose TypeId is the noise
    /// type, skips all other items, and then commits the selection.
    /// </summary>
    protected override void UpdateDataSource(string memberName)
    {
      RenderContentCollection collection;

      // The iterator created below is disposed by its using block after whichever branch runs.
      collection = ContentSelectionForSetParamsWriter;

      using (ContentCollectionIterator iter = collection.Iterator())
      {
        if (memberName.ToString().Equals("Type"))
        {
          // The undo helper is disposed at the end of the using block, after Commit, so the commit
          // falls inside the named undo step.
          using (NewUndoHelper(Localization.LocalizeString("Noise Texture type changed", 143)))
          {
            var item = iter.First();
            while (item != null)
            {
              if (item.TypeId.Equals(this.m_type_id))
              {
                item.SetParameter("noise-type", Type);
              }
              item = iter.Next();
            }
            Commit(ProviderIds.ContentSelectionForSetParams);
          }
        }

        if (memberName.ToString().Equals("SpectralSynthesisType"))
        {
          using (NewUndoHelper(Localization.LocalizeString("Noise Spectral Synthesis type changed", 144)))
          {
            var item = iter.First();
            while (item != null)
            {
              if (item.TypeId.Equals(this.m_type_id))
              {
                item.SetParameter("spectral-synthesis-type", SpectralSynthesisType);
              }
              item = iter.Next();
            }
            Commit(ProviderIds.ContentSelectionForSetParams);
          }
        }

        // This branch has no undo helper, unlike the Type and checkbox branches.
        if (memberName.ToString().Equals("Octaves"))
        {
          var item = iter.First();
          while (item != null)
          {
            if (item.TypeId.Equals(this.m_type_id))
            {
              // A null Octaves skips the write for every item, but Commit still runs.
              if (Octaves != null)
              {
                // Rounded: the slider gives a whole number back just under itself (3 as 2.9999998).
                item.SetParameter("octave-count", (int)Math.Round(Octaves.Value));
              }
            }
            item = iter.Next();
          }
          Commit(ProviderIds.ContentSelectionForSetParams);
        }

        if (memberName.ToString().Equals("Frequency"))
        {
          var item = iter.First();
          while (item != null)
          {
            if (item.TypeId.Equals(this.m_type_id))
            {
              // The nullable value is passed on as it is, with no null check, unlike Octaves.
              item.SetParameter("frequency-multiplier", Frequency);
            }
            item = iter.Next();
          }
          Commit(ProviderIds.ContentSelectionForSetParams);
        }

        if (memberName.ToString().Equals("Amplitude"))
        {
          var item = iter.First();
          while (item != null)
          {
            if (item.TypeId.Equals(this.m_type_id))
            {
              item.SetParameter("amplitude-multiplier", Amplitude);
            }
            item = iter.Next();
          }
          Commit(ProviderIds.ContentSelectionForSetParams);
        }

        if (memberName.ToString().Equals("Min"))
        {
          var item = iter.First();
          while (item != null)
          {
            if (item.TypeId.Equals(this.m_type_id))
            {
              item.SetParameter("clamp-min", Min);
            }
            item = iter.Next();
          }
          Commit(ProviderIds.ContentSelectionForSetParams);
        }

        if (memberName.ToString().Equals("Max"))
        {
          var item = iter.First();
          while (item != null)
          {
            if (item.TypeId.Equals(this.m_type_id))
            {
              item.SetParameter("clamp-max", Max);
            }
            item = iter.Next();
          }
          Commit(ProviderIds.ContentSelectionForSetParams);
        }

        if (memberName.ToString().Equals("Gain"))
        {
          var item = iter.First();
          while (item != null)
          {
            if (item.TypeId.Equals(this.m_type_id))
            {
              item.SetParameter("gain", Gain);
            }
            item = iter.Next();
          }
          Commit(ProviderIds.ContentSelectionForSetParams);
        }

        // checkboxes changes
        if (memberName.ToString().Equals("ScaleToClamp"))
        {
          using (NewUndoHelper(Localization.LocalizeString("Noise Texture Scale To clamp changed", 151)))
          {
            var item = iter.First();
            if (ScaleToClamp.HasValue)
            {
              while (item != null)
              {
                if (item.TypeId.Equals(this.m_type_id))
                {
                  item.SetParameter("scale-to-clamp", ScaleToClamp.Value);
                }
                item = iter.Next();
              }
              Commit(ProviderIds.ContentSelectionForSetParams);
            }
          }
        }

        // Same shape as ScaleToClamp, but it writes to the "inverse" parameter.
        if (memberName.ToString().Equals("Invert"))
        {
          using (NewUndoHelper(Localization.LocalizeString("Noise Texture Invert changed", 152)))
          {
            var item = iter.First();
            if (Invert.HasValue)
            {
              while (item != null)
              {
                if (item.TypeId.Equals(this.m_type_id))
                {
                  item.SetParameter("inverse", Invert.Value);
                }
                item = iter.Next();
              }
              Commit(ProviderIds.ContentSelectionForSetParams);
            }
          }
        }
      }
    }
  }
}
