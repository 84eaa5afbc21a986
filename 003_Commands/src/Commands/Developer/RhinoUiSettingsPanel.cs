/*
 * Provides a panel with two numeric steppers that read and write Rhino's global UI delay settings
 * for step events and text-changing events. Every panel instance binds to one static view model,
 * created on first use, whose properties forward directly to Rhino.UI.Runtime.Settings.
 */
using System;
using Eto.Forms;
using Rhino.UI;
using Rhino;
using System.Runtime.InteropServices;
using Rhino.UI.Controls;

namespace Commands.Commands.Developer
{
  [Guid("fd64c67e-6f3a-4451-b602-320c4bb535a8")]
  public class RhinoUiSettingsPanel : Eto.Forms.Scrollable, IPanel
  {
    private static uint g_next_runtime_sn = 1;
    /// <summary>
    /// Holds no values of its own: each getter reads the global setting and each setter writes it.
    /// </summary>
    private class SettingsViewModel : Rhino.UI.ViewModel
    {
      public double StepEventsDelay
      {
        get
        {
          return Rhino.UI.Runtime.Settings.StepEventsDelay;
        }
        set
        {
          // Values within CompareEpsilon of the current setting are ignored, so a stepper writing
          // back a value it has just read raises no change notification.
          if (RhinoMath.EpsilonEquals(Rhino.UI.Runtime.Settings.StepEventsDelay, value, CompareEpsilon))
            return;
          Rhino.UI.Runtime.Settings.StepEventsDelay = value;
          RaisePropertyChanged(nameof(StepEventsDelay));
        }
      }

      public double TextChangingEventsDelay
      {
        get
        {
          return Rhino.UI.Runtime.Settings.TextChangingEventsDelay;
        }
        set
        {
          if (RhinoMath.EpsilonEquals(Rhino.UI.Runtime.Settings.TextChangingEventsDelay, value, CompareEpsilon))
            return;
          Rhino.UI.Runtime.Settings.TextChangingEventsDelay = value;
          RaisePropertyChanged(nameof(TextChangingEventsDelay));
        }
      }
    }
    private static SettingsViewModel g_view_model = null;

    private SettingsViewModel ViewModel
    {
      // Created lazily on first access and then shared by every panel instance, so all open
      // settings panels show the same values.
      get { return g_view_model ?? (g_view_model = new SettingsViewModel()); }
    }

    private uint m_runtime_sn;

    public RhinoUiSettingsPanel()
    {
      m_runtime_sn = g_next_runtime_sn++;

      DataContext = ViewModel;

      Border = BorderType.None;

      var ss = NewDelaySettingEditControl();
      // Bind defaults to two-way, so changing the stepper writes the global setting and a change
      // raised by the model updates the stepper.
      ss.Bind(c => c.Value, ViewModel, m => m.StepEventsDelay);

      var tc = NewDelaySettingEditControl();
      tc.Bind(c => c.Value, ViewModel, m => m.TextChangingEventsDelay);

      var layout = new Rhino.UI.Controls.RhinoPanelTableLayout
      {
        Rows =
        {
          new TableRow(new TableCell(new Label { Text = Localization.LocalizeString("Step update delay:", 1293) }), ss),
          new TableRow(new TableCell(new Label { Text = Localization.LocalizeString("Text changed delay:", 1294) }), tc),
          null // spacer row
        }
      };
      Content = layout;
    }

    public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
    {
    }

    public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
    {
    }

    public void PanelClosing(uint documentSerialNumber, bool onCloseDocument)
    {
    }

    static NumericStepper NewDelaySettingEditControl()
    {
      // Delays are limited to 0 through 100 in steps of 0.25 and shown with three decimals; for
      // example, three clicks up from 0 give 0.750.
      return new NumericStepper
      {
        MinValue = 0.0,
        MaxValue = 100.0,
        Increment = 0.25,
        DecimalPlaces = 3
      };
    }

  }
}
