/*
 * Shows the sun settings in a modal dialog built from four collapsible sections: options,
 * position, date and time, and location. Each section has its own sun view model. One constructor
 * ties the view models to a document through a native sun back end. The other copies data from a
 * native controller into the view models and activates them, and it can hide sections or trim the
 * location section by bit flags. Both paths must create the controls before the shared layout step
 * places them, and closing the dialog disposes the back end if one was created.
 */
#pragma warning disable 1591 // Get rid of "Missing XML comment for publicly visible type or member" warning

using System;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Render.Controls.Definitions;

namespace RDK.Panels
{
    [System.Runtime.InteropServices.Guid("B777D143-EB68-4745-81A3-58AA657A829B")] 
    public class SunModalDlg : Rhino.UI.Controls.RdkDialog, Rhino.UI.IHelp
    {      
        /// <summary>
        /// Built in InitializeLayout once the chosen sections are in the holder, from the holder
        /// and the options view model's native pointer, with the modal modality.
        /// </summary>
        private UiDynamicAccess.SunCustomSectionAwareUI m_aware_ui;
        private EtoCollapsibleSectionHolder m_holder;
        private Sun.SunOptionsSection m_options_section;
        private Sun.SunPositionSection m_position_section;
        private Sun.SunDateAndTimeSection m_datetime_section;
        private Sun.SunLocationSection m_location_section;
        /// <summary>
        /// Native controller handle; stays zero when the dialog is built from a document serial
        /// number.
        /// </summary>
        private readonly IntPtr m_pController = IntPtr.Zero;
        private RdkBackEnd m_back_end;
        /// <summary>
        /// Document serial number passed to the native back end; only the document constructor sets
        /// it.
        /// </summary>
        private uint m_doc_serial_number;
        /// <summary>
        /// Bit mask of SO_flags values; the default of zero keeps both location features on.
        /// </summary>
        private readonly uint m_section_options;
        /// <summary>
        /// Bit mask of SS_flags values that InitializeLayout reads; the default 255 has every low
        /// bit set, so all four sections are added.
        /// </summary>
        private readonly uint m_showing_sections = 255;
        /// <summary>
        /// Shown in place of main_tableLayout when NotAvailableLayout(false) is called.
        /// </summary>
        private TableLayout m_not_available_table;
        private TableLayout main_tableLayout;
        private ImageButton m_import_btn;
        private ImageButton m_export_btn;
        private ImageButton m_help_btn;
        private ToggleSwitch m_on_switch;

        // UI flags.  Keep in sync with the ONLY_visible_section_flags flags in sun_data_source.h.
        private enum SS_flags : int
        {
          /// <summary>
          /// Each value is a single bit, so values combine in one mask; for example a mask of 17 (1
          /// | 16) shows only the options and location sections.
          /// </summary>
          rdk_sun_ss_sun_options = 1 << 0,
          rdk_sun_ss_sun_position = 1 << 2,
          rdk_sun_ss_date_and_time = 1 << 3,
          rdk_sun_ss_location = 1 << 4,
          rdk_sun_ss_settings = 1 << 5,
        };

        // UI flags.  Keep in sync with the ONLY_section_options flags in sun_data_source.h.
        private enum SO_flags : int
        {
          /// <summary>
          /// A set bit turns a feature off: lean UI makes the location section's first constructor
          /// argument false, and no-shadow makes the second one false.
          /// </summary>
          rdk_sun_so_lean_ui = 1 << 0,
          rdk_sun_so_no_shadow = 1 << 1
        };

        /// <summary>
        /// Relative help topic that the help button opens through RhinoHelp.Show.
        /// </summary>
        public string HelpUrl => "commands/sun.htm";

        /// <summary>
        /// Document path: InitializeBackEndComponents must run before CommonCtor, because the
        /// layout places the controls it creates.
        /// </summary>
        public SunModalDlg(uint doc_sn)
        {
          m_doc_serial_number = doc_sn;

          InitializeBackEndComponents();

          CommonCtor();          
        }

        /// <summary>
        /// Controller path: both masks are stored first, because InitializeComponents reads
        /// m_section_options and InitializeLayout reads m_showing_sections.
        /// </summary>
        public SunModalDlg(IntPtr con, uint uShowingSections = 255, uint uSectionOptions = 0)
        {
          m_pController = con;
          m_showing_sections = uShowingSections;
          m_section_options = uSectionOptions;
          InitializeControllerComponents();

          CommonCtor();
        }

        /// <summary>
        /// Shared tail of both constructors; the load and unload handlers attach and detach the OK
        /// and Cancel click handlers.
        /// </summary>
        void CommonCtor()
        {
          InitializeLayout();

          LoadComplete += OnLoadComplete;
          UnLoad += OnUnLoad;
        }

        /// <summary>
        /// Swaps the whole dialog content; both layouts exist after construction, so repeated calls
        /// just switch between them.
        /// </summary>
        public void NotAvailableLayout(bool available)
        {
          if (available)
            Content = main_tableLayout;
          else
            Content = m_not_available_table;
        }

        /// <summary>
        /// Creates every control but places none of them; both construction paths call it first so
        /// the section view models and their native pointers exist.
        /// </summary>
        private void InitializeComponents()
        {
          WindowState = WindowState.Normal;
          Title = Localization.LocalizeString("Sun", 617);
          Resizable = true;
          // The result starts as false, and only Close(true) in OnOkClick replaces it.
          Result = false;
          MinimumSize = new Eto.Drawing.Size(320, 280);

          // Size.Empty doesn't work here, but I don't know why. It forces us to specify a size once,
          // and the default size isn't empty, so we need this silliness.
          DefaultSize = new Eto.Drawing.Size(450, 650);
          Size = DefaultSize;
          // The default button reads OK on Windows and Apply elsewhere; InitializeLayout also
          // orders the buttons by platform.
          var ok_button = new Button { Text = Rhino.Runtime.HostUtils.RunningOnWindows ? Localization.LocalizeString("OK", 222) : Localization.LocalizeString("Apply", 223) };
          DefaultButton = ok_button;
          var cancel_button = new Button { Text = Localization.LocalizeString("Cancel", 224) };
          AbortButton = cancel_button;

          m_holder = new EtoCollapsibleSectionHolder();
          m_options_section = new Sun.SunOptionsSection { ViewModel = new Sun.SunViewModel() };
          m_options_section.ViewModel.Dialog = this;
          m_on_switch = new ToggleSwitch { ToolTip = Localization.LocalizeString("Toggle the sun on and off", 1425) };
          m_on_switch.Bind(sw => sw.IsOn, m_options_section.ViewModel, m => m.SunOn); // Two way binding. Must be bound before adding to layout. Crashes RhinoWindows.exe otherwise.

          m_position_section = new Sun.SunPositionSection { ViewModel = new Sun.SunViewModel() };
          m_datetime_section = new Sun.SunDateAndTimeSection { ViewModel = new Sun.SunViewModel() };

          // A clear bit keeps a feature on: with uSectionOptions 0 both values are true, with 3
          // both are false, and with 2 only shadow is false.
          bool sunpanel = ((m_section_options & (uint)SO_flags.rdk_sun_so_lean_ui) == 0);
          bool shadow = ((m_section_options & (uint)SO_flags.rdk_sun_so_no_shadow) == 0);
          m_location_section = new Sun.SunLocationSection(sunpanel, shadow) { ViewModel = new Sun.SunViewModel() };

          // Import/export buttons.
          m_help_btn = new ImageButton(Rhino.Resources.ResourceIds.Svg_namedItemHelpSvg, Localization.LocalizeString("Help", 2179));
          m_help_btn.Click += (object sender, EventArgs args) => RhinoHelp.Show(HelpUrl);

          m_export_btn = new ImageButton(Rhino.Resources.ResourceIds.Svg_namedItemSaveHotSvg, Localization.LocalizeString("Save as", 2180));
          // Runs the scripted Sun command with its save option and a file browser; the true
          // argument echoes the command.
          m_export_btn.Click += (object sender, EventArgs args) => { RhinoApp.RunScript("-_Sun _Options _Save _Browse _Enter", true);};

          m_import_btn = new ImageButton(Rhino.Resources.ResourceIds.Svg_namedItemImportFrom3dmFileHotSvg, Localization.LocalizeString("Import", 2181));
          m_import_btn.Click += (object sender, EventArgs args) => { RhinoApp.RunScript("-_Sun _Options _Import _Browse _Enter", true); };
        }

        /// <summary>
        /// Copies each section's data from the native controller into that section's view model,
        /// then raises each section's activation handler so it shows the copied values.
        /// </summary>
        private void InitializeControllerComponents()
        {
          // First initialize the components we can't mess with. 
          InitializeComponents();

          // Copy the JSON data sources from the cpp controller object to the EtoUi's data sources.
          // This half of the dialog is now the master.
          UnsafeNativeMethods.ControllerCopyDataSources(m_pController, m_options_section.ViewModel.CppPointer);
          UnsafeNativeMethods.ControllerCopyDataSources(m_pController, m_position_section.ViewModel.CppPointer);
          UnsafeNativeMethods.ControllerCopyDataSources(m_pController, m_datetime_section.ViewModel.CppPointer);
          UnsafeNativeMethods.ControllerCopyDataSources(m_pController, m_location_section.ViewModel.CppPointer);

          // Activation comes after all four copies, so no section refreshes before its data has
          // arrived.
          m_options_section.OnViewModelActivated(this, new EventArgs());
          m_position_section.OnViewModelActivated(this, new EventArgs());
          m_datetime_section.OnViewModelActivated(this, new EventArgs());
          m_location_section.OnViewModelActivated(this, new EventArgs());          
        }

        private void InitializeBackEndComponents()
        {
          InitializeComponents();
          // The native back end gets all four view model pointers for the document; the wrapper is
          // kept so that OnClosing can dispose it.
          m_back_end = new RdkBackEnd(UnsafeNativeMethods.RdkInitializeSunBackEnd(m_doc_serial_number, m_options_section.ViewModel.CppPointer, m_position_section.ViewModel.CppPointer, m_datetime_section.ViewModel.CppPointer, m_location_section.ViewModel.CppPointer));         
        }

        private void InitializeLayout()
        {                      
          // The null first cell scales to take the spare width, which pushes the buttons to the
          // right edge.
          TableLayout button_tableLayout = new TableLayout() { Spacing = new Eto.Drawing.Size(5, 5) };
          if (Rhino.Runtime.HostUtils.RunningOnWindows)
          {
            button_tableLayout.Rows.Add(new TableRow(new TableCell(null, true), DefaultButton, AbortButton));
          }
          else
          {
            button_tableLayout.Rows.Add(new TableRow(new TableCell(null, true), AbortButton, DefaultButton));
          }

          // Dialog only show sections it should.
          if((m_showing_sections & (uint)SS_flags.rdk_sun_ss_sun_options) != 0)
          {
            m_holder.Add(m_options_section);            
          }
          if ((m_showing_sections & (uint)SS_flags.rdk_sun_ss_sun_position) != 0)
          {
            m_holder.Add(m_position_section);            
          }
          if ((m_showing_sections & (uint)SS_flags.rdk_sun_ss_date_and_time) != 0)
          {
            m_holder.Add(m_datetime_section);
          }
          if ((m_showing_sections & (uint)SS_flags.rdk_sun_ss_location) != 0)
          {
            m_holder.Add(m_location_section);
          }

          // Created only after the chosen sections are in the holder.
          m_aware_ui = new UiDynamicAccess.SunCustomSectionAwareUI(m_holder, m_options_section.ViewModel.CppPointer,
                                                                    RhRdkUiModalities.Modal, m_options_section.ViewModel);
          
          TopRowButtonLayout top_toplayout = new TopRowButtonLayout() { ItemPadding = new Eto.Drawing.Padding(0) };
          top_toplayout.Items.Add(m_import_btn);
          top_toplayout.Items.Add(m_export_btn);
          top_toplayout.Items.Add(m_help_btn);

          // The toolbar cell scales horizontally; the switch sits between two null rows, which
          // centre it vertically beside the toolbar.
          var tmp_layout = new TableLayout
          {
            Rows =
            {
              new TableRow
              (
                new TableCell(top_toplayout, true),
                new TableCell(new TableLayout {Rows ={ null, m_on_switch, null } }, false)
              )
            }
          };

          main_tableLayout = new TableLayout
          {
            Padding = RhinoLayout.Padding(),
            Spacing = new Eto.Drawing.Size(5, 5),
            Rows =
            {
              new TableRow
                {
                  // Only the section row scales in height, so extra dialog height goes to the
                  // sections and not to the toolbar or the button row.
                  ScaleHeight = false,
                  Cells = { tmp_layout }
                },
              new TableRow
                {
                  ScaleHeight = true,
                  Cells = { m_holder, }
                },
              button_tableLayout
            }
          };

          var sun_dlg_not_avail = new Label
          {
            Text = Localization.LocalizeString("Sun dialog is not available when Studio render preset is active.", 1242),
            TextAlignment = TextAlignment.Center
          };

          // The null last row takes the spare height, which keeps the message near the top.
          m_not_available_table = new TableLayout
          {
            Padding = new Eto.Drawing.Padding(0, 30, 0, 30),
            Rows =
            {
              new TableRow
              {
                Cells = { sun_dlg_not_avail }
              },
              null
            }
          };

          // The normal layout is shown at first; NotAvailableLayout can switch it later.
          Content = main_tableLayout;
        }

        void OnLoadComplete(object sender, EventArgs e)
        {
          RegisterControlEvents();
        }

        void OnUnLoad(object sender, EventArgs e)
        {
          UnRegisterControlEvents();
        }

        /// <summary>
        /// Paired with UnRegisterControlEvents, so each load and unload cycle adds and removes the
        /// same two handlers.
        /// </summary>
        private void RegisterControlEvents()
        {
          AbortButton.Click += OnCancelClick;
          DefaultButton.Click += OnOkClick;
        }

        private void UnRegisterControlEvents()
        {
          AbortButton.Click -= OnCancelClick;
          DefaultButton.Click -= OnOkClick;
        }

        /// <summary>
        /// Close(true) sets the dialog result that the caller reads; Cancel closes with false.
        /// </summary>
        void OnOkClick(object sender, EventArgs e)
        {
          Close(true);
        }

        void OnCancelClick(object sender, EventArgs e)
        {
          Close(false);
        }

        /// <summary>
        /// Reads the Guid attribute on the class, so this id changes only if that attribute
        /// changes.
        /// </summary>
        public static Guid PanelId { get { return typeof(SunModalDlg).GUID; } }

        protected override void OnLoad(EventArgs e)
        {
          base.OnLoad(e);         
        }

        protected override void OnShown(EventArgs e)
        {
          base.OnShown(e);
          // Once the dialog is on screen, focus goes to the default button.
          DefaultButton.Focus();
        }

        protected override void OnUnLoad(EventArgs e)
        {
          base.OnUnLoad(e);
        }

        /// <summary>
        /// A dialog built from a controller has no back end and skips the dispose; setting the
        /// field to null stops a repeated close from disposing twice.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
          base.OnClosing(e);

          if (m_back_end != null)
          {
            m_back_end.Dispose();
            m_back_end = null;
          }
        }
    }
}
