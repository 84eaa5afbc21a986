/*
 * Holds the size, spot size and blending values edited by the granite texture section as nullable
 * doubles and moves them between the panel and the render contents. DisplayData reads the three
 * parameters from the data source. The setters raise PropertyChanged only on a real change.
 * UpdateDataSource writes the named property to each selected content of the granite type and then
 * commits.
 */
using System;
using Rhino.Render;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.DataSource;
using RDK.Utilities;

namespace RDK.RenderContent
{
  [System.Runtime.InteropServices.Guid("B945BA67-0385-4D77-AB91-0BEA208326D5")]
  class RdkGraniteTextureViewModel : RdkSectionViewModel
  {
    private double? m_size;
    /// <summary>
    /// When both old and new values are present, PropertyChanged fires only if
    /// RdkUtilities.Equals4DigitPrecision calls them unequal; otherwise ordinary nullable equality
    /// decides, so going from null to null is silent while going from 1.0 to null fires.
    /// </summary>
    public double? Size 
    { 
      get { return m_size; } 
      set
      {
        if (value != null && m_size != null)
        {
          if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_size.Value))
          {
            m_size = value;
            OnPropertyChanged("Size");
          }
        }
        else
        {
          if (m_size != value)
          {
            m_size = value;
            OnPropertyChanged("Size");
          }
        }
      }
    }


    private double? m_spot_size;
    public double? SpotSize
    {
      get { return m_spot_size; }
      set
      {
        if (value != null && m_spot_size != null)
        {
          if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_spot_size.Value))
          {
            m_spot_size = value;
            OnPropertyChanged("SpotSize");
          }
        }
        else
        {
          if (m_spot_size != value)
          {
            m_spot_size = value;
            OnPropertyChanged("SpotSize");
          }
        }
      }
    }


    private double? m_blending;
    public double? Blending
    {
      get { return m_blending; }
      set
      {
        if (value != null && m_blending != null)
        {
          if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_blending.Value))
          {
            m_blending = value;
            OnPropertyChanged("Blending");
          }
        }
        else
        {
          if (m_blending != value)
          {
            m_blending = value;
            OnPropertyChanged("Blending");
          }
        }
      }
    }

    public RdkGraniteTextureViewModel() : base()
    {
      // UpdateDataSource uses this type id to skip selected contents of any other type.
      m_type_id = ContentUuids.GraniteTextureType;
    }

    public override void DisplayData()
    {
      UnRegisterControlEvents();

      // An exception from any read is swallowed, values already read stay assigned, and the
      // finally block re-registers events on every path.
      try
      {
        Size = GetValue<double>("size", false, "", true);
        SpotSize = GetValue<double>("spot-size", false, "", true);
        Blending = GetValue<double>("blending", false, "", true);
      }
      catch { }
      finally
      {
        RegisterControlEvents();
      }
    }

    protected override void UpdateDataSource(string memberName)
    {
      RenderContentCollection collerction = ContentSelectionForSetParamsWriter;
      var iterator = collerction.Iterator();

      // Each branch handles one member name, and other names write nothing. A null value is
      // skipped, so contents keep their parameter. For example, "Blending" with a value of 0.5
      // sets "blending" to 0.5 on each matching content and then commits.
      if (memberName.ToString().Equals("Size"))
      {
        for (var rc = iterator.First(); rc != null; rc = iterator.Next())
        {
          if (rc.TypeId.Equals(m_type_id))
          {
            if (Size.HasValue)
            {
              rc.SetParameter("size", Size.Value);
            }
          }
        }

        Commit(ProviderIds.ContentSelectionForSetParams);
        iterator?.Dispose();
      }

      if (memberName.ToString().Equals("SpotSize"))
      {
        for (var rc = iterator.First(); rc != null; rc = iterator.Next())
        {
          if (rc.TypeId.Equals(m_type_id))
          {
            if (SpotSize.HasValue)
            {
              rc.SetParameter("spot-size", SpotSize.Value);
            }
          }
        }

        Commit(ProviderIds.ContentSelectionForSetParams);
        iterator?.Dispose();
      }

      if (memberName.ToString().Equals("Blending"))
      {
        for (var rc = iterator.First(); rc != null; rc = iterator.Next())
        {
          if (rc.TypeId.Equals(m_type_id))
          {
            if (Blending.HasValue)
            {
              rc.SetParameter("blending", Blending.Value);
            }
          }
        }

        Commit(ProviderIds.ContentSelectionForSetParams);
        iterator?.Dispose();
      }
    }
  }
}
