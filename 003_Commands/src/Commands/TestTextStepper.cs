/*
 * Opens a modal dialog for trying out a NumericUpDownWithUnitParsing control. Text boxes and check
 * boxes edit a small view model, and the numeric control is bound to that same model, so its
 * prefix, alternate text, visibility flags and return handling follow those edits live. The
 * control's Value is bound through the dialog's DataContext, and the model prints each new value.
 * Stepping and text-change events print numbered lines so their order can be seen.
 */
using System.Runtime.CompilerServices;

using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Input;

namespace Commands.Commands
{
  [Rhino.Commands.CommandStyle(Style.Hidden)]
  public class TestTextStepper : Rhino.Commands.Command
  {
    public override string EnglishName => "TestTextStepper";

    /// <summary>
    /// A preset control with 4 decimal places, a step of 0.0001, and value updates on each text
    /// change.
    /// </summary>
    class TestNumTB : NumericUpDownWithUnitParsing
    {
      public TestNumTB()
        : base(true)
      {
        DecimalPlaces = 4;
        MaximumDecimalPlaces = 4;
        Increment = 0.0001;
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.OnTextChanged;
      }
    }
    /// <summary>
    /// Every property setter goes through SetProperty, which stores the value and reports whether
    /// it changed. The bindings below read and write these properties.
    /// </summary>
    class Model : ViewModel
    {
      public Model()
      {
      }

      private bool _IsAlternateTextVisible = true;
      public bool IsAlternateTextVisible { get => _IsAlternateTextVisible; set => SetProperty(value, ref _IsAlternateTextVisible); }

      private bool _HideAlternateTextWhenValueChanges = true;
      public bool HideAlternateTextWhenValueChanges { get => _HideAlternateTextWhenValueChanges; set => SetProperty(value, ref _HideAlternateTextWhenValueChanges); }

      private bool _WantReturn = true;
      public bool WantReturn { get => _WantReturn; set => SetProperty(value, ref _WantReturn); }

      private string _Prefix = "Δ  ";
      /// <summary>
      /// The getter turns a null prefix into an empty string, so readers of Prefix never get null.
      /// The same holds for Alternate below.
      /// </summary>
      public string Prefix { get => _Prefix ?? "";set => SetProperty(value, ref _Prefix); }

      private string _Alternate = "(alternate)";
      public string Alternate { get => _Alternate ?? ""; set => SetProperty(value, ref _Alternate); }

      private double _value = 12;
      public double Value
      {
        get => _value;
        set
        {
          // Prints only when the value really changed, so setting the same value twice logs once.
          if(SetProperty(value, ref _value))
            RhinoApp.WriteLine($"New value({_value})");
        }
      }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var model = new Model();

      // Built here with its own settings rather than from TestNumTB. The step of 0.00001 is used
      // with 4 shown decimal places.
      var numTB = new NumericUpDownWithUnitParsing(true)
      {
        Increment = 0.00001,
        DecimalPlaces = 4, MaximumDecimalPlaces = 4, ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.OnTextChanged
      };

      var aTextBox = new TextBox();
      var tbContent = new TextBox();
      var showAlternateText = new CheckBox() { Text = "Show alternate text", ThreeState = false };
      var hideWhenValueChanges = new CheckBox() { Text = "Hide alternate text when value changes", ThreeState = false };
      var wantsReturn = new CheckBox() { Text = "Want return", ThreeState = false };

      // These bindings resolve against the DataContext that the controls inherit from the dialog,
      // which is set to the model below.
      showAlternateText.CheckedBinding.BindDataContext((Model m) => m.IsAlternateTextVisible);
      hideWhenValueChanges.CheckedBinding.BindDataContext((Model m) => m.HideAlternateTextWhenValueChanges);
      wantsReturn.CheckedBinding.BindDataContext((Model m) => m.WantReturn);
      aTextBox.TextBinding.BindDataContext((Model m) => m.Prefix);
      tbContent.TextBinding.BindDataContext((Model m) => m.Alternate);
      // These bind straight to the model instance, so they work without going through the
      // DataContext.
      numTB.Bind((NumericUpDownWithUnitParsing c) => c.AlternateText, model, (Model m) => m.Alternate);
      numTB.Bind((NumericUpDownWithUnitParsing c) => c.Prefix, model, (Model m) => m.Prefix);
      numTB.Bind((NumericUpDownWithUnitParsing c) => c.IsAlternateTextVisible, model, (Model m) => m.IsAlternateTextVisible);
      numTB.Bind((NumericUpDownWithUnitParsing c) => c.HideAlternateTextWhenValueChanges, model, (Model m) => m.HideAlternateTextWhenValueChanges);
      numTB.Bind((NumericUpDownWithUnitParsing c) => c.WantReturn, model, (Model m) => m.WantReturn);
      // Value is the only control property bound through the DataContext. Its changes reach
      // Model.Value, which logs them.
      numTB.BindDataContext((NumericUpDownWithUnitParsing c) => c.Value, (Model m) => m.Value);

      // All four handlers share this counter, so lines are numbered in the order events fire, for
      // example "0->Stepping started..." followed by "1->Stepping complete!!!!".
      int writeline = 0;
      numTB.SteppingStarted += (sender, args) => RhinoApp.WriteLine($"{writeline++}->Stepping started...");
      numTB.SteppingDone += (sender, args) => RhinoApp.WriteLine($"{writeline++}->Stepping complete!!!!");
      numTB.TextChangingStarted += (sender, args) => RhinoApp.WriteLine($"{writeline++}->TextChanged started...");
      numTB.TextChangingDone += (sender, args) => RhinoApp.WriteLine($"{writeline++}->TextChanged complete!!!!");

      var dialog = new CommandDialog()
      {
        Content = new RhinoDialogTableLayout(isDynamic: false)
        {
          Rows =
          {
            aTextBox, tbContent,
            hideWhenValueChanges, showAlternateText, wantsReturn,
            numTB,
          }
        },
        DataContext = model,
        Resizable = false,
        Title = "TextStepper Test"
      };

      // The dialog's modal result is returned as the command result.
      return dialog.ShowModal(RhinoEtoApp.MainWindow);
    }
  }
}
