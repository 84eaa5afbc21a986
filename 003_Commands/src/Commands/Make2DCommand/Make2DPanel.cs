/*
 * Builds an Eto panel of Make2D options in which each input control binds through the data context
 * to a Make2DProperties object. The panel keeps no values of its own: controls read and write
 * those properties once a Make2DProperties is set as its DataContext. Label text is looked up by
 * numeric id from this assembly's localized strings. Controls are stacked top to bottom under
 * separators for view, projection, options and layer name.
 */
using System.Reflection;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using Eto.Drawing;

namespace Commands.Commands.Make2DCommand
{
  public class Make2DPanel : Panel
  {
    /// <summary>
    /// Passed to every LocalizeString call so each id is resolved against this assembly's string
    /// resources.
    /// </summary>
    static readonly Assembly g_assembly = typeof(Make2DPanel).Assembly;

    /// <summary>
    /// isClippingPlanes is applied once as the clipping-plane checkbox's Enabled value. It has no
    /// binding, so unlike the rectangle and register boxes it does not follow later property
    /// changes.
    /// </summary>
    public Make2DPanel(bool isClippingPlanes)
    {
      LabelSeparator viewLabel = new LabelSeparator {Text = Localization.LocalizeString("View", g_assembly, 708) };
      LabelSeparator projectionLabel = new LabelSeparator {Text = Localization.LocalizeString("Projection", g_assembly, 814) };
      LabelSeparator optionsLabel = new LabelSeparator{Text = Localization.LocalizeString("Options", g_assembly, 815) };
      LabelSeparator layerNameLabel = new LabelSeparator{Text = Localization.LocalizeString("Layer name", g_assembly, 816) };

      DropDown views = new DropDown();
      // DataStore fills the list from ViewsNames and the selected index binds to ViewIndex, so
      // ViewIndex is a position within that same list.
      views.BindDataContext(c => c.DataStore, (Make2DProperties m) => m.ViewsNames);
      views.SelectedIndexBinding.BindDataContext((Make2DProperties m) => m.ViewIndex);

      //Layout Radio Buttons
      EnumRadioButtonList<LayoutStyle> layoutBtn = new EnumRadioButtonList<LayoutStyle>
      {
        Padding = 10, 
        Orientation = Orientation.Vertical,
        GetText = (LayoutStyle v) => { return Make2DProperties.LayoutLabels[v]; }
      };
      // Each option's text comes from the LayoutLabels dictionary keyed by enum value, so every
      // LayoutStyle value needs an entry there.
      layoutBtn.SelectedValueBinding.BindDataContext((Make2DProperties m) => m.LayoutStyle);

      EnumRadioButtonList<OutputProperties> outputBtn = new EnumRadioButtonList<OutputProperties>
      {
        Orientation = Orientation.Vertical,
        Spacing = this.MinimumSize,
        GetText = (OutputProperties v) => { return Make2DProperties.OutputPropertiesLabels[v]; }
      };
      // Text comes from OutputPropertiesLabels the same way; the choice is then stored in
      // OutputProperties.
      outputBtn.SelectedValueBinding.BindDataContext((Make2DProperties m) => m.OutputProperties);

      CheckBox showTangents = new CheckBox {Text = Localization.LocalizeString("Tangent edges", g_assembly, 813) };
      showTangents.CheckedBinding.BindDataContext((Make2DProperties m) => m.ShowTangents);

      CheckBox createHidden = new CheckBox {Text = Localization.LocalizeString("Hidden lines", g_assembly, 821) };
      createHidden.CheckedBinding.BindDataContext((Make2DProperties m) => m.CreateHidden);

      CheckBox createScene = new CheckBox {Text = Localization.LocalizeString("Scene silhouette", g_assembly, 822) };
      createScene.CheckedBinding.BindDataContext((Make2DProperties m) => m.CreateSceneSilhouette);

      CheckBox createClipPlane = new CheckBox { Text = Localization.LocalizeString("Clipping plane intersections", g_assembly, 823), Enabled=isClippingPlanes};
      createClipPlane.CheckedBinding.BindDataContext((Make2DProperties m) => m.CreateClippingPlaneIntersections);

      CheckBox createRect = new CheckBox {Text = Localization.LocalizeString("Viewport rectangle", g_assembly, 826) };
      createRect.CheckedBinding.BindDataContext((Make2DProperties m) => m.ShowViewRectangle);
      // Enabled follows IsCPlaneLayout, so the rectangle option can only be toggled for that
      // layout; its checked state stays bound while disabled.
      createRect.BindDataContext(c => c.Enabled, (Make2DProperties m) => m.IsCPlaneLayout);

      CheckBox createGrouped = new CheckBox { Text = Localization.LocalizeString("Group output", g_assembly, 402) };
      createGrouped.CheckedBinding.BindDataContext((Make2DProperties m) => m.CreateGroup);

      CheckBox registerWithPrevious = new CheckBox { Text = Localization.LocalizeString("Register with previous", g_assembly, 1314) };
      registerWithPrevious.CheckedBinding.BindDataContext((Make2DProperties m) => m.RegisterWithPrevious);
      // Uses the same enabling rule as the rectangle checkbox.
      registerWithPrevious.BindDataContext(c => c.Enabled, (Make2DProperties m) => m.IsCPlaneLayout);

      TextBox layerName = new TextBox();
      layerName.BindDataContext(c => c.Text, (Make2DProperties m) => m.LayerName);

      ImageView preview = new ImageView { Size = new Size(70, 70) };
      // Shows whatever bitmap PreviewBitmap holds, at a fixed 70 by 70 size.
      preview.BindDataContext(c => c.Image, (Make2DProperties m) => m.PreviewBitmap);

      TableLayout layerNameTable = new TableLayout
      {
        Padding = 10, 
        Rows = { new TableRow(layerName) }
      };

      // Holds only the view dropdown; the preview is placed beside the layout radio buttons
      // instead.
      TableLayout previewAndViewsTable = new TableLayout
      {
        Padding = 10, 
        Spacing = new Size(5,5),
        Rows =
        {
          new TableRow {Cells = {  views } } 
        }
      };

      // Item order here is the on-screen order; separators and the two tables stretch to full
      // width while other items align left.
      StackLayout rootLayout = new StackLayout
      {
        HorizontalContentAlignment = HorizontalAlignment.Left, Items =
        {
          new StackLayoutItem(viewLabel, HorizontalAlignment.Stretch), 
          new StackLayoutItem(previewAndViewsTable, HorizontalAlignment.Stretch),          
          new StackLayoutItem(projectionLabel, HorizontalAlignment.Stretch),
          new TableLayout()
          {
            Rows = { new TableRow {Cells = { layoutBtn, preview } } }
          },
          new StackLayoutItem(optionsLabel, HorizontalAlignment.Stretch),
          new TableLayout
          {
            Padding = 10,
            Rows =
            {
              new TableRow(new TableCell(new Label{ Text = Localization.LocalizeString("Object properties", g_assembly, 832), TextAlignment = TextAlignment.Left }) ),
              new Panel{Padding = new Padding(20, 5, 5,5),  Content = outputBtn },
              showTangents, createHidden, createScene, createClipPlane, createRect, createGrouped, registerWithPrevious
            }
          },
          new StackLayoutItem(layerNameLabel, HorizontalAlignment.Stretch), 
          new StackLayoutItem(layerNameTable, HorizontalAlignment.Stretch)

        }
      };

      // Assigning Content places the whole stack inside this panel.
      Content = rootLayout;
    }
    
  }
}
