/*
 * Hidden test command that opens a non-modal form to exercise the Eto FontPicker. A sample label's
 * font is bound two ways to the picker's value, and two buttons clear the value or set it to the
 * default system font; each change is echoed to the console. The command returns right after
 * showing the form, which stays open on its own.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using System;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.Hidden)]
  public class TestFontPicker:Rhino.Commands.Command
  {
    public override string EnglishName => "TestFontPicker";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Label label = new Label(){Text="The quick brown fox jumped over the lazy dog"};
      FontPicker picker = new FontPicker();
      picker.ValueChanged += (sender, e) => {
        Console.WriteLine("Font changed to " + picker.Value?.FamilyName + ", "+picker.Value?.Typeface.Name);
      };
      picker.Value = null;
      // Checks that the picker reads back null after being cleared, before the binding is set up.
      if (picker.Value != null)
        throw new Exception("Value should be null!");
        label.Bind(c => c.Font, picker, p => p.Value, DualBindingMode.TwoWay);

      Button clearbutton = new Button(){Text="Clear Font"};
      clearbutton.Click += (sender, e) => {
        picker.Value = null;
      };

      Button systemfontbutton = new Button(){Text="Set to System Font"};
      systemfontbutton.Click += (sender, e) => {
        picker.Value = SystemFonts.Default();
      };
      Form form = new Form();
      form.ClientSize = new Size(200, 200);
      form.Resizable = true;
      form.Content = new StackLayout(){
        Padding = new Padding(10),
        Spacing = 5,
        Items = {"Font Picker", picker, clearbutton, systemfontbutton, label}
      };
      form.Show();
      return Result.Success;
    }
  }
}
