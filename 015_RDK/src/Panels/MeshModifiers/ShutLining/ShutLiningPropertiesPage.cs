/*
 * Properties page for the ShutLining mesh modifier on the selected objects. UpdatePage stores the
 * document and objects, registers the shared native displacement property-changed callback if
 * needed, and requests a refresh. Refreshes are coalesced by restarting m_timer; when the timer
 * elapses, the panel redraws its data on the UI thread. OnActivate registers or unregisters the
 * native callback as the page is shown or hidden.
 */
using Rhino;
using Rhino.UI;
using System;
using System.Drawing;
using System.Reflection;

namespace RDK.Panels.MeshModifiers.ShutLining
{
  public class ShutLiningPropertiesPage : MeshableObjectRdkPropertiesPage
  {
    readonly Assembly m_assembly = typeof(ShutLiningPropertiesPage).Assembly;

    RdkPropertiesPanel m_page;

    uint[] m_selected_serial_numbers = new uint[0];

    public ShutLiningPropertiesPage()
    {
      m_timer.Elapsed += OnTimer;
    }

    public override string EnglishPageTitle => "ShutLining";
    public override string LocalPageTitle => Localization.LocalizeString("ShutLining", m_assembly, 1342);
    public override int Index => base.Index;
    public override string PageIconEmbeddedResourceString => Rhino.Resources.Assets.Rhino.RuntimeResourceId(Rhino.Resources.ResourceIds.Svg_ApplyShutLiningSvg);
    public override System.Drawing.Icon PageIcon(System.Drawing.Size sizeInPixels) => Rhino.Resources.Assets.Rhino.SystemDrawing.Icons.TryGet(PageIconEmbeddedResourceString, sizeInPixels);
    public override PropertyPageType PageType => PropertyPageType.Object;

    /// <summary>
    /// Skips the refresh if the document, objects or panel are missing, or if the panel was
    /// disposed before the queued call ran.
    /// </summary>
    void OnUpdateDisplay()
    {
      if (null != m_doc &&
           null != m_objects &&
           null != m_page &&
           !m_page.IsDisposed)
      {
        m_page.DisplayData(m_doc, m_objects);
      }
    }

    /// <summary>
    /// Restarting the timer on every call turns a burst of updates into one DisplayData call, one
    /// interval after the last request.
    /// </summary>
    public override void UpdateDisplay()
    {
      base.UpdateDisplay();
      m_timer.Stop();
      m_timer.Start();
    }

    /// <summary>
    /// The timer stops itself so that it fires once per burst. AsyncInvoke queues the refresh on
    /// the Eto UI thread.
    /// </summary>
    private void OnTimer(object sender, EventArgs e)
    {
      m_timer.Stop();
      Eto.Forms.Application.Instance.AsyncInvoke(() => { OnUpdateDisplay(); });
    }

    public sealed override object PageControl
    {
      get
      {
        return ShutLiningSection ?? (ShutLiningSection = NewPanel());
      }
    }

    RdkPropertiesPanel ShutLiningSection
    {
      get => m_page;
      set => m_page = value;
    }

    protected override RdkPropertiesPanel NewPanel()
    {
      return new ShutLiningSection(this);
    }

    Rhino.DocObjects.RhinoObject[] m_objects;

    /// <summary>
    /// Does nothing when the Eto UI flag is off or the panel has not been created yet. The selected
    /// objects are collected for any object type.
    /// </summary>
    public override void UpdatePage(ObjectPropertiesPageEventArgs e)
    {
      if (!RDK_EtoUI.RdkEtoUiEnableCommand.Instance.Use)
        return;

      if (null == ShutLiningSection)
        return;

      m_doc = e.Document;
      m_objects = e.GetObjects(Rhino.DocObjects.ObjectType.AnyObject);

      if (null == m_doc)
      {
        return;
      }

      // The flag is set before the native call and reset if the call throws, so a later UpdatePage
      // or activation tries again.
      if (false == DisplacementUI.rdk_displacement_page_hook)
      {
        try
        {
          DisplacementUI.rdk_displacement_page_hook = true;
          DisplacementUI.SetCppHooks(true);
        }
        catch
        {
          DisplacementUI.rdk_displacement_page_hook = false;
        }
      }

      UpdateDisplay();
    }

    bool m_active;

    /// <summary>
    /// Returns false when the Eto UI is off or no panel exists. Activation registers the callback,
    /// and refreshes, only if it was not already registered. Deactivation unregisters it and
    /// restores the flag if the call throws.
    /// </summary>
    public override bool OnActivate(bool active)
    {
      if (!RDK_EtoUI.RdkEtoUiEnableCommand.Instance.Use)
        return false;

      if (null == ShutLiningSection)
        return false;

      m_active = active;
      if (m_active)
      {
        if (false == DisplacementUI.rdk_displacement_page_hook)
        {
          try
          {
            DisplacementUI.rdk_displacement_page_hook = true;
            DisplacementUI.SetCppHooks(true);
          }
          catch
          {
            DisplacementUI.rdk_displacement_page_hook = false;
          }

          UpdateDisplay();
        }
      }
      else
      {
        if (DisplacementUI.rdk_displacement_page_hook)
        {
          try
          {
            DisplacementUI.rdk_displacement_page_hook = false;
            DisplacementUI.SetCppHooks(false);
          }
          catch
          {
            DisplacementUI.rdk_displacement_page_hook = true;
          }
        }
      }

      return true;
    }

    public override Rhino.Commands.Result RunScript(ObjectPropertiesPageEventArgs e)
    {
      const string CommandEnglishName = "ApplyShutLining";
      // Looks up ApplyShutLining and runs it in scripted mode against the document identified by
      // the page's runtime serial number.
      return LookUpAndRunCommand(CommandEnglishName, e.DocRuntimeSerialNumber, Rhino.Commands.RunMode.Scripted);
    }
  }
}
