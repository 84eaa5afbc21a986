// Stand-in for the host SDK's data-context binding helpers on Eto controls (declared in Eto.Forms, where the files find
// them): a binding with the context's type named and the value type left to the properties, one with default values
// and no mode (two-way), and one that shows a context value converted (one way, to the control).
using System;
using System.Linq.Expressions;

namespace Eto.Forms
{
  public static class DataContextBindingExtensions
  {
    public static DualBinding<object> BindDataContext<TWidget, TContext>(this TWidget control, Expression<Func<TWidget, object>> controlProperty,
      Expression<Func<TContext, object>> contextProperty, DualBindingMode mode, object defaultValue) where TWidget : IBindable =>
      control.BindDataContext(Binding.Property(controlProperty), Binding.Property(contextProperty), mode, defaultValue, defaultValue);

    /// <summary>The same with no default value (a form of its own, so that a call whose properties are both of type object
    /// takes it rather than Eto's, which would need its defaults filled in).</summary>
    public static DualBinding<object> BindDataContext<TWidget, TContext>(this TWidget control, Expression<Func<TWidget, object>> controlProperty,
      Expression<Func<TContext, object>> contextProperty, DualBindingMode mode) where TWidget : IBindable =>
      control.BindDataContext(controlProperty, contextProperty, mode, null);

    public static DualBinding<TValue> BindDataContext<TWidget, TContext, TValue>(this TWidget control, Expression<Func<TWidget, TValue>> controlProperty,
      Expression<Func<TContext, TValue>> contextProperty, TValue defaultControlValue, TValue defaultContextValue) where TWidget : IBindable =>
      control.BindDataContext(controlProperty, contextProperty, DualBindingMode.TwoWay, defaultControlValue, defaultContextValue);

    /// <summary>A two-way binding whose control and context both fall back to the one default value.</summary>
    public static DualBinding<TValue> BindDataContext<TWidget, TContext, TValue>(this TWidget control, Expression<Func<TWidget, TValue>> controlProperty,
      Expression<Func<TContext, TValue>> contextProperty, TValue defaultValue) where TWidget : IBindable =>
      control.BindDataContext(controlProperty, contextProperty, DualBindingMode.TwoWay, defaultValue, defaultValue);

    public static DualBinding<TValue> BindDataContext<TWidget, TContext, TSource, TValue>(this TWidget control, Expression<Func<TWidget, TValue>> controlProperty,
      Expression<Func<TContext, TSource>> contextProperty, Func<TSource, TValue> convert) where TWidget : IBindable =>
      control.BindDataContext(Binding.Property(controlProperty), Binding.Property(contextProperty).Convert(convert), DualBindingMode.OneWay);
  }
}
