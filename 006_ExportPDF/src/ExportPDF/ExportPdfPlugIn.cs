/*
 * Registers a PDF file type with Rhino and writes documents to it. In an interactive run, the
 * print dialog returns one capture setting per page. Each setting is added to a PdfDocumentWriter,
 * and the file is then written. In a headless run, a single page is built from the active view or
 * from a new plan view. GetPlugInObject hands out a fresh writer. Layers become optional content
 * groups only when the advanced setting asks for it, and never in raster mode or headless runs.
 */
using Rhino;
using Rhino.PlugIns;
using Rhino.FileIO;
using Xfinium.Pdf.Graphics.OptionalContent;
using Rhino.UI;
using Rhino.UI.Forms;
using System.Linq;
using System.Drawing;
using Rhino.Geometry;
using Rhino.DocObjects;

namespace ExportPDF
{
  public class ExportPdfPlugIn : Rhino.PlugIns.FileExportPlugIn
  {
    /// <summary>
    /// Each call returns a new, empty writer, so callers never share page state.
    /// </summary>
    public override object GetPlugInObject()
    {
      return new PdfDocumentWriter();
    }

    protected override FileTypeList AddFileTypes(FileWriteOptions options)
    {
      return new FileTypeList("PDF (*.pdf)", "pdf");
    }

    protected override WriteFileResult WriteFile(string filename, int index, RhinoDoc doc, FileWriteOptions options)
    {
      // Headless documents have no user interface for the dialog, so they take a fixed one-page
      // path instead.
      if (doc.IsHeadless)
      {
        return WriteHeadless(filename, doc);
      }

      // create PdfDocument object
      var pdfDocWriter = FilePdf.Create() as PdfDocumentWriter;
      // If FilePdf.Create returns an object of another type, the as-cast yields null, and the
      // export reports failure.
      if (null == pdfDocWriter)
      {
        return WriteFileResult.Failure;
      }

      // The advanced setting is an integer, and only exactly 1 turns on optional content groups.
      // A host process without this entry point (any but the macOS host) has not set it.
      var layersAsOcgSetting = 0;
      try { layersAsOcgSetting = UnsafeNativeMethods.CRhAdvancedSettings_GetInt(Rhino.Runtime.AdvancedSetting.ExportPdfLayersAsOcgGroups); } catch (System.EntryPointNotFoundException) { }
      pdfDocWriter.LayersAsOptionalContentGroups = 1 == layersAsOcgSetting;

      // Null means the dialog was cancelled. Otherwise the result holds named capture settings,
      // one per page, in the order they are added below.
      var data = PrintDialogUi.EtoExportPdf(doc.RuntimeSerialNumber, Settings, options.WriteSelectedObjectsOnly);
      if (null == data)
      {
        return WriteFileResult.Cancel;
      }

      // The raster mode of the first page decides for the whole file. Rasterized pages turn the
      // layer groups off.
      if (data.FirstOrDefault().Value.RasterMode)
      {
        pdfDocWriter.LayersAsOptionalContentGroups = false;
      }

      string prefix = Localization.LocalizeString("Saving view info to pdf ", 2);
      foreach (var viewCaptureSettings in data)
      {
        RhinoApp.WriteLine($"{prefix} {viewCaptureSettings.Key}");
        var setting = viewCaptureSettings.Value;
        // The export option's selection-only flag is copied onto every page, so each capture
        // honours it.
        setting.DrawSelectedObjectsOnly = options.WriteSelectedObjectsOnly;
        pdfDocWriter.AddPage(setting);
      }

      // AddPage only collects pages; the file is created here, once every page has been added.
      pdfDocWriter.Write(filename);
      return WriteFileResult.Success;
    }

    WriteFileResult WriteHeadless(string filename, RhinoDoc doc)
    {
        var setting = new Rhino.Display.ViewCaptureSettings();
        setting.Document = doc;

        // size of paper
        var dpi = 72.0;
        // 8.5 by 11 inches at 72 dpi gives 612 by 792, a US Letter page measured in points.
        var width = (int)(8.5 * dpi);
        var height = (int)(11.0 * dpi);
        var size = new Size(width, height);

        // target viewport
        Rhino.Display.RhinoViewport vp;
        var view = doc.Views.ActiveView;
        // If there is an active view, its main viewport is resized and zoomed to fit the objects.
        // Otherwise a new viewport looks at the world XY plane from the origin.
        if (view != null)
        {
           vp = view.MainViewport;
           vp.Size = size;
           vp.ZoomExtents();
        }
        else
        {
           vp = new Rhino.Display.RhinoViewport();
           vp.Size = new Size(size.Width, size.Height);
           vp.SetToPlanView(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, true);
        }

        // dpi on paper
        setting.Resolution = dpi;
        setting.DefaultPrintWidthMillimeters = Rhino.RhinoMath.UnitScale(UnitSystem.PrinterPoints, UnitSystem.Millimeters);

        // size or print area on page
        setting.SetLayout(size, new Rectangle(new System.Drawing.Point(0, 0), size));
        setting.SetViewport(vp);
        // Scaling to fit puts the model on the page whatever its units or extent.
        setting.SetModelScaleToFit(true);
        setting.DrawBackground = false;
        setting.DrawGrid = false;
        setting.DrawAxis = false;

        // create PdfDocument object
        var pdfDocWriter = FilePdf.Create() as PdfDocumentWriter;
        if (null == pdfDocWriter)
        {
          return WriteFileResult.Failure;
        }

        try { UnsafeNativeMethods.CRhAdvancedSettings_GetInt(Rhino.Runtime.AdvancedSetting.ExportPdfLayersAsOcgGroups); } catch (System.EntryPointNotFoundException) { }
        // Headless output always writes layers as plain content, without optional content groups.
        pdfDocWriter.LayersAsOptionalContentGroups = false;
        pdfDocWriter.AddPage(setting);
        pdfDocWriter.Write(filename);
        return WriteFileResult.Success;
    }
  }
}
