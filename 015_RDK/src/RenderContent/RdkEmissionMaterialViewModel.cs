/*
 * Holds the nullable emission intensity that the section's slider edits. It reads the value from
 * the current content through DisplayData. When Intensity changes, it writes the value into every
 * selected emission material and commits the change.
 */
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Render;
using Rhino.UI.Controls;
using RDK.Utilities;

namespace RDK.RenderContent
{
  [Guid("EF763C62-9241-4919-8A39-9A8CBD16EBA3")]
  class RdkEmissionMaterialViewModel : RdkSectionViewModel
  {
    #region members
    private double? m_intensity;
    #endregion

    #region properties
    public double? Intensity
    {
      get { return m_intensity; }
      set
      {
        // The value can be null; null values
        // must have their own path.
        if (!value.HasValue || !m_intensity.HasValue)
        {
          if(value != m_intensity)
          {
            m_intensity = value;
            OnPropertyChanged("Intensity");
          }
        }
        else if (!value.Value.Equals4DigitPrecision(m_intensity.Value))
        {
          m_intensity = value;
          OnPropertyChanged("Intensity");
        }
      }
    }
    #endregion

    #region Constructor...
    public RdkEmissionMaterialViewModel()
    {
      // UpdateDataSource compares each selected content against this type id, so other content
      // types in a mixed selection are skipped.
      m_type_id = ContentUuids.EmissionMaterialType;
    }
    #endregion

    #region Data Display...
    public override void DisplayData()
    {
      UnRegisterControlEvents();
      try
      {
        // Control events stay detached while the value is read; a failed read is swallowed, and
        // finally reattaches the events either way.
        Intensity = GetValue<double>("intensity", false, "", true);
      }
      catch
      {
      }
      finally
      {
        RegisterControlEvents();
      }

    }
    #endregion

    #region update values...
    protected override void UpdateDataSource(string memberName)
    {
      var cs = ContentSelectionForSetParamsWriter;
      var csi = cs.Iterator();

      if (memberName.ToString().Equals("Intensity"))
      {
        var content = csi.First();
        // A null Intensity writes and commits nothing, but the iterator is still disposed below.
        if (Intensity != null)
        { 
          while (content != null)
          {
            if (content.TypeId.Equals(m_type_id))
              content.SetParameter("intensity", (double)Intensity);
            content = csi.Next();
          }
          Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
        }
        
        csi.Dispose();
      }
    }
    #endregion
  }
}
