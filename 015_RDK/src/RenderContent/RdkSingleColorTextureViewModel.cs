/*
 * Holds the use-object-color and super-sample state of a single color texture as nullable
 * booleans. DisplayData loads both values from the selected render contents, and UpdateDataSource
 * writes a changed one back. Each setter raises a property change named after its property only
 * when the value differs. Those names are the ones UpdateDataSource and the section's
 * ViewModelChanged match on.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Render;
using Rhino.UI.Controls;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino.UI;

namespace RDK.RenderContent
{
  [Guid("AFB02B7C-6297-403D-9D98-D28700A48563")]
  class RdkSingleColorTextureViewModel : RdkSectionViewModel
  {
    private bool? m_use_object_color;
    private bool? m_super_sample;

    /// <summary>
    /// Gets or sets whether the object color is used
    /// </summary>
    public bool? UseObjectColor
    {
      get { return m_use_object_color; }
      set
      {
        // Lifted nullable comparison is used here, so going from null to false counts as a change
        // and raises, while null to null does not.
        if (value != m_use_object_color)
        {
          m_use_object_color = value;
          OnPropertyChanged("UseObjectColor");
        }
      }
    }

    public bool? SuperSample
    {
      get { return m_super_sample; }
      set
      {
        if (value != m_super_sample)
        {
          m_super_sample = value;
          OnPropertyChanged("SuperSample");
        }
      }
    }

    public RdkSingleColorTextureViewModel()
    {
      m_type_id = ContentUuids.SingleColorTextureType;
    }

    #region Data Management methods

    /// <summary>
    /// Display Data
    /// </summary>
    public override void DisplayData()
    {
      UnRegisterControlEvents();
      try
      {
        // Control events stay unregistered during these reads. The finally block re-registers them
        // even when the catch returns early, and a failed read skips any assignment after it.
        UseObjectColor = (bool?)this.GetValue<bool>("use-object-color", false, "", true);
        SuperSample = (bool?)this.GetValue<bool>("super-sample", false, "", true);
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

      if (memberName.CompareTo("UseObjectColor") == 0)
      {
        var content = content_it.First();
        using (NewUndoHelper(Localization.LocalizeString("Use object color changed", 566)))
        {
          // A null value is neither written nor committed, but the undo helper is still opened and
          // closed around the check.
          if (UseObjectColor != null)
          {
            while (content != null)
            {
              // This is written to every content in the selection with no TypeId filter, unlike
              // super-sample below.
              content.SetParameter("use-object-color", UseObjectColor);
              content = content_it.Next();
            }
            Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
          }
        }
        content_it?.Dispose();
      }
      if (memberName.CompareTo("SuperSample") == 0)
      {
        var content = content_it.First();
        using (NewUndoHelper(Localization.LocalizeString("Super sample changed", 567)))
        {
          if (SuperSample != null)
          {
            while (content != null)
            {
              // Only contents whose TypeId matches the single color texture type set in the
              // constructor receive super-sample.
              if (content.TypeId.Equals(m_type_id))
              {
                content.SetParameter("super-sample", SuperSample);
              }
              content = content_it.Next();
            }
            Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
          }
        }
        content_it?.Dispose();
      }
    }
    #endregion
  }
}
