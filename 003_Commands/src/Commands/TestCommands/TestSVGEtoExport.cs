/*
 * Exports a view capture to an SVG file. The user picks a file name, an export dialog produces
 * capture settings, ViewCapture renders them to an XML document, and that document is saved to the
 * chosen path. Dismissing either dialog or getting a null capture returns Cancel and writes
 * nothing.
 */
using System.Xml;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.UI;
using Rhino.UI.Forms;

namespace Commands.Commands.TestCommands
{
   [CommandStyle(Style.Hidden)]
   public class TestSVGEtoExport : Command
   { 
      public TestSVGEtoExport()
      {
         // Each construction replaces the stored instance, so Instance returns the most recently
         // created one.
         _instance = this;


      }
     // The only instance of this command.
      private static TestSVGEtoExport _instance;

      ///<summary>Returns the only instance of the TestSVGEtoExport command.</summary>
      public static TestSVGEtoExport Instance => _instance;

      public override string EnglishName => "TestSVGEtoExport";

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
          var dlg = new Eto.Forms.SaveFileDialog();
          dlg.CheckFileExists = false;
          dlg.Title = Localization.LocalizeString("Export PDF", 1582);
          dlg.Filters.Add(new Eto.Forms.FileFilter(Localization.LocalizeString("Export", 924), new string[] { Localization.LocalizeString("*.svg", 1034) }));
          dlg.CurrentFilter = dlg.Filters[0];
          var result = dlg.ShowDialog(RhinoEtoApp.MainWindow);
          if (result != Eto.Forms.DialogResult.Ok)
              return Result.Cancel;

          // The document is passed by runtime serial number, together with this command's
          // persistent Settings.
          var capture_settings = global::Commands.UI.PrintDialogUi.EtoExportSvg(doc.RuntimeSerialNumber, Settings);
          if (null == capture_settings)
              return Result.Cancel;

          XmlDocument xml = ViewCapture.CaptureToSvg(capture_settings);
          if (null == xml)
              return Result.Cancel;

          xml.Save(dlg.FileName);
          return Result.Success;
      }
   }
}
