using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render;
using Rhino.UI;
using RDK.Utilities;
using RDK_EtoUI;
using System;
using System.Reflection;
using Rhino.Resources;
using Rhino.Runtime;
using Eto.Forms;

namespace RDK.Panels.DecalsPropertiesPage
{
  public class DecalsPropertiesPage : RdkPropertiesPage
  {
    public DecalsPropertiesPage() : base(RdkPageType.Normal)
    {
    }

    public override string EnglishPageTitle => "Decals";

    public override string LocalPageTitle => Localization.LocalizeString("Decals", m_assembly, 1337);

    public override int Index => 281;

    public override string PageIconEmbeddedResourceString => ResourceIds.Svg_propDecalsSvg;

    public override System.Drawing.Icon PageIcon(System.Drawing.Size sizeInPixels) => Rhino.Resources.Assets.Rhino.SystemDrawing.Icons.TryGet(PageIconEmbeddedResourceString, sizeInPixels);

    public override Rhino.UI.PropertyPageType PageType => Rhino.UI.PropertyPageType.Decals;

    internal override bool UseScrollbar => false;

    /// <summary>
    /// The Decals section UI.
    /// </summary>
    public sealed override object PageControl => DecalsSection ?? (DecalsSection = NewPanel());

    /// <summary>
    /// The type of objects that are supported.
    /// <para>Our Decals page supports surfaces, polysurfaces and meshes.</para>
    /// </summary>
    public override ObjectType SupportedTypes => ObjectType.Surface | ObjectType.Brep | ObjectType.Mesh;

    /// <summary>
    /// The Decals section UI.
    /// </summary>
    private RdkPropertiesPanel DecalsSection
    {
      get => m_page;
      set => m_page = value;
    }

    /// <summary>
    /// Query for a new Decals section Panel.
    /// </summary>
    /// <returns>The new panel.</returns>
    protected override RdkPropertiesPanel NewPanel() => new DecalsSection(this);

    /// <summary>
    /// Called when we need to update our display.
    /// </summary>
    private void OnUpdateDisplay()
    {
      // The page data is only pushed once a document, a selection and a panel all exist, since the
      // deferred call may run before any of them are set.
      if (m_doc != null)
        if (m_objects != null)
          if (m_page != null)
            m_page.DisplayData(m_doc, m_objects);
    }

    /// <summary>
    /// Called when we need to update our display.
    /// </summary>
    public override void UpdateDisplay()
    {
      base.UpdateDisplay();
      // Deferred to the UI thread's queue, so the refresh runs after the current event finishes
      // rather than inside it.
      Application.Instance.AsyncInvoke(() => { OnUpdateDisplay(); });
    }

    /// <summary>
    /// Given a set of input objects, this function should decide if it should display its content in this tab.
    /// <para>This function is only called once objects are selected. If no object is selected, the
    /// ShouldDisplay request will not be sent.</para>
    /// </summary>
    /// <param name="e">The event data for getting objects.</param>
    /// <returns>
    /// True if this tab should be displayed;
    /// False otherwise.
    /// </returns>
    public override bool ShouldDisplay(ObjectPropertiesPageEventArgs e)
    {
      // Returns false while the Eto UI is switched off, so this page is never shown in that mode.
      if (!RdkEtoUiEnableCommand.Instance.Use)
        return false;

      // The document is cached here because UpdatePage, OnActivate and RunScript reuse it; a null
      // document hides the page.
      m_doc = e.Document;
      if (m_doc == null)
        return false;

      return UnsafeNativeMethods.RdkDecalsPropertiesPageShouldDisplay(m_doc.RuntimeSerialNumber, AllObjectsMustBeSupported);
    }

    /// <summary>
    /// Update this page after the set of objects to display has already been set.
    /// </summary>
    /// <param name="e">The event data for object selection events.</param>
    public override void UpdatePage(ObjectPropertiesPageEventArgs e)
    {
      if (!RdkEtoUiEnableCommand.Instance.Use)
        return;
      if (DecalsSection == null)
        return;

      m_doc = e.Document;
      // All selected objects are kept, not just the supported types; the panel receives the whole
      // selection.
      m_objects = e.GetObjects(ObjectType.AnyObject);

      if (m_doc != null)
        m_page.DisplayData(m_doc, m_objects);
    }

    /// <summary>
    /// Called to inform this page that it is being activated (passed in the active bool) or deactivated.
    /// </summary>
    /// <param name="active">True if this panel is becoming active.</param>
    /// <returns>True on success.</returns>
    public override bool OnActivate(bool active)
    {
      if (!RdkEtoUiEnableCommand.Instance.Use)
        return false;
      if (DecalsSection == null)
        return false;

      m_active = active;

      // Only an activating page reloads its data; on deactivation the panel is told through
      // PageOpening without a refresh.
      if (m_active)
        m_page.DisplayData(m_doc, m_objects);

      m_page.PageOpening(m_active);

      return true;
    }

    #region Script

    public override Result RunScript(ObjectPropertiesPageEventArgs e)
    {
      // Keeps prompting until Add is picked; Enter with no input and Cancel both end the script
      // with Cancel.
      while (true)
      {
        using (var go = new GetOption())
        {
          go.AcceptNothing(true);
          go.SetCommandPrompt(Localization.LocalizeString("Decal", 1054));
          var add = go.AddOption(Localization.LocalizeCommandOptionName("Add", 752));
          var res = go.Get();
          if (res == GetResult.Cancel)
            return Result.Cancel;
          if (res == GetResult.Nothing)
            return Result.Cancel;
          if (res == GetResult.Option)
          {
            if (go.OptionIndex() == add)
            {
              // m_doc is only set by ShouldDisplay, UpdatePage or OnActivate; with no document the
              // script fails instead of creating a decal.
              if (m_doc == null)
                return Result.Failure;
              // Reading PageControl creates the panel on first use, so adding a decal also works
              // when the page was never shown.
              var section = PageControl as DecalsSection;
              // The back end is built without any UI so the view model is usable from a scripted
              // run.
              section.CreateBackEndWithoutUI(m_doc);
              var vm = section.ViewModel;

              // The selection is read again from this event so the decal goes onto the objects
              // current when the script runs.
              m_objects = e.GetObjects(ObjectType.AnyObject);

              vm.AddDecal(m_objects);
              break;
            }
          }
        }
      }
      return Result.Success;
    }
  #endregion

    private readonly System.Reflection.Assembly m_assembly = typeof(DecalsPropertiesPage).Assembly;
    private RdkPropertiesPanel m_page;
    private RhinoDoc m_doc;
    private bool m_active;
    private RhinoObject[] m_objects;
    private uint[] m_selected_serial_numbers = new uint[0];

    override protected void Dispose(bool bDisposing)
    {
      if (m_page != null)
        m_page.CleanUp();
    }
  }
}
