// Stand-in for the node editor SDK's material goo: a display material.
using Rhino.Display;

namespace Grasshopper.Kernel.Types
{
  public class GH_Material : GH_Goo<DisplayMaterial>
  {
    public GH_Material() { }
    public GH_Material(DisplayMaterial value) : base(value) { }

    public override bool IsValid => m_value != null;
    public override string TypeName => "Material";
    public override string TypeDescription => "A display material";
    public override IGH_Goo Duplicate() => new GH_Material(m_value);
    public override string ToString() => m_value == null ? "Null material" : $"Material (diffuse {m_value.Diffuse.R},{m_value.Diffuse.G},{m_value.Diffuse.B})";
  }
}
