/*
 * Holds the tile texture's geometry type and its per-axis width and phase values for the selected
 * render contents, and writes edits back to those contents. DisplayData reads each value from the
 * content parameters into the nullable properties. Each setter raises a property-changed
 * notification only when the value really changes. UpdateDataSource receives the changed
 * property's name and writes that one value to every selected child of the tile texture type, then
 * commits once. DisplayData unhooks control events while it loads and hooks them again afterwards.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using RDK.Utilities;

#region Usings

#endregion

namespace RDK.RenderContent
{
  [Guid("BBA9E45B-8CAD-45D4-A431-5F53A9CA6C26")]
  class RdkTileTextureViewModel : RdkSectionViewModel
  {
    #region Members
    /// <summary>
    /// Geometry type name, read from and written to the "tile-type" parameter; the setter compares
    /// it with plain string equality.
    /// </summary>
    private string m_tile_geometry_type;
    /// <summary>
    /// Per-axis widths. Null is a legal state, and the setters handle it apart from the numeric
    /// comparison.
    /// </summary>
    private double? m_width_x;
    private double? m_width_y;
    private double? m_width_z;

    /// <summary>
    /// Per-axis phases, read from and written to the "phase-x", "phase-y" and "phase-z" parameters,
    /// with the same null rules as the widths.
    /// </summary>
    private double? m_phase_x;
    private double? m_phase_y;
    private double? m_phase_z;

    #endregion

    #region Properties

    public string TileGeometry
    {
      get { return m_tile_geometry_type; }
      set
      {
        // Assigning the same string returns early, so no TileGeometry notification is raised.
        if (value == m_tile_geometry_type)
        {
          return;
        }

        m_tile_geometry_type = value;
        OnPropertyChanged("TileGeometry");
      }
    }

    public double? Width_X
    {
      get { return m_width_x; }
      set
      {
        // If either side is null, plain nullable comparison decides. Null to null counts as no
        // change, while 2.5 to null, or null to 2.5, stores the new value and raises Width_X.
        if (value == null || m_width_x == null)
        {
          if (value != m_width_x || value != m_width_x)
          {
            m_width_x = value;
            OnPropertyChanged("Width_X");
          }
        }
        else
        {
          // With both values present, the new value is stored and announced only when
          // RdkUtilities.Equals4DigitPrecision reports the two as unequal; otherwise the old value
          // stays.
          if (RdkUtilities.Equals4DigitPrecision((double)value, (double)m_width_x) == false)
          {
            m_width_x = value;
            OnPropertyChanged("Width_X");
          }
        }
      }
    }

    /// <summary>
    /// Same null and precision rules as Width_X, applied to the Y axis.
    /// </summary>
    public double? Width_Y
    {
      get { return m_width_y; }
      set
      {
        if (value == null || m_width_y == null)
        {
          if (value != m_width_y || value != m_width_y)
          {
            m_width_y = value;
            OnPropertyChanged("Width_Y");
          }
        }
        else
        {
          if (RdkUtilities.Equals4DigitPrecision((double)value, (double)m_width_y) == false)
          {
            m_width_y = value;
            OnPropertyChanged("Width_Y");
          }
        }
      }
    }

    /// <summary>
    /// Same null and precision rules as Width_X, applied to the Z axis.
    /// </summary>
    public double? Width_Z
    {
      get { return m_width_z; }
      set
      {
        if (value == null || m_width_z == null)
        {
          if (value != m_width_z || value != m_width_z)
          {
            m_width_z = value;
            OnPropertyChanged("Width_Z");
          }
        }
        else
        {
          if (RdkUtilities.Equals4DigitPrecision((double)value, (double)m_width_z) == false)
          {
            m_width_z = value;
            OnPropertyChanged("Width_Z");
          }
        }
      }
    }

    /// <summary>
    /// The phase setters repeat the width pattern: nullable comparison when either side is null,
    /// Equals4DigitPrecision when both hold numbers.
    /// </summary>
    public double? Phase_X
    {
      get { return m_phase_x; }
      set
      {
        if (value == null || m_phase_x == null)
        {
          if (value != m_phase_x || value != m_phase_x)
          {
            m_phase_x = value;
            OnPropertyChanged("Phase_X");
          }
        }
        else
        {
          if (RdkUtilities.Equals4DigitPrecision((double)value, (double)m_phase_x) == false)
          {
            m_phase_x = value;
            OnPropertyChanged("Phase_X");
          }
        }
      }
    }

    public double? Phase_Y
    {
      get { return m_phase_y; }
      set
      {
        if (value == null || m_phase_y == null)
        {
          if (value != m_phase_y || value != m_phase_y)
          {
            m_phase_y = value;
            OnPropertyChanged("Phase_Y");
          }
        }
        else
        {
          if (RdkUtilities.Equals4DigitPrecision((double)value, (double)m_phase_y) == false)
          {
            m_phase_y = value;
            OnPropertyChanged("Phase_Y");
          }
        }
      }
    }

    public double? Phase_Z
    {
      get { return m_phase_z; }
      set
      {
        if (value == null || m_phase_z == null)
        {
          if (value != m_phase_z || value != m_phase_z)
          {
            m_phase_z = value;
            OnPropertyChanged("Phase_Z");
          }
        }
        else
        {
          if (RdkUtilities.Equals4DigitPrecision((double)value, (double)m_phase_z) == false)
          {
            m_phase_z = value;
            OnPropertyChanged("Phase_Z");
          }
        }
      }
    }

    #endregion

    #region Construnctor

    public RdkTileTextureViewModel()
    {
      // m_type_id is the filter UpdateDataSource uses to step over selected contents of any other
      // type.
      m_type_id = Rhino.Render.ContentUuids.TileTextureType;
    }

    #endregion

    #region Functionality

    public override void DisplayData()
    {
      // Loading runs between UnRegisterControlEvents and RegisterControlEvents, and the finally
      // block hooks the events again even when a read throws.
      UnRegisterControlEvents();
      try
      {
        // The reads run in order. An exception from one GetValue leaves that property and every
        // later one at its previous value, and the exception is caught and dropped.
        TileGeometry = this.GetValue<string>("tile-type");
        Width_X = this.GetValue<double>("width-x");
        Width_Y = this.GetValue<double>("width-y");
        Width_Z = this.GetValue<double>("width-z");

        Phase_X = this.GetValue<double>("phase-x");
        Phase_Y = this.GetValue<double>("phase-y");
        Phase_Z = this.GetValue<double>("phase-z");
      }
      catch (Exception ex)
      { }
      finally
      {
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// memberName is the name of the changed property. It matches at most one branch below, so the
    /// shared iterator is walked and disposed once per matching call.
    /// </summary>
    protected override void UpdateDataSource(string memberName)
    {
      var col = this.ContentSelectionForSetParamsWriter;
      var col_iter = col.Iterator();
      if (memberName.ToString().Equals("TileGeometry"))
      {
        // Commit
        var child = col_iter.First();
        // Only the geometry change runs inside an undo scope named by a localized string. The
        // parameter writes and the Commit both happen before that scope is disposed.
        using (NewUndoHelper(Rhino.UI.Localization.LocalizeString("Tile Texture Geometry type changed", 202)))
        {
          while (child != null)
          {
            // Children of other content types are passed over unchanged.
            if (child.TypeId.Equals(m_type_id))
            {
              child.SetParameter("tile-type", this.TileGeometry);
            }
            child = col_iter.Next();
          }
          // Commit this once all the changes have been made
          Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
        }
        col_iter.Dispose();
      }

      if (memberName.ToString().Equals("Width_X"))
      {
        // Commit
        var child = col_iter.First();
        while (child != null)
        {
          if (child.TypeId.Equals(m_type_id))
          {
            // A null width writes nothing to any child, but the loop still runs and Commit is
            // still called.
            if (this.Width_X != null)
            {
              child.SetParameter("width-x", (double)Width_X);
            }
          }
          child = col_iter.Next();
        }
        // Commit this once all the changes have been made
        Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
        col_iter.Dispose();
      }

      if (memberName.ToString().Equals("Width_Y"))
      {
        // Commit
        var child = col_iter.First();
        while (child != null)
        {
          if (child.TypeId.Equals(m_type_id))
          {
            if (this.Width_Y != null)
            {
              child.SetParameter("width-y", (double)Width_Y);
            }
          }
          child = col_iter.Next();
        }
        // Commit this once all the changes have been made
        Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
        col_iter.Dispose();
      }

      if (memberName.ToString().Equals("Width_Z"))
      {
        // Commit
        var child = col_iter.First();
        while (child != null)
        {
          if (child.TypeId.Equals(m_type_id))
          {
            if (this.Width_Z != null)
            {
              child.SetParameter("width-z", (double)Width_Z);
            }
          }
          child = col_iter.Next();
        }
        // Commit this once all the changes have been made
        Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
        col_iter.Dispose();
      }

      // The phase branches mirror the width branches and write "phase-x", "phase-y" and "phase-z"
      // respectively.
      if (memberName.ToString().Equals("Phase_X"))
      {
        // Commit
        var child = col_iter.First();
        while (child != null)
        {
          if (child.TypeId.Equals(m_type_id))
          {
            if (this.Phase_X != null)
            {
              child.SetParameter("phase-x", (double)Phase_X);
            }
          }
          child = col_iter.Next();
        }
        // Commit this once all the changes have been made
        Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
        col_iter.Dispose();
      }

      if (memberName.ToString().Equals("Phase_Y"))
      {
        // Commit
        var child = col_iter.First();
        while (child != null)
        {
          if (child.TypeId.Equals(m_type_id))
          {
            if (this.Phase_Y != null)
            {
              child.SetParameter("phase-y", (double)Phase_Y);
            }
          }
          child = col_iter.Next();
        }
        // Commit this once all the changes have been made
        Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
        col_iter.Dispose();
      }

      if (memberName.ToString().Equals("Phase_Z"))
      {
        // Commit
        var child = col_iter.First();
        while (child != null)
        {
          if (child.TypeId.Equals(m_type_id))
          {
            if (this.Phase_Z != null)
            {
              child.SetParameter("phase-z", (double)Phase_Z);
            }
          }
          child = col_iter.Next();
        }
        // Commit this once all the changes have been made
        Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
        col_iter.Dispose();
      }
    }
    #endregion
  }
}
