/*
 * Panel and form base classes that each own a native-backed UiWithController and bind it to a
 * GenericController through the ViewModel setter. Subclasses react to the controller's DataChanged
 * event by overriding OnDataChanged, which fires once HookOnDataChanged has been called. Static
 * fields on UiWithControllers hold process-wide state shared by all instances.
 */
#pragma warning disable 1591

using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Controls;
using System.Collections.Generic;
using EventArgs = System.EventArgs;

namespace RDK.Controls.UIsWithController
{

  internal class PanelWithUiController : Panel
  {
    private readonly UiWithController ui_with_controller;

    private GenericController m_view_model;
    private bool m_hook;

    public GenericController ViewModel
    {
      get => m_view_model;
      set
      {
        m_view_model = value;
        // Passes the view model's native pointer to the native UI object; the setter dereferences
        // value, so it must be non-null.
        UnsafeNativeMethods.CRdkCmnUiWithController_SetController(ui_with_controller.CppPointer, value.CppPointer);
      }
    }

    public PanelWithUiController()
    {
      ui_with_controller = new UiWithController();
    }

    public void HookOnDataChanged()
    {
      // m_hook keeps the handler attached at most once, and UnHookOnDataChanged removes it only
      // when it is attached.
      if (!m_hook)
      {
        ui_with_controller.DataChanged += OnDataChanged;
        m_hook = true;
      }
    }

    public void UnHookOnDataChanged()
    {
      if (m_hook)
      {
        ui_with_controller.DataChanged -= OnDataChanged;
        m_hook = false;
      }
    }

    /// <summary>
    /// Empty by default; subclasses override it to refresh from the controller.
    /// </summary>
    protected virtual void OnDataChanged(object sender, Rhino.UI.Controls.DataSource.EventArgs e)
    {
    }
  }

  internal class FormWithUiController : Form
  {
    private UiWithController ui_with_controller;
    private GenericController m_view_model;
    private bool m_hook;

    public GenericController ViewModel
    {
      get => m_view_model;
      set
      {
        m_view_model = value;

        // Same binding as the panel: value must be non-null.
        UnsafeNativeMethods.CRdkCmnUiWithController_SetController(ui_with_controller.CppPointer, value.CppPointer);
      }
    }

    public FormWithUiController()
    {
      ui_with_controller = new UiWithController();
    }

    public void HookOnDataChanged()
    {
      if (!m_hook)
      {
        ui_with_controller.DataChanged += OnDataChanged;
        m_hook = true;
      }
    }

    public void UnHookOnDataChanged()
    {
      if (m_hook)
      {
        ui_with_controller.DataChanged -= OnDataChanged;
        m_hook = false;
      }
    }

    protected virtual void OnDataChanged(object sender, Rhino.UI.Controls.DataSource.EventArgs e)
    {
    }
  }

  internal class UiWithControllers
  {
    // global list & counter to manage UiWithControllers
    public static int serial_number = 0;
    /// <summary>
    /// Has no initializer, so it is null until something assigns it.
    /// </summary>
    public static List<UiWithController> UiWithControllerList;
  }
}
