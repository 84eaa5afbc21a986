/*
 * A numeric up-down for the box editor. It binds its display state to a per-field view model and
 * sends each value the user enters back through that view model's Set. It reformats itself when
 * the parent view model's unit system changes. Any key press marks the view model to override
 * relative mode.
 */
using System;
using System.Linq.Expressions;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Controls;

namespace Commands.Commands.BoxEdit
{
  sealed class BoxEditNumericUpDown : NumericUpDownWithUnitParsing
  {
    public BoxEditNumericUpDown(BoxEditNumericUpDownViewModel vm)
      : base(true)
    {
      // Attach runs first because the ControlValue and RelativeValue properties and the KeyDown
      // handler all read the view model from DataContext.
      Attach(vm);
      Size = new Size(80, -1);
      
      MaximumDecimalPlaces = 3;
      // The limits are the float range, which matches the range check in the view model's Set that
      // decides whether a value is stored.
      MinValue = float.MinValue;
      MaxValue = float.MaxValue;
      AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 833);

      ValueChanged += (sender, args) =>
      {
        // Every change goes through Set, which updates the absolute or relative value and raises
        // Value, and the view model passes that on to the parent's Apply.
        vm.Set(Value);
      };

      WantReturnInPanel = false;
      UseDistanceDisplayMode = true;

      KeyDown += (sender, args) => ViewModel.KeyDown();
    }

    private BoxEditNumericUpDownViewModel ViewModel => DataContext as BoxEditNumericUpDownViewModel;

    void Attach(BoxEditNumericUpDownViewModel vm)
    {
      DataContext = vm;

      this.Bind(c => c.Enabled, vm, m => m.Enabled);
      this.Bind(c => c.Prefix, vm, m => m.PrefixText);
      this.Bind(c => c.IsAlternateTextVisible, vm, m => m.ShowAlternateText);
      this.Bind(c => c.AlternateText, vm, m => m.AlternateText);
      this.Bind(c => c.RelativeValue, vm, m => m.RelativeValue);
      this.Bind(c => c.ControlValue, vm, m => m.ControlValue);
      // Decimal places come from the parent view model, so all fields of one editor share the same
      // precision.
      this.Bind(c => c.MaximumDecimalPlaces, vm.Parent, m => m.MaximumDecimalPlaces);
      this.Bind(c => c.Text, vm, m => m.Text);
      ValueBinding.BindDataContext<BoxEditNumericUpDownViewModel>(m => m.Value);

      vm.Parent.PropertyChanged += (sender, e) =>
      {
        // Only a UnitSystem change reformats; the current DistanceDisplayMode is passed along with
        // it.
        if ("UnitSystem".Equals(e.PropertyName, StringComparison.Ordinal))
          SetFormatUnitSystem(vm.Parent.UnitSystem, vm.Parent.DistanceDisplayMode);
      };
    }

    public double ControlValue
    {
      get => ViewModel.ControlValue;
      set
      {
        // The view model's value is copied into a local so SetProperty can compare it, and it is
        // written back only when SetProperty reports a change.
        double v = ViewModel.ControlValue;
        if (SetProperty(value, ref v))
          ViewModel.ControlValue = v;
      }
    }

    public double RelativeValue
    {
      get => ViewModel.RelativeValue;
      set
      {
        double v = ViewModel.RelativeValue;
        if (SetProperty(value, ref v))
          ViewModel.RelativeValue = v;
      }
    }
  }
}
