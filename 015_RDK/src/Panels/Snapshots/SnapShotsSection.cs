/*
 * A collapsible section whose caption, settings tag and initial expansion are set through
 * write-only setters and read back through the overridden getters. SectionHeight reports the
 * control's current Height.
 */
using Rhino.UI;
using Rhino.UI.Controls;
using Eto.Drawing;
using Eto.Forms;

namespace RDK.Panels.Snapshots
{
  class SnapShotsSection : EtoCollapsibleSection
  {
    LocalizeStringPair m_caption;
    /// <summary>
    /// Stays empty until SetSettingsTag is assigned.
    /// </summary>
    string m_settings_tag = "";
    public bool InitExpanded;

    public override string SettingsTag
    {
      get { return m_settings_tag; }
    }

    public override bool InitiallyExpanded
    {
      get { return InitExpanded; }
    }

    public LocalizeStringPair Title
    {
      set { m_caption = value; }
    }

    public override LocalizeStringPair Caption
    {
      get { return m_caption; }
    }

    public string SetSettingsTag
    {
      set { m_settings_tag = value; }
    }

    public override int SectionHeight
    {
      get { return this.Height; }
    }
  }
}
