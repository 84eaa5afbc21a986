/*
 * Shows a drop-down listing the tone mapping post effects and keeps it in step with the selected
 * tone mapping effect. Unlike the histogram section, it stores the caller's view model directly
 * instead of copying its data sources. DisplayData refills the list from the post-effects reader
 * and selects the current effect by its id string. Picking an item writes the new selection
 * through the writer and commits it, and the resulting change notification leads back to
 * DisplayData. Handlers are detached during each refill, so setting the selection from code is not
 * written back.
 */
using System;
using Rhino.DocObjects;
using Rhino.Render;
using Rhino.Render.PostEffects;
using Rhino.Runtime;
using RDK.Utilities;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
// ReSharper disable NotAccessedField.Local
// ReSharper disable InconsistentNaming

namespace RDK.Panels.Render
{
  class PostEffectToneMappingSelectorSection : EtoCollapsibleSection
  {
    private readonly RenderViewModel m_view_model;
    private DropDown m_tone_mapping_type;
    private bool m_events_enabled;

    public PostEffectToneMappingSelectorSection(RenderViewModel vm)
    {
      m_view_model = vm;

      InitializeComponents();
      InitializeLayout();
      DisplayData();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    public override LocalizeStringPair Caption => new LocalizeStringPair("Tone Mapping", Localization.LocalizeString("Tone Mapping", 1521));
    public override int SectionHeight { get { return Content.Height + 2; } }
    public override bool Hidden { get { return false; } }
    public override bool Collapsible { get { return true; } }

    void InitializeComponents()
    {
      m_tone_mapping_type = new DropDown();

      PopulateToneMappingComboBox();
    }

    void InitializeLayout()
    {
      Size spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Control);

      TableLayout layout = new TableLayout
      {
        Spacing = spacing,
      };

      layout.Rows.Add(new TableRow(new TableCell(m_tone_mapping_type)));

      Content = layout;
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    public void DisplayData()
    {
      RenderingPostEffects PEPs = m_view_model.PostEffectsReader;

      if (PEPs == null)
      {
        return;
      }

      UnRegisterControlEvents();

      PopulateToneMappingComboBox();

      Guid pep_id = PEPs.GetSelection(PostEffectType.ToneMapping);
      // Item keys are effect ids formatted by Guid.ToString, so the selected id in the same format
      // picks the matching item.
      m_tone_mapping_type.SelectedKey = pep_id.ToString();

      RegisterControlEvents();
    }

    public virtual void RegisterControlEvents()
    {
      if (false == m_events_enabled)
      {
        m_tone_mapping_type.SelectedIndexChanged += OnToneMappingTypeChanged;

        m_view_model.PostEffectsChanged += OnPostEffectsChanged;

        m_events_enabled = true;
      }
    }

    void UnRegisterControlEvents()
    {
      if (m_events_enabled)
      {
        m_tone_mapping_type.SelectedIndexChanged -= OnToneMappingTypeChanged;

        m_view_model.PostEffectsChanged -= OnPostEffectsChanged;

        m_events_enabled = false;
      }
    }

    void OnPostEffectsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Data source update will do this.
      this.DisplayData();
    }

    void OnToneMappingTypeChanged(object sender, EventArgs e)
    {
      int index = m_tone_mapping_type.SelectedIndex;

      // A negative index means no item is selected, as happens after the list is cleared, so
      // nothing is written.
      if (index < 0)
      {
        return;
      }

      // The key was stored from pep.Id.ToString() in PopulateToneMappingComboBox, so it parses
      // back to that effect's id.
      Guid pep_id = Guid.Parse(m_tone_mapping_type.SelectedKey);

      RenderingPostEffects PEPs = m_view_model.PostEffectsWriter;

      if (PEPs == null)
      {
        return;
      }

      PEPs.SetSelection(pep_id, PostEffectType.ToneMapping);

      // Commit & inform observer (*Render window) to invalidate it's preview...

      m_view_model.Commit(DataSource.ProviderIds.RdkRenderingPostEffects);
    }

    void PopulateToneMappingComboBox()
    {
      // The list is cleared before the reader check, so it stays empty when no reader is
      // available.
      m_tone_mapping_type.Items.Clear();

      RenderingPostEffects PEPs = m_view_model.PostEffectsReader;

      if (PEPs == null)
      {
        return;
      }

      PostEffect[] peps = PEPs.GetPostEffects(PostEffectType.ToneMapping);

      foreach (var pep in peps)
      {
        m_tone_mapping_type.Items.Add(pep.LocalName, pep.Id.ToString());
      }
    }
  }
}
