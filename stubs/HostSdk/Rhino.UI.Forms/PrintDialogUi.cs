// Stand-in for the host SDK's print/export-to-PDF dialog: it returns one capture of the document's active view,
// zoomed to the document's extents, on a page of the chosen size, orientation, resolution and scale; null on Cancel.
// In a scripted export its options are asked on the command line; otherwise the dialog is shown (under the headless
// Eto platform it returns what its own code set: Cancel until OK is pressed).
using System.Collections.Generic;
using System.Drawing;
using Rhino.Display;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Rhino.UI.Forms
{
  public static class PrintDialogUi
  {
    /// <summary>Page sizes in inches.</summary>
    static readonly (string Name, double Width, double Height)[] g_pages =
    {
      ("Letter", 8.5, 11), ("Legal", 8.5, 14), ("Tabloid", 11, 17), ("A4", 210 / 25.4, 297 / 25.4), ("A3", 297 / 25.4, 420 / 25.4),
    };
    static readonly string[] g_orientations = { "Portrait", "Landscape" };

    public static List<KeyValuePair<string, ViewCaptureSettings>> EtoExportPdf(uint documentSerialNumber, PersistentSettings settings, bool exportSelected)
    {
      var doc = RhinoDoc.FromRuntimeSerialNumber(documentSerialNumber);
      var view = doc?.Views.ActiveView;
      if (view == null)
        return null;
      var page = settings.GetInteger("PdfPageSize", 0);
      var orientation = settings.GetInteger("PdfOrientation", 0);
      var dpi = new OptionInteger(settings.GetInteger("PdfDpi", 300), 72, 2400);
      // Page millimetres per model unit; 0 scales the model to fit the page.
      var scale = new OptionDouble(settings.GetInteger("PdfScaleMicrons", 0) / 1000.0, 0, 1e6);
      if (PlugIns.FileExportPlugIn.Writing?.SuppressDialogBoxes == true)
      {
        var get = new GetOption();
        get.SetCommandPrompt("Export PDF options");
        get.AcceptNothing(true);
        while (true)
        {
          get.ClearCommandOptions();
          var pageIndex = get.AddOptionList("PageSize", System.Array.ConvertAll(g_pages, p => p.Name), page);
          var orientationIndex = get.AddOptionList("Orientation", g_orientations, orientation);
          get.AddOptionInteger("Dpi", ref dpi);
          get.AddOptionDouble("Scale", ref scale);
          var rc = get.Get();
          if (rc == GetResult.Cancel)
            return null;
          if (rc == GetResult.Nothing)
            break;
          if (get.OptionIndex() == pageIndex)
            page = get.Option().CurrentListOptionIndex;
          else if (get.OptionIndex() == orientationIndex)
            orientation = get.Option().CurrentListOptionIndex;
        }
      }
      else
      {
        var dialog = new Eto.Forms.Dialog<bool> { Title = "Export PDF" };
        var pageList = new Eto.Forms.DropDown { DataStore = System.Array.ConvertAll(g_pages, p => (object)p.Name), SelectedIndex = page };
        var orientationList = new Eto.Forms.DropDown { DataStore = g_orientations, SelectedIndex = orientation };
        var ok = new Eto.Forms.Button { Text = "Export" };
        ok.Click += (s, e) => dialog.Close(true);
        dialog.Content = new Eto.Forms.StackLayout { Items = { pageList, orientationList, ok } };
        if (!dialog.ShowModal())
          return null;
        page = pageList.SelectedIndex;
        orientation = orientationList.SelectedIndex;
      }
      settings.SetInteger("PdfPageSize", page);
      settings.SetInteger("PdfOrientation", orientation);
      settings.SetInteger("PdfDpi", dpi.CurrentValue);
      settings.SetInteger("PdfScaleMicrons", (int)System.Math.Round(scale.CurrentValue * 1000));

      var inches = orientation == 1 ? new SizeF((float)g_pages[page].Height, (float)g_pages[page].Width) : new SizeF((float)g_pages[page].Width, (float)g_pages[page].Height);
      var media = new Size((int)System.Math.Round(inches.Width * dpi.CurrentValue), (int)System.Math.Round(inches.Height * dpi.CurrentValue));
      var viewport = new RhinoViewport(view.MainViewport) { Size = media };
      viewport.ZoomExtents();
      var capture = new ViewCaptureSettings { Document = doc, Resolution = dpi.CurrentValue, DrawSelectedObjectsOnly = exportSelected };
      capture.SetLayout(media, new Rectangle(Point.Empty, media));
      capture.SetViewport(viewport);
      capture.SetModelScaleToFit(scale.CurrentValue == 0);
      capture.PageMillimetersPerModelUnit = scale.CurrentValue;
      return new List<KeyValuePair<string, ViewCaptureSettings>> { new KeyValuePair<string, ViewCaptureSettings>(view.Title, capture) };
    }
  }
}
