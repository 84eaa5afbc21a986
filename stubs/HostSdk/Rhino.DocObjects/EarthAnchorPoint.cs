// Stand-in for the host SDK's earth anchor point of a document: where the model's base point is on the earth
// (latitude, longitude, elevation) and which model directions are north and east.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class EarthAnchorPoint
  {
    double m_latitude, m_longitude;
    bool m_set;

    public double EarthBasepointLatitude
    {
      get => m_latitude;
      set { m_latitude = value; m_set = true; }
    }

    public double EarthBasepointLongitude
    {
      get => m_longitude;
      set { m_longitude = value; m_set = true; }
    }

    public double EarthBasepointElevation { get; set; }

    public Point3d ModelBasePoint { get; set; } = Point3d.Origin;

    public Vector3d ModelNorth { get; set; } = Vector3d.YAxis;

    public Vector3d ModelEast { get; set; } = Vector3d.XAxis;

    /// <summary>Whether a latitude or longitude was given.</summary>
    public bool EarthLocationIsSet() => m_set;

    /// <summary>The plane at the model's base point with east as its x axis and north as its y axis; north given too.</summary>
    public Plane GetEarthAnchorPlane(out Vector3d anchorNorth)
    {
      anchorNorth = ModelNorth;
      return new Plane(ModelBasePoint, ModelEast, ModelNorth);
    }

    internal EarthAnchorPoint Duplicate() => (EarthAnchorPoint)MemberwiseClone();
  }
}
