/*
 * Shows a sun location panel made of a world map, a sorted and filterable city list, latitude and
 * longitude editors and a time zone drop-down, all kept in step with a shared SunViewModel. User
 * edits go one way: a control handler picks a location and a time zone, usually from the nearest
 * city, writes both through SetLocationTimeZone, then raises a "LatLong" change. View model
 * PropertyChanged events come back through ViewModelDataChanged into the Set methods, which copy
 * values into the controls. Programmatic control updates are wrapped in UnRegisterControlEvents
 * and RegisterControlEvents so they do not re-enter the handlers and write back to the view model.
 */
#pragma warning disable 1591

using System;
using System.Linq;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Render;
using RDK.Utilities;
using TimeZone = Rhino.Render.TimeZone;

namespace RDK.Sun
{
  [Guid("0339F4CF-EBFA-4DC6-B8DF-37ACB6DD7404")]
  public class SunLocationSection : Section, INotifyPropertyChanged
  {
    enum Sender
    {
      none, display_data, map, edit, list, find, client
    };


    #region members and properties

    /// <summary>
    /// Lower-cased filter text written by OnCityFilterChanged and read by BuildCityList; an empty
    /// string lists every city.
    /// </summary>
    string m_filter_city = "";
    /// <summary>
    /// Set once in the constructor; the time zone label and drop-down show only when this and
    /// ViewModel.UseTimeZone are both true.
    /// </summary>
    readonly bool m_use_time_zone = true;
    /// <summary>
    /// Passed to the map as DayNightDisplay in DisplayData.
    /// </summary>
    readonly bool m_show_shadow_on_map = true;
    NumericUpDownWithUnitParsing m_edit_latitude;
    NumericUpDownWithUnitParsing m_edit_longitude;
    MapControl m_map_world;
    Button m_bt_here;
    DropDown m_dd_time_zone;
    Label m_lb_time_zone;
    ListBox m_list_cities;
    TextBox m_edit_city_filter;
    bool m_sun_on = false; // same as SunViewModel.SunOn, but this stores the value until a section is loaded
    bool m_manual_control = false; // same as SunViewModel.ManualControlOn but stores the value until a section is loaded
    /// <summary>
    /// True while the seven control handlers are attached, so repeated Register or UnRegister calls
    /// are no-ops rather than double subscriptions.
    /// </summary>
    bool m_control_hook;
    /// <summary>
    /// True while ViewModelDataChanged is subscribed to the view model, so activation can run
    /// HookViewModel more than once without duplicate handlers.
    /// </summary>
    bool m_viewmodel_hook;
    public override Rhino.UI.LocalizeStringPair Caption
    {
      get { return new Rhino.UI.LocalizeStringPair("Location", Rhino.UI.Localization.LocalizeString("Location", 216)); }
    }


    // ReSharper disable once SuggestBaseTypeForParameter
    public SunLocationSection(bool time_zone = true, bool shadow = true)
    {
      m_use_time_zone = time_zone;
      m_show_shadow_on_map = shadow;

      // Components must exist before InitializeLayout places them in tables.
      InitializeComponents();
      InitializeLayout();

      // BuildCityList already hooks the control handlers during construction, so this registration
      // matters after an UnLoad has unhooked them.
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;

      m_list_cities.Shown += OnCityListShown; // So the list will be scrolled to the correct place (the selected city).
    }



    /// <summary>
    /// Scales the fixed height by the parent window's logical pixel size on Windows only; with a
    /// factor of 1.5, 459 * 1.5 = 688.5 is truncated to 688. With no parent window the factor is 1.
    /// </summary>
    public override int SectionHeight
    {
      get
      {
        const int h = 459;

        if (!Rhino.Runtime.HostUtils.RunningOnWindows)
          return h;

        var p = ParentWindow;
        float logical_pixel_size = p == null ? 1f : p.LogicalPixelSize;

        return (int)(h * logical_pixel_size);
      }
    }

    /// <summary>
    /// Binds the section to its view model through the GUID attribute of the SunViewModel type.
    /// </summary>
    public override Guid ViewModelId
    {
      get { return typeof(SunViewModel).GUID; }
    }

    /// <summary>
    /// This can't ask the view model because the controls are built after the sun page.
    /// </summary>
    public override bool Hidden
    {
      // Reads the cached m_sun_on and m_manual_control flags, which ViewModelDataChanged refreshes
      // when SunOn or ManualControlOn change.
      get { return !m_sun_on || m_manual_control; }
    }


    #endregion

    #region initialize eto components

    void InitializeComponents()
    {
      // Latitude is limited to -90..90 and longitude to -180..180, each with one decimal place;
      // the alternate text stays until the value changes.
      m_edit_latitude = new NumericUpDownWithUnitParsing(true)
      {
        AlternateText = Localization.LocalizeString("Varies", 354), //"Varies"
        HideAlternateTextWhenValueChanges = true,
        MinValue = -90,
        MaxValue = 90,
        DecimalPlaces = 1,
        MaximumDecimalPlaces = 1,
        Increment = 1,
        TextAlignment = TextAlignment.Left,
        EscKeyDeletesValue = false
      };

      m_edit_longitude = new NumericUpDownWithUnitParsing(true)
      {
        AlternateText = Localization.LocalizeString("Varies", 354), //"Varies"
        HideAlternateTextWhenValueChanges = true,
        MinValue = -180,
        MaxValue = 180,
        DecimalPlaces = 1,
        MaximumDecimalPlaces = 1,
        Increment = 1,
        TextAlignment = TextAlignment.Left,
        EscKeyDeletesValue = false
      };

      m_map_world = new MapControl(true) { Size = new Size(350, 210) };

      m_bt_here = new Button
      {
        Width = 30,
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_SunDialogHereSvg, new Size(24, 24))
      };

      m_edit_city_filter = new TextBox();
      m_list_cities = new ListBox { Size = new Size(150, 100) };
      m_dd_time_zone = new DropDown();

      // Runs after every control is created, because BuildCityList ends by hooking handlers on all
      // of them.
      BuildCityList();
      // Each drop-down entry is keyed by its index, so drop-down positions match
      // TimeZone.TimeZoneAt indices.
      PopulateTimeZones();
    }
    #endregion

    #region initialize eto layout

    void InitializeLayout()
    {
      var dropdown_panel = new TableLayout
      {
        Padding = new Padding(0, 0, 0, 3),
        Spacing = new Size(4, 10),
        Rows = {new TableRow(new TableCell(m_list_cities, true), new TableCell(m_bt_here, false)) }
      };

      var filter_panel = new TableLayout
      {
        Rows =
        {
          new TableRow(new TableCell(new Label {Text = Localization.LocalizeString("Search", 784) + " ", TextAlignment = TextAlignment.Left}), //"Search"
            m_edit_city_filter)
        }
      };

      var location_panel = new TableLayout
      {
        Spacing = new Size(10, 10),
        Rows =
        {
          new TableRow(
            new TableCell(new Label {Text = Localization.LocalizeString("Lat", 1331) + " ", TextAlignment = TextAlignment.Left}),
            new TableCell(m_edit_latitude, true), //Lat
            new TableCell(new Label {Text = Localization.LocalizeString("Long", 1332) + " ", TextAlignment = TextAlignment.Left}),
            new TableCell(m_edit_longitude, true)) //Long
        }
      };

      m_lb_time_zone = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Time zone", 788));

      // The trailing null row takes up spare vertical space so the controls stay packed at the
      // top.
      var layout = new TableLayout
      {
        Padding = new Padding(0, m_table_padding),
        Spacing = new Size(5, 5),
        Rows =
        {
          m_map_world,
          new StaticAlignedLabel //Map images courtesy of NASA Goddard Space Flight Center
          {
            Text = Localization.LocalizeString("Map images courtesy of NASA Goddard Space Flight Center", 787) + //map images courtesy... 
            " (http://visibleearth.nasa.gov/)",
            Wrap = WrapMode.None
          },
          dropdown_panel,
          filter_panel,
          location_panel,
          m_lb_time_zone,
          m_dd_time_zone,
          null
        }
      };

      Content = layout;
    }
    #endregion

    #region control event hooks

    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    // ReSharper disable once InconsistentNaming
    void OnCityListShown(object sender, EventArgs e)
    {
      // Deferred so it runs after the list is actually on screen; reassigning the same index
      // scrolls the selected city into view.
      Application.Instance.AsyncInvoke(() =>
      {
        m_list_cities.SelectedIndex = m_list_cities.SelectedIndex; // Scroll to visible.
      });
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    public void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_edit_city_filter.TextChanged += OnCityFilterChanged;
        m_bt_here.Click += OnHereButtonClicked;
        m_map_world.ValueChanged += OnMapLocationChanged;
        m_list_cities.SelectedIndexChanged += OnCityListChanged;
        m_dd_time_zone.SelectedIndexChanged += OnTimeZoneChanged;
        m_edit_latitude.ValueChanged += OnLatitudeChanged;
        m_edit_longitude.ValueChanged += OnLongitudeChanged;
        m_control_hook = true;
      }
    }

    public void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_edit_city_filter.TextChanged -= OnCityFilterChanged;
        m_bt_here.Click -= OnHereButtonClicked;
        m_map_world.ValueChanged -= OnMapLocationChanged;
        m_list_cities.SelectedIndexChanged -= OnCityListChanged;
        m_dd_time_zone.SelectedIndexChanged -= OnTimeZoneChanged;
        m_edit_latitude.ValueChanged -= OnLatitudeChanged;
        m_edit_longitude.ValueChanged -= OnLongitudeChanged;
        m_control_hook = false;
      }
    }
    #endregion

    #region view model

    /// <summary>
    /// Hooks first so view model changes raised during DisplayData are also received.
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      HookViewModel();
      DisplayData();
    }

    public void HookViewModel()
    {
      if (!m_viewmodel_hook)
      {
        ViewModel.PropertyChanged += ViewModelDataChanged;
        m_viewmodel_hook = true;
      }
    }

    public void UnHookViewModel()
    {
      if (m_viewmodel_hook)
      {
        // The view model may already be gone when unhooking, so null is tolerated and the flag is
        // still cleared.
        var model = ViewModel;
        if (model != null)
          model.PropertyChanged -= ViewModelDataChanged;
        m_viewmodel_hook = false;
      }
    }

    /// <summary>
    /// Full refresh of every control from the view model; the editors' change handlers ignore these
    /// writes because the values already equal the view model's.
    /// </summary>
    public void DisplayData()
    {
      ViewModel.DisplayData();

      m_map_world.JulianDay = ViewModel.JulianDay;
      m_map_world.SetTimeInfo(ViewModel.DateTimeValue, ViewModel.TimeZone, ViewModel.DaylightSavingMins, ViewModel.DaylightSavingOn);
      SelectTimeZoneInDropDown(ViewModel.TimeZone);
      m_lb_time_zone.Visible = ViewModel.UseTimeZone && m_use_time_zone;
      m_dd_time_zone.Visible = ViewModel.UseTimeZone && m_use_time_zone;
      m_map_world.DayNightDisplay = m_show_shadow_on_map;
      m_map_world.Latitude = ViewModel.Latitude;
      m_map_world.Longitude = ViewModel.Longitude;
      m_edit_latitude.Value = ViewModel.Latitude;
      m_edit_longitude.Value = ViewModel.Longitude;
      SetCity();
    }

    /// <summary>
    /// Dispatches on the property name, and names not listed here are ignored. SunOn and
    /// ManualControlOn are only cached for Hidden.
    /// </summary>
    void ViewModelDataChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName.Equals("TimeZone"))
      {
        SelectTimeZoneInDropDown(ViewModel.TimeZone);
        m_map_world.JulianDay = ViewModel.JulianDay;
        m_map_world.SetTimeInfo(ViewModel.DateTimeValue, ViewModel.TimeZone, ViewModel.DaylightSavingMins, ViewModel.DaylightSavingOn);
        return;
      }

      if (e.PropertyName.Equals("Longitude"))
      {
        SetLongitude();
        return;
      }

      if (e.PropertyName.Equals("Latitude"))
      {
        SetLatitude();
        return;
      }

      if (e.PropertyName.Equals("DateTimeValue") || e.PropertyName.Equals("DaylightSavingOn") || e.PropertyName.Equals("DaylightSavingMins"))
      {
        m_map_world.JulianDay = ViewModel.JulianDay;
        m_map_world.SetTimeInfo(ViewModel.DateTimeValue, ViewModel.TimeZone, ViewModel.DaylightSavingMins, ViewModel.DaylightSavingOn);
        return;
      }

      if (e.PropertyName.Equals("SunOn"))
      {
        m_sun_on = ViewModel.SunOn;
        return;
      }

      if (e.PropertyName.Equals("ManualControlOn"))
      {
        m_manual_control = ViewModel.ManualControlOn;
      }
    }
    #endregion

    /// <summary>
    /// Writes only the controls whose value differs. The nearest city is reselected only when the
    /// map's latitude changed and both coordinates are in range, so a latitude of 95 updates the
    /// editor and map but skips SetCity.
    /// </summary>
    void SetLatitude()
    {
      UnRegisterControlEvents();

      if (!m_edit_latitude.Value.Equals(ViewModel.Latitude))
        m_edit_latitude.Value = ViewModel.Latitude;

      if (!m_map_world.Latitude.Equals(ViewModel.Latitude))
      {
        m_map_world.Latitude = ViewModel.Latitude;
        m_map_world.AutoScroll();

        if (ViewModel.Latitude >= -90 && ViewModel.Latitude <= 90 &&
            ViewModel.Longitude >= -180 && ViewModel.Longitude <= 180)
          SetCity();
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// Mirrors SetLatitude for longitude, with the same range check before reselecting the nearest
    /// city.
    /// </summary>
    void SetLongitude()
    {
      UnRegisterControlEvents();

      if (!m_edit_longitude.Value.Equals(ViewModel.Longitude))
        m_edit_longitude.Value = ViewModel.Longitude;

      if (!m_map_world.Longitude.Equals(ViewModel.Longitude))
      {
        m_map_world.Longitude = ViewModel.Longitude;
        m_map_world.AutoScroll();

        if (ViewModel.Latitude >= -90 && ViewModel.Latitude <= 90 &&
            ViewModel.Longitude >= -180 && ViewModel.Longitude <= 180)
          SetCity();
      }

      RegisterControlEvents();
    }



    /// <summary>
    /// Selects the nearest city in the list, which leaves the selection unchanged if the filter
    /// hides it, and marks it on the map. SelectCityInList re-registers control events when it
    /// returns, so SetNearest runs with handlers hooked.
    /// </summary>
    void SetCity()
    {
      var city = City.FindNearest(ViewModel.Latitude, ViewModel.Longitude);
      SelectCityInList(city);
      m_map_world.SetNearest(city.Latitude, city.Longitude);
    }


    public override void EnableDisableControls()
    {
      // nothing
    }


    void PopulateTimeZones()
    {
      for (var i = 0; i < TimeZone.TimeZones(); ++i)
      {
        var tz = TimeZone.TimeZoneAt(i);
        m_dd_time_zone.Items.Add(tz.Name, i.ToString());
      }
    }

    /// <summary>
    /// Each item's key is the city's original index as a string; after sorting, list positions no
    /// longer match city indices, so handlers convert Key back through CityAt. Names are
    /// lower-cased, so a filter of "par" matches any name containing it in any case.
    /// </summary>
    void BuildCityList()
    {
      UnRegisterControlEvents();

      m_list_cities.Items.Clear();
      var cities = City.Cities();
      for (var i = 0; i < cities; ++i)
      {
        var city = City.CityAt(i);
        var city_name = city.Name.ToLower();
        if (m_filter_city.Length == 0 || city_name.Contains(m_filter_city))
          m_list_cities.Items.Add(city.Name, i.ToString());
      }

      // Orders entries by display name using the current culture and ignoring case; the first
      // entry is what OnCityFilterChanged picks.
      m_list_cities.Items.Sort((x, y) => String.Compare(x.Text, y.Text, StringComparison.CurrentCultureIgnoreCase));

      RegisterControlEvents();
    }

    /// <summary>
    /// Returns early when the current selection already matches within three-digit precision.
    /// Otherwise it selects the first zone within 0.0001 hours of dHours, and with no match the
    /// selection stays as it was.
    /// </summary>
    void SelectTimeZoneInDropDown(double dHours)
    {
      var current_time_zone = TimeZone.TimeZoneAt(m_dd_time_zone.SelectedIndex);
      if (RdkUtilities.Equals3DigitPrecision(dHours, current_time_zone.Hours) && m_dd_time_zone.SelectedIndex != -1)
        return;

      UnRegisterControlEvents();

      var items_count = m_dd_time_zone.Items.Count;
      for (var i = 0; i < items_count; ++i)
      {
        var zone = TimeZone.TimeZoneAt(i);
        const double delta = 0.0001;
        if (Math.Abs(zone.Hours - dHours) < delta)
        {
          m_dd_time_zone.SelectedIndex = i;
          break;
        }
      }

      RegisterControlEvents();
    }


    /// <summary>
    /// Finds the first listed entry whose city name compares equal; if the filter excludes the
    /// city, nothing is selected.
    /// </summary>
    void SelectCityInList(City city)
    {
      UnRegisterControlEvents();

      var items_count = m_list_cities.Items.Count;
      for (var i = 0; i < items_count; ++i)
      {
        var item = m_list_cities.Items[i];
        var look_city = City.CityAt(Convert.ToInt32(item.Key));
        if (look_city.Name.CompareTo(city.Name) == 0)
        {
          m_list_cities.SelectedIndex = i;
          break;
        }
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// SelectedIndex is -1 when nothing is selected, for example after the list is rebuilt, and
    /// that case is ignored.
    /// </summary>
    void OnCityListChanged(object sender, EventArgs e)
    {
      var city_index = m_list_cities.SelectedIndex;
      if (city_index < 0)
        return;

      var city = City.CityAt(Convert.ToInt32(m_list_cities.Items[city_index].Key));
      ViewModel.SetLocationTimeZone(city.Latitude, city.Longitude, city.TimeZone);
      m_map_world.AutoScroll();
      OnPropertyChanged("LatLong");
    }

    /// <summary>
    /// Uses the nearest city's time zone; if FindNearest returns null it falls back to the selected
    /// drop-down zone's hours without writing them, or 0 when no zone is selected.
    /// </summary>
    void LatLong_UpdateAfterChange(double latitude, double longitude)
    {
      var city = City.FindNearest(latitude, longitude);

      double time_zone = city != null ? city.TimeZone : ChangeTimeZone(false);

      ViewModel.SetLocationTimeZone(latitude, longitude, time_zone);
      OnPropertyChanged("LatLong");
    }

    /// <summary>
    /// The equality guard stops the echo when SetLatitude or DisplayData writes the editor from the
    /// view model.
    /// </summary>
    void OnLatitudeChanged(object sender, EventArgs e)
    {
      if (!ViewModel.Latitude.Equals(m_edit_latitude.Value))
      {
        var latitude = m_edit_latitude.Value;
        var longitude = ViewModel.Longitude;
        LatLong_UpdateAfterChange(latitude, longitude);
      }
    }

    void OnLongitudeChanged(object sender, EventArgs e)
    {
      if (!ViewModel.Longitude.Equals(m_edit_longitude.Value))
      {
        var latitude = ViewModel.Latitude;
        var longitude = m_edit_longitude.Value;
        LatLong_UpdateAfterChange(latitude, longitude);
      }
    }

    /// <summary>
    /// Choosing a zone moves the location to that zone's own coordinates and takes the time zone
    /// from the city nearest to them, not from the zone's hours.
    /// </summary>
    void OnTimeZoneChanged(object sender, EventArgs e)
    {
      var tz_index = m_dd_time_zone.SelectedIndex;
      if (tz_index >= 0)
      {
        var zone = TimeZone.TimeZoneAt(tz_index);
        var city = City.FindNearest(zone.Latitude, zone.Longitude);
        ViewModel.SetLocationTimeZone(zone.Latitude, zone.Longitude, city.TimeZone);
        OnPropertyChanged("LatLong");
      }
    }

    /// <summary>
    /// Returns the selected zone's hours, or 0 when none is selected; the view model is written
    /// only when bWrite is set and the hours differ beyond three-digit precision.
    /// </summary>
    double ChangeTimeZone(bool bWrite)
    {
      var tz_index = m_dd_time_zone.SelectedIndex;
      if (tz_index < 0)
        return 0;

      var zone = TimeZone.TimeZoneAt(tz_index);
      if (!RdkUtilities.Equals3DigitPrecision(zone.Hours, ViewModel.TimeZone))
      {
        if (bWrite)
          ViewModel.TimeZone = zone.Hours;
      }

      return zone.Hours;
    }
    
    /// <summary>
    /// The map's new point becomes the location, with the nearest city's time zone; SetCity then
    /// highlights that city in the list and on the map.
    /// </summary>
    void OnMapLocationChanged(object sender, EventArgs e)
    {
      var longitude = m_map_world.Longitude;
      var latitude = m_map_world.Latitude;
      var city = City.FindNearest(latitude, longitude);

      double time_zone = city != null ? city.TimeZone : ChangeTimeZone(false);

      ViewModel.SetLocationTimeZone(latitude, longitude, time_zone);
      SetCity();
      m_map_world.AutoScroll();
      OnPropertyChanged("LatLong");
    }

    void OnHereButtonClicked(object sender, EventArgs e)
    {
      // Fills latitude and longitude from the sun's "here" location, which is then treated like a
      // map click.
      Rhino.Render.Sun.Here(out var latitude, out var longitude);

      var city = City.FindNearest(latitude, longitude);
      double time_zone = city != null ? city.TimeZone : ChangeTimeZone(false);
      ViewModel.SetLocationTimeZone(latitude, longitude, time_zone);
      m_map_world.AutoScroll();
      OnPropertyChanged("LatLong");
    }

    /// <summary>
    /// User input text changed.
    /// </summary>
    void OnCityFilterChanged(object sender, EventArgs e)
    {
      // TrimStart with an empty array removes leading whitespace; the text is lower-cased to match
      // the lower-cased names BuildCityList compares against.
      m_filter_city = m_edit_city_filter.Text.TrimStart(new char[] { }); // Don't let user start with a space.
      m_filter_city = m_filter_city.ToLower();
      BuildCityList();

      // With no matching city, the location is left unchanged.
      if (m_list_cities.Items.Count <= 0)
        return;

      double latitude, longitude, time_zone;
      // An empty filter snaps to the city nearest the map's current point; otherwise the first
      // listed match, alphabetically first, becomes the location.
      if (m_filter_city.Length == 0)
      {
        var city = City.FindNearest(m_map_world.Latitude, m_map_world.Longitude);
        longitude = city.Longitude;
        latitude = city.Latitude;
        time_zone = city.TimeZone;
      }
      else
      {
        var city = City.CityAt(Convert.ToInt32(m_list_cities.Items[0].Key));
        longitude = city.Longitude;
        latitude = city.Latitude;
        time_zone = city.TimeZone;
      }

      ViewModel.SetLocationTimeZone(latitude, longitude, time_zone);
      OnPropertyChanged("LatLong");
    }

    /// <summary>
    /// Hides any inherited PropertyChanged; raised with "LatLong" after each user-driven location
    /// change.
    /// </summary>
    new public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Callers in this class pass the name explicitly, so the CallerMemberName default is not
    /// relied on.
    /// </summary>
    void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }
  }
}

#pragma warning restore 1591
