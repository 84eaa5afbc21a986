// Stand-in for the host SDK's legacy wrapper of the application: the one instance and its active document.
namespace MIROZO.Rhino
{
  public class MRhinoApp
  {
    static readonly MRhinoApp s_app = new MRhinoApp();

    MRhinoApp() { }

    public static MRhinoApp App() => s_app;

    /// <summary>The active document, or null when there is none.</summary>
    public MRhinoDoc ActiveDoc() => global::Rhino.RhinoDoc.ActiveDoc == null ? null : new MRhinoDoc(global::Rhino.RhinoDoc.ActiveDoc);
  }
}
