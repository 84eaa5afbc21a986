/*
 * Shows a dropdown that chooses a dithering method for a post effect. Each item's key is the
 * string stored in the effect's "dithering" parameter. DisplayData selects the item whose key
 * matches the stored value, with the change handler detached so that the selection isn't written
 * back. A user's selection goes through OnDitheringMethodChanged, which commits the post-effects
 * data source when SetParameter reports a change and discards it otherwise. The handler is
 * attached on LoadComplete and removed on UnLoad.
 */
using Eto.Forms;
using Rhino.Render.PostEffects;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.Panels.Render
{
  class PostEffectDitheringSection : PostEffectSection
  {
    private DropDown m_methods;
    /// <summary>
    /// True while the selection handler is attached; it keeps registration from adding the handler
    /// twice.
    /// </summary>
    bool m_events_enabled;

    static readonly string SS_DITHERING = "dithering";
    static readonly string SS_DITHERING_FLOYD_STEINBERG = "floyd-steinberg";
    static readonly string SS_DITHERING_SIMPLE_NOISE = "simple-noise";

    public PostEffectDitheringSection()
    {
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    public override LocalizeStringPair Caption { get { return new LocalizeStringPair("Dithering", Localization.LocalizeString("Dithering", 1518)); } }

    public override int SectionHeight { get { return Content.Height + 2; } }

    public override string BuiltInName() { return SS_DITHERING; }

    public override PostEffectType Type()
    {
      return PostEffectType.Late;
    }

    private void InitializeComponents()
    {
      m_methods = new DropDown();
      PopulateDitheringComboBox();
    }

    private void InitializeLayout()
    {
      var spacing = Rhino.UI.Controls.RhinoLayout.Spacing(Rhino.UI.Controls.RhinoLayout.SpacingType.SpacedWithinGroup);

      Content = new TableLayout { Spacing = spacing, Rows = { new TableRow { Cells = { m_methods } } } };
    }

    private void OnLoadComplete(object sender, System.EventArgs e)
    {
      RegisterControlEvents();
    }

    private void OnUnLoad(object sender, System.EventArgs e)
    {
      UnRegisterControlEvents();
    }

    public override void DisplayData()
    {
      // We don't want to be notified about changes
      // which we've done ourselves
      base.DisplayData();

      // Detaching first stops the SelectedKey assignment from firing OnDitheringMethodChanged and
      // writing the value back.
      UnRegisterControlEvents();
      {
        var effects = Controller().PostEffectsReader;
        if (effects != null)
        {
          var methods_value = new Rhino.Render.Variant("");
          // When the parameter can't be read, the dropdown keeps its current selection.
          if (effects.GetParameter(PepId(), SS_DITHERING, ref methods_value))
          {
            var methods = methods_value.ToString(null);
            m_methods.SelectedKey = methods;
          }
        }
      }
      RegisterControlEvents();
    }

    public virtual void RegisterControlEvents()
    {
      if (!m_events_enabled)
      {
        m_methods.SelectedIndexChanged += OnDitheringMethodChanged;
        m_events_enabled = true;
      }
    }

    void UnRegisterControlEvents()
    {
      if (m_events_enabled)
      {
        m_methods.SelectedIndexChanged -= OnDitheringMethodChanged;
        m_events_enabled = false;
      }
    }

    void PopulateDitheringComboBox()
    {
      // Item text is localized for display, while the key is the literal value written to and read
      // from the parameter.
      m_methods.Items.Add(Localization.LocalizeString("Floyd-Steinberg", 1519), SS_DITHERING_FLOYD_STEINBERG);
      m_methods.Items.Add(Localization.LocalizeString("Simple-Noise", 1520), SS_DITHERING_SIMPLE_NOISE);
    }

    void OnDitheringMethodChanged(object sender, System.EventArgs e)
    {
      var effects = Controller().PostEffectsWriter;
      if (effects == null) return;
      // The variant holds the selected item's key, one of the two method strings added in
      // PopulateDitheringComboBox.
      var v = new Rhino.Render.Variant(m_methods.SelectedKey);
      if (effects.SetParameter(PepId(), SS_DITHERING, v))
        Controller().Commit(DataSource.ProviderIds.RdkRenderingPostEffects);
      else
        Controller().Discard(DataSource.ProviderIds.RdkRenderingPostEffects);
    }
  }
}
