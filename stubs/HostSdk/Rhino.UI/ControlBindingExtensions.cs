// Stand-in for the host SDK's fluent data-context bindings of Eto controls: the binding is made (two-way) and the
// control itself comes back, so a control can be made and bound in one expression.
using System;
using System.Linq.Expressions;
using Eto.Forms;

namespace Rhino.UI
{
  public static class ControlBindingExtensions
  {
    public static TControl BindDataContext<TControl, TContext, TValue>(this TControl control, Expression<Func<TControl, TValue>> controlProperty,
      Expression<Func<TContext, TValue>> contextProperty) where TControl : Control
    {
      control.BindDataContext(controlProperty, contextProperty, DualBindingMode.TwoWay);
      return control;
    }

    public static TControl BindDataContext<TControl, TValue>(this TControl control, Expression<Func<TControl, TValue>> controlProperty,
      IndirectBinding<TValue> contextBinding) where TControl : Control
    {
      control.BindDataContext(controlProperty, contextBinding, DualBindingMode.TwoWay);
      return control;
    }

    public static TControl BindDataContext<TControl, TValue>(this TControl control, IndirectBinding<TValue> controlBinding,
      IndirectBinding<TValue> contextBinding) where TControl : Control
    {
      control.BindDataContext(controlBinding, contextBinding, DualBindingMode.TwoWay);
      return control;
    }
  }
}
