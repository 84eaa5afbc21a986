/*
 * Adds optional linetype and hatch pages to Rhino's document properties dialog and hosts each one
 * as an options dialog page. AddPages checks a persisted setting for each page, falling back to a
 * platform default, and appends the hosts it builds. Each host keeps its title, image and help
 * topic plus a factory for its page control. The control is built from that factory on first
 * access. Apply, cancel and activate calls go to the control once it exists and otherwise succeed
 * without doing anything.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Runtime;
using Rhino.UI;

namespace Commands.UI.DocumentProperties
{

  class DocumentPropertiesHost : Rhino.UI.OptionsDialogPage
  {
    readonly string m_local_page_title;
    readonly string m_image_resource_string;
    readonly string m_help_url;

    readonly Func<DocumentPropertiesHost, IDocumentPropertiesPage> m_new_page_control;
    protected IDocumentPropertiesPage m_page_control;

    static bool UseEtoPageHelper(string entry)
    {
      // Default to true on Mac, or if Rhino version is the current WIP version (7.x)
      var use_eto = HostUtils.RunningOnOSX || RhinoApp.Version.Major > 6;
      // Settings are read from Rhino's own settings under DocumentProperties/Options, and a
      // missing level anywhere in that chain falls back to the default computed above.
      var main_settings = PersistentSettings.FromPlugInId(RhinoApp.CurrentRhinoId);
      var sub_settings = main_settings?.AddChild("DocumentProperties");
      var options_settings = sub_settings?.AddChild("Options");
      return options_settings?.GetBool(entry, use_eto) ?? use_eto;
    }

    static bool UseEtoHatchPage => UseEtoPageHelper("UseEtoHatchPage");
    static bool UseEtoLinetypePage => UseEtoPageHelper("UseEtoLinetypePage");

    public static void AddPages(RhinoDoc doc, List<OptionsDialogPage> pages)
    {
      // Pages are appended only when their setting is on, with linetypes ahead of hatches, so with
      // both settings off the list is left unchanged.
      if (UseEtoLinetypePage)
        pages.Add(LinetypesPanel.NewHost(doc));
      if (UseEtoHatchPage)
        pages.Add(HatchPanel.NewHost(doc));
    }

    public DocumentPropertiesHost(RhinoDoc doc, string englishPageTitle, string localPageTitle,
      string imageResourceString, string helpUrl, Func<DocumentPropertiesHost, IDocumentPropertiesPage> newPageControl) : base(englishPageTitle)
    {
      Document = doc;
      m_local_page_title = localPageTitle;
      m_image_resource_string = imageResourceString;
      m_help_url = helpUrl;
      m_new_page_control = newPageControl;
    }

    public RhinoDoc Document { get; }

    public override string LocalPageTitle => m_local_page_title;

    public override System.Drawing.Image PageImage => CommandsPlugIn.GetImage(m_image_resource_string);

    public override void OnHelp() => RhinoHelp.Show(m_help_url);

    /// <summary>
    /// The factory runs at most once per host because its result is cached, and it receives this
    /// host so the new page can reach Document.
    /// </summary>
    public override object PageControl => m_page_control ?? (m_page_control = m_new_page_control(this));
    public override bool OnApply()
    {
      // Before the control has been built there is nothing to apply, so apply reports success.
      return m_page_control?.OnApply() ?? true;
    }

    public override void OnCancel()
    {
      m_page_control?.OnCancel();
    }

    public override bool OnActivate(bool active)
    {
      return m_page_control?.OnActivate(active) ?? true;
    }

    public override Result RunScript(RhinoDoc doc, RunMode mode)
    {
      // Unlike the other forwarders, this reads PageControl and so builds the page if needed,
      // which lets scripted use work on a page that was never shown.
      return (PageControl as IDocumentPropertiesPage)?.RunScript(doc, mode) ?? Result.Nothing;
    }


  }
}
