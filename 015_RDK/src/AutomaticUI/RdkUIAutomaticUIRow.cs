/*
 * Holds one parameter's state for the automatic UI and chooses which control set displays it. The
 * owning section creates rows, calls FromParam on each refresh, and asks ControlSet(), which
 * builds a control set on first use from the value's type and the UI hint. Control sets write
 * edits back through SetValue and report them with RowChanged. The section handles that event by
 * committing the value to the param block.
 */
using System;
using RDK;
using Rhino.Render;
using Rhino.Render.DataSources;

namespace RDK.AutomaticUI
{
  class RdkUIAutomaticUIRow
  {
    private RdkUIContentAutomaticSection m_section;

    //the ui hint
    private ParamBlock.UiHints m_UiHint;
    //the current value
    private Variant m_vValue;
    //the enable state
    public bool m_IsEnabled;
    //the min value
    private Variant m_vMinValue;
    //the max value
    private Variant m_vMaxValue;
    //the param name
    private string m_sParamName;
    //the display name
    private string m_sDisplayName;
    //the child param name
    private string m_sChildSlotName;
    //the extra reqs
    private string m_sExtraReqs;
    /// <summary>
    /// Created only when the extra requirements contain one of the keywords checked in FromParam;
    /// otherwise it stays null, so callers of AutoUIContext() must expect null.
    /// </summary>
    private RdkAutoUIContext m_AutoUIContext;
    private RdkUIControlSet m_ControlSet;

    public delegate void RowChangedHandler(object sender, RowChangedEventArgs e);

    public event RowChangedHandler OnRowChanged;


    public RdkUIAutomaticUIRow(RdkUIContentAutomaticSection section)
    {
      m_section = section;
    }


    public void SetEnableState(bool value)
    {
      m_IsEnabled = value;
    }

    //--------------------------------------------------------
    public bool FromParam(Param p)
    {
      // Every field is overwritten on each call, so a reused row takes on the parameter's current
      // value, limits and enable state; the method always returns true.
      m_UiHint = p.UiHint();
      m_vValue = p.Value();
      m_IsEnabled = p.IsEnabled();
      m_vMinValue = p.Min();
      m_vMaxValue = p.Max();

      m_sParamName = p.ParamName();
      m_sDisplayName = p.DisplayName();
      m_sChildSlotName = p.ChildSlotName();
      m_sExtraReqs = p.ExtraReqs();

      if (m_sExtraReqs != null)
      {
        // Matching is case-insensitive and by substring, so any text containing a keyword counts.
        var ssExtraReqs = m_sExtraReqs.ToLower();
        if (ssExtraReqs.Contains("texturing") || ssExtraReqs.Contains("decimal-places") || ssExtraReqs.Contains("fixed-decimal-places") || ssExtraReqs.Contains("number-edit-tweaks") ||
            ssExtraReqs.Contains("color-button-tweaks") || ssExtraReqs.Contains("enable-disable") || ssExtraReqs.Contains("combo-box") || ssExtraReqs.Contains("datetime-location") ||
            ssExtraReqs.Contains("location-datetime") || ssExtraReqs.Contains("control-set-enable") || ssExtraReqs.Contains("set-control-width"))
        {
          m_AutoUIContext = new RdkAutoUIContext(p.ExtraReqsPtr());
        }
      }

      if (m_sExtraReqs != null)
      {
        // The Combo hint set here only matters for Int values, the one type for which
        // NewControlSet checks it.
        if (m_sExtraReqs.ToLower().Contains("combo-box"))
        {
          m_UiHint = ParamBlock.UiHints.Combo;
        }
      }

      if (m_sParamName != null)
      {
        // These name rules run after the combo-box rule and override it. The first match wins, so
        // a name containing both "filename" and "path" gets Filename. The name-based display names
        // also replace the one read from the param.
        if (m_sParamName.ToLower().Contains("filename"))
        {
          m_UiHint = ParamBlock.UiHints.Filename;
        }
        else if (m_sParamName.ToLower().Contains("path"))
        {
          m_UiHint = ParamBlock.UiHints.Folder;
        }
        else if (m_sParamName.ToLower().Contains("solar_vector"))
        {
          m_UiHint = ParamBlock.UiHints.SolarVector;
          m_sDisplayName = "sun_pos";
        }
        else if (m_sParamName.ToLower().Contains("latlong"))
        {
          m_UiHint = ParamBlock.UiHints.LatLong;
          m_sDisplayName = "lat_long";
        }
      }

      return true;
    }

    /// <summary>
    /// The result is cached only when NewControlSet returns an instance. For types it does not
    /// handle, every call retries and returns null, so callers check before use.
    /// </summary>
    public RdkUIControlSet ControlSet()
    {
      if (m_ControlSet == null)
      {
        m_ControlSet = NewControlSet();
      }
      return m_ControlSet;
    }

    /// <summary>
    /// Assumes a control set exists; the section calls this only after ControlSet() returned
    /// non-null.
    /// </summary>
    public void UpdateControlSet()
    {
      RdkUIControlSet controlset = ControlSet();
      controlset.DisplayData();
      controlset.SetMasterEnable(m_IsEnabled);
    }

    public void UpdateMasterEnable()
    {
      RdkUIControlSet controlset = ControlSet();
      if (controlset != null)
      {
        controlset.SetMasterEnable(m_IsEnabled);
      }
    }


    /// <summary>
    /// Dispatches on the value's variant type first and the hint second. A SolarVector Point3d and
    /// any unlisted type get null, so such rows show no control.
    /// </summary>
    public RdkUIControlSet NewControlSet()
    {
      // Bool
      if (m_vValue.Type == Variant.Types.Bool)
        return new RdkUIBoolControlSet(this, m_section);

      // Void/Null
      if (m_vValue.Type == Variant.Types.None)
        return new RdkUILabelledControlSet(this, m_section);

      // Float/Double
      if (m_vValue.Type == Variant.Types.Float || m_vValue.Type == Variant.Types.Double)
        return new RdkUIRealNumberControlSet(this, m_section);

      // ColorRGBA
      if (m_vValue.Type == Variant.Types.Color)
        return new RdkUIColorControlSet(this, m_section);

      // Point3d
      if (m_vValue.Type == Variant.Types.Point3d)
      {
        if (m_UiHint == ParamBlock.UiHints.SolarVector)
        {
          return null;
        }
        return new RdkUI3dPointControlSet(this, m_section);
      }

      // Point2d
      if (m_vValue.Type == Variant.Types.Point2d)
      {
        if (m_UiHint == ParamBlock.UiHints.LatLong)
        {
          return new RdkUILocationControlSet(this, m_section);
        }
        return new RdkUI2dPointControlSet(this, m_section);
      }


      // String
      if (m_vValue.Type == Variant.Types.String)
      {
        if (m_UiHint == ParamBlock.UiHints.Folder)
        {
          return new RdkUIFolderControlSet(this, m_section);
        }
        if (m_UiHint == ParamBlock.UiHints.Filename)
        {
          return new RdkUIFilenameControlSet(this, m_section);
        }
        return new RdkUIStringControlSet(this, m_section);
      }

      // Int
      if (m_vValue.Type == Variant.Types.Int)
      {
        if (m_UiHint == ParamBlock.UiHints.Combo)
        {
          return new RdkUIComboControlSet(this, m_section);
        }
        return new RdkUIIntegerNumberControlSet(this, m_section);
      }

      // DateTime
      if (m_vValue.Type == Variant.Types.DateTime)
      {
        return new RdkUIDateTimeControlSet(this, m_section);
      }

      return null;
    }

    //--------------------------------------------------------
    public void RowChanged(string text = "")
    {
      // Text selects the section's handling: empty commits under its own undo record, "Value"
      // commits without one, and "OnBeginChange"/"OnEndChanged" open and close an undo record
      // spanning several commits.
      if (OnRowChanged != null)
      {
        var e = new RowChangedEventArgs { Row = this, Text = text };
        OnRowChanged(this, e);
      }
    }

    public Variant Value()
    {
      return m_vValue;
    }

    /// <summary>
    /// Only stores the value in the row; it reaches the document when the section's CommitRowValue
    /// runs.
    /// </summary>
    public void SetValue(Variant val)
    {
      m_vValue = val;
    }

    public string DisplayName()
    {
      return m_sDisplayName;
    }

    public string ChildSlotName()
    {
      return m_sChildSlotName;
    }

    public string ExtraReqs()
    {
      return m_sExtraReqs;
    }

    public string ParamName()
    {
      return m_sParamName;
    }

    public Variant Max()
    {
      return m_vMaxValue;
    }

    public Variant Min()
    {
      return m_vMinValue;
    }

    public RdkAutoUIContext AutoUIContext()
    {
      return m_AutoUIContext;
    }
  }

  class RowChangedEventArgs : EventArgs
  {
    public RdkUIAutomaticUIRow Row;
    public string Text;
  }
}
