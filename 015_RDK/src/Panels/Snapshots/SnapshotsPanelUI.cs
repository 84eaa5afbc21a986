/*
 * Holds a snapshots view model and a placeholder layout, and subscribes to the model's DataChanged
 * event between HookViewModel and UnHookViewModel. The m_hook flag makes both calls safe to
 * repeat, so the handler is never added or removed twice. Hooking and ViewModelActivated both
 * refresh through DisplayData.
 */
using Eto.Forms;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.DataSource;

namespace RDK.Panels.Snapshots
{
  class SnapshotsPanelUI : Panel
  {
        SnapshotsViewModel m_view_model;
        /// <summary>
        /// True while OnDataChanged is subscribed to the view model.
        /// </summary>
        bool m_hook;
        public SnapshotsViewModel ViewModel => m_view_model;
        public SnapshotsPanelUI()
        {
            m_view_model = new SnapshotsViewModel();
            InitializeControls();
            InitializeLayout();
        }
        public void HookViewModel()
        {
            if (!m_hook)
            {
                m_view_model.DataChanged += OnDataChanged;
                // Refreshes at once, because changes made while unhooked raised no handler here.
                DisplayData();
                m_hook = true;
            }
        }
        public void UnHookViewModel()
        {
            if (m_hook)
            {
                m_view_model.DataChanged -= OnDataChanged;
                m_hook = false;
            }
        }

        private void InitializeControls()
        {

        }

        private void InitializeLayout()
        {
            StackLayout layout = new StackLayout
            {
                Orientation = Orientation.Horizontal,
            };

            layout.Items.Add("snapshotsui");
            Content = layout;
        }

    private void OnDataChanged(object sender, EventInfoArgs args)
    {
    }
    public void DisplayData()
    {
    }

        public void ViewModelActivated()
        {
            if (ViewModel == null)
                return;

            DisplayData();
        }
        
  }
}
