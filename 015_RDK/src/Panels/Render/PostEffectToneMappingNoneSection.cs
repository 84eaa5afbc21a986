/*
 * Provides the tone mapping section used for the "none" choice. It adds no controls of its own,
 * and its event registration only sets or clears the m_events_enabled flag: set on load, cleared
 * on unload, and cleared then set again after each base DisplayData call.
 */
using System;
using Rhino.Render;
using Rhino.Render.PostEffects;
using RDK.Utilities;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Resources;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.Panels.Render
{
  class PostEffectToneMappingNoneSection : PostEffectToneMappingSection
  {
    public static readonly string wszBuiltInName = "none";

    private bool m_events_enabled;

    public PostEffectToneMappingNoneSection()
    {
      InitializeComponents();
      InitializeLayout();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    public override LocalizeStringPair Caption => new LocalizeStringPair("None", Localization.LocalizeString("None", 1525));

    public override string BuiltInName()
    {
      return "None";
    }

    void InitializeComponents()
    {
    }

    void InitializeLayout()
    {
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    /// <summary>
    /// Runs the base class update, then cycles registration the way the other sections do, so the
    /// flag ends up set.
    /// </summary>
    public override void DisplayData()
    {
      base.DisplayData();

      UnRegisterControlEvents();
      RegisterControlEvents();
    }

    public virtual void RegisterControlEvents()
    {
      if (false == m_events_enabled)
      {
        m_events_enabled = true;
      }
    }

    void UnRegisterControlEvents()
    {
      if (m_events_enabled)
      {
        m_events_enabled = false;
      }
    }
  }
}
