// Stand-in for the host SDK's data-context binding helpers on Eto controls (declared in Eto.Forms, where the files find
// them): a binding with the context's type named and the value type left to the properties, and one with default values
// and no mode (two-way).
using System;
using System.Linq.Expressions;

namespace Eto.Forms
{
  public static class DataContextBindingExtensions
  {
    public static DualBinding<TValue> BindDataContext<TWidget, TContext, TValue>(this TWidget control, Expression<Func<TWidget, TValue>> controlProperty,
      Expression<Func<TContext, TValue>> contextProperty, TValue defaultControlValue, TValue defaultContextValue) where TWidget : IBindable =>
      control.BindDataContext(controlProperty, contextProperty, DualBindingMode.TwoWay, defaultControlValue, defaultContextValue);

    /// <summary>A two-way binding whose control and context both fall back to the one default value.</summary>
    public static DualBinding<TValue> BindDataContext<TWidget, TContext, TValue>(this TWidget control, Expression<Func<TWidget, TValue>> controlProperty,
      Expression<Func<TContext, TValue>> contextProperty, TValue defaultValue) where TWidget : IBindable =>
      control.BindDataContext(controlProperty, contextProperty, DualBindingMode.TwoWay, defaultValue, defaultValue);
  }
}
