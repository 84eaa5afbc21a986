// Stand-in for the host SDK's RenderContentSerializer: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderContentSerializer
  {
    public void ReportContentAndFile(Rhino.Render.RenderContent c, string file_name, int arg2) { }
    public void ReportDeferredContentAndFile(Rhino.Render.RenderMaterial arg0, string file_name, int arg2) { }
    public static object PhysicallyBasedMaterialType { get; set; }
    public RenderContentSerializer(string arg0, object material, bool arg2, bool arg3) { }
    public virtual bool Write(string pathToFile, Rhino.Render.RenderContent renderContent, Rhino.Render.CreatePreviewEventArgs previewArgs) => default;
    public virtual Rhino.Render.RenderContent Read(string pathToFile) => default;
    public virtual bool LoadMultiple(Rhino.RhinoDoc doc, IEnumerable<string> file_names, Rhino.Render.RenderContentKind content_kind, Rhino.Render.LoadMultipleFlags flags) => default;
    public virtual bool CanLoadMultiple() => default;
    public virtual string EnglishDescription { get; set; }

    public void RegisterSerializer(Guid id) { }
  }
}
