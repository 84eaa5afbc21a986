/*
 * Each entry point opens a modal CommandDialog of 800 by 600 that hosts a MainBody built from the
 * document serial number and the persistent settings. After the dialog closes, the results are
 * read from the static MainBody.ViewModel rather than from the dialog instance. PDF export first
 * asks for a target path, then writes one page from the capture settings. SVG export returns those
 * settings to its caller, and the constructor runs print setup.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Display;
using Rhino.FileIO;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using SaveFileDialog = Eto.Forms.SaveFileDialog;

namespace Commands.UI
{
    class PrintDialogUi
    {
        /// <summary>
        /// The path is asked for before the settings dialog opens, so cancelling the file choice
        /// skips that dialog entirely; the chosen name is used only at the end.
        /// </summary>
        public static void EtoExportPdf(uint documentRuntimeSerialNumber, Rhino.PersistentSettings settings)
        {
            var saveFileDialog = new SaveFileDialog
            {
                CheckFileExists = false,
                Title = Localization.LocalizeString("Export PDF", 1582)
            };

            saveFileDialog.Filters.Add(new FileFilter(Localization.LocalizeString("PDF", 1583), new string[] { Localization.LocalizeString(".pdf", 1584) }));
            // The single PDF filter is made the active one.
            saveFileDialog.CurrentFilter = saveFileDialog.Filters[0];
            var result = saveFileDialog.ShowDialog(RhinoEtoApp.MainWindow);
            if(result != DialogResult.Ok)
            {
                return;
            }

            var dialog = new CommandDialog
            {
                MinimumSize = new Size(800,600),
                Size = new Size(800,600),
                Resizable = true,
                Padding = new Padding(0,0),
                Title = Localization.LocalizeString("Export PDF", 1585),
                Content = new MainBody(documentRuntimeSerialNumber, settings)
            };
            // ShowModal blocks until the dialog closes, and its result is a Rhino.Commands.Result,
            // not an Eto DialogResult.
            var dialogResult = dialog.ShowModal(RhinoEtoApp.MainWindow);
            
            if (dialogResult != Rhino.Commands.Result.Success)
                return;

            // When there are no capture settings, no PDF object is created and nothing is written.
            if (MainBody.ViewModel.Vcs == null) //ViewCaptureSettings
                return;

            var filepdf = Rhino.FileIO.FilePdf.Create();
            var vcs = MainBody.ViewModel.Vcs;
            // Only one page is added, built from the dialog's capture settings, and it is written
            // to the path chosen earlier.
            filepdf.AddPage(vcs);
            filepdf.Write(saveFileDialog.FileName);
        }


        /// <summary>
        /// Showing the dialog happens in the constructor, and settings are saved only when the
        /// dialog returns Success.
        /// </summary>
        /// <summary>
        /// Shows the export dialog and answers the capture settings it made, to be written as SVG; null when it is
        /// cancelled. Written from its caller (TestSVGEtoExport), as EtoExportPdf without the file of its own.
        /// </summary>
        public static ViewCaptureSettings EtoExportSvg(uint documentRuntimeSerialNumber, Rhino.PersistentSettings settings)
        {
            var dialog = new CommandDialog
            {
                MinimumSize = new Size(800,600),
                Size = new Size(800,600),
                Resizable = true,
                Padding = new Padding(0,0),
                Title = Localization.LocalizeString("Export SVG", 1587),
                Content = new MainBody(documentRuntimeSerialNumber, settings)
            };
            // Any result other than Success yields null, so callers must check for it.
            return dialog.ShowModal(RhinoEtoApp.MainWindow) == Rhino.Commands.Result.Success ? MainBody.ViewModel.Vcs : null;
        }

        /// <summary>
        /// Constructing the class shows the dialog at once, and the instance keeps no state of its
        /// own.
        /// </summary>
        public PrintDialogUi(uint documentRuntimeSerialNumber, Rhino.PersistentSettings settings)
        {
            var dialog = new CommandDialog
            {
                MinimumSize = new Size(800,600),
                Size = new Size(800,600),
                Resizable = true,
                Title = Localization.LocalizeString("Print Setup", 1586),
                Content = new MainBody(documentRuntimeSerialNumber, settings)
            };

            var result = dialog.ShowModal(RhinoEtoApp.MainWindow);
            if (result == Rhino.Commands.Result.Success)
            {
                // The view model's values are written back into the same settings object that was
                // handed to MainBody.
                MainBody.ViewModel.SaveSettings(settings);
            }
        }
    }
}
