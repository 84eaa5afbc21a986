/*
 * Shows the same four sun sections (options, position, date and time, location) in a panel, each
 * with its own view model, above a toolbar and an on/off switch. A hyperlink message replaces them
 * when NotAvailableLayout(false) is called. Only the serial-number constructor creates a native
 * back end from the four view model pointers. PanelShow hooks the view models and displays their
 * data, and HideEditor unhooks them. While loaded, the panel listens for renderer changes and
 * passes the default render plug-in to the section-aware UI, and DisposeEditor releases the back
 * end and the holder, after which PanelShow rebuilds the controls.
 */
#pragma warning disable 1591 // Get rid of "Missing XML comment for publicly visible type or member" warning

using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.PlugIns;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Render.Controls.Definitions;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.Panels
{
    using Utilities = Rhino.Render.Utilities;
    [System.Runtime.InteropServices.Guid("1012681e-d276-49d3-9cd9-7de92dc2404a")] 
    public class SunPanel : Rhino.UI.Controls.RdkPanel, Rhino.UI.IHelp
    {      
        private UiDynamicAccess.SunCustomSectionAwareUI m_aware_ui;
        private EtoCollapsibleSectionHolder m_holder;
        private Sun.SunOptionsSection m_options_section;
        private Sun.SunPositionSection m_position_section;
        private Sun.SunDateAndTimeSection m_datetime_section;
        private Sun.SunLocationSection m_location_section;
        private RdkBackEnd m_back_end;
        private TableLayout m_not_available_table;
        /// <summary>
        /// The normal panel content built in InitializeLayout; NotAvailableLayout swaps it with
        /// m_not_available_table.
        /// </summary>
        private Control m_available_content;
        private TipCtrl m_switch_to_custom_hyperlink;
        private ImageButton m_import_btn;
        private ImageButton m_export_btn;
        private ImageButton m_help_btn;
        private ToggleSwitch m_on_switch;
        /// <summary>
        /// True while RenderChanged is subscribed to RhinoApp.RendererChanged; it stops repeated
        /// load events from subscribing twice.
        /// </summary>
        private bool m_control_hook;

        public string HelpUrl => "commands/sun.htm";

        /// <summary>
        /// Builds the controls and the layout but creates no back end.
        /// </summary>
        public SunPanel()
        {
          InitializeComponents();
          InitializeLayout();

          LoadComplete += OnLoadComplete;
          UnLoad += OnUnLoad;
        }

        /// <summary>
        /// A serial number of zero leaves m_doc_serial_number at the value the base constructor
        /// gave it.
        /// </summary>
        public SunPanel(uint serialnumber) 
          : base(serialnumber)
        {
          if (serialnumber != 0)
            m_doc_serial_number = serialnumber;

          InitializeComponents();
          InitializeLayout();

          // Needs the view models from InitializeComponents; the wrapper is kept so that
          // DisposeEditor can release the back end.
          m_back_end = new RdkBackEnd(UnsafeNativeMethods.RdkInitializeSunBackEnd(m_doc_serial_number, m_options_section.ViewModel.CppPointer, m_position_section.ViewModel.CppPointer, m_datetime_section.ViewModel.CppPointer, m_location_section.ViewModel.CppPointer));

          LoadComplete += OnLoadComplete;
          UnLoad += OnUnLoad;
        }

        public void NotAvailableLayout(bool available)
        {
          if (available)
            Content = m_available_content;
          else
            Content = m_not_available_table;
        }

        /// <summary>
        /// Unlike in the dialog, nothing here is chosen by flags: the location section always gets
        /// true for both of its arguments.
        /// </summary>
        private void InitializeComponents()
        {
          // Import/export buttons.
          m_help_btn = new ImageButton(Rhino.Resources.ResourceIds.Svg_namedItemHelpSvg, Localization.LocalizeString("Help", 2182));
          m_help_btn.Click += (object sender, EventArgs args) => RhinoHelp.Show(HelpUrl);

          m_export_btn = new ImageButton(Rhino.Resources.ResourceIds.Svg_namedItemSaveHotSvg, Localization.LocalizeString("Save as", 2183));
          m_export_btn.Click += (object sender, EventArgs args) => { RhinoApp.RunScript("-_Sun _Options _Save _Browse _Enter", true); };

          m_import_btn = new ImageButton(Rhino.Resources.ResourceIds.Svg_namedItemImportFrom3dmFileHotSvg, Localization.LocalizeString("Import", 2184));
          m_import_btn.Click += (object sender, EventArgs args) => { RhinoApp.RunScript("-_Sun _Options _Import _Browse _Enter", true); };

          // Sections.
          m_holder = new EtoCollapsibleSectionHolder();
          m_options_section = new Sun.SunOptionsSection();
          m_options_section.ViewModel = new Sun.SunViewModel();
          // The options view model keeps a reference back to this panel.
          m_options_section.ViewModel.Panel = this;
          m_on_switch = new ToggleSwitch { ToolTip = Localization.LocalizeString("Toggle the sun on and off", 1426) };
          m_on_switch.Bind(sw => sw.IsOn, m_options_section.ViewModel, m => m.SunOn); // Two way binding.
          

          m_position_section = new Sun.SunPositionSection();
          m_position_section.ViewModel = new Sun.SunViewModel();
          m_datetime_section = new Sun.SunDateAndTimeSection();
          m_datetime_section.ViewModel = new Sun.SunViewModel();

          m_location_section = new Sun.SunLocationSection(true, true);
          m_location_section.ViewModel = new Sun.SunViewModel();

          // Disclaimer.
          m_switch_to_custom_hyperlink = new TipCtrl
          {
            LabelText = Localization.LocalizeString("Sun dialog is not available when Studio render preset is active.", 1243),
            HyperlinkText = Localization.LocalizeString("Click here to switch to custom render preset", 1355)
          };

          // Color that doesn't fade.
          m_switch_to_custom_hyperlink.LoadComplete += OnTipLoadComplete;
        }

        /// <summary>
        /// Runs once the tip control has loaded, when its colours can be set; after that the hover
        /// colour is used at all times.
        /// </summary>
        private void OnTipLoadComplete(object sender, EventArgs e)
        {
          m_switch_to_custom_hyperlink.SetCustomColors();
          m_switch_to_custom_hyperlink.AlwaysUseHoverColor = true;
        }

        /// <summary>
        /// Adds all four sections with no condition, then builds both contents; PanelShow calls it
        /// again when there is no back end.
        /// </summary>
        private void InitializeLayout()
        {
          m_holder.Add(m_options_section);
          m_holder.Add(m_position_section);
          m_holder.Add(m_datetime_section);
          m_holder.Add(m_location_section);

          // The moment we add sections to holder we need to set this!!!
          m_aware_ui = new UiDynamicAccess.SunCustomSectionAwareUI(m_holder, m_options_section.ViewModel.CppPointer, RhRdkUiModalities.Panel, m_options_section.ViewModel);
          
          // The null row takes the remaining height, which keeps the tip at the top.
          m_not_available_table = new TableLayout
          {                                      
            Spacing = new Size(20, 20),
            Rows =
            {       
              new TableRow(m_switch_to_custom_hyperlink),
              null
            }
          };

          TopRowButtonLayout top_toplayout = new TopRowButtonLayout() { ItemPadding = new Eto.Drawing.Padding(0) };
          top_toplayout.Items.Add(m_import_btn);
          top_toplayout.Items.Add(m_export_btn);
          top_toplayout.Items.Add(m_help_btn);

          m_available_content = new RhinoPanelTableLayout
          {                      
            Rows =
            {
              new TableLayout
              {
                Rows =
                {
                  new TableRow
                    {
                      Cells =
                      {
                        new StackLayout
                        {
                          // The toolbar item stretches across the row, while the switch keeps its
                          // own width with padding on the top and right.
                          Orientation = Orientation.Horizontal,
                          VerticalContentAlignment = VerticalAlignment.Stretch,
                          Items =
                          {
                            new StackLayoutItem(top_toplayout, true),
                            new StackLayoutItem
                            (
                              new TableLayout 
                              {
                                Padding = new Eto.Drawing.Padding(0, 5, 5, 0),
                                Rows =
                                {                              
                                  null,
                                  new TableRow(new TableCell(m_on_switch, false)),                              
                                  null
                                }
                              }
                            )
                          }                      
                        }
                      }
                    },
                    new TableRow
                    {   
                      Cells =
                      {
                        new TableLayout 
                        {
                          Rows =
                          {
                            new TableRow(m_holder)
                          }
                        }
                      }
                    }
                }
              }
            }
          };

          // The panel starts with its normal content; NotAvailableLayout can switch it later.
          Content = m_available_content;
        }

        private void OnLoadComplete(object sender, EventArgs e)
        {
          RegisterControlEvents();                            
        }

        void OnUnLoad(object sender, EventArgs e)
        {
          UnRegisterControlEvents();
        }

        /// <summary>
        /// Runs on each LoadComplete; the flag stops a second subscription until
        /// UnRegisterControlEvents clears it.
        /// </summary>
        private void RegisterControlEvents()
        {
          if (!m_control_hook)
          {
            RhinoApp.RendererChanged += RenderChanged;
            m_control_hook = true;
          }
        }

        private void UnRegisterControlEvents()
        {
          if (m_control_hook)
          {
            RhinoApp.RendererChanged -= RenderChanged;
            m_control_hook = false;
          }
        }

        /// <summary>
        /// Wraps the options view model in an undo record with the given description.
        /// </summary>
        internal InternalRdkViewModel.NewUndoRecord NewUndoHelper(string description)
        {
          var vm = m_options_section.ViewModel;
          return new InternalRdkViewModel.NewUndoRecord(description, vm);
        }

        /// <summary>
        /// Looks up the default render plug-in by id; the as cast gives null if no render plug-in
        /// is loaded under that id, and then nothing happens, as also when m_aware_ui is null.
        /// </summary>
        private void RenderChanged(object sender, EventArgs e)
        {
          Guid rdk_id = Utilities.DefaultRenderPlugInId;
          RenderPlugIn plug_in = PlugIn.GetLoadedPlugIn(rdk_id) as RenderPlugIn;
          if (plug_in != null && m_aware_ui != null)
          {
            m_aware_ui.OnPlugInLoaded(plug_in);
          }
        }

        /// <summary>
        /// Returns the Guid given by the attribute on the class.
        /// </summary>
        public static Guid PanelId { get { return typeof(SunPanel).GUID; } }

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

        /// <summary>
        /// Setting m_back_end to null makes the next PanelShow rebuild the controls and the layout.
        /// </summary>
        public override void DisposeEditor()
        {
          if (m_back_end != null)
          {
            m_back_end.Dispose();
            m_back_end = null;
          }

          m_holder?.Dispose();
        }

        /// <summary>
        /// Unhooks each view model that exists; PanelShow hooks them again.
        /// </summary>
        public override void HideEditor(uint documentSerialNumber)
        {
          if (m_options_section.ViewModel != null)
            m_options_section.ViewModel.UnHookViewModel();
          if (m_position_section.ViewModel != null)
            m_position_section.ViewModel.UnHookViewModel();
          if (m_datetime_section.ViewModel != null)
            m_datetime_section.ViewModel.UnHookViewModel();
          if (m_location_section.ViewModel != null)
            m_location_section.ViewModel.UnHookViewModel();
        }

        /// <summary>
        /// A null back end means the parameterless constructor or DisposeEditor ran earlier; the
        /// controls are then rebuilt before they are hooked.
        /// </summary>
        public override void PanelShow(uint documentSerialNumber)
        {
          if (m_back_end == null)
          {
            InitializeComponents();
            InitializeLayout();
          }

          // Each view model is hooked before its data is displayed, so the section shows the
          // values it is now linked to.
          if (m_options_section.ViewModel != null)
          {
            m_options_section.ViewModel.HookViewModel();
            m_options_section.ViewModel.DisplayData();
          }

          if (m_position_section.ViewModel != null)
          {
            m_position_section.ViewModel.HookViewModel();
            m_position_section.ViewModel.DisplayData();
          }

          if (m_datetime_section.ViewModel != null)
          {
            m_datetime_section.ViewModel.HookViewModel();
            m_datetime_section.ViewModel.DisplayData();
          }

          if (m_location_section.ViewModel != null)
          {          
            m_location_section.ViewModel.HookViewModel();
            // The location section displays its data through the section itself, not through its
            // view model.
            m_location_section.DisplayData();
          }
        }                
    }
}
