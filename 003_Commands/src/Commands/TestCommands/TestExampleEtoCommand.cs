/*
 * Adds one point to the document, with its coordinates taken from a shared view model. Interactive
 * runs show a semi-modal dialog whose three numeric steppers are bound to the view model's X, Y
 * and Z. Its pick button runs the view model's command to pick a point in the viewport. Scripted
 * runs ask for a point on the command line instead. Either way a non-success result returns early,
 * so the point is added only after OK or a successful pick.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Command = Rhino.Commands.Command;

namespace Commands.Commands.TestCommands
{
    [CommandStyle(Style.Hidden)]
    public class TestExampleEto : Command
    {
        public override string EnglishName => "TestExampleEto";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
           var viewModel = new ExampleEtoViewModel();

           Result rc;
           if (mode == RunMode.Interactive)
           {
              var dlg = new ExampleEtoForm {DataContext = viewModel};

              // The result is the value passed to Close, or the Cancel set in the constructor if
              // the dialog is dismissed another way.
              rc = dlg.ShowSemiModal(doc, RhinoEtoApp.MainWindow);
           }

           else
           {
              rc = RhinoGet.GetPoint("Pick a point", false, out Point3d point);
              if (rc == Result.Success)
              {
                 viewModel.Point = point;
              }
           }

           if (rc != Result.Success)
           {
              return rc;
           }

           // AddPoint returns Guid.Empty when nothing was added, which becomes Failure with no
           // redraw.
           if (Guid.Empty == doc.Objects.AddPoint(viewModel.Point))
           {
              return Result.Failure;
           }
           doc.Views.Redraw();
           return Result.Success;
        }
    }

    class ExampleEtoForm : Dialog<Result>
    {
        public ExampleEtoForm()
        {
            this.Title = "Eto Example";
            this.Resizable = true;
            // Default result, so closing by the window frame or Escape reports Cancel.
            this.Result = Result.Cancel;

            var xBox = 
               new NumericStepper
               {
                  DecimalPlaces = 5,
                  Increment = 0.1
               };
            // Bound to the DataContext, so the steppers show and write the view model's values
            // once the command assigns it.
            xBox.ValueBinding.BindDataContext((ExampleEtoViewModel m) => m.X);

            var yBox =
               new NumericStepper
               {
                  DecimalPlaces = 5,
                  Increment = 0.1
               };
            yBox.ValueBinding.BindDataContext((ExampleEtoViewModel m) => m.Y);

            var zBox =
               new NumericStepper
               {
                  DecimalPlaces = 5,
                  Increment = 0.1
               };
            zBox.ValueBinding.BindDataContext((ExampleEtoViewModel m) => m.Z);
            
            var pickPointButton =
               new Button { Text = "Pick Point >>" };
            pickPointButton.BindDataContext(c => c.Command, (ExampleEtoViewModel m) => m.PickPointCommand);

            //lay out all the controls
            var layout = new PropertyLayout
            {
               Spacing = new Size(5, 5)
            };
            layout.AddPropertyRow("X:", xBox);
            layout.AddPropertyRow("Y:", yBox);
            layout.AddPropertyRow("Z:", zBox);
            // A null label leaves the label column empty, so the button lines up under the
            // steppers.
            layout.AddPropertyRow(null, pickPointButton);

            DefaultButton = new Button { Text = "OK" };
            DefaultButton.Click += OkButton_Click;

            AbortButton = new Button { Text = "C&ancel" };
            AbortButton.Click += CancelButton_Click;

            var buttonLayout = new StackLayout
            {
               Orientation = Orientation.Horizontal,
               Spacing = 5,
               Items = { null, DefaultButton, AbortButton }
            };


            Content =
               new StackLayout
               {
                  Padding = new Padding(10),
                  Spacing = 5,
                  HorizontalContentAlignment = HorizontalAlignment.Right,
                  Items = { layout, null, buttonLayout }
               };
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
           Close(Result.Success);
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
           Close(Result.Cancel);
        }
    }

    class ExampleEtoViewModel : ViewModel
    {
        /// <summary>
        /// All three coordinate properties read and write this one struct.
        /// </summary>
        Point3d m_point = Point3d.Origin;
        public ExampleEtoViewModel()
        {
           // If the pick is cancelled the current point is kept.
           PickPointCommand = new RelayCommand<object>(obj =>
           {
              var rc = RhinoGet.GetPoint("Location for new point", false, out var pt);
              if(rc != Result.Success)
              {
                 return;
              }

              Point = pt; //set the public Point, which will raise changed.
           });
        }

        public System.Windows.Input.ICommand PickPointCommand { get; }

        public double X
        {
           get => m_point.X;
           // Each axis setter passes the whole point by reference to a base-class helper.
           set => SetPropertyX(value, ref m_point);
        }

        public double Y
        {
           get => m_point.Y;
           set => SetPropertyY(value, ref m_point);
        }

        public double Z
        {
           get => m_point.Z;
           set => SetPropertyZ(value, ref m_point);
        }

        public Point3d Point
        {
           get => m_point;
           set
           {
              // After the point is replaced, all three axis properties are raised so the bound
              // steppers refresh; picking (1, 2, 3) updates all three boxes at once.
              SetProperty(value, ref m_point);
              RaisePropertyChanged(nameof(X));
              RaisePropertyChanged(nameof(Y));
              RaisePropertyChanged(nameof(Z));
           }
        }
    }
}
