/*
 * Hidden test command that opens a modal dialog comparing three numeric controls bound to one test
 * view model. The order-of-magnitude control writes its value into Increment, which the BoxEdit
 * control and the base numeric control are both bound to. The BoxEdit control also binds Value,
 * whose getter and setter log to the command line.
 */
using Eto.Forms;
using Rhino.Commands;
using Command = Rhino.Commands.Command;
using Rhino.UI.Controls;
using Rhino.UI.Forms;

namespace Commands.Commands.BoxEdit
{
    [Rhino.Commands.CommandStyle(Style.Hidden)]
    public class TestBoxEditNumericControl
        : Command
    {
        public static TestBoxEditNumericControl Instance => null;
        
        public override string EnglishName => "TestBoxEditNumericControl";

        protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
        {
            // The view model is tied to the active document by its runtime serial number; the
            // dialog's result is returned as the command's result.
            var vm = new TestBoxEditNumericViewModel(doc.RuntimeSerialNumber);
            var dialog = new CommandDialog {Content = new TestBoxEditNumericPanel(vm), ShowHelpButton = false};
            return dialog.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
        }

        internal class TestBoxEditNumericViewModel
            : BoxEdit.BoxEditViewModel
        {
            /// <summary>
            /// Numeric control view model built from this instance and consumed by
            /// BoxEditNumericUpDown in the panel.
            /// </summary>
            internal BoxEditNumericUpDownViewModel NudVm;

            public TestBoxEditNumericViewModel(uint documentSerialNumber) : base (documentSerialNumber)
            {
                NudVm = new BoxEditNumericUpDownViewModel(this);
            }
            double m_increment;
            public double Increment
            {
                set => SetProperty(value, ref m_increment, nameof(Increment));
                get => m_increment;
            }

            /// <summary>
            /// Static backing field, so Value is shared by every test view model and keeps its last
            /// value between runs of the command.
            /// </summary>
            static double g_value = 1.00;
            public double Value
            {
                get
                {
                    Rhino.RhinoApp.WriteLine($"Value.get({g_value})");
                    return g_value;
                }
                set
                {
                    // The setter logs the field after SetProperty has run, so the logged number is
                    // the stored value.
                    SetProperty(value, ref g_value, nameof(Value));
                    Rhino.RhinoApp.WriteLine($"Value.set({g_value})");
                }
            }
        }

        internal class TestBoxEditNumericPanel
            : Eto.Forms.Panel
        {
            public TestBoxEditNumericPanel(TestBoxEditNumericViewModel vm)
            {
                DataContext = vm;
                var nud = new BoxEditNumericUpDown(vm.NudVm);
                nud.Bind(c => c.Increment, vm, m => m.Increment);
                // Both distance controls show at most the document's distance display precision in
                // decimal places.
                nud.MaximumDecimalPlaces = vm.Document.DistanceDisplayPrecision;
                nud.UseDistanceDisplayMode = true;
                nud.Bind(c => c.Value, vm, m => m.Value);
                var baseNud = new NumericUpDownWithUnitParsing(true);
                baseNud.Bind(c => c.Increment, vm, m => m.Increment);
                baseNud.MaximumDecimalPlaces = vm.Document.DistanceDisplayPrecision;
                baseNud.Value = 1.0;
                var oomud = new NumericUpDownByOrderOfMagnitude();
                // Each change of this control's value is copied into the view model's Increment.
                oomud.ValueChanged += (sender, args) =>
                {
                    vm.Increment = oomud.Value;
                };
                oomud.SetBaseValue(1.0);
                Content = new Eto.Forms.TableLayout
                {
                    Rows =
                    {
                        new Eto.Forms.TableRow(new Eto.Forms.Label {Text = "BoxEdit NumericUpDown"}, nud),
                        new Eto.Forms.TableRow(new Eto.Forms.Label {Text = "Base class NumericUpDown" }, baseNud),
                        new Eto.Forms.TableRow(new Eto.Forms.Label {Text = "Order of Magnitude" }, oomud)
                    }
                };
            }
        }
    }
}
