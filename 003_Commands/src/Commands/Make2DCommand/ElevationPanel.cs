/*
 * Lays out the controls of the elevation options dialog. Each control binds to the
 * Make2DProperties object that arrives as DataContext, so edits land directly in the model that
 * RunCommand reads after the dialog closes. The controls are stacked under two headers, output
 * options and elevation name.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using System.Reflection;

namespace Commands.Commands.Make2DCommand
{
    public class ElevationPanel : Panel
    {
        static readonly Assembly g_assembly = typeof(ElevationPanel).Assembly;

        /// <summary>
        /// isClippingPlanes is true only when the picking view has active clipping planes; it
        /// decides whether the ignore box can be used.
        /// </summary>
        public ElevationPanel(bool isClippingPlanes)
        {
            LabelSeparator outputHeader = new LabelSeparator { Text = Localization.LocalizeString("Output options", g_assembly, 780) };
            LabelSeparator nameHeader = new LabelSeparator { Text = Localization.LocalizeString("Elevation name", g_assembly, 786) };

            CheckBox createTangentEdges = new CheckBox { Text = Localization.LocalizeString("Create tangent edges", g_assembly, 788) };
            createTangentEdges.CheckedBinding.BindDataContext<Make2DProperties>(m => m.ShowTangents);
            CheckBox createHiddenLines = new CheckBox { Text = Localization.LocalizeString("Create hidden lines", g_assembly, 789) };
            createHiddenLines.CheckedBinding.BindDataContext<Make2DProperties>(m => m.CreateHidden);
            CheckBox createSceneSilhouette = new CheckBox { Text = Localization.LocalizeString("Create scene silhouette", g_assembly, 790) };
            createSceneSilhouette.CheckedBinding.BindDataContext<Make2DProperties>(m => m.CreateSceneSilhouette);
            CheckBox ignoreClippingPlanes = new CheckBox { Text = Localization.LocalizeString("Ignore clippingplanes", g_assembly, 791) };
            ignoreClippingPlanes.Enabled = isClippingPlanes;
            // The Ignore checkbox binds to CreateClippingPlaneIntersections; when it is checked,
            // RunCommand does not add the active clipping planes to the helper.
            ignoreClippingPlanes.CheckedBinding.BindDataContext<Make2DProperties>(m => m.CreateClippingPlaneIntersections);

            TextBox layerName = new TextBox();
            layerName.BindDataContext(c => c.Text, (Make2DProperties m) => m.LayerName);
            ImageView preview = new ImageView { Size = new Size( 70, 80 ) };
            preview.BindDataContext(c => c.Image, (Make2DProperties m) => m.PreviewBitmap);

            RadioButtonList projectionType = new RadioButtonList
            {
                Orientation = Orientation.Vertical,
                Spacing = MinimumSize,
                Items = {
                  Localization.LocalizeString("From input", g_assembly, 877),
                  Localization.LocalizeString("By layer", g_assembly, 878)
                }
            };
            // The selected value of the two-item radio list binds to OutputProperties.
            projectionType.SelectedValueBinding.BindDataContext<Make2DProperties>(m => m.OutputProperties);

            StackLayout stack = new StackLayout { HorizontalContentAlignment = HorizontalAlignment.Stretch };
            stack.Items.Add(outputHeader);
            // A nested table with a blank three-space first cell indents the radio list under its
            // Object properties label.
            stack.Items.Add(new TableLayout
            {
                Padding = 10,
                Rows = {
                            new TableRow(Localization.LocalizeString("Object properties", g_assembly, 879)),
                            new TableLayout{
                                        Padding = 5,
                                        Rows = {
                                                new TableRow("   ", projectionType)
                                            } }, // <- need to pad a little to the left
                            new TableRow(createTangentEdges),
                            new TableRow(createHiddenLines),
                            new TableRow(createSceneSilhouette),
                            new TableRow(ignoreClippingPlanes),
                       }
            });

            stack.Items.Add(nameHeader);
            stack.Items.Add(new TableLayout
            {
                Padding = 10,
                Rows = {
                  new TableRow(layerName)
                }
            });

            Content = stack;
        }
    }
}
