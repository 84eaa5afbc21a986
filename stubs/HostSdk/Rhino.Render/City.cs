// Stand-in for the host SDK's city list (the cities earth locations can be picked from): a short list of world cities
// with their latitudes and longitudes in degrees (north and east positive) and standard time zones.
using System.Linq;

namespace Rhino.Render
{
  public class City
  {
    static readonly City[] g_cities =
    {
      new City("Buenos Aires", -34.60, -58.38, -3), new City("Cairo", 30.04, 31.24, 2), new City("Lagos", 6.52, 3.38, 1),
      new City("London", 51.51, -0.13, 0), new City("Los Angeles", 34.05, -118.24, -8), new City("Mexico City", 19.43, -99.13, -6),
      new City("Moscow", 55.76, 37.62, 3), new City("Mumbai", 19.08, 72.88, 5.5), new City("New York", 40.71, -74.01, -5),
      new City("Paris", 48.86, 2.35, 1), new City("Seattle", 47.61, -122.33, -8), new City("Sydney", -33.87, 151.21, 10),
      new City("Tokyo", 35.68, 139.69, 9),
    };

    City(string name, double latitude, double longitude, double timeZone)
    {
      Name = name;
      Latitude = latitude;
      Longitude = longitude;
      TimeZone = timeZone;
    }

    public string Name { get; }

    public double Latitude { get; }

    public double Longitude { get; }

    /// <summary>Hours from UTC of the city's standard time.</summary>
    public double TimeZone { get; }

    public static int Cities() => g_cities.Length;

    public static City CityAt(int index) => index >= 0 && index < g_cities.Length ? g_cities[index] : null;

    /// <summary>The city whose latitude and longitude are closest (in degrees).</summary>
    public static City FindNearest(double latitude, double longitude) =>
      g_cities.OrderBy(c => (c.Latitude - latitude) * (c.Latitude - latitude) + (c.Longitude - longitude) * (c.Longitude - longitude)).First();
  }
}
