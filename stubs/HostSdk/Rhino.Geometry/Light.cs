// Stand-in for the host SDK's light: its kind, where it is, where it shines and how dark its shadows are (nothing is
// lit here: the host draws wireframes).
namespace Rhino.Geometry
{
  public class Light : GeometryBase
  {
    public LightStyle LightStyle { get; set; } = LightStyle.WorldPoint;

    public Point3d Location { get; set; }

    public Vector3d Direction { get; set; } = -Vector3d.ZAxis;

    public double ShadowIntensity { get; set; } = 1;

    public bool IsEnabled { get; set; } = true;

    public double Intensity { get; set; } = 1;

    public System.Drawing.Color Diffuse { get; set; } = System.Drawing.Color.White;

    /// <summary>The constant, linear and inverse squared terms of the light's falloff.</summary>
    public Vector3d AttenuationVector { get; set; } = new Vector3d(1, 0, 0);

    /// <summary>The light's id in its document (kept by its copies).</summary>
    public System.Guid Id { get; internal set; } = System.Guid.NewGuid();

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Light;

    /// <summary>A document's lights are no sun (the document's sun is its light table's).</summary>
    public bool IsSunLight => false;

    public bool IsSpotLight => LightStyle == LightStyle.WorldSpot || LightStyle == LightStyle.CameraSpot;

    /// <summary>The half angle of a spot light's cone, in radians.</summary>
    public double SpotAngleRadians { get; set; } = System.Math.PI / 4;

    /// <summary>The part of a spot light's cone at full strength, from 0 to 1.</summary>
    public double HotSpot { get; set; } = 0.5;

    /// <summary>The edges of a linear or rectangular light.</summary>
    public Vector3d Length { get; set; }

    public Vector3d Width { get; set; }

    /// <summary>A unit vector at right angles to the direction (along world X where the direction is vertical).</summary>
    public Vector3d PerpendicularDirection
    {
      get
      {
        var perpendicular = Vector3d.CrossProduct(Direction, Vector3d.ZAxis);
        if (!perpendicular.Unitize())
          perpendicular = Vector3d.XAxis;
        return perpendicular;
      }
    }

    public override bool Transform(Transform xform)
    {
      Location = xform * Location;
      Direction = xform * Direction;
      Length = xform * Length;
      Width = xform * Width;
      return true;
    }
  }
}
