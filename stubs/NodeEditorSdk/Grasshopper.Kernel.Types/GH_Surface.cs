// Stand-in for the node editor's Surface goo, with its casts: surface, sphere.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_Surface : GH_Goo<Surface>, IGH_GeometricGoo
  {
    public GH_Surface() { }

    public GH_Surface(Surface surface) : base(surface) { }

    public GH_Surface(GH_Surface other) : base(other) { }

    public override bool IsValid => m_value != null;

    public override string TypeName => "Surface";

    public override string TypeDescription => "A surface";

    /// <summary>The box of the sphere the surface is the form of; other surfaces are the kernel's: empty.</summary>
    public BoundingBox Boundingbox
    {
      get
      {
        if (m_value is NurbsSurface nurbs && nurbs.TryGetSphere(out var sphere))
        {
          var r = new Vector3d(sphere.Radius, sphere.Radius, sphere.Radius);
          return new BoundingBox(sphere.Center - r, sphere.Center + r);
        }
        return BoundingBox.Empty;
      }
    }

    public override IGH_Goo Duplicate() => new GH_Surface(m_value);

    public override string ToString()
    {
      if (m_value is NurbsSurface nurbs && nurbs.TryGetSphere(out var sphere))
        return FormattableString.Invariant($"Sphere surface, centre {sphere.Center}, radius {sphere.Radius}");
      return m_value == null ? "Null Surface" : m_value.GetType().Name;
    }

    public override bool CastFrom(object source)
    {
      switch (source is IGH_Goo goo ? goo.ScriptVariable() : source)
      {
        case Surface surface:
          m_value = surface;
          return true;
        case Sphere sphere when sphere.IsValid:
          m_value = sphere.ToNurbsSurface();
          return true;
      }
      return false;
    }

    public IGH_GeometricGoo DuplicateGeometry() => new GH_Surface((Surface)m_value?.Duplicate());

    public IGH_GeometricGoo Transform(Transform xform) => m_value != null && m_value.Transform(xform) ? this : null;

    public BoundingBox GetBoundingBox(Transform xform) => DuplicateGeometry().Transform(xform)?.Boundingbox ?? BoundingBox.Empty;

    public IGH_GeometricGoo Morph(SpaceMorph xmorph) => m_value != null && xmorph.Morph(m_value) ? this : null;
  }
}
