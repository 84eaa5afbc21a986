// Stand-in for the node editor SDK's script editor: the files of the assemblies a script is compiled against
// (the framework's, the host SDK's and the node editor SDK's).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Grasshopper.GUI.Script
{
  public class GH_ScriptEditor
  {
    public static List<string> DefaultAssemblyLocations()
    {
      var types = new[]
      {
        typeof(Uri), typeof(System.Linq.Enumerable), typeof(System.Xml.XmlNode), typeof(System.Xml.Linq.XText),
        typeof(System.Drawing.Color), typeof(System.Windows.Forms.Appearance), typeof(System.Data.DataTable),
        typeof(Microsoft.VisualBasic.VBMath), typeof(Rhino.RhinoApp), typeof(GH_IO.GH_ISerializable), typeof(Instances),
      };
      var locations = new List<string>();
      foreach (var type in types)
        locations.Add(Assembly.GetAssembly(type).Location);
      return locations;
    }
  }
}
