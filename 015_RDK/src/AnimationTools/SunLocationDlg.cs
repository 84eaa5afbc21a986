/*
 * Lets the user choose a latitude and longitude from a world map, a filterable city list, two
 * numeric steppers or the Here button, and keeps these inputs in agreement. Each handler stores
 * the new position in the Latitude and Longitude properties and then pushes it into the other
 * controls. While it does so it detaches handlers, so that programmatic updates do not raise
 * further change events and loop. Callers set Latitude and Longitude before ShowModal; these are
 * shown once the dialog loads and can be read back when it returns true.
 */
using System;
using Rhino.Render;
using Eto.Forms;
using Eto.Drawing;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.AnimationTools
{
  /// <summary>
  /// The result is true only when the OK button closes the dialog.
  /// </summary>
  public class SunLocationDlg : Dialog<bool>
  {
    MapControl m_map_world;
    Button m_bt_here;
    ListControl m_list_cities;
    TextBox m_edit_city_filter;
    NumericStepper m_edit_latitude, m_edit_longitude;
    /// <summary>
    /// Left-trimmed, lower-case search text; when empty, every city is listed.
    /// </summary>
    string m_filter_city = "";
    public double Longitude { get; set; }
    public double Latitude { get; set; }
    public double TimeZone { get; set; }
    /// <summary>
    /// Padding around the whole layout.
    /// </summary>
    int m_table_padding = 10;

    public SunLocationDlg()
    {
      WindowState = WindowState.Normal;
      Title = Localization.LocalizeString("Set Animation Location", 635);

      this.UseRhinoStyle();
      InitializeComponents();
      InitializeLayout();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    #region UI

    private void InitializeComponents()
    {
      DefaultButton = new Button { Text = Localization.LocalizeString("OK", 855) };
      AbortButton = new Button { Text = Localization.LocalizeString("Cancel", 1027) };

      // Shows and accepts one decimal place, with the same degree ranges that SetLatitude and
      // SetLongitude check.
      m_edit_latitude = new NumericStepper { MinValue = -90, MaxValue = 90, DecimalPlaces = 1, MaximumDecimalPlaces = 1, Increment = 1 };
      m_edit_longitude = new NumericStepper { MinValue = -180, MaxValue = 180, DecimalPlaces = 1, MaximumDecimalPlaces = 1, Increment = 1 };

      m_map_world = new MapControl(true);
      m_map_world.Size = new Size(350, 210);

      m_bt_here = new Button{ Text = Localization.LocalizeString("Here", 783) };

      m_edit_city_filter = new TextBox();

      m_list_cities = new ListBox { Size = new Size(150, 100) };

      // The list is filled while the controls are built, before any filter text exists, so it
      // starts with every city.
      BuildCityList();
    }

    private void InitializeLayout()
    {
      var table = new TableLayout
      {
        Padding = new Padding(0,0,0,3),
        Spacing = new Size(10, 10),
        Rows = {
          new TableRow(
            new TableCell(m_list_cities, true),
            new TableLayout( // bt Here
                  null,
                  m_bt_here
            )
          )
        }
      };

      var citySearch = new TableLayout
      {
        Rows = {
          new TableRow 
          {
          Cells = 
          {
            new Label { Text = Localization.LocalizeString("Search", 784) + ": ", TextAlignment = TextAlignment.Left },
            m_edit_city_filter
          }
          }
        }
      };

      var latLong = new TableLayout
      {
        Spacing = new Size(10, 10),
        Rows = {
          new TableRow {
            Cells = {
              new Label { Text = Localization.LocalizeString("Latitude", 785) + ": ", TextAlignment = TextAlignment.Left },
              m_edit_latitude,
              new Label { Text = Localization.LocalizeString("Longitude", 786) + ": ", TextAlignment = TextAlignment.Left },
              m_edit_longitude
            }
          }
        }
      };

      var layoutDialog = new TableLayout
      {
        Padding = new Padding(m_table_padding),
        Spacing = new Size(5, 5),
        Rows = {
          this.m_map_world,
          new Label { Text = Localization.LocalizeString("Map images courtesy of NASA Goddard Space Flight Center", 787) + " (http://visibleearth.nasa.gov/)" },
          table,
          citySearch,
          latLong,
          new TableLayout( // bt ok
            new TableRow(null, DefaultButton, AbortButton)),
          null
        }
      };

      this.Content = layoutDialog;
    }
    #endregion

    #region EventHandlers
    /// <summary>
    /// Handlers are attached first; DisplayData then shows the caller's Latitude and Longitude.
    /// </summary>
    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
      DisplayData();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }
    private void RegisterControlEvents()
    {
      this.AbortButton.Click += OnCancelClick;
      this.DefaultButton.Click += OnOkClick;
      this.m_edit_city_filter.TextChanged += OnCityFilterChanged;
      this.m_bt_here.Click += OnHereButtonClicked;
      this.m_map_world.ValueChanged += OnMapLocationChanged;
      this.m_list_cities.SelectedIndexChanged += OnCityListChanged;
      this.m_edit_latitude.ValueChanged += OnLatitudeChanged;
      this.m_edit_longitude.ValueChanged += OnLongitudeChanged;
    }

    private void UnRegisterControlEvents()
    {
      this.AbortButton.Click -= OnCancelClick;
      this.DefaultButton.Click -= OnOkClick;
      this.m_edit_city_filter.TextChanged -= OnCityFilterChanged;
      this.m_bt_here.Click -= OnHereButtonClicked;
      this.m_map_world.ValueChanged -= OnMapLocationChanged;
      this.m_list_cities.SelectedIndexChanged -= OnCityListChanged;
      this.m_edit_latitude.ValueChanged -= OnLatitudeChanged;
      this.m_edit_longitude.ValueChanged -= OnLongitudeChanged;
    }

    private void DisplayData()
    {
      // Detaches all handlers while values are pushed in, so that setting the map or steppers does
      // not re-enter the handler that called this. The handlers end up attached exactly once
      // whether or not they were attached before.
      UnRegisterControlEvents();
      this.m_map_world.Latitude = Latitude;
      this.m_map_world.Longitude = Longitude;
      this.m_edit_latitude.Value = Latitude;
      this.m_edit_longitude.Value = Longitude;
      RegisterControlEvents();
    }

    void SetLatitude()
    {
      // Only this stepper's handler is detached, so writing the value back does not re-enter
      // OnLatitudeChanged.
      m_edit_latitude.ValueChanged -= OnLatitudeChanged;
      m_edit_latitude.Value = Latitude;
      m_edit_latitude.ValueChanged += OnLatitudeChanged;

      // The nearest city is looked up only for a position inside the valid ranges.
      if (Latitude >= -90 && Latitude <= 90 && Longitude >= -180 && Longitude <= 180)
      {
        SetCity();
      }

      m_map_world.Latitude = Latitude;
    }

    void SetLongitude()
    {
      m_edit_longitude.ValueChanged -= OnLongitudeChanged;
      m_edit_longitude.Value = Longitude;
      m_edit_longitude.ValueChanged += OnLongitudeChanged;

      if (Latitude >= -90 && Latitude <= 90 && Longitude >= -180 && Longitude <= 180)
      {
        SetCity();
      }

      m_map_world.Longitude = Longitude;
    }

    /// <summary>
    /// Highlights the city nearest the current position, both in the list and on the map.
    /// SelectCityInList selects it without firing OnCityListChanged, so the entered position is not
    /// replaced by the city's coordinates.
    /// </summary>
    void SetCity()
    {
      Rhino.Render.City c = City.FindNearest(Latitude, Longitude);
      SelectCityInList(c);
      m_map_world.SetNearest(c.Latitude, c.Longitude);
    }

    private void EnableDisableControls()
    {

    }

    /// <summary>
    /// Each item's key is the city's index in the City table, held as a string, because sorting by
    /// name afterwards means list positions no longer match those indexes.
    /// </summary>
    void BuildCityList()
    {
      m_list_cities.Items.Clear();
      for (int i = 0; i < City.Cities(); i++)
      {
        City r = City.CityAt(i);
        string name = r.Name.ToLower();
        // Case-insensitive substring match: the name is lower-cased, and the filter already is.
        if (m_filter_city.Length == 0 || name.Contains(m_filter_city))
        {
          m_list_cities.Items.Add(r.Name, i.ToString());
        }
      }
      m_list_cities.Items.Sort((x, y) => string.Compare(x.Text, y.Text, StringComparison.CurrentCultureIgnoreCase));
    }

    void SelectCityInList(City city)
    {
      // Matches by exact name and selects the first match; if the city has been filtered out of
      // the list, the selection stays as it was.
      for (int i = 0; i < m_list_cities.Items.Count; i++)
      {
        var li = m_list_cities.Items[i];
        City r = City.CityAt(Convert.ToInt32(li.Key));
        if (r.Name.CompareTo(city.Name) == 0)
        {
          m_list_cities.SelectedIndexChanged -= OnCityListChanged;
          m_list_cities.SelectedIndex = i;
          m_list_cities.SelectedIndexChanged += OnCityListChanged; 
          break;
        }
      }
    }

    /// <summary>
    /// Choosing a city moves the position to that city's coordinates; a cleared selection (-1) is
    /// ignored.
    /// </summary>
    void OnCityListChanged(object sender, EventArgs e)
    {
      int index = m_list_cities.SelectedIndex;
      if (index < 0)
        return;
      City r = City.CityAt(Convert.ToInt32(m_list_cities.Items[index].Key));
      double longitude = r.Longitude;
      double latitude = r.Latitude;
      Latitude = latitude;
      Longitude = longitude;

      m_map_world.AutoScroll();
      DisplayData();
    }

    void OnLatitudeChanged(object sender, EventArgs e)
    {
      // Does nothing when the stepper already equals the stored value, which also stops echoed
      // events from repeating the update.
      if (!Latitude.Equals(m_edit_latitude.Value))
      {
        // The map scrolls to both stepper values before Latitude is updated from them.
        m_map_world.AutoScroll((double)m_edit_latitude.Value, (double)m_edit_longitude.Value);
        Latitude = (double)m_edit_latitude.Value;
        SetLatitude();
      }
    }

    void OnLongitudeChanged(object sender, EventArgs e)
    {
      if (!Longitude.Equals(m_edit_longitude.Value))
      {
        m_map_world.AutoScroll((double)m_edit_latitude.Value, (double)m_edit_longitude.Value);
        Longitude = (double)m_edit_longitude.Value;
        SetLongitude();
      }
    }

    /// <summary>
    /// A position changed on the map becomes the new Latitude and Longitude and is copied into the
    /// steppers.
    /// </summary>
    void OnMapLocationChanged(object sender, EventArgs e)
    {
      double longitude = m_map_world.Longitude;
      double latitude = m_map_world.Latitude;
      Latitude = latitude;
      Longitude = longitude;
      DisplayData();
    }

    void OnHereButtonClicked(object sender, EventArgs e)
    {
      double latitude, longitude;
      // Sun.Here gives latitude first, then longitude.
      Rhino.Render.Sun.Here(out latitude, out longitude);

      Latitude = latitude;
      Longitude = longitude;
      DisplayData();
      m_map_world.AutoScroll();
    }

    void OnCityFilterChanged(object sender, EventArgs e)
    {
      // The filter is normalised once here so that BuildCityList can compare it with lower-cased
      // names.
      m_filter_city = this.m_edit_city_filter.Text.TrimStart();
      m_filter_city = m_filter_city.ToLower();
      BuildCityList();

      // If no city matches, the position is left as it was.
      if (m_list_cities.Items.Count > 0)
      {
        double longitude, latitude;

        // An empty filter jumps to the city nearest the map's current point. Otherwise it jumps to
        // the first entry of the sorted list, so the filter "an" selects the alphabetically first
        // name containing "an".
        if (m_filter_city.Length == 0)
        {
          City nearest = Rhino.Render.City.FindNearest(m_map_world.Latitude, m_map_world.Longitude);
          longitude = nearest.Longitude;
          latitude = nearest.Latitude;
        }
        else
        {
          City c = Rhino.Render.City.CityAt(Convert.ToInt32(m_list_cities.Items[0].Key));
          longitude = c.Longitude;
          latitude = c.Latitude;
        }

        Latitude = latitude;
        Longitude = longitude;
        DisplayData();
      }
    }

    /// <summary>
    /// Closing with true tells the caller to copy Latitude and Longitude.
    /// </summary>
    void OnOkClick(object sender, EventArgs e)
    {
      Close(true);
    }

    void OnCancelClick(object sender, EventArgs e)
    {
      Close(false);
    }
    #endregion
  }
}
