/*
 * Hosts the exposure tab as a collapsible section holder containing the gamma section and the
 * tone-mapping section, both built from the same render panel.
 */
using System;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.Panels.Render
{
  class ExposurePage : TabPage
  {
    readonly RenderPanel m_panel;
    EtoCollapsibleSectionHolder m_holder;

    GammaSection m_gamma_section;
    ToneMappingSection m_tonemapping_section;

    public ExposurePage(RenderPanel panel)
    {
      m_panel = panel;
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    void InitializeComponents()
    {
      m_holder = new EtoCollapsibleSectionHolder();

      m_gamma_section = new GammaSection(m_panel);
      m_tonemapping_section = new ToneMappingSection(m_panel);

      m_holder.Add(m_gamma_section);
      m_holder.Add(m_tonemapping_section);
    }

    void InitializeLayout()
    {
      Content = m_holder;
    }

    /// <summary>
    /// Empty on purpose; each section hooks its own LoadComplete and UnLoad events.
    /// </summary>
    void OnLoadComplete(object sender, EventArgs e)
    {
    }

    void OnUnLoad(object sender, EventArgs e)
    {
    }
  }
}
