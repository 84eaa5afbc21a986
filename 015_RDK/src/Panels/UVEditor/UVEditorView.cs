/*
 * Lays out the UV editor as a splitter, with a native viewport control on one side and collapsible
 * sections for UV islands, constraints, viewport options and texture on the other. All four
 * sections share one MappingMeshEditorUtility and document. Construction only builds the controls;
 * layout and the first data refresh wait for ViewModelActivated. Control events are hooked on load
 * and unhooked on unload, while view model events go through HookViewModel. A static list of live
 * views lets the selection-count callback find the view whose document matches and pass the count
 * to its constraints section.
 */
using System;

using Rhino;
using Rhino.Commands;
using Rhino.Runtime;
using Rhino.UI;

using Eto.Forms;


namespace RDK.Panels.UVEditor
{
  class UVEditorView : Panel
  {
    private UVEditorViewModel m_view_model;
    /// <summary>
    /// Each flag makes its register and unregister pair idempotent, so repeated load or hook calls
    /// do not attach handlers twice.
    /// </summary>
    private bool m_hook;  // controls event hooking
    private bool m_control_hook;  // controls event hooking for controls

    public RhinoDoc Document { get { return m_doc; } }
    private RhinoDoc m_doc;
    private MappingMeshEditorUtility m_mesh_editor_utility;
    private Rhino.UI.Controls.ViewControl m_view_ctrl;
    private Splitter m_splitter;
    private Rhino.UI.Controls.EtoCollapsibleSectionHolder m_holder;
    private ConstraintsSection m_contraints_section;
    private ViewportOptionsSection m_viewport_options_section;
    private TextureSection m_texture_section;
    private UVIslandSection m_uvislands_section;

    /// <summary>
    /// Every constructed view adds itself here and is removed only by UnRegisterCallback, which the
    /// owning form calls when closing.
    /// </summary>
    private static System.Collections.Generic.List<UVEditorView> g_uv_editor_view_list = new System.Collections.Generic.List<UVEditorView>();

    public UVEditorViewModel ViewModel
    {
      get { return m_view_model; }
      set 
      {
        m_view_model = value;
      }
    }

    public UVEditorView(uint doc_serial)
    {
      m_doc = RhinoDoc.FromRuntimeSerialNumber(doc_serial);
      m_mesh_editor_utility = new MappingMeshEditorUtility(doc_serial);

      InitializeComponents();

      LoadComplete += this.OnLoadComplete;
      UnLoad += this.OnUnLoad;
      g_uv_editor_view_list.Add(this);

    }

    public void UnRegisterCallback()
    {
      g_uv_editor_view_list.Remove(this);
    }

    private void InitializeComponents()
    {
      // Layout this control

      m_holder = new Rhino.UI.Controls.EtoCollapsibleSectionHolder();

      m_contraints_section = new ConstraintsSection(m_mesh_editor_utility, m_doc);
      m_viewport_options_section = new ViewportOptionsSection(m_mesh_editor_utility, m_doc);
      m_texture_section = new TextureSection(m_mesh_editor_utility, m_doc);
      m_uvislands_section = new UVIslandSection(m_mesh_editor_utility, m_doc); 
      // Sections appear in the holder in the order they are added.
      m_holder.Add(m_uvislands_section);
      m_holder.Add(m_contraints_section);
      m_holder.Add(m_viewport_options_section);
      m_holder.Add(m_texture_section);

      // Create controls for this tab

      Guid uuid_for_view = m_mesh_editor_utility.UVEditorViewportUuid();
      m_view_ctrl = new Rhino.UI.Controls.ViewControl(m_doc, Rhino.UI.Localization.LocalizeString("UV Editor", 426), "CRhUVEditorView", uuid_for_view);
    }

    private void InitializeLayout()
    {
      this.UseRhinoStyle();
      var layout = new TableLayout()
      {
        Padding = 10,
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
        {
          new TableRow(m_holder){ScaleHeight=true}
        }
      };

      var panel = new Panel() { Content = layout };
      // Panel2, holding the sections, is the fixed panel, so resizing changes the viewport side;
      // each side keeps at least 210 pixels.
      m_splitter = new Splitter
      {
        Orientation = Orientation.Horizontal,
        Panel1 = m_view_ctrl,
        Panel2 = panel,
        Panel1MinimumSize = 210,
        Panel2MinimumSize = 210,
        FixedPanel = SplitterFixedPanel.Panel2
      };

      // Each completed position change is written to the persistent settings.
      m_splitter.PositionChangeCompleted += OnSplitterPositionChanged;

      this.Content = m_splitter;
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
    }

    #region Event Handlers

    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    private void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_contraints_section.RegisterControlEvents();
        m_viewport_options_section.RegisterControlEvents();
        m_texture_section.RegisterControlEvents();
        m_uvislands_section.RegisterControlEvents();

        m_control_hook = true;
      }
    }

    /// <summary>
    /// Call from OnUnLoad
    /// </summary>
    private void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_contraints_section.UnRegisterControlEvents();
        m_viewport_options_section.UnRegisterControlEvents();
        m_texture_section.UnRegisterControlEvents();
        m_uvislands_section.UnRegisterControlEvents();

        m_control_hook = false;
      }
    }

    public void HookViewModel()
    {
      if (!m_hook)
      {
        m_view_model.DataChanged += new EventHandler<Rhino.UI.Controls.DataSource.EventInfoArgs>(OnDataChanged);
        m_texture_section.HookViewModel();
        m_hook = true;
      }
    }

    public void UnHookViewModel()
    {
      if (m_hook)
      {
        m_texture_section.UnHookViewModel();
        // Removing a freshly built delegate works because delegates with the same target and
        // method compare equal.
        m_view_model.DataChanged -= new EventHandler<Rhino.UI.Controls.DataSource.EventInfoArgs>(OnDataChanged);
        m_hook = false;
      }
    }

    /// <summary>
    /// The handler is detached while the position is set here, so restoring the position does not
    /// save it straight back. A missing setting or a stored 0 both fall back to a relative position
    /// of 0.8, giving the viewport 80 percent. For example, with nothing saved yet,
    /// LoadIntegerSetting returns false with 0, so 0.8 is used.
    /// </summary>
    private void UpdateSplitterPosition()
    {
      m_splitter.PositionChangeCompleted -= OnSplitterPositionChanged;

      if (LoadSplitterPosition("splitterPos", out int pos))
      {
        if (pos == 0)
        {
          m_splitter.RelativePosition = 0.8;
        }
        else
        {
          m_splitter.Position = pos;
        }
      }
      else
      {
        m_splitter.RelativePosition = 0.8;
      }
      m_splitter.PositionChangeCompleted += OnSplitterPositionChanged;
    }

    void OnSplitterPositionChanged(object sender, EventArgs e)
    {
      SaveSplitterPosition("splitterPos", m_splitter.Position);
    }

    public static bool SaveSplitterPosition(string key, int pos)
    {
      return SaveIntegerSetting(key, pos);
    }

    public static bool LoadSplitterPosition(string key, out int pos)
    {
      return LoadIntegerSetting(key, 0, out pos);
    }

    /// <summary>
    /// Writes under a "UVEditor" child of this plug-in's persistent settings and hides both levels
    /// from the settings UI. It returns false only when the plug-in or its settings cannot be
    /// found.
    /// </summary>
    public static bool SaveIntegerSetting(string key, int value)
    {
      var plug = Rhino.PlugIns.PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);
      if (null == plug)
        return false;

      var settings = PersistentSettings.FromPlugInId(plug.Id);
      if (null == settings)
        return false;

      settings.HiddenFromUserInterface = true;
      var child = settings.AddChild("UVEditor");
      child.HiddenFromUserInterface = true;
      child.SetInteger(key, value);
      return true;
    }

    /// <summary>
    /// value starts at the default, so it is defined on every false return. A missing plug-in,
    /// settings object or "UVEditor" child each yield false with the default.
    /// </summary>
    public static bool LoadIntegerSetting(string key, int defaultValue, out int value)
    {
      value = defaultValue;
      var plug = Rhino.PlugIns.PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);
      if (null == plug)
        return false;

      var settings = PersistentSettings.FromPlugInId(plug.Id);
      if (null == settings)
        return false;

      PersistentSettings child;
      if(!settings.TryGetChild("UVEditor", out child))
        return false;

      value = child.GetInteger(key, defaultValue);
      return true;
    }
   
    public void ViewModelActivated(IntPtr p)
    {
      m_texture_section.InitializeNewContentControl(p);
      m_texture_section.InitializeLayout();
      InitializeLayout(); // called last because we need to use RhinoStyle for all controls.
      DisplayData();
    }

    /// <summary>
    /// Restores the splitter and refreshes every section. It runs on activation, on a content
    /// selection change and on settings changes.
    /// </summary>
    private void DisplayData()
    {
      UpdateSplitterPosition();
      m_contraints_section.DisplayData();
      m_viewport_options_section.DisplayData();
      m_texture_section.DisplayData();
      m_uvislands_section.DisplayData();
    }

    void OnDataChanged(object sender, Rhino.UI.Controls.DataSource.EventInfoArgs args)
    {
      // Only content-selection changes refresh the display; other data types are ignored.
      if (args.DataType == Rhino.UI.Controls.DataSource.ProviderIds.ContentSelection)
      {
        DisplayData();
      }
    }
    #endregion

    /// <summary>
    /// Disposes the texture section and the view control before the base panel, clearing the view
    /// control reference after disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (bDisposed)
        return;

      if (null != m_texture_section)
        m_texture_section.Dispose();

      if (null != m_view_ctrl)
      {
        m_view_ctrl.Dispose();
        m_view_ctrl = null;
      }
      base.Dispose(disposing);
    }

    bool bDisposed = false;
    public void OnSettingsChanged(int hint)
    {
      DisplayData();
    }

    internal static void UVEditorSelectedCountCallback(object sender, NamedParametersEventArgs args)
    {
      // The first view whose document has the matching runtime serial gets the count, and the
      // search then stops. A zero serial, missing keys or no matching view leave every view
      // untouched.
      if (args.TryGetUnsignedInt("document", out uint docSerialNumber))
      {
        if (docSerialNumber > 0)
        {
          // We can have multiple docs open. 
          // The callback "is for" a particular RhinoDoc so we need to find which one. 
          // There's no document object serial number, so we use the runtime serial number.
          if (args.TryGetInt("selectedcount", out int selectedcount))
          {
            foreach(UVEditorView editor_view in g_uv_editor_view_list)
            {
              if(null != editor_view.Document && editor_view.Document.RuntimeSerialNumber == docSerialNumber)
              {
                editor_view.UVEditorSelectedCountCallback(selectedcount);
                return;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Only the constraints section receives the selection count.
    /// </summary>
    private void UVEditorSelectedCountCallback(int count)
    {
      m_contraints_section.UVEditorSelectedCountCallback(count);
    }
  }
}
