/*
 * A table layout that builds labelled input rows and keeps a list of validators to check on
 * demand. Text boxes bind to the data context through getter and setter delegates on a
 * BaseValidationStep, so the table's DataContext is expected to be the current step. Passing a
 * required predicate registers a validator for that box, and other validators can be added
 * directly. Validate checks every registered validator, focuses the first failing control and
 * shows a single error message.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using System;
using System.Collections.Generic;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.UI.Views
{
  internal class ValidatingTableLayout : TableLayout
  {
    private static Color InvalidColor = Eto.Drawing.Color.FromArgb(255, 128, 128, 255);

    private static Color ValidColor = Colors.White;

    private List<ControlValidator> validators = new List<ControlValidator>();

    internal TextBox TextBox(Func<BaseValidationStep, string> getValue, Action<BaseValidationStep, string> setValue,
      Func<bool> required = null)
    {
      var textBox = new TextBox();

      textBox.TextBinding.BindDataContext(getValue, setValue);

      if (required != null)
      {
        // The rule passes when the box is hidden, when required() returns false, or when the text
        // has a non-whitespace character; for example "  " in a visible required box fails. Valid
        // and Invalid recolor the background.
        validators.Add(new ControlValidator
        {
          Target = textBox,
          Validate = () => !textBox.Visible || !required() || !string.IsNullOrWhiteSpace(textBox.Text),
          Valid = () => textBox.BackgroundColor = ValidColor,
          Invalid = () => textBox.BackgroundColor = InvalidColor
        });
      }

      return textBox;
    }

    internal TableRow AddTextRow(string label, Func<BaseValidationStep, string> getValue, Action<BaseValidationStep, string> setValue,
      Func<bool> required = null)
    {
      return AddRow(label, TextBox(getValue, setValue, required));
    }

    internal TableRow AddTextRow(Label label, Func<BaseValidationStep, string> getValue, Action<BaseValidationStep, string> setValue,
      Func<bool> required = null)
    {
      return AddRow(label, TextBox(getValue, setValue, required));
    }

    internal TableRow AddRow(Label label, Control control)
    {
      // The label cell does not scale and the control cell scales in width, so extra horizontal
      // space goes to the input.
      var row = new TableRow(new TableCell(label, false), new TableCell(control, true));
      Rows.Add(row);
      return row;
    }

    internal TableRow AddRow(string label, Control control)
    {
      var heading = new Label { Text = label, Style = "heading justified" };
      return AddRow(heading, control);
    }

    internal void AddValidator(ControlValidator validator)
    {
      validators.Add(validator);
    }

    internal bool Validate()
    {
      bool retVal = true;
      foreach (var validator in validators)
      {
        // IsValid is read before the && with retVal, so every validator is evaluated even after
        // one fails. Only the first failure gets focus because retVal is still true at that point.
        bool inputIsValidatedAsExpected = validator.IsValid;
        if (!inputIsValidatedAsExpected && retVal)
        {
          validator.Target.Focus();
        }

        retVal = retVal && inputIsValidatedAsExpected;
      }

      if (!retVal)
      {
        // Shown once after the loop, however many fields failed.
        MessageBox.Show(this, Localization.LocalizeString("One or more required fields are missing.", 63), MessageBoxType.Error);
      }

      return retVal;
    }


  }
}
