// Stand-in for the node editor SDK's script editor: the files of the assemblies a script is compiled against
// (the framework's, the host SDK's and the node editor SDK's); the editor window keeps the code it is given
// (headless, it draws nothing).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Grasshopper.GUI.Script
{
  public class GH_ScriptEditor : Eto.Forms.Form
  {
    readonly GH_ScriptLanguage m_language;
    readonly List<GH_CustomReference> m_references = new List<GH_CustomReference>();
    GH_CodeBlocks m_code = new GH_CodeBlocks();

    public GH_ScriptEditor(GH_ScriptLanguage language)
    {
      m_language = language;
      Title = "Script Editor";
    }

    public delegate void SourceCodeChangedEventHandler(GH_ScriptEditor sender);

    /// <summary>Raised when the user accepts the edited code.</summary>
    public event SourceCodeChangedEventHandler SourceCodeChanged;

    public void RegisterAssemblies(List<GH_CustomReference> references) => m_references.AddRange(references);

    public void SetSourceCode(GH_CodeBlocks code) => m_code = code;

    public GH_CodeBlocks GetSourceCode() => m_code;

    public void FocusOnSource() { }

    /// <summary>Puts the window's middle under the mouse.</summary>
    public void CenterFormOnCursor(bool keepOnScreen) => Location = Eto.Drawing.Point.Round(Eto.Forms.Mouse.Position) - Size / 2;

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
