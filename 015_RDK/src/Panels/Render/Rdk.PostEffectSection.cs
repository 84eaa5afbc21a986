/*
 * Base for a collapsible section that a subclass ties to one built-in post effect through
 * BuiltInName and Type. Its hidden flag comes from the view model's post-effects reader:
 * SetController stores the model and recomputes the flag, and the first non-empty size change
 * calls the subclass's DisplayData once.
 */
using System;
using System.Runtime.InteropServices;

using Eto.Drawing;
using Eto.Forms;

using Rhino.Commands;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Render.PostEffects;
using Rhino.Runtime;
using Rhino.UI.Controls;


namespace RDK.Panels.Render
{
  // Abstract
  abstract class PostEffectSection : EtoCollapsibleSection
  {
    private bool _disposed;

    protected override void Dispose(bool disposing)
    {
      if (_disposed)
      {
        return;
      }

      _disposed = true;
      base.Dispose(disposing);
    }

    // Abstract: Override these!!!
    public abstract string BuiltInName();
    public abstract PostEffectType Type();

    /// <summary>
    /// Falls back to Guid.Empty when there is no controller or no reader yet, such as before
    /// SetController has run.
    /// </summary>
    public Guid PepId()
    {
      var c = Controller(); if (null == c) return Guid.Empty;
      var pe = c.PostEffectsReader; if (null == pe) return Guid.Empty;
      return pe.BuiltInPepId(BuiltInName());
    }
    
    public override bool Hidden => m_hidden;

    public virtual void DisplayData() { }

    public void UpdateVisibilityState()
    {
      var c = Controller();
      if (null != c)
      {
        var pe = c.PostEffectsReader;
        if (null != pe)
        {
          // Tone-mapping sections count as shown whatever IsPepShown says; every other type needs
          // the reader to report its effect as shown.
          bool must_be_shown = (PostEffectType.ToneMapping == this.Type()) || pe.IsPepShown(PepId());
          // Visible only when this section's built-in effect is the current selection for its
          // type, e.g. an Early section stays hidden while another early effect is selected.
          bool is_current_selection = (pe.GetSelection(this.Type()) == pe.BuiltInPepId(this.BuiltInName()) && must_be_shown);

          m_hidden = !is_current_selection;
        }
      }
    }

    public virtual void EnableDisableControls() { }

    bool m_initialized;

    public void SetController(RenderViewModel c)
    {
      m_view_model = c;
      UpdateVisibilityState();
    }

    public RenderViewModel Controller()
    {
      return m_view_model;
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);

      // An empty or zero size means the section is not laid out yet, so DisplayData is deferred
      // until a real size arrives.
      if(Bounds.IsEmpty || Bounds.IsZero)
        return;

      if (!m_initialized)
      {
        m_initialized = true;
        DisplayData();
      }
    }

    RenderViewModel m_view_model;
    /// <summary>
    /// Starts hidden, so the section shows nothing until UpdateVisibilityState finds its effect
    /// selected.
    /// </summary>
    private bool m_hidden = true;
  }
}
