/*
 * Mirrors the renderer's Sun data source into bindable properties for a sun panel or dialog, and
 * writes the user's edits back. DisplayData reads the sun through SunReader and copies each group
 * of values that the GetAndSet flags allow into the properties. Before copying, it unhooks the
 * DataChanged handler and sets m_model_to_viewmodel_update, so those assignments only raise
 * PropertyChanged. Outside that window, a setter that sees a real change calls OnPropertyChanged,
 * which raises the event and then writes that one value through SunWriter and commits it.
 * UseDatasource false stops both directions.
 */
#pragma warning disable 1591

using Rhino.Render;
using static Rhino.UI.Controls.DataSource;
using Rhino.UI.Controls;
using System;
using System.Linq;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Policy;
using Eto.Forms;
using RDK.Utilities;

namespace RDK.Sun
{
  [Guid("F58A538D-8A64-40F3-B29B-8B42A2B3633F")]
  internal class SunViewModel : InternalRdkViewModel, INotifyPropertyChanged
  {
    double m_north;
    double m_sun_intensity;
    bool m_sun_on;
    bool m_manual_control_on;
    double m_azimuth;
    double m_altitude;

    /// <summary>
    /// True between UnRegisterControlEvents and RegisterControlEvents, which is while DisplayData
    /// copies values in. OnPropertyChanged checks it so that copied values are not committed back,
    /// which could trigger another DataChanged round trip.
    /// </summary>
    bool m_model_to_viewmodel_update;

    bool m_daylight_saving_on;
    int m_daylight_saving_mins;
    System.DateTime m_date_time_local;
    System.DateTime m_date_time_utc;

    double m_longitude;
    double m_latitude;
    double m_time_zone;

    double m_julianDay;

    /// <summary>
    /// When true, the write-backs for on/off switches, daylight saving and location each open an
    /// undo record around their commit. North, intensity, altitude, azimuth and local date-time
    /// commit without one.
    /// </summary>
    bool m_use_undo = true;

    bool m_use_datasource = true;

    /// <summary>
    /// These four flags gate both reading in DisplayData and writing in OnPropertyChanged, each for
    /// its own group of properties. A group that is switched off is neither refreshed from nor
    /// written to the sun.
    /// </summary>
    bool m_get_and_set_location_data = true;
    bool m_get_and_set_date_time_data = true;
    bool m_get_and_set_position_data = true;
    bool m_get_and_set_options_data = true;


    /// <summary>
    /// Keeps RegisterControlEvents and UnRegisterControlEvents idempotent, so OnDataChanged is
    /// never subscribed twice or removed when absent.
    /// </summary>
    bool m_hook = false;

    /// <summary>
    /// Subscribes to DataChanged at construction, so a later HookViewModel call does nothing until
    /// UnHookViewModel has run.
    /// </summary>
    public SunViewModel()
    {
      UseDaylightSaving = true;
      UseTimeZone = true;

      RegisterControlEvents();
    }

    public RDK.Panels.SunPanel Panel;
    public RDK.Panels.SunModalDlg Dialog;

    public event PropertyChangedEventHandler PropertyChanged;
    public override void RequiredDataSources(ref Rhino.Runtime.InteropWrappers.SimpleArrayGuid array)
    {
      array.Append(DataSource.ProviderIds.Sun);
      array.Append(DataSource.ProviderIds.Undo);
      array.Append(DataSource.ProviderIds.RhinoSettings);
    }

 
    /// <summary>
    /// Differs from SunWriter only in the second GetData argument. Because of the cast, the result
    /// is null when the data is not a Rhino.Render.Sun.
    /// </summary>
    Rhino.Render.Sun SunReader
    {
      get
      {
        return GetData(DataSource.ProviderIds.Sun, false, true) as Rhino.Render.Sun;
      }
    }

    /// <summary>
    /// Fetched again before each Commit of the Sun provider in SetLocationTimeZone and
    /// OnPropertyChanged.
    /// </summary>
    Rhino.Render.Sun SunWriter
    {
      get
      {
        return GetData(DataSource.ProviderIds.Sun, true, true) as Rhino.Render.Sun;
      }
    }

    public bool GetAndSetLocationData
    {
      get { return m_get_and_set_location_data; }
      set
      {
        m_get_and_set_location_data = value;
      }
    }

    public bool GetAndSetDateTimeData
    {
      get { return m_get_and_set_date_time_data; }
      set
      {
        m_get_and_set_date_time_data = value;
      }
    }


    public bool GetAndSetPositionData
    {
      get { return m_get_and_set_position_data; }
      set
      {
        m_get_and_set_position_data = value;
      }
    }
    
    public bool GetAndSetOptionsData
    {
      get { return m_get_and_set_options_data; }
      set
      {
        m_get_and_set_options_data = value;
      }
    }

    public bool UseDatasource
    {
      get { return m_use_datasource; }
      set
      {
        m_use_datasource = value;
      }
    }

    public bool UseUndo
    {
      get { return m_use_undo; }
      set
      {
        m_use_undo = value;
      }
    }


    public double North
    {
      get { return m_north; }
      set
      {
        // A value that Equals4DigitPrecision treats as equal to the stored one is dropped, with no
        // event and no write to the sun. The other double properties follow the same pattern.
        if (!m_north.Equals4DigitPrecision(value))
        {
          m_north = value;
          OnPropertyChanged();
        }
      }
    }

    public double SunIntensity
    {
      get { return m_sun_intensity; }
      set
      {
        if (!m_sun_intensity.Equals4DigitPrecision(value))
        {
          m_sun_intensity = value;
          OnPropertyChanged();
        }
      }
    }

    public bool SunOn
    {
      get { return m_sun_on; }
      set
      {
        if (value != m_sun_on)
        {
          m_sun_on = value;
          OnPropertyChanged();
        }
      }
    }

    public bool ManualControlOn
    {
      get { return m_manual_control_on; }
      set
      {
        if (value != m_manual_control_on)
        {
          m_manual_control_on = value;
          OnPropertyChanged();
        }
      }
    }

    public double Altitude
    {
      get { return m_altitude; }
      set
      {
       
        if (!m_altitude.Equals4DigitPrecision(value))
        {
          m_altitude = value;
          OnPropertyChanged();
        }
      }
    }

    public double Azimuth
    {
      get { return m_azimuth;  }
      set
      {
        if (!m_azimuth.Equals4DigitPrecision(value))
        {
          m_azimuth = value;
          OnPropertyChanged();
        }
      }
    }

    public System.DateTime DateTimeValue
    {
      get { return m_date_time_local; }
      set
      {
        // DateTime.CompareTo compares ticks only, so a value that differs from the stored one only
        // in Kind counts as unchanged.
        if (m_date_time_local.CompareTo(value) != 0)
        {
          m_date_time_local = value;
          OnPropertyChanged();
        }
      }
    }

    public System.DateTime DateTimeUTCValue
    {
      get { return m_date_time_utc; }
      set
      {
        if (m_date_time_utc.CompareTo(value) != 0)
        {
          m_date_time_utc = value;
          OnPropertyChanged();
        }
      }
    }

    public bool UseDaylightSaving
    {
      get;
      set;
    }


    public bool DaylightSavingOn
    {
      get { return m_daylight_saving_on; }
      set
      {
        if (value != m_daylight_saving_on)
        {
          m_daylight_saving_on = value;
          OnPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Example: with DaylightSavingMins at 60 and DaylightSavingOn false, this returns 0.
    /// DisplayData passes it to JulianDay, so daylight saving affects the day number only while it
    /// is on.
    /// </summary>
    public int DaylightSavingMinsOrZeroIfOff
    {
      get
      {
        if (!m_daylight_saving_on)
        {
          return 0;
        }
        return m_daylight_saving_mins;
      }
      // no set needed
    }

    public int DaylightSavingMins
    {
      get { return m_daylight_saving_mins; }
      set
      {
        if (value != m_daylight_saving_mins)
        {
          m_daylight_saving_mins = value;
          OnPropertyChanged();
        }
      }
    }

    public double Longitude
    {
      get { return m_longitude; }
      set
      {
        if (!m_longitude.Equals4DigitPrecision(value))
        {
          m_longitude = value;
          OnPropertyChanged();
        }
      }
    }
    public double Latitude
    {
      get { return m_latitude; }
      set
      {
        if (!m_latitude.Equals4DigitPrecision(value))
        {
          m_latitude = value;
          OnPropertyChanged();
        }
      }
    }

    public bool UseTimeZone
    {
      get;
      set;
    }

    public double TimeZone
    {
      get { return m_time_zone; }
      set
      {
        if (!m_time_zone.Equals4DigitPrecision(value))
        {
          m_time_zone = value;
          OnPropertyChanged();
        }
      }
    }

    public double JulianDay
    {
      get { return m_julianDay; }
      set
      {
        if (!m_julianDay.Equals4DigitPrecision(value))
        {
          m_julianDay = value;
          OnPropertyChanged();
        }
      }
    }
    /// <summary>
    /// Refreshes the whole view model for Sun, Skylight, RhinoSettings or NullGuid changes and
    /// ignores other providers.
    /// </summary>
    void OnDataChanged(object sender, EventInfoArgs args)
    {
      if (args.DataType == DataSource.ProviderIds.Sun || 
              args.DataType == DataSource.ProviderIds.Skylight ||  // sunpanel may be called after skypanel changes, and temperture  conversion requires skylight
              args.DataType == DataSource.ProviderIds.RhinoSettings ||   // might be initial display before Sun object exists
              args.DataType == DataSource.ProviderIds.NullGuid)
      {
        // A change reported off the UI thread is dropped, not marshalled, so DisplayData only ever
        // runs on the UI thread.
        if (!Rhino.RhinoApp.InvokeRequired)
        {
          // Can't write more data here unless UpdateIfPossible has run so all data writers are connected, 
          DisplayData();
        }
      }
    }


    public void HookViewModel()
    {
      RegisterControlEvents();
    }
    public void UnHookViewModel()
    {
      UnRegisterControlEvents();
    }
    /// <summary>
    /// Besides subscribing, this clears m_model_to_viewmodel_update, so setter changes made after
    /// this point are written to the sun again.
    /// </summary>
    void RegisterControlEvents()
    {
      if (!m_hook)
      {
        DataChanged += OnDataChanged;
        m_model_to_viewmodel_update = false;

        m_hook = true;
      }
    }

    void UnRegisterControlEvents()
    {
      if (m_hook)
      {
        DataChanged -= OnDataChanged;
        m_model_to_viewmodel_update = true;
   
        m_hook = false;
      }
    }
    /// <summary>
    /// Reads the current sun settings into the properties without echoing them back. Unhooking
    /// first also prevents OnDataChanged from re-entering while values change, and the finally
    /// block re-hooks even when reading fails.
    /// </summary>
    public void DisplayData()
    {
      if (!m_use_datasource)
      {
        return;
      }
      UnRegisterControlEvents();

      try
      {
        Rhino.Render.Sun sun = SunReader;
        if (sun == null)
        {
          // A missing sun jumps straight to the catch, leaving every property at its previous
          // value.
          throw new Exception();
        }

        if (GetAndSetOptionsData)
        {
          North = sun.North;
          SunOn = sun.Enabled;
          ManualControlOn = sun.ManualControlOn;
          SunIntensity = sun.Intensity;
        }

        if (GetAndSetPositionData)
        {
          Altitude = sun.Altitude;
          Azimuth = sun.Azimuth;

        }

        if (GetAndSetDateTimeData)
        {
          // Both daylight-saving fields must be set before JulianDay, because
          // DaylightSavingMinsOrZeroIfOff reads them.
          DaylightSavingMins = sun.DaylightSavingMinutes;
          DaylightSavingOn = sun.DaylightSavingOn;

          DateTimeValue = sun.GetDateTime(System.DateTimeKind.Local);
          DateTimeUTCValue = sun.GetDateTime(System.DateTimeKind.Utc);

          // Uses sun.TimeZone rather than the TimeZone property, which is refreshed only later and
          // only when location data is enabled.
          JulianDay = Rhino.Render.Sun.JulianDay(sun.TimeZone,
            DaylightSavingMinsOrZeroIfOff,
            DateTimeValue,  // same as JD initially, but may change as user plays with panel controls
            DateTimeValue.DecimalHoursFromTime());
        }

        if (GetAndSetLocationData)
        {
          Latitude = sun.Latitude;
          Longitude = sun.Longitude;
          TimeZone = sun.TimeZone;
        }

      }
      catch
      {
        // nothing to let SDK do its thing
      }
      finally
      {
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// Writes all three values into the sun with a single commit and, if enabled, a single undo
    /// record. The view model's own Latitude, Longitude and TimeZone fields are not changed here.
    /// </summary>
    public void SetLocationTimeZone(double latitude, double longitude, double time_zone)
    {
      if (!m_use_datasource)
      {
        return;
      }
      // required by DisplayDataComplete because another panel in a dialo could change lat, long, or timezone
      if (GetAndSetLocationData)
      {
        // When undo is off, the using statement gets null, which C# allows; nothing is disposed
        // and the commit happens without an undo record.
        using (var undo = m_use_undo ?
                                 NewUndoHelper(Rhino.UI.Localization.LocalizeString("Set sun location and time zone ", 2158)) :
                                 null)
        {
          var sun_writer = SunWriter;
          sun_writer.Latitude = latitude;
          sun_writer.Longitude = longitude;
          sun_writer.TimeZone = time_zone;
          Commit(DataSource.ProviderIds.Sun);
        }
        
      }
    }

    // Create the OnPropertyChanged method to raise the event
    void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
    {
      // Raised before the guards below, so bound controls update even while DisplayData is copying
      // values in.
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));


      // if datasource updated us, we don't send it back to datasource to possibly send an event again
      // since that could cause back and forth chatter
      if (m_model_to_viewmodel_update)
      {
        return;
      }
     
      if (!m_use_datasource)
      {
        return;
      }

      if (GetAndSetOptionsData)
      {
        // memberName is the setter's name supplied by CallerMemberName, so at most one branch
        // matches. The value written comes from the backing field the setter has just assigned.
        if (memberName.CompareTo(nameof(North)) == 0)
        {
          var sun_writer = SunWriter;
          sun_writer.North = m_north;
          Commit(DataSource.ProviderIds.Sun);
        }
        if (memberName.CompareTo(nameof(SunOn)) == 0)
        {
          using (var undo = m_use_undo ?
                                 NewUndoHelper(Rhino.UI.Localization.LocalizeString("Set sun on/off", 2159)) :
                                 null)
          {
            var sun_writer = SunWriter;
            sun_writer.Enabled = m_sun_on;
            Commit(DataSource.ProviderIds.Sun);
          }
        }
        if (memberName.CompareTo(nameof(ManualControlOn)) == 0)
        {
          using (var undo = m_use_undo ?
                                 NewUndoHelper(Rhino.UI.Localization.LocalizeString("Set sun manual control on/off", 2160)) :
                                 null)
          {
            var sun_writer = SunWriter;
            sun_writer.ManualControlOn = m_manual_control_on;
            Commit(DataSource.ProviderIds.Sun);
          }
        }
        if (memberName.CompareTo(nameof(SunIntensity)) == 0)
        {
          var sun_writer = SunWriter;
          sun_writer.Intensity = m_sun_intensity;
          Commit(DataSource.ProviderIds.Sun);
        }


      }

      // Altitude and azimuth are written independently, each with its own commit, so changing both
      // produces two commits.
      if (GetAndSetPositionData)
      {
        if (memberName.CompareTo(nameof(Altitude)) == 0)
        {
          var sun_writer = SunWriter;
          sun_writer.Altitude = m_altitude;
          Commit(DataSource.ProviderIds.Sun);
        }

        if (memberName.CompareTo(nameof(Azimuth)) == 0)
        {
          var sun_writer = SunWriter;
          sun_writer.Azimuth = m_azimuth;
          Commit(DataSource.ProviderIds.Sun);
        }
      }

      if (GetAndSetDateTimeData)
      {
        if (memberName.CompareTo(nameof(DateTimeValue)) == 0)
        {
          var sun_writer = SunWriter;
          // Only the local time is written back, tagged as DateTimeKind.Local. The sun derives its
          // own UTC value, which DisplayData reads on the next refresh.
          sun_writer.SetDateTime(DateTimeValue, System.DateTimeKind.Local);
          Commit(DataSource.ProviderIds.Sun);
        }
        if (memberName.CompareTo(nameof(DaylightSavingOn)) == 0)
        {
          using (var undo = m_use_undo ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Set sun daylight on/off", 2161)) : null)
          {
            var sun_writer = SunWriter;
            sun_writer.DaylightSavingOn = m_daylight_saving_on;
            Commit(DataSource.ProviderIds.Sun);
          }
        }
        // Writes the raw minutes even when daylight saving is off, so the stored amount survives
        // toggling it off and on.
        if (memberName.CompareTo(nameof(DaylightSavingMins)) == 0)
        {
          using (var undo = m_use_undo ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Set sun daylight mins", 2162)) : null)
          {
            var sun_writer = SunWriter;
            sun_writer.DaylightSavingMinutes = m_daylight_saving_mins;
            Commit(DataSource.ProviderIds.Sun);
          }
        }

      }
      // Each location field gets its own undo record and commit, unlike SetLocationTimeZone, which
      // bundles all three.
      if (GetAndSetLocationData)
      {
        if (memberName.CompareTo(nameof(Latitude)) == 0)
        {
          using (var undo = m_use_undo ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Set sun location latitude ", 2163)) : null)
          {
            var sun_writer = SunWriter;
            sun_writer.Latitude = m_latitude;
            Commit(DataSource.ProviderIds.Sun);
          }
        }
        if (memberName.CompareTo(nameof(Longitude)) == 0)
        {
          using (var undo = m_use_undo ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Set sun location longitude ", 2164)) : null)
          {
            var sun_writer = SunWriter;
            sun_writer.Longitude = m_longitude;
            Commit(DataSource.ProviderIds.Sun);
          }
        }
        if (memberName.CompareTo(nameof(TimeZone)) == 0)
        {
          using (var undo = m_use_undo ? NewUndoHelper(Rhino.UI.Localization.LocalizeString("Set sun location timezone ", 2165)) : null)
          {
            var sun_writer = SunWriter;
            sun_writer.TimeZone = m_time_zone;
            Commit(DataSource.ProviderIds.Sun);
          }
        }

      }
    }

  }
}
#pragma warning restore 1591
