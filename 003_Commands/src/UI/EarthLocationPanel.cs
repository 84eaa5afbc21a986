/*
 * Lets the user edit a document's earth location, meaning latitude, longitude and north angle,
 * through steppers, a world map, a north dial, a filterable city list and a Here button. The
 * constructor creates the view model for the given document serial number, builds the controls and
 * hooks their events. DataBinding must be called afterwards to subscribe to view model changes and
 * push the current values into the controls. Control handlers write to the view model, and its
 * PropertyChanged events come back through the Set methods. Those methods detach the stepper and
 * list handlers while assigning, so the panel's own updates are not sent back as user edits.
 */
using Commands.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.ComponentModel;

namespace Commands.UI
{
  class EarthLocationPanel : Panel
  {
    #region ctor

    public EarthLocationPanel(uint docSerialNumber)
    {
      // The view model is given this panel as its Panel before any control exists. The constructor
      // does not subscribe to PropertyChanged; DataBinding does that.
      ElViewModel = new EarthLocationViewModel(docSerialNumber) {Panel = this};
      InitializeComponents();
      RegisterControlEvents();
    }

    #endregion

    //controls
    MapControl m_map_world;
    Button m_bt_here;
    ListControl m_list_cities;
    TextBox m_edit_city_filter;
    NumericStepper m_edit_latitude;
    NumericStepper m_edit_longitude;
    Label m_static_north;
    NumericStepper m_edit_north;
    NorthDial m_north;
    /// <summary>
    /// Holds the city filter, lower-cased with leading spaces removed. BuildCityList reads it, and
    /// an empty value lists every city, so the first build shows them all.
    /// </summary>
    string m_filter_city = "";

    void InitializeComponents()
    {
      m_edit_latitude = new NumericStepper
      {
        MinValue = -90,
        MaxValue = 90,
        DecimalPlaces = 1,
        MaximumDecimalPlaces = 1,
        Increment = 1.0
      };

      m_edit_longitude = new NumericStepper
      {
        MinValue = -180,
        MaxValue = 180,
        DecimalPlaces = 1,
        MaximumDecimalPlaces = 1,
        Increment = 1.0
      };
      m_map_world = new MapControl { Size = new Size(350, 210) };
      m_bt_here = new Button { Text = Localization.LocalizeString("Here", 1067) };
      m_edit_city_filter = new TextBox();
      m_list_cities = new ListBox { Size = new Size(150, 100) };
      m_static_north = new Label { Text = Localization.LocalizeString("North:", 1111), TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Top };
      m_north = new NorthDial { Size = new Size(75, 75) };
      m_edit_north = new NumericStepper
      {
        MinValue = 0,
        MaxValue = 360,
        DecimalPlaces = 1,
        MaximumDecimalPlaces = 1,
        Increment = 1.0
      };
      // The city list must already exist here. Because the filter is still empty, the list fills
      // with every city before it is placed in the layout.
      BuildCityList();
      InitializeLayout();
    }

    void InitializeLayout()
    {
      var tbl_cardinal = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          null,
          new TableRow(m_static_north, m_edit_north),
          null
        }
      };
      var tbl_rosette = new TableLayout
      {
        Padding = new Padding(0),
        Spacing = new Size(10, 5),
        Rows =
        {
          new TableRow(m_north, tbl_cardinal, null
          )
        }
      };

      var search_label = new Label { Text = Localization.LocalizeString("Search", 1068) + ": ", TextAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Top };
      var lat_label = new Label { Text = Localization.LocalizeString("Latitude", 1069) + ": ", TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Top };
      var lon_label = new Label { Text = Localization.LocalizeString("Longitude", 1070) + ": ", TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Top };

      var tbl_city = new TableLayout
      {
        Spacing = new Size(10, 10),
        Rows =
        {
          new TableRow(
            new TableCell(m_list_cities, true),
            new TableLayout
            {
              Rows = {null, m_bt_here}
            }),
          new TableRow(
            new TableCell(new TableLayout
            {
              Rows = { new TableRow(search_label, m_edit_city_filter) }
            }, true)),
          new TableRow(
            new TableCell(new TableLayout
            {
              Rows = { new TableRow(new TableCell(lat_label, true), m_edit_latitude) }
            })),
          new TableRow(
            new TableCell(new TableLayout
            {
              Rows = { new TableRow(new TableCell(lon_label, true), m_edit_longitude) }
            }))
        }
      };
      var tbl_content = new TableLayout
      {
        Padding = new Padding(10),
        Spacing = new Size(5, 5),
        Rows =
        {
          tbl_rosette,
          m_map_world,
          new Label { Text = Localization.LocalizeString("Map images courtesy of NASA Goddard Space Flight Center", 1071) + " (http://visibleearth.nasa.gov/)", TextAlignment = TextAlignment.Left },
          tbl_city,
          null
        }
      };

      //ghetto workaround to resize the dialog contents
      Content = new Scrollable
      {
        Border = BorderType.None,
        Content = tbl_content,
        ExpandContentHeight = true
      };
    }

    /// <summary>
    /// Each item shows the city name, and its Key holds the city's index in Rhino's city table as a
    /// string. Sorting by name afterwards means a list position no longer equals a city index, so
    /// every lookup goes through Key.
    /// </summary>
    void BuildCityList()
    {
      m_list_cities.Items.Clear();

      for (var i = 0; i < Rhino.Render.City.Cities(); i++)
      {
        var city = Rhino.Render.City.CityAt(i);
        var name = city.Name.ToLower();
        // Both sides are lower case and the match is a plain substring, so the filter "par"
        // matches a city named "Paris".
        if (m_filter_city.Length == 0 || name.Contains(m_filter_city))
        {
          m_list_cities.Items.Add(city.Name, i.ToString());
        }
      }
      m_list_cities.Items.Sort((x, y) => string.Compare(x.Text, y.Text, StringComparison.CurrentCultureIgnoreCase));
    }

    /// <summary>
    /// Pushes the north angle, latitude and longitude into the controls once. Calling this twice
    /// would subscribe ViewModelChanged twice.
    /// </summary>
    public void DataBinding()
    {
      ElViewModel.PropertyChanged += ViewModelChanged;
      SetNorthAngel();
      SetLatitude();
      SetLongitude();
    }

    /// <summary>
    /// Sends each property name to its Set method and ignores any other name.
    /// </summary>
    void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      if(e.PropertyName.Equals("NorthAngle"))
        SetNorthAngel();

      if(e.PropertyName.Equals("Longitude"))
        SetLongitude();

      if(e.PropertyName.Equals("Latitude"))
        SetLatitude();

    }

    void SetLongitude()
    {
      // The map and city selection are updated only when both coordinates lie in range. The
      // stepper always receives the value, with its handler detached so this assignment is not
      // treated as a user edit.
      if (ElViewModel.Latitude >= -90 && ElViewModel.Latitude <= 90 && ElViewModel.Longitude >= -180 && ElViewModel.Longitude <= 180)
      {
        m_map_world.Longitude = ElViewModel.Longitude;
        SetCity();
      }
      m_edit_longitude.ValueChanged -= OnLongitudeChanged;
      m_edit_longitude.Value = ElViewModel.Longitude;
      m_edit_longitude.ValueChanged += OnLongitudeChanged;
    }

    void SetLatitude()
    {
      if (ElViewModel.Latitude >= -90 && ElViewModel.Latitude <= 90 && ElViewModel.Longitude >= -180 && ElViewModel.Longitude <= 180)
      {
        m_map_world.Latitude = ElViewModel.Latitude;
        SetCity();
      }

      m_edit_latitude.ValueChanged -= OnLatitudeChanged;
      m_edit_latitude.Value = ElViewModel.Latitude;
      m_edit_latitude.ValueChanged += OnLatitudeChanged;
    }

    /// <summary>
    /// Unlike the latitude and longitude setters, this one leaves the dial and stepper handlers
    /// attached while it assigns the angle.
    /// </summary>
    void SetNorthAngel()
    {
      m_north.Angle = ElViewModel.NorthAngle;
      m_edit_north.Value = ElViewModel.NorthAngle;
    }

    #region control events    

    void RegisterControlEvents()
    {
      m_edit_north.ValueChanged += OnEditNorthValueChanged;
      m_north.AngleChanged += OnNorthAngleValueChanged;
      m_edit_city_filter.TextChanged += OnCityFilterChanged;
      m_bt_here.Click += OnHereButtonClicked;
      m_map_world.ValueChanged += OnMapLocationChanged;
      m_list_cities.SelectedIndexChanged += OnCityListChanged;
      m_edit_latitude.ValueChanged += OnLatitudeChanged;
      m_edit_longitude.ValueChanged += OnLongitudeChanged;
    }

    void OnLatitudeChanged(object sender, EventArgs e)
    {
      // Returns early when the stepper already matches the view model to within 1e-4 degrees, as
      // it does after a value pushed from the view model. Otherwise the map scrolls to both
      // stepper values before the view model is updated.
      if (Math.Abs(ElViewModel.Latitude - m_edit_latitude.Value) < 1e-4)
        return;
      m_map_world.AutoScroll(m_edit_latitude.Value, m_edit_longitude.Value);
      ElViewModel.Latitude = m_edit_latitude.Value;      
    }

    void OnLongitudeChanged(object sender, EventArgs e)
    {
      if (Math.Abs(ElViewModel.Longitude - m_edit_longitude.Value) < 1e-4)
        return;
      m_map_world.AutoScroll(m_edit_latitude.Value, m_edit_longitude.Value);
      ElViewModel.Longitude = m_edit_longitude.Value;
    }

    /// <summary>
    /// Both SetLatitude and SetLongitude call this, so a change to both coordinates looks up the
    /// nearest city twice.
    /// </summary>
    void SetCity()
    {
      //known city selected
      var city = Rhino.Render.City.FindNearest(ElViewModel.Latitude, ElViewModel.Longitude);
      // The nearest city is highlighted only if the current filter left it in the list.
      SelectCityInList(city);

      //auto scroll the map and place the mark to the nearest city
      m_map_world.SetNearest(city.Latitude, city.Longitude);
    }

    void OnMapLocationChanged(object sender, EventArgs e)
    {
      // Each assignment raises its own change, so SetLongitude and then SetLatitude run with a
      // half-updated location in between.
      ElViewModel.Longitude = m_map_world.Longitude;
      ElViewModel.Latitude = m_map_world.Latitude;
    }

    void OnNorthAngleValueChanged(object sender, EventArgs e)
    {
      ElViewModel.NorthAngle = m_north.Angle;
    }

    void OnEditNorthValueChanged(object sender, EventArgs e)
    {
      ElViewModel.NorthAngle = m_edit_north.Value;
    }

    /// <summary>
    /// Matches by exact name, not by table index. If no item matches, the selection stays as it
    /// was.
    /// </summary>
    void SelectCityInList(Rhino.Render.City city)
    {
      for (var i = 0; i < m_list_cities.Items.Count; i++)
      {
        var sel_item = m_list_cities.Items[i];
        var city_at = Rhino.Render.City.CityAt(Convert.ToInt32(sel_item.Key));
        if (string.Compare(city_at.Name, city.Name, StringComparison.Ordinal) == 0)
        {
          // Detaching the handler keeps this selection from sending the city's coordinates back to
          // the view model.
          m_list_cities.SelectedIndexChanged -= OnCityListChanged;
          m_list_cities.SelectedIndex = i;
          m_list_cities.SelectedIndexChanged += OnCityListChanged;
          return;
        }
      }
    }

    void OnCityListChanged(object sender, EventArgs e)
    {
      var sel_index = m_list_cities.SelectedIndex;

      // A negative index means nothing is selected, so there is nothing to apply.
      if (sel_index < 0)
        return;

      var city = Rhino.Render.City.CityAt(Convert.ToInt32(m_list_cities.Items[sel_index].Key));
      ElViewModel.Longitude = city.Longitude;
      ElViewModel.Latitude = city.Latitude;
      m_map_world.AutoScroll();
    }

    void OnHereButtonClicked(object sender, EventArgs e)
    {
      // Sun.Here supplies the location; longitude is assigned first, as in the other handlers.
      Sun.Here(out var latitude, out var longitude);
      ElViewModel.Longitude = longitude;
      ElViewModel.Latitude = latitude;
      m_map_world.AutoScroll();
    }

    void OnCityFilterChanged(object sender, EventArgs e)
    {
      // Only leading whitespace is removed, so trailing spaces stay part of the filter.
      m_filter_city = m_edit_city_filter.Text.TrimStart();
      m_filter_city = m_filter_city.ToLower();
      BuildCityList();
      // When no city matches, the location is left unchanged.
      if (m_list_cities.Items.Count <= 0)
        return;
      // When the filter is cleared, the location snaps to the city nearest the map's current
      // point.
      if (m_filter_city.Length == 0)
      {
        var nearest = Rhino.Render.City.FindNearest(m_map_world.Latitude, m_map_world.Longitude);
        ElViewModel.Longitude = nearest.Longitude;
        ElViewModel.Latitude = nearest.Latitude;
        return;
      }
      // Otherwise the first item of the sorted, filtered list is chosen. For example, filter "san"
      // picks whichever matching name sorts first.
      var city = Rhino.Render.City.CityAt(Convert.ToInt32(m_list_cities.Items[0].Key));
      ElViewModel.Longitude = city.Longitude;
      ElViewModel.Latitude = city.Latitude;
    }

    #endregion

    /// <summary>
    /// Passes through to the view model's document.
    /// </summary>
    public RhinoDoc Document => ElViewModel?.Document;
    public EarthLocationViewModel ElViewModel { get; }
  }
}
