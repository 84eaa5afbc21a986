/*
 * Shows a resizable dialog that lists native child-slot entries and lets the user pick one as a
 * target. The constructor fills a list box from a ChildSlotInfoArray, which reads its entries
 * through native calls. Each row shows a display name and is keyed by the slot name. Control
 * events are hooked when the dialog finishes loading and unhooked when it unloads. Choosing a row
 * copies its key into ChildSlotName. OK, or a double click on a selected row, closes the dialog
 * with true, and Cancel closes it with false.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime;
using Rhino.UI;
using System;
using System.Runtime.InteropServices;

namespace RDK.Panels.AskUserForChildSlot
{
    /// <summary>
    /// The GUID attribute is what PanelId returns through typeof(...).GUID.
    /// </summary>
    [Guid("9D3A748D-DF6F-4758-A3AE-E13FEE5B81CC")]
    class AskUserForChildSlotDlg : RdkDialog
    {
        /// <summary>
        /// Tracks whether the list and button handlers are attached, so register and unregister
        /// each run only once per pairing.
        /// </summary>
        bool m_hook;
        ListBox m_list;
        Label m_label;

        /// <summary>
        /// Holds the chosen row's key, which is the entry's ChildSlotName and not the text shown in
        /// the list; it stays null if no row is ever selected.
        /// </summary>
        public string ChildSlotName { get; set; }

        /// <summary>
        /// The header and array must be stored before the components are built, because the label
        /// reads m_header and DisplayData walks m_Array.
        /// </summary>
        public AskUserForChildSlotDlg(string header, ChildSlotInfoArray array)
        {
            m_header = header;
            m_Array = array;

            InitializeComponents();
            InitializeLayout();

            DisplayData();

            LoadComplete += OnLoadComplete;
            UnLoad += OnUnLoad;
        }

        void InitializeComponents()
        {
            // Basic setup
            WindowState = WindowState.Normal;
            Title = Localization.LocalizeString("Choose target child slot", 5);
            Resizable = true;
            // A dialog closed any way other than Close(true) therefore reports false.
            Result = false;

            // The dialog can be resized down to a minimum of 200x200.
            MinimumSize = new Size(200, 200);

            // Setting the default button sets up keyboard shortcuts, e.g. pressing
            // the spacebar or enter is automatically send to the Click() method of
            // whatever button is set as the DefaultButton, and clicking the red
            // close button in the corner is like clicking the UI's AbortButton.
            DefaultButton = new Button { Text = HostUtils.RunningOnWindows ?
                Localization.LocalizeString("OK", 222) :
                Localization.LocalizeString("Apply", 223) };
            AbortButton = new Button { Text = Localization.LocalizeString("Cancel", 224) };

            m_label = new Label { Text = m_header };

            m_list = new ListBox();
        }

        void InitializeLayout()
        {
            TableLayout tableLayout = new TableLayout { Spacing = new Size(5, 5) };
            // Windows places OK to the left of Cancel; other platforms swap the two buttons and
            // label the default one "Apply". The empty scaling cell pushes both buttons to the
            // right.
            if (HostUtils.RunningOnWindows)
                tableLayout.Rows.Add(new TableRow(new TableCell(null, true), DefaultButton, AbortButton));
            else
                tableLayout.Rows.Add(new TableRow(new TableCell(null, true), AbortButton, DefaultButton));

            TableLayout textLayout = new TableLayout() { Spacing = new Size(5, 5), Padding = 5,
                Rows = { new TableRow(m_label), new TableRow(m_list) } };

            // Only the row with the label and list grows in height when the dialog is resized; the
            // button row keeps its height.
            TableLayout layout_all = new TableLayout
            {
                 Padding = new Padding(10), Spacing = new Size(5, 5),
                    Rows = { new TableRow(textLayout) { ScaleHeight = true }, tableLayout }
            };

            Content = layout_all;
        }

        /// <summary>
        /// Handlers are attached only after loading completes, so the SelectedIndexChanged events
        /// raised while DisplayData fills the list reach no handler.
        /// </summary>
        void OnLoadComplete(object sender, EventArgs e)
        {
            RegisterControlEvents();
        }

        void OnUnLoad(object sender, EventArgs e)
        {
            UnRegisterControlEvents();
        }

        void RegisterControlEvents()
        {
            if (!m_hook)
            {
                m_list.SelectedIndexChanged += SelectedIndexChanged;
                m_list.MouseDoubleClick += MouseDoubleClick;
                AbortButton.Click += OnCancelClick;
                DefaultButton.Click += OnOkClick;

                m_hook = true;
            }
        }

        void UnRegisterControlEvents()
        {
            if (m_hook)
            {
                m_list.SelectedIndexChanged -= SelectedIndexChanged;
                m_list.MouseDoubleClick -= MouseDoubleClick;
                AbortButton.Click -= OnCancelClick;
                DefaultButton.Click -= OnOkClick;
                m_hook = false;
            }
        }

        void OnOkClick(object sender, EventArgs e)
        {
            Close(true);
        }

        void OnCancelClick(object sender, EventArgs e)
        {
            Close(false);
        }

        /// <summary>
        /// A double click commits and closes only when a row is selected; a double click on empty
        /// space does nothing.
        /// </summary>
        void MouseDoubleClick(object sender, EventArgs e)
        {
            if (m_list.SelectedIndex >= 0)
            {
                ChildSlotName = m_list.SelectedKey;
                Close(true);
            }
        }

        /// <summary>
        /// A negative index, meaning no row is selected, leaves the previous ChildSlotName in
        /// place, but the OK button state is still refreshed.
        /// </summary>
        void SelectedIndexChanged(object sender, EventArgs e)
        {
            if(m_list.SelectedIndex >= 0)
            {
                ChildSlotName = m_list.SelectedKey;
            }

            EnableDisableControls();
        }

        /// <summary>
        /// Null entries from the array are skipped, so the list can hold fewer rows than Count
        /// reports. Nothing is selected after filling, so OK starts disabled.
        /// </summary>
        void DisplayData()
        {
            for (int i = 0; i < m_Array.Count(); i++)
            {
                ChildSlotInfo info = m_Array.At(i);
                if (info == null)
                {
                    continue;
                }
                m_list.Items.Add(info.DisplayName, info.ChildSlotName);
            }

            EnableDisableControls();
        }

        /// <summary>
        /// OK is enabled only while a row is selected, so a true result from the OK button always
        /// follows a selection.
        /// </summary>
        void EnableDisableControls()
        {    
             DefaultButton.Enabled = (m_list.SelectedIndex >= 0);
        }

        string m_header;
        ChildSlotInfoArray m_Array;

        public static Guid PanelId => typeof(AskUserForChildSlotDlg).GUID;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
        }

        protected override void OnUnLoad(EventArgs e)
        {
            base.OnUnLoad(e);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
        }
    }

    /// <summary>
    /// Holds a native array pointer and reads its size and entries through native calls. Once the
    /// pointer is cleared, Count returns 0 and At returns null.
    /// </summary>
    class ChildSlotInfoArray : IDisposable
    {
        IntPtr m_cpp;

        public IntPtr CppPointer
        {
            get
            {
                return m_cpp;
            }
        }

        public ChildSlotInfoArray(IntPtr pArray)
        {
            m_cpp = pArray;
        }

        ~ChildSlotInfoArray()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This only clears the stored pointer. The same path runs from Dispose and from the
        /// finalizer.
        /// </summary>
        private void Dispose(bool bDisposing)
        {
            if (m_cpp != IntPtr.Zero)
            {
                m_cpp = IntPtr.Zero;
            }
        }

        public int Count()
        {
            IntPtr pChildSlotInfo = IntPtr.Zero;
            if (m_cpp != IntPtr.Zero)
            {
                return UnsafeNativeMethods.ChildSlotInfoArray_Count(m_cpp);
            }
            return 0;
        }

        /// <summary>
        /// Each call creates a new ChildSlotInfo wrapper around the native entry. It returns null
        /// when this array has been disposed or when the native lookup returns a zero pointer for
        /// the index.
        /// </summary>
        public ChildSlotInfo At(int index)
        {
            IntPtr pChildSlotInfo = IntPtr.Zero;
            if (m_cpp != IntPtr.Zero)
            {
                pChildSlotInfo = UnsafeNativeMethods.ChildSlotInfoArray_At(m_cpp, index);
                if(pChildSlotInfo != IntPtr.Zero)
                {
                    return new ChildSlotInfo(pChildSlotInfo);
                }
            }
            return null;
        }
    }

        /// <summary>
        /// Wraps one native child-slot entry. Its string properties read and write through the
        /// stored pointer and fall back to empty when the pointer has been cleared.
        /// </summary>
        class ChildSlotInfo : IDisposable
        {
            IntPtr m_cpp;

            public IntPtr CppPointer
            {
                get
                {
                    return m_cpp;
                }
            }

            public ChildSlotInfo(IntPtr pCSI)
            {
                m_cpp = pCSI;
            }

            ~ChildSlotInfo()
            {
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            private void Dispose(bool bDisposing)
            {
                if (m_cpp != IntPtr.Zero)
                {
                    m_cpp = IntPtr.Zero;
                }
            }

            /// <summary>
            /// The getter passes a StringWrapper's buffer to the native call, which fills it, then
            /// reads the text back before the wrapper is disposed. When the pointer is zero, the
            /// getter returns an empty string and the setter is ignored.
            /// </summary>
            public string DisplayName
            {
                get
                {
                    if (m_cpp != IntPtr.Zero)
                    {
                        string displayName = "";
                        using (Rhino.Runtime.InteropWrappers.StringWrapper sw = new Rhino.Runtime.InteropWrappers.StringWrapper(displayName))
                        {
                            IntPtr pConstDesc = sw.NonConstPointer;
                            UnsafeNativeMethods.ChildSlotInfo_DisplayName(m_cpp, pConstDesc);

                            return sw.ToString();
                        }
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                set
                {
                    if (m_cpp != IntPtr.Zero)
                    {
                        using (Rhino.Runtime.InteropWrappers.StringWrapper sw = new Rhino.Runtime.InteropWrappers.StringWrapper(value))
                        {
                            IntPtr pConstDesc = sw.NonConstPointer;
                            UnsafeNativeMethods.ChildSlotInfo_SetDisplayName(m_cpp, pConstDesc);
                        }
                    }
                }
            }

            /// <summary>
            /// Uses the same StringWrapper round trip as DisplayName. This value becomes the list
            /// key and therefore the dialog's ChildSlotName.
            /// </summary>
            public string ChildSlotName
            {
                get
                {
                    if (m_cpp != IntPtr.Zero)
                    {
                        string childName = "";
                        using (Rhino.Runtime.InteropWrappers.StringWrapper sw = new Rhino.Runtime.InteropWrappers.StringWrapper(childName))
                        {
                            IntPtr pConstDesc = sw.NonConstPointer;
                            UnsafeNativeMethods.ChildSlotInfo_ChildSlotName(m_cpp, pConstDesc);

                            return sw.ToString();
                        }
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                set
                {
                    if (m_cpp != IntPtr.Zero)
                    {
                        using (Rhino.Runtime.InteropWrappers.StringWrapper sw = new Rhino.Runtime.InteropWrappers.StringWrapper(value))
                        {
                            IntPtr pConstDesc = sw.NonConstPointer;
                            UnsafeNativeMethods.ChildSlotInfo_SetChildSlotName(m_cpp, pConstDesc);
                        }
                    }
                }
            }
        }
    }
