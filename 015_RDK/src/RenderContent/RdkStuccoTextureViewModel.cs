/*
 * Holds the size, thickness and threshold of a Stucco texture as nullable doubles. DisplayData
 * loads them from the selected render contents, and UpdateDataSource writes a changed one back.
 * When both the old and new values are non-null, each setter lets
 * RdkUtilities.Equals4DigitPrecision decide whether anything changed. The property names the
 * setters raise are the ones RdkStuccoTextureSection.ViewModelChanged and UpdateDataSource match
 * on.
 */
using RDK.Utilities;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Render;
using Rhino.UI.Controls;
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;

namespace RDK.RenderContent
{
  [Guid("37AA52CA-B68A-434B-A7D6-A50C7A38AC42")]
  class RdkStuccoTextureViewModel : RdkSectionViewModel
  {
    #region internal properties
    private double? m_thickness;
    private double? m_threshold;
    private double? m_size;
    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the thickness
    /// </summary>
    public double? Thickness
    {
      get { return m_thickness; }
      set
      {
        // When both values are non-null, a change counts only if Equals4DigitPrecision returns
        // false. Otherwise lifted comparison applies, so null to 0.5 raises and null to null does
        // not.
        if (value != null && m_thickness != null)
        {
          if (!RdkUtilities.Equals4DigitPrecision((double)value, (double)m_thickness))
          {
            m_thickness = value;
            OnPropertyChanged("Thickness");
          }
        }
        else
        {
          if (value != m_thickness)
          {
            m_thickness = value;
            OnPropertyChanged("Thickness");
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets the threshold
    /// </summary>
    public double? Threshold
    {
      get { return m_threshold; }
      set
      {
        if (value != null && m_threshold != null)
        {
          if (!RdkUtilities.Equals4DigitPrecision((double)value, (double)m_threshold))
          {
            m_threshold = value;
            OnPropertyChanged("Threshold");
          }
        }
        else
        {
          if (value != m_threshold)
          {
            m_threshold = value;
            OnPropertyChanged("Threshold");
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets the size
    /// </summary>
    public double? Size
    {
      get { return m_size; }
      set
      {
        if (value != null && m_size != null)
        {
          if (!RdkUtilities.Equals4DigitPrecision((double)value, (double)m_size))
          {
            m_size = value;
            OnPropertyChanged("Size");
          }
        }
        else
        {
          if (value != m_size)
          {
            m_size = value;
            OnPropertyChanged("Size");
          }
        }
      }
    }
    #endregion

    public RdkStuccoTextureViewModel()
    {
      // m_type_id restricts the writes in UpdateDataSource to Stucco texture contents.
      m_type_id = ContentUuids.StuccoTextureType;
    }

    #region Data Management methods

    /// <summary>
    /// Display Data
    /// </summary>
    public override void DisplayData()
    {
      // Events are unhooked while the three values load and re-hooked in finally, which also runs
      // after the catch returns. A failed read skips every assignment after it.
      UnRegisterControlEvents();
      try
      {
        Thickness = (double?)this.GetValue<double>("thickness", false, "", true);
        Threshold = (double?)this.GetValue<double>("threshold", false, "", true);
        Size = (double?)this.GetValue<double>("size", false, "", true);
      }
      catch
      {
        return;
      }
      finally
      {
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// Update the data source (RenderContent) based on the data in the form.
    /// </summary>
    /// <param name="memberName"></param>
    protected override void UpdateDataSource(string memberName)
    {
      var aggregate_contents = ContentSelectionForSetParamsWriter;
      var content_it = aggregate_contents.Iterator();

      // No undo helper is opened here, unlike the single color view model; the section's
      // NewUndoRecord covers slider drags.
      if (memberName.CompareTo("Thickness") == 0)
      {
        // A null value writes nothing and commits nothing. Otherwise every content in the
        // selection whose TypeId matches m_type_id gets the value, and a single Commit then goes
        // through the ContentSelectionForSetParams provider.
        if (Thickness != null)
        {
          var content = content_it.First();
          while (content != null)
          {
            if (content.TypeId.Equals(m_type_id))
            {
              content.SetParameter("thickness", (double)Thickness);
            }
            content = content_it.Next();
          }
          Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
        }
        content_it?.Dispose();
      }
      // Threshold and Size follow the same write, filter and commit steps under their own
      // parameter names.
      if (memberName.CompareTo("Threshold") == 0)
      {
        if (Threshold != null)
        {
          var content = content_it.First();
          while (content != null)
          {
            if (content.TypeId.Equals(m_type_id))
            {
              content.SetParameter("threshold", (double)Threshold);
            }
            content = content_it.Next();
          }
          Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
        }
        content_it?.Dispose();
      }
      if (memberName.CompareTo("Size") == 0)
      {
        if (Size != null)
        {
          var content = content_it.First();
          while (content != null)
          {
            if (content.TypeId.Equals(m_type_id))
            {
              content.SetParameter("size", (double)Size);
            }
            content = content_it.Next();
          }
          Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
        }
        content_it?.Dispose();
      }
    }
    #endregion
  }
}
