/*
 * Dialog shown when the material library download fails. It displays the failure message, the
 * library link in a read-only box, and a Copy Link button that copies the link to the clipboard
 * and shows a "Link copied" notice for a few seconds. OK hides this dialog, opens
 * DownloadMaterialLibraryImportDialog modally, then closes with that dialog's result. Cancel
 * closes with false. Button handlers are attached once loading completes and detached on unload.
 */
using System;
using System.Runtime.InteropServices;
using Rhino.UI;
using Eto.Forms;
using Eto.Drawing;
using RDK.Panels;

namespace RDK.Commands
{
    [Guid("333BAB2E-88ED-4831-986B-41A78B0D5854")]
    class DownloadMaterialLibraryDialog : RdkDialog
    {
        /// <summary>
        /// True while the button handlers are attached, so they are never added or removed twice.
        /// </summary>
        bool m_hook = false;
        Button m_copy_link_btn;
        TextArea m_link_tb;
        Label m_link_copied_lb;
        UITimer m_timer;
        string m_url = "https://files.example/rhino/7/materials/LibraryTextures_Rhino_7.zip";

        public DownloadMaterialLibraryDialog()
        {
            InitializeComponents();
            InitializeLayout();
            this.LoadComplete += OnLoadComplete;
            this.UnLoad += OnUnLoad;
        }

        void InitializeComponents()
        {
            WindowState = WindowState.Normal;
            Title = Rhino.UI.Localization.LocalizeString("Download Material Library File", 1743);
            Resizable = false;
            Result = false;
      
            Size = new Size(260, 360);
            MinimumSize = new Size(260, 360);

            // On Windows the default button reads OK and sits before Cancel; elsewhere it reads
            // Apply and sits after Cancel, matching the row order in InitializeLayout.
            DefaultButton = new Button { Text = Rhino.Runtime.HostUtils.RunningOnWindows ? Rhino.UI.Localization.LocalizeString("OK", 1744) : Rhino.UI.Localization.LocalizeString("Apply", 1745) };
            AbortButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Cancel", 1746) };
            m_copy_link_btn = new Button { Text = Rhino.UI.Localization.LocalizeString("Copy Link", 1747) };

            m_link_tb = new TextArea();
            m_link_tb.ReadOnly = true;
            m_link_tb.Text = m_url;

            m_link_copied_lb = new Label();
            m_link_copied_lb.Text = Rhino.UI.Localization.LocalizeString("Link copied....", 1748);
            m_link_copied_lb.Visible = false;
            m_link_copied_lb.TextAlignment = TextAlignment.Center;

            m_timer = new UITimer();
            // Eto timer intervals are in seconds, so the notice stays visible for about three
            // seconds.
            m_timer.Interval = 3;
            m_timer.Elapsed += OnTimer;

            // m_textArea must be created here, before InitializeLayout places it in the first
            // message row.
            m_textArea = new TextArea();
            m_textArea.ReadOnly = true;
            m_textArea.Text = string.Format(Rhino.UI.Localization.LocalizeString("Download failed. If you are not connected to the internet, you could download the textures from {0} on another computer", 1750), m_url);
        }

        void InitializeLayout()
        {
            var buttons_layout = new TableLayout();
            buttons_layout.Spacing = new Size(5, 5);
            if (Rhino.Runtime.HostUtils.RunningOnWindows)
                buttons_layout.Rows.Add(new TableRow(new TableCell(null, true), DefaultButton, AbortButton));
            else
                buttons_layout.Rows.Add(new TableRow(new TableCell(null, true), AbortButton, DefaultButton));

            var message_layout = new TableLayout();
            message_layout.Spacing = new Size(5, 5);
      
            message_layout.Rows.Add(new TableRow(m_textArea) { ScaleHeight = true });
            message_layout.Rows.Add(new TableRow(m_link_tb) { ScaleHeight = false });
            message_layout.Rows.Add(new TableRow(m_copy_link_btn) { ScaleHeight = false });
            message_layout.Rows.Add(new TableRow(m_link_copied_lb) { ScaleHeight = false });

            // Only the first row scales with the window, so extra height goes to the message area
            // and the buttons stay at the bottom.
            var content = new TableLayout()
            {
                Padding = new Padding(10),
                Spacing = new Size(5, 5),
                Rows = { new TableRow { ScaleHeight = true, Cells = { message_layout } }, buttons_layout }
            };

            Content = content;
        }

        TextArea m_textArea;

        void OnLoadComplete(object sender, EventArgs e)
        {
            RegisterControlEvents();

            m_link_copied_lb.BackgroundColor = Colors.Yellow;
        }

        void OnUnLoad(object sender, EventArgs e)
        {
            UnRegisterControlEvents();
        }

        void RegisterControlEvents()
        {
            if (!m_hook)
            {
                AbortButton.Click += OnCancelClick;
                DefaultButton.Click += OnOkClick;
                m_copy_link_btn.Click += OnCopyLink;

                m_hook = true;
            }
        }

        void UnRegisterControlEvents()
        {
            if (m_hook)
            {
                AbortButton.Click -= OnCancelClick;
                DefaultButton.Click -= OnOkClick;
                m_copy_link_btn.Click -= OnCopyLink;

                m_hook = false;
            }
        }

        void OnTimer(object sender, EventArgs e)
        {
            // Stopping on the first tick makes the timer a one-shot that just hides the notice.
            m_timer.Stop();
            m_link_copied_lb.Visible = false;
        }

        Clipboard m_clipboard = new Clipboard();

        void OnCopyLink(object sender, EventArgs e)
        {
            // Shows the notice and starts the timer that will hide it again.
            m_timer.Start();
            m_link_copied_lb.Visible = true;

            m_clipboard.Text = m_url;
        }

        void OnOkClick(object sender, EventArgs e)
        {
            // Hidden rather than closed, so the dialog can still close with the import dialog's
            // result after that modal dialog returns.
            Visible = false;
            DownloadMaterialLibraryImportDialog dialog = new DownloadMaterialLibraryImportDialog();
            bool rc = dialog.ShowModal(RhinoEtoApp.MainWindow);
            Close(rc);
        }

        void OnCancelClick(object sender, EventArgs e) => Close(false);

        public static Guid PanelId => typeof(DownloadMaterialLibraryDialog).GUID;

        protected override void OnLoad(EventArgs e) => base.OnLoad(e);

        protected override void OnShown(EventArgs e) => base.OnShown(e);

        protected override void OnUnLoad(EventArgs e) => base.OnUnLoad(e);

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Stopping the timer keeps OnTimer from running against a dialog that is closing.
            m_timer.Stop();
            base.OnClosing(e);
        }

        

    }
}
