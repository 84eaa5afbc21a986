/*
 * Holds roughness, maximum octaves and gain for the selected turbulence textures. DisplayData
 * loads them from content parameters, and UpdateDataSource writes one changed value back to the
 * matching contents. The setters announce a change only when the value differs: they use nullable
 * comparison when either side is null, and RdkUtilities.Equals4DigitPrecision when both hold
 * values.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using RDK.Utilities;

#region Usings

#endregion

namespace RDK.RenderContent
{
  [Guid("F3D49817-05E4-4429-8B7A-E20F4E8E2486")]
  class RdkTurbulenceTextureViewModel : RdkSectionViewModel
  {
    #region Members
    private double? m_roughness;
    /// <summary>
    /// Kept as int? and written as an int parameter, unlike the two double values.
    /// </summary>
    private int? m_maximum_octaves;
    private double? m_gain;
    #endregion

    #region Properties

    public double? Roughness
    {
      get { return m_roughness; }
      set
      {
        if (value == null || m_roughness == null)
        {
          if (value != m_roughness || value != m_roughness)
          {
            m_roughness = value;
            OnPropertyChanged("Roughness");
          }
        }
        else
        {
          if (RdkUtilities.Equals4DigitPrecision((double)value, (double)m_roughness) == false)
          {
            m_roughness = value;
            OnPropertyChanged("Roughness");
          }
        }
      }
    }

    public int? MaximumOctaves
    {
      get { return m_maximum_octaves; }
      set
      {
        if (value == null || m_maximum_octaves == null)
        {
          if (value != m_maximum_octaves || value != m_maximum_octaves)
          {
            m_maximum_octaves = value;
            OnPropertyChanged("MaximumOctaves");
          }
        }
        else
        {
          // The integers are passed to the same precision helper that the double setters use.
          if (RdkUtilities.Equals4DigitPrecision((int)value, (int)m_maximum_octaves) == false)
          {
            m_maximum_octaves = value;
            OnPropertyChanged("MaximumOctaves");
          }
        }
      }
    }

    public double? Gain
    {
      get { return m_gain; }
      set
      {
        if (value == null || m_gain == null)
        {
          if (value != m_gain || value != m_gain)
          {
            m_gain = value;
            OnPropertyChanged("Gain");
          }
        }
        else
        {
          if (RdkUtilities.Equals4DigitPrecision((double)value, (double)m_gain) == false)
          {
            m_gain = value;
            OnPropertyChanged("Gain");
          }
        }
      }
    }
    #endregion

    #region Constructor

    public RdkTurbulenceTextureViewModel()
    {
      // UpdateDataSource writes only to selected contents whose TypeId matches this turbulence
      // texture type.
      m_type_id = Rhino.Render.ContentUuids.TurbulenceTextureType;
    }
    #endregion

    #region Functionality

    public override void DisplayData()
    {
      // Reads run with control events unhooked, and the finally block hooks them again. An
      // exception in one read is swallowed and skips the reads after it.
      UnRegisterControlEvents();
      try
      {
        Roughness = this.GetValue<double>("roughness");
        MaximumOctaves = this.GetValue<int>("max-octaves");
        Gain = this.GetValue<double>("gain");
      }
      catch(Exception ex)
      { }
      finally
      {
        RegisterControlEvents();
      }
    }

    protected override void UpdateDataSource(string memberName)
    {
      var col = ContentSelectionForSetParamsWriter;
      var iter = col.Iterator();
      // memberName matches at most one branch, so the iterator is walked and disposed once per
      // matching call.
      if (memberName.ToString().CompareTo("Roughness") == 0)
      {
        // A null value skips both the writes and the Commit, though the iterator is still
        // disposed.
        if (Roughness != null)
        {
          var child = iter.First();
          while (child != null)
          {
            if (child.TypeId.Equals(m_type_id))
            {
              child.SetParameter("roughness", (double)Roughness);
            }
            child = iter.Next();
          }
          // A single Commit after the loop covers every child changed above.
          Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
        }
        iter.Dispose();
      }

      if(memberName.ToString().CompareTo("MaximumOctaves") == 0)
      {
        if(MaximumOctaves != null)
        {
          var child = iter.First();
          while (child != null)
          {
            if (child.TypeId.Equals(m_type_id))
            {
              child.SetParameter("max-octaves", (int)MaximumOctaves);
            }
            child = iter.Next();
          }
          Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
        }
        iter.Dispose();
      }

      if(memberName.ToString().CompareTo("Gain") == 0)
      {
        if(Gain != null)
        {
          var child = iter.First();
          while (child != null)
          {
            if (child.TypeId.Equals(m_type_id))
            {
              child.SetParameter("gain", (double)Gain);
            }
            child = iter.Next();
          }
          Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
        }
        iter.Dispose();
      }
    }
    #endregion
  }
}
