/*
 * Supplies the Material tab of the object properties panel for meshes, surfaces and breps, offered
 * only when the Eto UI switch is on and the current renderer supports materials. ShouldDisplay and
 * UpdatePage cache the document and objects. OnActivate and the debounced timer refresh later pass
 * these to the lazily built ObjectMaterialSection panel. RunScript skips the panel and hands the
 * objects to native code for command-line editing.
 */
namespace RDK.Panels.ObjectMaterialPropertiesPage
{
  using Rhino.Commands;
  using Rhino.Display;
  using Rhino.DocObjects;
  using Rhino.Render;
  using Rhino.Runtime;
  using Rhino.UI;
  using System;
  using System.Reflection;
  using Rhino.UI.Controls;
  using RDK.UiDynamicAccess;
  using RDK_EtoUI;

  public class ObjectMaterialPropertiesPage : RdkPropertiesPage
  {
    /// <summary>
    /// Created on first read of PageControl and reused afterwards; every refresh path checks it for
    /// null because a refresh can be requested before the control exists.
    /// </summary>
    RdkPropertiesPanel m_page;

    /// <summary>
    /// Cached by ShouldDisplay and UpdatePage so that OnActivate and the timer refresh can
    /// redisplay without fresh event args.
    /// </summary>
    Rhino.RhinoDoc m_doc;
    bool m_active;

    RhinoObject[] m_objects;
    uint[] m_selected_serial_numbers = new uint[0];

    readonly System.Reflection.Assembly m_assembly = typeof(ObjectMaterialPropertiesPage).Assembly;

    public ObjectMaterialPropertiesPage() : base(RdkPropertiesPage.RdkPageType.Normal)
    {
      m_timer.Elapsed += OnTimer;
    }

    public override string EnglishPageTitle => "Material";

    public override string LocalPageTitle => Localization.LocalizeString("Material", m_assembly, 1348);

    public override int Index => 15;

    public override string PageIconEmbeddedResourceString => Rhino.Resources.Assets
      .Rhino.RuntimeResourceId(Rhino.Resources.ResourceIds.RenderToolsMaterialsPanelSvg);

    public override System.Drawing.Icon PageIcon(System.Drawing.Size sizeInPixels)
    {
      return Rhino.Resources.Assets.Rhino.SystemDrawing.Icons.TryGet(PageIconEmbeddedResourceString, sizeInPixels);
    }

    public override PropertyPageType PageType => PropertyPageType.Material;

    public sealed override object PageControl => ObjectMaterialSection ?? (ObjectMaterialSection = NewPanel());

    public override bool SupportsSubObjects => true;

    public override ObjectType SupportedTypes => ObjectType.Mesh | ObjectType.Surface | ObjectType.Brep;

    RdkPropertiesPanel ObjectMaterialSection
    {
      get => m_page;
      set => m_page = value;
    }

    protected override RdkPropertiesPanel NewPanel()
    {
      return new ObjectMaterialSection(this);
    }

    private void OnUpdateDisplay()
    {
      if (null != m_doc && null != m_objects && null != m_page)
      {
        m_page.DisplayData(m_doc, m_objects);
      }
    }

    /// <summary>
    /// Stopping and restarting the timer debounces refreshes: three quick UpdateDisplay calls
    /// produce a single OnTimer, and so one DisplayData call, after the last restart.
    /// </summary>
    public override void UpdateDisplay()
    {
      base.UpdateDisplay();
      m_timer.Stop();
      m_timer.Start();
    }

    /// <summary>
    /// The timer is stopped first so it fires once per burst, then AsyncInvoke queues the redraw on
    /// the Eto UI thread, where DisplayData works on controls.
    /// </summary>
    private void OnTimer(object sender, EventArgs e)
    {
      m_timer.Stop();
      Eto.Forms.Application.Instance.AsyncInvoke(() => { OnUpdateDisplay(); });
    }

    /// <summary>
    /// Checks run in this order: UI switch, renderer support for materials, a document, then the
    /// native test over selected objects; passing the first two caches the document even if the
    /// later tests fail.
    /// </summary>
    public override bool ShouldDisplay(ObjectPropertiesPageEventArgs e)
    {
      if (!RdkEtoUiEnableCommand.Instance.Use)
      {
        return false;
      }

      var support_custom_ui = UnsafeNativeMethods.RdkCurrentRendererSupportsFeature(
        UnsafeNativeMethods.CRhinoRenderPlugInFeatures.Materials);
      if (!support_custom_ui)
      {
        return false;
      }

      m_doc = e.Document;
      if (null == m_doc)
      {
        return false;
      }

      var should_display = UnsafeNativeMethods.RdkAnySelectedObjectsForMaterialPropertiesPage(m_doc.RuntimeSerialNumber);
      return should_display;
    }

    public override void UpdatePage(ObjectPropertiesPageEventArgs e)
    {
      if (!RdkEtoUiEnableCommand.Instance.Use)
      {
        return;
      }

      // Both values are cached before the null check, so a call with a null document still
      // replaces the earlier objects.
      m_doc = e.Document;
      m_objects = e.GetObjects(ObjectType.AnyObject);
      if (null == m_doc)
      {
        return;
      }

      m_page?.DisplayData(m_doc, m_objects);

      // Only an ObjectMaterialSection panel is asked for GetContentUI; any other panel type skips
      // that step.
      var section = m_page as ObjectMaterialSection;
      if (null != section)
      {
        section.GetContentUI();
      }
    }

    /// <summary>
    /// Called when Activated or Deactivated 
    /// </summary>
    public override bool OnActivate(bool active)
    {
      if (!RdkEtoUiEnableCommand.Instance.Use)
      {
        return false;
      }

      // Activation redisplays with whatever UpdatePage cached last, then tells the panel whether
      // it is opening or closing.
      m_active = active;
      if (m_active)
      {
        m_page?.DisplayData(m_doc, m_objects);
      }
      m_page?.PageOpening(m_active);

      return true;
    }

    /// <returns>a value indicating whether the object is a render object.</returns>
    public static bool IsRenderObject(RhinoObject obj)
    {
      var ptr = obj._InternalGetConstPointer();
      var should_display = UnsafeNativeMethods.RdkIsRenderObject(ptr);
      return should_display;
    }

    /// <summary>
    /// Returns Failure without calling native code when there are no objects or when none passes
    /// CheckIfObjectsAreOfInterest.
    /// </summary>
    public override Result RunScript(ObjectPropertiesPageEventArgs e)
    {
      m_objects = e.GetObjects(ObjectType.AnyObject);
      if (m_objects == null)
      {
        return Result.Failure;
      }

      // check to see if any of the objects are of interest
      if (!CheckIfObjectsAreOfInterest(m_objects))
      {
        return Result.Failure;
      }

      // The using block frees the native object array once the native call returns; its integer
      // result is cast directly to Result.
      using (var rhino_objects = new InternalRhinoObjectArray(m_objects))
      {
        var rhino_objects_ptr = rhino_objects.NonConstPointer();
        var result = UnsafeNativeMethods.RdkScriptObjectMaterialProperties(rhino_objects_ptr);
        return (Result)result;
      }
    }
    /// <summary>
    /// Returns true at the first render object whose IsSelected(true) is 1 or 2, or is 3 and whose
    /// type is exactly Brep or Extrusion, so a mesh with only sub-objects selected does not count.
    /// An empty array returns false.
    /// </summary>
    private bool CheckIfObjectsAreOfInterest(RhinoObject[] objects)
    {
      foreach (var obj in objects)
      {
        if (IsRenderObject(obj))
        {
          var selected = obj.IsSelected(true);
          if (selected == 1)
          {
            return true;
          }
          if (selected == 2)
          {
            return true;
          }
          if (selected == 3)
          {
            // Sub-objects are selected; only breps and extrusions count.
            if (obj.ObjectType == ObjectType.Brep)
            {
              return true;
            }
            if (obj.ObjectType == ObjectType.Extrusion)
            {
              return true;
            }
          }
        }
      }
      return false;
    }
    /// <summary>
    /// Lets the panel release its resources; a page whose control was never built has nothing to
    /// clean up.
    /// </summary>
    protected override void Dispose(bool bDisposing)
    {
      if (null != m_page)
      {
        m_page.CleanUp();
      }
    }
  }
}
