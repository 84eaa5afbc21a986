// Stand-in for the host SDK's view-model base: raises PropertyChanged for the property an expression names.
using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Rhino.UI
{
  public abstract class ViewModel : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>Whether the dialog or page showing the view model may close (its values are acceptable); yes by default.</summary>
    public virtual bool OkToClose(object parent) => true;

    /// <summary>The difference under which two values count as equal.</summary>
    protected const double CompareEpsilon = RhinoMath.ZeroTolerance;

    protected void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    /// <summary>Tells the views bound to the property that a value given to it was refused, so they show the kept one again.</summary>
    protected void RaiseInvalidPropertyValue([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) => RaisePropertyChanged(propertyName);

    /// <summary>Sets the field and raises PropertyChanged when the value changes; true when it changed.</summary>
    protected bool SetProperty<T>(T value, ref T field, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
      if (Equals(value, field))
        return false;
      field = value;
      RaisePropertyChanged(propertyName);
      return true;
    }

    /// <summary>Sets one coordinate of a point field and raises PropertyChanged when it changes; true when it changed.</summary>
    protected bool SetPropertyX(double value, ref Geometry.Point3d field, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) =>
      SetProperty(new Geometry.Point3d(value, field.Y, field.Z), ref field, propertyName);

    protected bool SetPropertyY(double value, ref Geometry.Point3d field, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) =>
      SetProperty(new Geometry.Point3d(field.X, value, field.Z), ref field, propertyName);

    protected bool SetPropertyZ(double value, ref Geometry.Point3d field, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) =>
      SetProperty(new Geometry.Point3d(field.X, field.Y, value), ref field, propertyName);

    protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
    {
      var name = (property.Body as MemberExpression)?.Member.Name;
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    public static void WriteParamDefault(string param) { }

    public static IDisposable NewUndoHelper(string arg0) => default;

    public static void DisplayData() { }

    public static bool? GetParamBool(string param_pbr) => default;

    public static double? GetParam(object opacity) => default;

    public static double? GetParam(string param_pbr) => default;

    public static void WriteParam(object subsurface, double arg1, bool arg2, bool arg3) { }

    public static void WriteParam(object clearcoat, int arg1, bool arg2, bool arg3) { }

    public static void WriteParam(object emission, Eto.Drawing.Color white) { }

    public static void WriteParam(string key, bool tmp) { }

    public static void WriteParam(string key, double tmp, bool arg2, bool arg3) { }

    public static bool UseDefaultValues { get; set; }

    public static bool ShowBumpDisplacementUI { get; set; }

    public static bool ShowAmbientOcclusionUI { get; set; }

    public static bool ShowSheenUI { get; set; }

    public static bool ShowEmissionUI { get; set; }

    public static bool ShowOpacityUI { get; set; }

    public static bool ShowClearcoatUI { get; set; }

    public static bool ShowAnisotropyUI { get; set; }

    public static bool ShowSpecularityUI { get; set; }

    public static bool ShowSubsurfaceUI { get; set; }

    public static bool ShowBasicMetalRoughUI { get; set; }

    public static Rhino.Render.RenderContentCollection RenderContentCollection { get; set; }

    public static Dictionary<string, string> FileList { get; set; }

    public static List<string> AddParamList { get; set; }

    public static string RemoveParamGroup { get; set; }

    public static string AddParamGroup { get; set; }

  }
}
