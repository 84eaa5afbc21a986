/*
 * Wraps a NumericUpDownWithUnitParsing in a panel so a grid cell can hide it and recolor its text.
 * Most properties pass straight through to the inner control. ShowNumeric swaps the panel's
 * Content between the control and null. Dimmed and RowSelected pick the text color through
 * ApplyTextColor from RdkLightsPanel's enabled or disabled colors. On Windows the panel also
 * listens to RhinoApp.AppSettingsChanged between load and unload to reapply that color.
 */
using Eto.Forms;
using Rhino.UI.Controls;
using System;
using Rhino;
using Eto.Drawing;
using Rhino.Runtime;

namespace RDK.Panels
{
  internal class CustomNumeric : Panel
  {
    private readonly NumericUpDownWithUnitParsing m_numeric = new NumericUpDownWithUnitParsing(supportsKeyValueEditing: true);
    private bool m_show_numeric = true;
    private bool m_dimmed;
    private bool m_row_selected;

    public NumericUpDownWithUnitParsing Numeric
    {
      get { return m_numeric; }
    }

    public bool ShowBorder
    {
      get { return m_numeric.ShowBorder; }
      set { m_numeric.ShowBorder = value; }
    }

    public bool ShowStepper
    {
      get { return m_numeric.ShowStepper; }
      set { m_numeric.ShowStepper = value; }
    }

    public double Value
    {
      get { return m_numeric.Value; }
      set { m_numeric.Value = value; }
    }
    public int DecimalPlaces
    {
      get { return m_numeric.DecimalPlaces; }
      set { m_numeric.DecimalPlaces = value; }
    }

    public NumericUpDownWithUnitParsingUpdateMode ValueUpdateMode
    {
      get { return m_numeric.ValueUpdateMode; }
      set { m_numeric.ValueUpdateMode = value; }
    }

    public bool ShowNumeric
    {
      get => m_show_numeric;
      set
      {
        if (value == m_show_numeric)
          return;
        // Hiding drops the control from Content; showing puts it back only when Content is empty.
        if (!value)
          Content = null;
        else if (Content == null)
          Content = m_numeric;
        m_show_numeric = value;
      }
    }

    public bool Dimmed
    {
      get => m_dimmed;
      set
      {
        if (m_dimmed == value)
          return;
        m_dimmed = value;
        ApplyTextColor();
      }
    }

		public bool RowSelected
		{
			get => m_row_selected;
			set
			{
				if (m_row_selected == value)
					return;
				m_row_selected = value;

				// Only need to re-apply color if View is disabled (dimmed)
				if (m_dimmed)
					ApplyTextColor();
			}
		}

		private void ApplyTextColor()
    {
      // Only the disabled color takes the selection state, so a dimmed row can show a different
      // color when selected than when not.
      var color = m_dimmed ? RdkLightsPanel.DisabledTextColor(m_row_selected) : RdkLightsPanel.EnabledTextColor();
      m_numeric.TextColor = color;
      m_numeric.NumericTextColor = color;
    }

    public CustomNumeric()
    {
      Content = m_numeric;

			// The initial color is applied only on Windows; elsewhere the control keeps its
			// default text color until Dimmed changes.
			if (HostUtils.RunningOnWindows)
			{
				ApplyTextColor();
			}

			m_numeric.Increment = 0.01;
		}

		protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
    }

		protected override void OnKeyUp(KeyEventArgs e)
    {
      base.OnKeyUp(e);
    }

		protected override void OnLoadComplete(EventArgs e)
		{
			base.OnLoadComplete(e);

			// Subscribing here and unsubscribing in OnUnLoad keeps the static app event from
			// holding a reference to unloaded panels.
			if (HostUtils.RunningOnWindows)
				RhinoApp.AppSettingsChanged += OnAppSettingsChanged;
		}

		protected override void OnUnLoad(EventArgs e)
		{
			base.OnUnLoad(e);

			if (HostUtils.RunningOnWindows)
				RhinoApp.AppSettingsChanged -= OnAppSettingsChanged;
		}

		private void OnAppSettingsChanged(object sender, EventArgs e)
		{
			// On Windows we have just noticed the underlying control doesn't get the
			// TextColor change message (i.e., EtoLegacyWndProcHook not being called), so we'll do it here:

			var color = m_dimmed ? RdkLightsPanel.DisabledTextColor(m_row_selected) : RdkLightsPanel.EnabledTextColor();
			// Only TextColor is compared, and both colors are then set together.
			if (m_numeric.TextColor != color)
			{
				m_numeric.NumericTextColor = color;
				m_numeric.TextColor = color; // This one is because it is not "NeedingResetOnAppSettingChange"
			}
		}
	}
}
