using System;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino.UI;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.DataSource;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.Render.DataSources;
using Rhino;
using RDK.Utilities;
using Eto.Drawing;
using Eto.Forms;

namespace RDK.RenderContent
{
  /// <summary>
  /// View Model class for the PaintMaterialSection, which wraps parameters of various types associated with collection of RenderContent.
  /// </summary>
  [System.Runtime.InteropServices.GuidAttribute("77B2F8E2-4AA7-4ED8-8F26-42EB0865890E")]
  class RdkPaintMaterialViewModel : RdkSectionViewModel
  {
    double? m_glossiness;
    public double? Glossiness
    {
      get
      {
        return m_glossiness;
      }
      set
      {
        // When either side is null the plain comparison decides; two values count as equal within
        // four decimal digits, which stops rounding noise from raising change events.
        if (!value.HasValue || !m_glossiness.HasValue)
        {
          if (value != m_glossiness)
          {
            m_glossiness = value;
            OnPropertyChanged("Glossiness");
          }
        }
        else if (!RdkUtilities.Equals4DigitPrecision(value.Value, m_glossiness.Value))
        {
          m_glossiness = value;
          OnPropertyChanged("Glossiness");
        }
      }
    }

    /// <summary>
    /// constructor
    /// local fields are initialized here
    /// </summary>
    public RdkPaintMaterialViewModel()
    {
      m_type_id = ContentUuids.PaintMaterialType;
    }
    #region Display data
    /// <summary>
    /// Fills in local fields with the values from appearance of selected collection of RenderContent.
    /// </summary>
    public override void DisplayData()
    {
      UnRegisterControlEvents();
      try
      {
        // Reflectivity is stored as 0 to 1 and shown as a percentage; for example 0.35 becomes 35
        // on the slider.
        double max = 100;

        Glossiness = GetValue<double>("reflectivity", false, "", true) * max;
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
    /// <summary>
    /// Sets new values for parameters in each RenderContent of selected collection
    /// </summary>
    protected override void UpdateDataSource(string memberName)
    {
      var sel_contents = ContentSelectionForSetParamsWriter;
      using (var it = sel_contents.Iterator())
      {
        if (memberName.ToString().CompareTo("Glossiness") == 0)
        {
          var c = it.First();
          while (c != null)
          {
            // Only paint materials in the selection receive the value; other content types are
            // skipped.
            if (c.TypeId.CompareTo(m_type_id) == 0)
            {
              // The slider percentage is scaled back to 0 to 1, so 35 is stored as 0.35.
              c.SetParameter("reflectivity", ((double)Glossiness.Value) / 100d);
            }
            c = it.Next();
          }
          // One commit after the loop publishes all modified contents together.
          Commit(ProviderIds.ContentSelectionForSetParams); //Because we've modified the contents directly
        }
      }
    }
  }
}
