// Stand-in for the node editor's field goo: the sum of its elements' forces.
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_Field : GH_Goo<List<IGH_FieldElement>>
  {
    public GH_Field() : base(new List<IGH_FieldElement>()) { }

    public GH_Field(IEnumerable<IGH_FieldElement> elements) : base(elements.ToList()) { }

    public List<IGH_FieldElement> Elements => m_value;

    /// <summary>The summed force at a point; Vector3d.Unset where an element's force is not defined.</summary>
    public Vector3d TensorAt(Point3d location)
    {
      var sum = Vector3d.Zero;
      foreach (var element in m_value)
      {
        var force = element.Force(location);
        if (!force.IsValid)
          return Vector3d.Unset;
        sum += force;
      }
      return sum;
    }

    public override bool IsValid => m_value != null;

    public override string TypeName => "Field";

    public override string TypeDescription => "A vector field";

    public override IGH_Goo Duplicate() => new GH_Field(m_value);

    public override bool CastFrom(object source)
    {
      if (source is GH_Field field)
      {
        m_value = field.m_value.ToList();
        return true;
      }
      return false;
    }

    public override string ToString() => $"Field ({m_value.Count} elements)";
  }
}
