/*
 * Base class for the rendering settings sections. It sets padding and a platform font, and exposes
 * the generic view model as an RdkRenderingViewModel. When a view model is activated, it becomes
 * the DataContext through an overridable handler. Hidden decides visibility from the sections that
 * the default render plug-in reports as visible. ViewPortUpdate lets a subclass bracket a slider
 * drag with an RdkViewportUpdate object.
 */
#pragma warning disable 1591
using System;
using System.ComponentModel;
using System.Linq;
using Eto.Forms;
using Eto.Drawing;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.Utilities;

namespace RDK.Rendering
{
  using Utilities = Rhino.Render.Utilities;
  abstract class RenderSection : EtoCollapsibleSection
  {
    protected Font m_font;
    /// <summary>
    /// Set by subclasses from their view model's own hidden flag.
    /// </summary>
    protected bool m_hidden = false;

    private RdkViewportUpdate m_viewport_update;

    public RenderSection()
    {
      // Setting section spacing.
      Padding = new Padding(0, 0, 2, 0);
      // Subclasses override OnViewModelActivated, and this subscription is what invokes them.
      ViewModelActivated += OnViewModelActivated;

      //Setting font
      if(HostUtils.RunningOnWindows)
      {
        m_font = Rhino.Resources.EtoFonts.NormalFont;
      }
      else //Mac
      {
        m_font = Rhino.Resources.EtoFonts.SmallFont;
      }
    }

    public virtual void DisplayData(Rhino.RhinoDoc doc)
    {

    }

    public virtual void EnableDisableControls()
    {

    }

    /// <summary>
    /// If the default render plug-in is loaded, a section is shown when its type GUID or the extra
    /// key listed for its class appears in GetRenderSettingsSections, and hidden otherwise. If that
    /// plug-in is not loaded, every section is shown.
    /// </summary>
    public override bool Hidden
    {
      get
      {
        var basic_render_guid = Rhino.Render.Utilities.DefaultRenderPlugInId;
        var basic_render = Rhino.PlugIns.PlugIn.GetLoadedPlugIn(basic_render_guid) as Rhino.PlugIns.RenderPlugIn;
        if(basic_render != null)
        {
          var visible_sections = basic_render.GetRenderSettingsSections();
          var key = Guid.Empty;
          if(this is RdkRenderingCurrentRendererSection)
            key = new Guid("dbb37753-0cb3-4ebd-8afc-077ea9edd855");
          else if(this is RdkRenderingViewSection)
            key = new Guid("4995de4b-78b0-44fc-b7c4-46b1c0c8bd61");
          else if(this is RdkRenderingResolutionSection)
            key = new Guid("7d28112a-feee-4cfe-b820-674129dfc047");
          else if(this is RdkRenderingBackgroundSection)
            key = new Guid("1c2f4520-58f7-4d74-a6b9-7985cecbfa0e");
          else if(this is RdkRenderingLightingSection)
            key = new Guid("00cfff90-1e37-c20c-33c7-ffc0f201c0eb");
          else if(this is RdkRenderingWireFrameSection)
            key = new Guid("e4c4d19c-bd89-42dd-890d-4c44981fe518");
          else if(this is RdkRenderingDitheringColorAdjustmentSection)
            key = new Guid("26126531-70c2-42bc-b50c-3368260dc0b4");

          // For a class carrying a Guid attribute this is the attribute's value, e.g.
          // 5B1FAC38-CE66-4319-A05F-88185FC757EE for the current renderer section.
          var section_guid = this.GetType().GUID;

          return visible_sections.Contains(section_guid) || visible_sections.Contains(key) ? false : true;
        }
        return false;
      }
    }

    /// <summary>
    /// Takes the PropertyChanged names raised by a slider. A drag start creates the update object,
    /// each change resets its timer, and the end disposes it.
    /// </summary>
    protected void ViewPortUpdate(PropertyChangedEventArgs e)
    {
      if(e.PropertyName.Equals("OnBeginChange"))
      {
        m_viewport_update = new RdkViewportUpdate();
      }

      if(e.PropertyName.Equals("OnChanging"))
      {
        UnsafeNativeMethods.RdkViewportUpdate_ResetTimer(350);
      }

      if(e.PropertyName.Equals("OnEndChanged"))
      {
        if(m_viewport_update != null)
        {
          m_viewport_update.Dispose();
          // Clearing the field means a second end notice finds null and disposes nothing twice.
          m_viewport_update = null;
        }
      }
    }

    internal RdkRenderSettingsBackEnd BackEnd
    {
      get;
      set;
    }

    internal RdkRenderingViewModel ViewModel
    {
      get
      {
        // The as cast yields null when the base view model is of another type.
        return base.ViewModel as RdkRenderingViewModel;
      }
      set
      {
        base.ViewModel = value;
      }
    }

    public virtual void OnViewModelActivated(object sender, EventArgs e)
    {
      DataContext = ViewModel;
    }
  }
}
#pragma warning restore 1591
