/*
 * Shows four advanced displacement settings (post weld angle, mesh memory limit, refine steps and
 * refine sensitivity) as numeric steppers in a collapsible options list. DisplayData stores the
 * parameters object and document, then fills each stepper while its handlers are detached, showing
 * the "Varies" text where the parameters report mixed values. Each ValueChanged handler writes its
 * stepper value into the stored parameters and redraws the document views. It does this inside the
 * page's ModifyPage callback when a page was given, or directly otherwise. Mouse enter and leave
 * switch the steppers between the ExitControl and ValueChanged update modes.
 */
#pragma warning disable 1591
using System;

using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI.Controls;

namespace RDK.Panels.MeshModifiers.Displacement
{
  internal class AdvancedSection : EtoCollapsibleSection
  {
    public override Rhino.UI.LocalizeStringPair Caption
    {
      get { return new Rhino.UI.LocalizeStringPair("Advanced settings", Rhino.UI.Localization.LocalizeString("Advanced settings", 3)); }
    }

    public override int SectionHeight{get{return 200;}}

    /// <summary>
    /// Set by DisplayData; ReDraw does nothing while it is null.
    /// </summary>
    public RhinoDoc m_doc;

    /// <summary>
    /// The parameters being edited, assigned only in DisplayData; every change handler writes
    /// through this field.
    /// </summary>
    private DisplacementParameters m_parameters;

    private NumericUpDownWithUnitParsing m_post_weld_angle_stepper;
    private NumericUpDownWithUnitParsing m_mesh_memory_limit_stepper;
    private NumericUpDownWithUnitParsing m_refine_steps_stepper;
    private NumericUpDownWithUnitParsing m_refine_sensitivity_stepper;

    /// <summary>
    /// When null, each handler writes to the parameters directly instead of going through
    /// ModifyPage.
    /// </summary>
    private DisplacementPropertiesPage m_page;

    /// <summary>
    /// Rows returned by AddSectionItem in InitializeLayout; DisableAll toggles the controls these
    /// rows hold rather than the stepper fields.
    /// </summary>
    private IOptionsListItem item1;
    private IOptionsListItem item2;
    private IOptionsListItem item3;
    private IOptionsListItem item4;

    /// <summary>
    /// RegisterControls subscribes to the steppers, so it must run after InitializeControls has
    /// created them and InitializeLayout has placed them.
    /// </summary>
    public AdvancedSection(DisplacementPropertiesPage page)
    {
      this.m_page = page;
      this.InitializeControls();
      this.InitializeLayout();
      this.RegisterControls();
    }

    /// <summary>
    /// Passing true disables all four rows and false enables them; this is separate from the
    /// per-stepper Enabled flags that DisplayData sets from the parameters.
    /// </summary>
    public void DisableAll(bool disable)
    {
      this.item1.Control.Enabled = !disable;
      this.item2.Control.Enabled = !disable;
      this.item3.Control.Enabled = !disable;
      this.item4.Control.Enabled = !disable;
    }

    /// <summary>
    /// On leaving the section, steppers that show a real number go back to ValueChanged mode; a
    /// stepper still showing the "Varies" text is left in ExitControl mode.
    /// </summary>
    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);

      if (!m_post_weld_angle_stepper.IsAlternateTextVisible)
      {
        m_post_weld_angle_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged;
      }
      if (!m_mesh_memory_limit_stepper.IsAlternateTextVisible)
      {
        m_mesh_memory_limit_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged;
      }
      if (!m_refine_steps_stepper.IsAlternateTextVisible)
      {
        m_refine_steps_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged;
      }
      if (!m_refine_sensitivity_stepper.IsAlternateTextVisible)
      {
        m_refine_sensitivity_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged;
      }
    }

    /// <summary>
    /// While the pointer is over the section, all four steppers use ExitControl, the same mode they
    /// are created with.
    /// </summary>
    protected override void OnMouseEnter(MouseEventArgs e)
    {
      base.OnMouseEnter(e);

      m_post_weld_angle_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ExitControl;
      m_mesh_memory_limit_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ExitControl;
      m_refine_steps_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ExitControl;
      m_refine_sensitivity_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ExitControl;
    }

    private void InitializeControls()
    {
      // Angle stepper runs from 0 to 180 with one decimal and 0.1 steps; extended parsing is
      // enabled on all four steppers.
      this.m_post_weld_angle_stepper = new NumericUpDownWithUnitParsing(use_extended_type_parsing: true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 1,
        Increment = 0.1f,
        MinValue = 0,
        MaxValue = 180,
        AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 269),
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ExitControl,
        TextAlignment = TextAlignment.Left,
      };

      // Memory limit in megabytes, whole numbers from 1 to 32768; the handler casts Value to int.
      this.m_mesh_memory_limit_stepper = new NumericUpDownWithUnitParsing(use_extended_type_parsing: true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 0,
        Increment = 1,
        MinValue = 1,
        MaxValue = 32768,
        AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 271),
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ExitControl,
        TextAlignment = TextAlignment.Left,
      };

      // Refine steps are whole numbers from 0 to 5.
      this.m_refine_steps_stepper = new NumericUpDownWithUnitParsing(use_extended_type_parsing: true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 0,
        Increment = 1,
        MinValue = 0,
        MaxValue = 5,
        AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 273),
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ExitControl,
        TextAlignment = TextAlignment.Left,
      };

      // Sensitivity runs from 0 to 1 in steps of 0.01, shown with two decimals.
      this.m_refine_sensitivity_stepper = new NumericUpDownWithUnitParsing(use_extended_type_parsing: true)
      {
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 2,
        Increment = 0.01f,
        MinValue = 0,
        MaxValue = 1.0f,
        AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 275),
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ExitControl,
        TextAlignment = TextAlignment.Left
      };
    }
    
    private void InitializeLayout()
    {
      // One collapsible, full-width list holds the four labelled rows and becomes the section
      // content.
      var list = new OptionsList(collapsible:true, width: OptionsListSection.Width.Full);

      this.item1 = list.AddSectionItem(Rhino.UI.Localization.LocalizeString("Post weld angle:", 268), this.m_post_weld_angle_stepper);
      this.item2 = list.AddSectionItem(Rhino.UI.Localization.LocalizeString("Mesh memory limit (MB):", 270), this.m_mesh_memory_limit_stepper);
      this.item3 = list.AddSectionItem(Rhino.UI.Localization.LocalizeString("Refine steps:", 272), this.m_refine_steps_stepper);
      this.item4 = list.AddSectionItem(Rhino.UI.Localization.LocalizeString("Refine sensitivity:", 274), this.m_refine_sensitivity_stepper);

      this.Content = list;
    }

    /// <summary>
    /// Each stepper's ValueChanged goes to the one handler that writes that single setting.
    /// </summary>
    private void RegisterControls()
    {
      this.m_post_weld_angle_stepper.ValueChanged += this.PostWeldAngleChanged;
      this.m_mesh_memory_limit_stepper.ValueChanged += this.MeshMemoryLimitChanged;
      this.m_refine_steps_stepper.ValueChanged += this.RefineStepsChanged;
      this.m_refine_sensitivity_stepper.ValueChanged += this.RefineSensitivityChanged;
    }

    private void UnRegisterControls()
    {
      this.m_post_weld_angle_stepper.ValueChanged -= this.PostWeldAngleChanged;
      this.m_mesh_memory_limit_stepper.ValueChanged -= this.MeshMemoryLimitChanged;
      this.m_refine_steps_stepper.ValueChanged -= this.RefineStepsChanged;
      this.m_refine_sensitivity_stepper.ValueChanged -= this.RefineSensitivityChanged;
    }

    /// <summary>
    /// Redraws the views of the stored document; skipped if DisplayData has not supplied a document
    /// or it has no view table.
    /// </summary>
    public void ReDraw()
    {
      if (m_doc != null && m_doc.Views != null)
        m_doc.Views.Redraw();
    }

    /// <summary>
    /// Both branches write the same value and redraw; in the first branch the page runs them as a
    /// ModifyPage callback.
    /// </summary>
    private void PostWeldAngleChanged(object sender, EventArgs e)
    {
    if (m_page != null) m_page.ModifyPage(
        args =>
        {
          m_parameters.SetPostWeldAngle(this.m_post_weld_angle_stepper.Value);
          this.ReDraw();
        }
      );
    else
     {
      m_parameters.SetPostWeldAngle(this.m_post_weld_angle_stepper.Value);
      this.ReDraw();
     }

    }

    private void MeshMemoryLimitChanged(object sender, EventArgs e)
    {
    if (m_page != null) m_page.ModifyPage(
        args =>
        {
          // The cast truncates toward zero; with zero decimal places the value is already whole,
          // e.g. 512.0 becomes 512.
          m_parameters.SetMeshMemoryLimit((int)this.m_mesh_memory_limit_stepper.Value);
          this.ReDraw();
        }
      );
    else 
    {
     m_parameters.SetMeshMemoryLimit((int)this.m_mesh_memory_limit_stepper.Value);
     this.ReDraw();
    }
    }

    private void RefineStepsChanged(object sender, EventArgs e)
    {
    if (m_page != null) m_page.ModifyPage(
        args =>
        {
          // Truncated to int like the memory limit, e.g. 3.0 becomes 3.
          m_parameters.SetRefineSteps((int)this.m_refine_steps_stepper.Value);
          this.ReDraw();
        }
      );
    else
     {
       m_parameters.SetRefineSteps((int)this.m_refine_steps_stepper.Value);
       this.ReDraw();
     }
  }

    /// <summary>
    /// Same pattern as the other handlers, writing a sensitivity from the 0 to 1 range.
    /// </summary>
    private void RefineSensitivityChanged(object sender, EventArgs e)
    {
    if (m_page != null) m_page.ModifyPage(
          args =>
          {
            m_parameters.SetRefineSensitivity((double)this.m_refine_sensitivity_stepper.Value);
            this.ReDraw();
          }
        );
    else {
      m_parameters.SetRefineSensitivity((double)this.m_refine_sensitivity_stepper.Value);
      this.ReDraw();
      }
    }

    /// <summary>
    /// Handlers are detached first so that setting stepper values here is not written straight back
    /// to the parameters, then reattached at the end.
    /// </summary>
    public void DisplayData(DisplacementParameters parameters, RhinoDoc doc)
    {
      this.UnRegisterControls();

      // Stored before any stepper is touched, because the handlers and ReDraw read these fields.
      m_parameters = parameters;
      m_doc = doc;

      // With mixed values the "Varies" text is shown and the stepper's previous number is left as
      // it was; otherwise the text is hidden and the single value is loaded.
      if (m_parameters.IsVariesPostWeldAngle())
      {
        this.m_post_weld_angle_stepper.IsAlternateTextVisible = true;
      }
      else
      {
        this.m_post_weld_angle_stepper.IsAlternateTextVisible = false;

        this.m_post_weld_angle_stepper.Value = this.m_parameters.GetPostWeldAngle();
        // Toggling the mode to ValueChanged and back after setting Value leaves the stepper in
        // ExitControl, its created mode.
        this.m_post_weld_angle_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged;
        this.m_post_weld_angle_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ExitControl;
      }
      // Enabled comes from the parameters, independently of the Varies state.
      m_post_weld_angle_stepper.Enabled = this.m_parameters.IsEnabledPostWeldAngle();

      if (m_parameters.IsVariesMeshMemoryLimit())
      {
        this.m_mesh_memory_limit_stepper.IsAlternateTextVisible = true;
      }
      else
      {
        this.m_mesh_memory_limit_stepper.IsAlternateTextVisible = false;

        this.m_mesh_memory_limit_stepper.Value = this.m_parameters.GetMeshMemoryLimit();
        this.m_mesh_memory_limit_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged;
        this.m_mesh_memory_limit_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ExitControl;
      }
      m_mesh_memory_limit_stepper.Enabled = this.m_parameters.IsEnabledPostWeldAngle();

      if (m_parameters.IsVariesRefineSteps())
      {
        this.m_refine_steps_stepper.IsAlternateTextVisible = true;
      }
      else
      {
        this.m_refine_steps_stepper.IsAlternateTextVisible = false;

        this.m_refine_steps_stepper.Value = this.m_parameters.GetRefineSteps();
        this.m_refine_steps_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged;
        this.m_refine_steps_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ExitControl;
      }
      m_refine_steps_stepper.Enabled = this.m_parameters.IsEnabledRefineSteps();

      if (m_parameters.IsVariesRefineSensitivity())
      {
        this.m_refine_sensitivity_stepper.IsAlternateTextVisible = true;
      }
      else
      {
        this.m_refine_sensitivity_stepper.IsAlternateTextVisible = false;
        this.m_refine_sensitivity_stepper.Value = (double)this.m_parameters.GetRefineSensitivity();
        this.m_refine_sensitivity_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged;
        this.m_refine_sensitivity_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ExitControl;
      }
      m_refine_sensitivity_stepper.Enabled = this.m_parameters.IsEnabledRefineSensitivity();

      this.RegisterControls();
    }
  }
}
#pragma warning restore 1591
