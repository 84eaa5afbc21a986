/*
 * Asks whether to save a snapshot before restoring another one while the model state is unsaved,
 * and returns the answer as an integer code. The Yes, No and Cancel buttons close the dialog with
 * SnapShotsUnsavedDataController_ResultCodes values; Yes and No can also turn off the controller's
 * UnsavedModelWarning when the checkbox is ticked. Show Details asks the controller for a text
 * report and opens it in a second modal dialog. That report is kept in m_report_text so the
 * popup's Copy and Save handlers can reach it.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using SaveFileDialog = Eto.Forms.SaveFileDialog;
using Rhino;
using Rhino.UI;
using System.ComponentModel;

namespace RDK.Panels.Snapshots
{
    class SnapShotsUnsavedDataControllerDlg : Dialog<Int32>
    {
        CheckBox m_checkDoNotShowAgain;

        Button m_btDetails;
        Button m_btYes;
        Button m_btNo;
        Button m_btCancel;

        ImageView m_image;
        Label m_label;

        /// <summary>
        /// Supplied by the caller; it provides the report text and receives the choice to stop
        /// warning.
        /// </summary>
        Rhino.Render.DataSources.SnapShotsUnsavedDataController m_controller;

        /// <summary>
        /// Text of the report shown most recently, shared with the copy and save handlers.
        /// </summary>
        private string m_report_text=string.Empty;

        public SnapShotsUnsavedDataControllerDlg(Rhino.Render.DataSources.SnapShotsUnsavedDataController controller)
        {
            WindowState = WindowState.Normal;
            Title = Localization.LocalizeString("Unsaved model state", 1142);
            m_controller = controller;

            Resizable = false;

            // Result returned when the dialog closes without one of its buttons being clicked.
            Result = 2;

            InitializeControls();
            InitializeLayout();

            // Events
            LoadComplete += OnLoadComplete;
            this.UnLoad += OnUnLoad;
        }

        void InitializeControls()
        {
            m_btDetails = new Button { Text = Localization.LocalizeString("Show Details...", 1143) };
            m_btYes = new Button { Text = Localization.LocalizeString("Yes", 1144) };
            m_btNo = new Button { Text = Localization.LocalizeString("No", 1145) };
            m_btCancel = new Button { Text = Localization.LocalizeString("Cancel", 1146) };

            m_checkDoNotShowAgain = new CheckBox { Text = Localization.LocalizeString("Do not show this message again", 1147) };

            m_label = new Label { Text = Localization.LocalizeString("Your current model state is not saved. By restoring this snapshot you may not be able to get back to this state.\n\nDo you want to save a snapshot first?", 1148) };

            m_image = new ImageView
            {
                Image = Bitmap.FromResource("RDK.Resources.warning128_128.png").WithSize(64, 64),
                Size = new Size(64, 64)
            };
        }

        void InitializeLayout()
        {
            var layout = new TableLayout();
            layout.Padding = new Padding(10);
            layout.Spacing = new Size(5, 5);

            // Each row is its own nested TableLayout, so column widths in one row do not affect
            // the other rows.
            layout.Rows.Add(new TableLayout(new TableRow(new TableCell(m_image), new TableCell(m_label))));
            // The scaling empty cell pushes Yes, No and Cancel to the right, leaving Details on
            // the left.
            layout.Rows.Add(new TableLayout(new TableRow(new TableCell(m_btDetails), new TableCell(null, true), new TableCell(m_btYes), new TableCell(m_btNo), new TableCell(m_btCancel))));
            layout.Rows.Add(new TableRow(new TableCell(m_checkDoNotShowAgain)));

            layout.Rows.Add(null); // required so the rows above don't scale.
            Content = layout;

            this.UseRhinoStyle();
        }

        void DisplayData()
        {
            // The checkbox always starts cleared, whatever the controller's current warning
            // setting is.
            m_checkDoNotShowAgain.Checked = false;
        }

        void EnableDisableControls()
        {

        }

        #region EventHandlers

        void OnLoadComplete(object sender, EventArgs e)
        {
            // Load data into the controls.
            RegisterControlEvents();
            DisplayData();
            EnableDisableControls();
        }

        void OnUnLoad(object sender, EventArgs e)
        {
            UnRegisterControlEvents();
        }

        void RegisterControlEvents()
        {
            m_btYes.Click += OnYesClick;
            m_btNo.Click += OnNoClick;
            m_btCancel.Click += OnCancelClick;

            m_btDetails.Click += OnDetailsClick;
        }

        void UnRegisterControlEvents()
        {
            m_btYes.Click -= OnYesClick;
            m_btNo.Click -= OnNoClick;
            m_btCancel.Click -= OnCancelClick;

            m_btDetails.Click -= OnDetailsClick;
        }

        /// <summary>
        /// Ticking the checkbox only takes effect through Yes or No; Cancel leaves
        /// UnsavedModelWarning unchanged.
        /// </summary>
        void OnYesClick(object sender, EventArgs e)
        {
            if (m_checkDoNotShowAgain.Checked.Value)
                m_controller.UnsavedModelWarning = false;

            Close((int)SnapShotsUnsavedDataController_ResultCodes.yes);
        }
        void OnNoClick(object sender, EventArgs e)
        {
            if(m_checkDoNotShowAgain.Checked.Value)
                m_controller.UnsavedModelWarning = false;

            Close((int)SnapShotsUnsavedDataController_ResultCodes.no);
        }
        void OnCancelClick(object sender, EventArgs e)
        {
            Close((int)SnapShotsUnsavedDataController_ResultCodes.cancel);
        }
        
        void OnDetailsClick(object sender, EventArgs e)
        {
            string report = "";
            // The controller writes its report into the ref string, which starts empty.
            m_controller.Report(ref report);
            ShowPopupDialog(report);
        }

        /// <summary>
        /// Builds the popup each time it is called; the text area fills the spare height and the
        /// buttons sit on a right-aligned row below it. ShowModal blocks until the popup closes.
        /// </summary>
        void ShowPopupDialog(string displayText)
        {
            m_report_text = displayText;

            var textArea = new TextArea { Text = displayText, ReadOnly = true, Wrap = false };

            var copyButton = new Button { Text = Localization.LocalizeString("Copy All", 1149) };
            var saveButton = new Button { Text = Localization.LocalizeString("Save As...", 1150) };
            var closeButton = new Button { Text = Localization.LocalizeString("Close", 1151) };

            copyButton.Click += Btn_copy_Click;
            saveButton.Click += Btn_save_Click;
            closeButton.Click += Btn_close_Click;

            var layout = new TableLayout
            {
                Spacing = new Size(10, 10),
                Rows = { new TableRow(textArea) {ScaleHeight = true},
                new StackLayout
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalContentAlignment = HorizontalAlignment.Right,
                    Spacing = 5,
                    Items = { null, copyButton, saveButton, closeButton}
                }, }
            };

            var dlg = new Dialog
            {
                Title = Localization.LocalizeString("Report", 1152),
                MinimumSize = new Size(500, 500),
                Padding = new Padding(10, 10),
                Resizable = true,
                Content = layout
            };

            dlg.UseRhinoStyle();
            dlg.ShowModal(this);
        }

        /// <summary>
        /// Static because it closes whichever Dialog owns the clicked button, found through
        /// ParentWindow; it needs no reference to the popup.
        /// </summary>
        static void Btn_close_Click(object sender, EventArgs e)
        {
            if (!(sender is Button button))
                return;

            if (button.ParentWindow is Dialog dialog)
                dialog.Close();
        }

        void Btn_save_Click(object sender, EventArgs e)
        {
            BrowseSaveToDisk(m_report_text);
        }

        void Btn_copy_Click(object sender, EventArgs e)
        {
            // Assigning Text to the new Clipboard puts the full report on the system clipboard.
            var clipboard = new Clipboard { Text = m_report_text };
        }

        void BrowseSaveToDisk(string displayText)
        {
            var saveFileDialog = new SaveFileDialog();
            System.String AllFilesTag;
            AllFilesTag = Localization.LocalizeString("Text files (*.txt)", 1455);
            // One filter, for .txt files; the dialog is parented to Rhino's main window instead of
            // this dialog.
            saveFileDialog.Filters.Add(new FileFilter(AllFilesTag, new string[] { Localization.LocalizeString(".txt", 1456) }));
            saveFileDialog.Title = Localization.LocalizeString("Save Text File", 1457);
            var dialog_result = saveFileDialog.ShowDialog(RhinoEtoApp.MainWindow);
            // Any result other than Ok, such as cancelling the file dialog, writes nothing.
            if (dialog_result != DialogResult.Ok) return;

            WritePluginInfoToDisk(displayText, saveFileDialog.FileName);
        }

        static void WritePluginInfoToDisk(String plugininfo, String filename)
        {
            try
            {
                // CreateText creates the file or replaces an existing one and writes UTF-8 text.
                using (var sw = System.IO.File.CreateText(filename))
                {
                    sw.Write(plugininfo);
                }
            }
            catch (Exception e)
            {
                // I/O errors are reported on the Rhino command line instead of being thrown to the
                // caller.
                RhinoApp.WriteLine(e.Message);
            }
        }

        #endregion /* EventHandlers */
    }
}
