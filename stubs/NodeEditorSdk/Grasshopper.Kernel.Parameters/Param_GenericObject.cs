// Stand-in for the node editor's Generic Data parameter: holds generic values.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_GenericObject : GH_PersistentParam<IGH_Goo>
  {
    public Param_GenericObject() : base("Generic Data", "Gen", "Contains a collection of generic values", "Params", "Primitive") { }

    public override string TypeName => "Generic Data";

    /// <summary>Inputs that read angles: the user may switch them to degrees.</summary>
    public bool AngleParameter { get; set; }
    public bool UseDegrees { get; set; }

    /// <summary>Goo stays as it is; a plain value is wrapped in its own goo (a number in a Number, …), geometry in the goo the Geometry parameter gives, anything else in an object wrapper.</summary>
    public override IGH_Goo Cast(object data)
    {
      switch (data)
      {
        case null: return null;
        case IGH_Goo goo: return goo;
        case bool b: return new GH_Boolean(b);
        case int i: return new GH_Integer(i);
        case double d: return new GH_Number(d);
        case string s: return new GH_String(s);
        case System.Drawing.Color c: return new GH_Colour(c);
        case Rhino.Geometry.Interval iv: return new GH_Interval(iv);
        case Complex c: return new GH_ComplexNumber(c);
        case Rhino.Geometry.Matrix m: return new GH_Matrix(m);
        case Rhino.Geometry.Point3d p: return new GH_Point(p);
        case Rhino.Geometry.Vector3d v: return new GH_Vector(v);
        case System.DateTime t: return new GH_Time(t);
        case Data.GH_Path path: return new GH_StructurePath(path);
      }
      return (IGH_Goo)Param_Geometry.Geometry(data) ?? new GH_ObjectWrapper(data);
    }

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-000000000015");
  }
}
