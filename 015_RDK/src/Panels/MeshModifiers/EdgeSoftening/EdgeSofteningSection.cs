/*
 * Edits a document's edge-softening settings: an on/off toggle, steppers for the softening amount
 * and edge angle threshold, and chamfer, faceted and force-softening check boxes in one options
 * list. DisplayData looks up the parameters by the document's runtime serial number and updates
 * the plugin-not-loaded warning. When parameters exist, it then loads every control with its
 * handlers detached, using indeterminate or "Varies" states for mixed values. Each handler writes
 * its value to the parameters inside the page's ModifyPage callback and then redraws. Handlers
 * return without writing while no parameters are loaded.
 */
#pragma warning disable 1591
using System;

using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.UI;
namespace RDK.Panels.MeshModifiers.EdgeSoftening
{
  using Eto.Drawing;
  using Eto.Forms;
  
  using Rhino.UI.Controls;

  /// <summary>
  /// Relies on m_doc, ReDraw and UpdatePluginNotLoadedWarning from MeshModifierSection.
  /// </summary>
  internal class EdgeSofteningSection : MeshModifierSection
  {
    /// <summary>
    /// Flag switched only by EnableBindings; the constructor starts it false.
    /// </summary>
    private bool m_hooks;
    /// <summary>
    /// Set to the lookup result on each DisplayData call, so it becomes null again if a later
    /// lookup returns none.
    /// </summary>
    private EdgeSofteningParameters m_parameters;

    private ToggleSwitch m_is_on_cb;
    private TableLayout m_is_on_cb_table;
    private NumericUpDownWithUnitParsing m_softening_stepper;
    private CheckBox m_chamfer_cb;
    private CheckBox m_faceted_cb;
    private NumericUpDownWithUnitParsing m_edge_threshold_stepper;
    private CheckBox m_force_softening_cb;

    private EdgeSofteningPropertiesPage m_page;

    /// <summary>
    /// Handlers are attached at construction, but each one ignores changes until DisplayData
    /// supplies parameters.
    /// </summary>
    public EdgeSofteningSection(EdgeSofteningPropertiesPage page)
    {
      this.m_hooks = false;
      this.m_page = page;
      this.InitializeControls();
      this.InitializeLayout();
      this.RegisterControls();
      this.EnableDisableControls();
    }

    private void InitializeControls()
    {
      this.m_is_on_cb = new ToggleSwitch();

      // The toggle's cell is not scaled and the trailing null cell takes the rest of the row, so
      // the switch keeps its own width.
      this.m_is_on_cb_table = new TableLayout()
      {
        Rows =
        {
          new TableRow(new TableCell(this.m_is_on_cb, false), null)
        }
      };

      // Softening has a lower bound of 0.000001 and six decimals but no upper bound; Escape does
      // not clear the value.
      this.m_softening_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 6,
        Increment = 0.01f,
        MinValue = 0.000001,
        AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 299),
        TextAlignment = TextAlignment.Left,
        EscKeyDeletesValue = false
      };

      this.m_chamfer_cb = new CheckBox();
      this.m_faceted_cb = new CheckBox();

      // Edge threshold in degrees, from 0 to 180 with two decimals.
      this.m_edge_threshold_stepper = new NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 2,
        Increment = 0.01f,
        MinValue = 0f,
        MaxValue = 180f,
        AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 303),
        TextAlignment = TextAlignment.Left,
        EscKeyDeletesValue = false
      };

      this.m_force_softening_cb = new CheckBox();
    }

    private void InitializeLayout()
    {

      var options_list = new OptionsList(true, OptionsListSection.Width.Full);

      options_list.AddSection(Rhino.UI.Localization.LocalizeString("Edge softening", 298));

      options_list.AddSectionItem(Rhino.UI.Localization.LocalizeString("On", 296), this.m_is_on_cb_table);
      options_list.AddSectionItem(Rhino.UI.Localization.LocalizeString("Softening", 302), this.m_softening_stepper);
      options_list.AddSectionItem(Rhino.UI.Localization.LocalizeString("Chamfer", 300), this.m_chamfer_cb);
      options_list.AddSectionItem(Rhino.UI.Localization.LocalizeString("Faceted", 301), this.m_faceted_cb);
      options_list.AddSectionItem(Rhino.UI.Localization.LocalizeString("Edge Threshold (degrees)", 615), this.m_edge_threshold_stepper);
      options_list.AddSectionItem(Rhino.UI.Localization.LocalizeString("Force Softening", 304), this.m_force_softening_cb);

      // The options list sits in one row, with an empty row added after it.
      var table_layout = new RhinoPropertiesPageTableLayout();

      table_layout.Spacing = new Size(10, 10);
      table_layout.Rows.Add(new TableRow(options_list));
      table_layout.Rows.Add(null);

      this.Content = table_layout;
    }

    /// <summary>
    /// Only records the requested state in m_hooks, changing it when it differs from the current
    /// one.
    /// </summary>
    private void EnableBindings(bool enable)
    {
      if (enable)
      {
        if (!this.m_hooks)
        {
          this.m_hooks = true;
        }
      }
      else
      {
        if (this.m_hooks)
        {
          this.m_hooks = false;
        }
      }
    }

    /// <summary>
    /// A null document leaves everything as it was; otherwise the document is stored before the
    /// lookup.
    /// </summary>
    public override void DisplayData(RhinoDoc doc)
    {
      if (doc == null) 
        return;

      m_doc = doc;

      DisplacementDynamicAccess access = new DisplacementDynamicAccess();

      m_parameters =  access.EdgeSofteningParameters(doc.RuntimeSerialNumber);

      // The warning is refreshed before the null check, so it updates even when no parameters are
      // returned and the controls keep their old values.
      UpdatePluginNotLoadedWarning();
      if (m_parameters == null)
        return;

      // Handlers are detached while the controls are loaded, so the assignments below are not
      // written back as edits.
      UnRegisterControls();

      // A toggle with mixed values is shown as indeterminate; IsOn is set only when the value is
      // uniform.
      if (m_parameters.IsVariesOn())
      {
        m_is_on_cb.Indeterminate = true;
      }
      else
      {
        m_is_on_cb.Indeterminate = false;
        m_is_on_cb.IsOn = m_parameters.GetOn();
      }

      if (m_parameters.IsVariesSoftening())
      {
        m_softening_stepper.IsAlternateTextVisible = true;
      }
      else
      {
        m_softening_stepper.IsAlternateTextVisible = false;
        m_softening_stepper.Value = m_parameters.GetSoftening();
      }
      m_softening_stepper.Enabled = m_parameters.IsEnabledSoftening();

      if (m_parameters.IsVariesChamfer())
      {
        // Null puts the check box in its third, mixed state; the matching handler turns a null
        // from the user into false.
        m_chamfer_cb.Checked = null;
      }
      else
      {
        m_chamfer_cb.Checked = m_parameters.GetChamfer();
      }
      m_chamfer_cb.Enabled = m_parameters.IsEnabledChamfer();

      if (m_parameters.IsVariesFaceted())
      {
        m_faceted_cb.Checked = null;
      }
      else
      {
        m_faceted_cb.Checked = m_parameters.GetFaceted();
      }
      m_faceted_cb.Enabled = m_parameters.IsEnabledFaceted();

      if (m_parameters.IsVariesEdgeAngleThreshold())
      {
        m_edge_threshold_stepper.IsAlternateTextVisible = true;
      }
      else
      {
        m_edge_threshold_stepper.IsAlternateTextVisible = false;
        m_edge_threshold_stepper.Value = m_parameters.GetEdgeAngleThreshold();
      }
      m_edge_threshold_stepper.Enabled = m_parameters.IsEnabledEdgeAngleThreshold();

      if (m_parameters.IsVariesForceSoftening())
      {
        m_force_softening_cb.Checked = null;
      }
      else
      {
        m_force_softening_cb.Checked = m_parameters.GetForceSoftening();
      }
      m_force_softening_cb.Enabled = m_parameters.IsEnabledForceSoftening();
      
      // Reattached only after every control holds the loaded state.
      RegisterControls();

      EnableDisableControls();
    }

    private void RegisterControls()
    {
      this.m_is_on_cb.PropertyChanged += this.OnEdgeSofteningOnChanged;
      this.m_softening_stepper.ValueChanged += this.OnSofteningChanged;
      this.m_chamfer_cb.CheckedChanged += this.OnChamferChanged;
      this.m_faceted_cb.CheckedChanged += this.OnFacetedChanged;
      this.m_edge_threshold_stepper.ValueChanged += this.OnEdgeThresHoldChanged;
      this.m_force_softening_cb.CheckedChanged += this.OnForceSofteningChanged;
    }

    private void UnRegisterControls()
    {
      this.m_is_on_cb.PropertyChanged -= this.OnEdgeSofteningOnChanged;
      this.m_softening_stepper.ValueChanged -= this.OnSofteningChanged;
      this.m_chamfer_cb.CheckedChanged -= this.OnChamferChanged;
      this.m_faceted_cb.CheckedChanged -= this.OnFacetedChanged;
      this.m_edge_threshold_stepper.ValueChanged -= this.OnEdgeThresHoldChanged;
      this.m_force_softening_cb.CheckedChanged -= this.OnForceSofteningChanged;
    }

    /// <summary>
    /// Like the other value handlers, it passes the current on state to ReDraw after writing.
    /// </summary>
    private void OnSofteningChanged(object sender, EventArgs e)
    {
      if (this.m_parameters == null)
        return;

      this.m_page.ModifyPage(args =>
      {
        m_parameters.SetSoftening(this.m_softening_stepper.Value);
        ReDraw(m_parameters.GetOn());
      });
    }
    
    private void OnEdgeThresHoldChanged(object sender, EventArgs e)
    {
      if (this.m_parameters == null)
        return;

      this.m_page.ModifyPage(args =>
      {
        m_parameters.SetEdgeAngleThreshold(this.m_edge_threshold_stepper.Value);
        ReDraw(m_parameters.GetOn());
      });
    }

    private void OnForceSofteningChanged(object sender, EventArgs e)
    {
      // A check box that changes to null is set to false, and this pass ends without writing to
      // the parameters.
      if (this.m_force_softening_cb.Checked == null)
      {
        this.m_force_softening_cb.Checked = false;
        return;
      }
      if (this.m_parameters == null) 
        return;

      // The value is read before ModifyPage, so the callback writes the state seen when the event
      // fired.
      bool value = this.m_force_softening_cb.Checked.Value;

      this.m_page.ModifyPage(args =>
      {
        m_parameters.SetForceSoftening(value);
        ReDraw(m_parameters.GetOn());
      });
    }

    private void OnChamferChanged(object sender, EventArgs e)
    {
      if (this.m_chamfer_cb.Checked == null)
      {
        this.m_chamfer_cb.Checked = false;
        return;
      }
      if (this.m_parameters == null) 
        return;

      bool value = this.m_chamfer_cb.Checked.Value;

      this.m_page.ModifyPage(args =>
      {
        m_parameters.SetChamfer(value);
        ReDraw(m_parameters.GetOn());
      });
    }

    private void OnFacetedChanged(object sender, EventArgs e)
    {
      if (this.m_faceted_cb.Checked == null)
      {
        this.m_faceted_cb.Checked = false;
        return;
      }
      if (this.m_parameters == null) 
        return;

      bool value = this.m_faceted_cb.Checked.Value;

      this.m_page.ModifyPage(args =>
      {
        m_parameters.SetFaceted(value);
        ReDraw(m_parameters.GetOn());
      });
    }

    /// <summary>
    /// PropertyChanged fires for any property of the toggle, so only IsOn changes are handled.
    /// </summary>
    private void OnEdgeSofteningOnChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName != "IsOn") 
        return;

      this.EnableDisableControls();

      if (this.m_parameters == null) return;

      bool value = this.m_is_on_cb.IsOn;

      this.m_page.ModifyPage(args =>
      {
        m_parameters.SetOn(value);
        // Always passes true to ReDraw, whichever way the toggle moved, unlike the other handlers.
        ReDraw(true);
      });
    }

    private void EnableDisableControls()
    {
    }
  }
}
#pragma warning restore 1591
