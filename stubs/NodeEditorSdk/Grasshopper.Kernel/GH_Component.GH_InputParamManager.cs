// Stand-in for the node editor's input parameter manager: what a component's RegisterInputParams adds.
using System.Drawing;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
  public abstract partial class GH_Component
  {
    public class GH_InputParamManager : GH_ParamManager
    {
      readonly GH_Component m_owner;

      internal GH_InputParamManager(GH_Component owner) { m_owner = owner; }

      System.Collections.Generic.List<IGH_Param> List => m_owner.Params.Input;

      public override IGH_Param this[int index] => List[index];

      /// <summary>Adds a parameter under the given names; its index.</summary>
      public int AddParameter(IGH_Param parameter, string name, string nickname, string description, GH_ParamAccess access)
      {
        parameter.Name = name;
        parameter.NickName = nickname;
        parameter.Description = description;
        parameter.Access = access;
        List.Add(parameter);
        return List.Count - 1;
      }

      public void AddParameter(IGH_Param parameter) => List.Add(parameter);

      public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Number(), name, nickname, description, access);

      public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double @default) => AddDefault(new Param_Number(), name, nickname, description, access, @default);

      public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Integer(), name, nickname, description, access);

      public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int @default) => AddDefault(new Param_Integer(), name, nickname, description, access, @default);

      public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Boolean(), name, nickname, description, access);

      public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool @default) => AddDefault(new Param_Boolean(), name, nickname, description, access, @default);

      public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_String(), name, nickname, description, access);

      public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string @default) => AddDefault(new Param_String(), name, nickname, description, access, @default);

      public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Point(), name, nickname, description, access);

      public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access, Point3d @default) => AddDefault(new Param_Point(), name, nickname, description, access, @default);

      public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Vector(), name, nickname, description, access);

      public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access, Vector3d @default) => AddDefault(new Param_Vector(), name, nickname, description, access, @default);

      public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Plane(), name, nickname, description, access);

      public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access, Plane @default) => AddDefault(new Param_Plane(), name, nickname, description, access, @default);

      public int AddLineParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Line(), name, nickname, description, access);

      public int AddLineParameter(string name, string nickname, string description, GH_ParamAccess access, Line @default) => AddDefault(new Param_Line(), name, nickname, description, access, @default);

      public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Curve(), name, nickname, description, access);

      public int AddIntervalParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Interval(), name, nickname, description, access);

      public int AddCircleParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Circle(), name, nickname, description, access);

      public int AddCircleParameter(string name, string nickname, string description, GH_ParamAccess access, Circle @default) => AddDefault(new Param_Circle(), name, nickname, description, access, @default);

      public int AddArcParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Arc(), name, nickname, description, access);

      public int AddArcParameter(string name, string nickname, string description, GH_ParamAccess access, Arc @default) => AddDefault(new Param_Arc(), name, nickname, description, access, @default);

      public int AddIntervalParameter(string name, string nickname, string description, GH_ParamAccess access, Interval @default) => AddDefault(new Param_Interval(), name, nickname, description, access, @default);

      public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Colour(), name, nickname, description, access);

      public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access, Color @default) => AddDefault(new Param_Colour(), name, nickname, description, access, @default);

      public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_GenericObject(), name, nickname, description, access);

      public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, System.Collections.Generic.IEnumerable<double> @default) => AddDefault(new Param_Number(), name, nickname, description, access, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Cast<object>(@default)));

      public int AddInterval2DParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Interval2D(), name, nickname, description, access);

      public int AddTimeParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Time(), name, nickname, description, access);

      public int AddTimeParameter(string name, string nickname, string description, GH_ParamAccess access, System.DateTime @default) => AddDefault(new Param_Time(), name, nickname, description, access, @default);

      public int AddComplexNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Complex(), name, nickname, description, access);

      public int AddMatrixParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Matrix(), name, nickname, description, access);

      public int AddTransformParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Transform(), name, nickname, description, access);

      public int AddPathParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_StructurePath(), name, nickname, description, access);

      public int AddCultureParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Culture(), name, nickname, description, access);

      public int AddCultureParameter(string name, string nickname, string description, GH_ParamAccess access, System.Globalization.CultureInfo @default) => AddDefault(new Param_Culture(), name, nickname, description, access, @default);

      public int AddSurfaceParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Surface(), name, nickname, description, access);

      public int AddBoxParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Box(), name, nickname, description, access);

      public int AddBoxParameter(string name, string nickname, string description, GH_ParamAccess access, Box @default) => AddDefault(new Param_Box(), name, nickname, description, access, @default);

      /// <summary>
      /// Unlike Grasshopper's own AddAngleParameter, which also sets AngleParameter on the new
      /// Param_Number, this stub adds a plain number parameter. Nothing marks the input as an
      /// angle, so it offers no switch to degrees.
      /// </summary>
      public int AddAngleParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Number(), name, nickname, description, access);

      public int AddRectangleParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Rectangle(), name, nickname, description, access);

      public int AddRectangleParameter(string name, string nickname, string description, GH_ParamAccess access, Rectangle3d @default) => AddDefault(new Param_Rectangle(), name, nickname, description, access, @default);

      public int AddFieldParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Field(), name, nickname, description, access);

      /// <summary>A number parameter for angles (radians unless its UseDegrees is on).</summary>
      public int AddAngleParameter(string name, string nickname, string description, GH_ParamAccess access, double @default) => AddDefault(new Param_Number(), name, nickname, description, access, @default);

      public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Mesh(), name, nickname, description, access);

      public int AddBrepParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Brep(), name, nickname, description, access);

      public int AddSubDParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_SubD(), name, nickname, description, access);

      public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Geometry(), name, nickname, description, access);

      /// <summary>Hides the input's preview on the canvas (there is none here).</summary>
      public void HideParameter(int index) { }

      int AddDefault(IGH_PersistentParam parameter, string name, string nickname, string description, GH_ParamAccess access, params object[] defaults)
      {
        var index = AddParameter(parameter, name, nickname, description, access);
        parameter.SetPersistentData(defaults);
        return index;
      }
    }
  }
}
