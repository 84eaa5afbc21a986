// Stand-in for the host SDK's base of all geometry.
namespace Rhino.Geometry
{
  public abstract class GeometryBase : System.IDisposable
  {
    public abstract bool Transform(Transform xform);

    /// <summary>The box around the geometry; empty where its extent is the kernel's to find.</summary>
    public virtual BoundingBox GetBoundingBox(bool accurate) => BoundingBox.Empty;

    /// <summary>The box around a transformed copy of the geometry; empty where the copy does not transform.</summary>
    public BoundingBox GetBoundingBox(Transform xform)
    {
      var copy = Duplicate();
      return copy.Transform(xform) ? copy.GetBoundingBox(true) : BoundingBox.Empty;
    }

    public virtual DocObjects.ObjectType ObjectType => DocObjects.ObjectType.None;

    /// <summary>Whether the geometry is a brep or has a brep form (breps only here: other forms are kernel work).</summary>
    public bool HasBrepForm => this is Brep;

    /// <summary>A copy; geometry made of values copies them, geometry holding lists overrides this.</summary>
    public virtual GeometryBase Duplicate() => (GeometryBase)MemberwiseClone();

    public void Dispose() { }

    public bool Translate(Vector3d translationVector) => Transform(Geometry.Transform.Translation(translationVector));

    public bool Translate(double x, double y, double z) => Translate(new Vector3d(x, y, z));
  }
}
