/*
 * View model for the display attribute material flags, each held as a nullable bool. DisplayData
 * reads each flag from the content parameters by name. UpdateDataSource writes a changed flag to
 * every selected content whose type id matches the display attribute material type. That write
 * happens under an undo helper and is then committed. The constructor sets the type id that this
 * filter relies on.
 */
using System;
using System.Linq;

using Rhino.Render;
using static Rhino.UI.Controls.DataSource;
using System.Runtime.InteropServices;
using Rhino.UI;

namespace RDK.RenderContent
{
  using RenderContent = Rhino.Render.RenderContent;
  [Guid("37C9A4A0-FA03-449D-8D49-ACFCA67D9CEB")]
  class RdkDisplayAttributeMaterialViewModel : RdkSectionViewModel
  {
    #region Fields

    /// <summary>
    /// Null means no value is known. The setters compare nullable values, so a move from null to
    /// false counts as a change.
    /// </summary>
    private bool? m_override_color;
    private bool? m_override_transparency;
    private bool? m_override_reflectivity;
    private bool? m_flat_shaded;

    #endregion

    #region Properties

    public bool? OverrideColor
    {
      get { return m_override_color; }
      set
      {
        if (value != m_override_color)
        {
          m_override_color = value;
          OnPropertyChanged("OverrideColor");
        }
      }
    }

    public bool? OverrideTransparency
    {
      get { return m_override_transparency; }
      set
      {
        if (value != m_override_transparency)
        {
          m_override_transparency = value;
          OnPropertyChanged("OverrideTransparency");
        }
      }
    }

    public bool? OverrideReflectivity
    {
      get { return m_override_reflectivity; }
      set
      {
        if (value != m_override_reflectivity)
        {
          m_override_reflectivity = value;
          OnPropertyChanged("OverrideReflectivity");
        }
      }
    }

    public bool? FlatShaded
    {
      get { return m_flat_shaded; }
      set
      {
        if (value != m_flat_shaded)
        {
          m_flat_shaded = value;
          OnPropertyChanged("FlatShaded");
        }
      }
    }
    #endregion

    #region Constructor, Destructor

    public RdkDisplayAttributeMaterialViewModel()
    {
      // m_type_id is the filter UpdateDataSource uses to pick which selected contents receive the
      // parameter.
      m_type_id = ContentUuids.DisplayAttributeMaterialType;
    }


    #endregion

    #region Methods

    public override void DisplayData()
    {
      // Control events are suspended while reading and restored in finally. A failed read is
      // swallowed and leaves the earlier values.
      UnRegisterControlEvents();

      try {
        // Each parameter is read by its string key. Casting the bool result to bool? always gives
        // a non-null value, so after a successful read every property has a value.
        OverrideColor = (bool?)this.GetValue<bool>("override-color", false, "", true);
        OverrideTransparency = (bool?)this.GetValue<bool>("override-transparency", false, "", true);
        OverrideReflectivity = (bool?)this.GetValue<bool>("override-reflectivity", false, "", true);
        FlatShaded = (bool?)this.GetValue<bool>("flat-shaded", false, "", true);
      }
      catch
      {
      }
      finally
      {
        RegisterControlEvents();
      }
    }


    protected override void UpdateDataSource(string memberName)
    {
      // While m_model_to_viewmodel_update is true, property changes are not written to any
      // content.
      if (m_model_to_viewmodel_update) return;
      ContentCollectionIterator iter;

      var csfp = ContentSelectionForSetParamsWriter;
      // One iterator over the contents selected for setting parameters is taken up front; the
      // branch that matches the member name walks it from First.
      iter = csfp.Iterator();
      // Each branch handles one property name, and the names are distinct, so at most one branch
      // runs per call.
      if (memberName.ToString().CompareTo("OverrideColor") == 0)
      {
        RenderContent rcp = iter.First();
        using (NewUndoHelper(Localization.LocalizeString("Override color", 2088)))
        {
          // A null property skips both the writes and the commit, though the undo helper is still
          // created and disposed.
          if (OverrideColor.HasValue)
          {
            while (rcp != null)
            {
              // Contents of other types are skipped. Example: a selection of two display attribute
              // materials and one other content sets the parameter on the two only.
              if (rcp.TypeId.Equals(m_type_id))
              {
                rcp.SetParameter("override-color", OverrideColor.Value);
              }
              rcp = iter.Next();
            }
            // Commit runs once, after every matching content has been written.
            Commit(ProviderIds.ContentSelectionForSetParams);
          }
        }
        iter?.Dispose();
      }
      if (memberName.ToString().CompareTo("OverrideTransparency") == 0)
      {
        RenderContent rcp = iter.First();
        using (NewUndoHelper(Localization.LocalizeString("Override transparency", 2089)))
        {
          if (OverrideTransparency.HasValue)
          {
            while (rcp != null)
            {
              if (rcp.TypeId.Equals(m_type_id))
              {
                // Same pattern as above, with the "override-transparency" key.
                rcp.SetParameter("override-transparency", OverrideTransparency.Value);
              }
              rcp = iter.Next();
            }
            Commit(ProviderIds.ContentSelectionForSetParams);
          }
        }
        iter?.Dispose();
      }
      if (memberName.ToString().CompareTo("OverrideReflectivity") == 0)
      {
        RenderContent rcp = iter.First();
        using (NewUndoHelper(Localization.LocalizeString("Override reflectivity", 2090)))
        {
          if (OverrideReflectivity.HasValue)
          {
            while (rcp != null)
            {
              if (rcp.TypeId.Equals(m_type_id))
              {
                // Writes the "override-reflectivity" key on each matching content.
                rcp.SetParameter("override-reflectivity", OverrideReflectivity.Value);
              }
              rcp = iter.Next();
            }
            Commit(ProviderIds.ContentSelectionForSetParams);
          }
        }
        iter?.Dispose();
      }
      if (memberName.ToString().CompareTo("FlatShaded") == 0)
      {
        RenderContent rcp = iter.First();
        // Flat shading follows the same sequence under its own undo caption: walk, filter by type,
        // set "flat-shaded", then commit once.
        using (NewUndoHelper(Localization.LocalizeString("Flat shaded", 2091)))
        {
          if (FlatShaded.HasValue)
          {
            while (rcp != null)
            {
              if (rcp.TypeId.Equals(m_type_id))
              {
                rcp.SetParameter("flat-shaded", FlatShaded.Value);
              }
              rcp = iter.Next();
            }
            Commit(ProviderIds.ContentSelectionForSetParams);
          }
        }
        // The iterator is disposed after the matching branch has finished its walk and commit.
        iter?.Dispose();
      }
    }
    #endregion

  }
}
