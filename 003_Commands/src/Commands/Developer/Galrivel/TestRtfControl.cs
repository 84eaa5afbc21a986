/*
 * A developer test panel for an annotation's rich text. The user types raw text, and Update writes
 * it into the annotation with SetRichText, replaces the object in the document and redraws. The
 * panel then shows the recomposed rich text, the plain text and, for dimensions, the user text.
 * Only RawText is stored by the view model. The other three values are computed from the geometry
 * and refresh only when UpdateText raises their names.
 */
using Eto.Forms;
using System;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;

namespace Commands.Commands.Developer.Galrivel
{
  public class TestTextStringPanel : Panel
  {
    public TestTextStringPanel(TestTextStringVM vm)
    {
      DataContext = vm;

      // This is the only editable area, and its text reaches the annotation only when Update is
      // pressed.
      TextArea raw_textarea = new TextArea { Size = new Eto.Drawing.Size(-1, 200) };
      raw_textarea.TextBinding.BindDataContext<TestTextStringVM>(m => m.RawText);

      // The read-only areas bind to getter-only properties, so they change only when a property
      // change is raised.
      TextArea rtf_output_textarea = new TextArea { ReadOnly = true, Size = new Eto.Drawing.Size(-1, 200) };
      rtf_output_textarea.TextBinding.BindDataContext<TestTextStringVM>(m => m.ParsedText);

      TextArea user_plaintext_textarea = new TextArea { ReadOnly = true, Size = new Eto.Drawing.Size(-1, 60) };
      user_plaintext_textarea.TextBinding.BindDataContext<TestTextStringVM>(m => m.PlainUserText);

      TextArea plain_textarea = new TextArea { ReadOnly = true, Size = new Eto.Drawing.Size(-1, 60) };
      plain_textarea.TextBinding.BindDataContext<TestTextStringVM>(m => m.PlainText);

      var update_button = new Button { Text = "Update" };
      update_button.Click += Updatebutton_Click;

      TableLayout layout = new TableLayout() { Spacing = new Eto.Drawing.Size(5, 5) };
      layout.Rows.Add(new TableRow(new TableCell(new Label { Text = "Type here and press Update to change text" })));
      // The raw text row is the only row that grows with the panel's height.
      layout.Rows.Add(new TableRow { Cells = { raw_textarea }, ScaleHeight = true});
      layout.Rows.Add(new TableRow { Cells = { update_button }, ScaleHeight = false });
      layout.Rows.Add(new TableRow(new TableCell(new Label { Text = "Rtf text recomposed" })));
      layout.Rows.Add(new TableRow { Cells = { rtf_output_textarea }, ScaleHeight = false });
      layout.Rows.Add(new TableRow(new TableCell(new Label { Text = "User text" })));
      layout.Rows.Add(new TableRow { Cells = { user_plaintext_textarea }, ScaleHeight = false });
      layout.Rows.Add(new TableRow(new TableCell(new Label { Text = "Plain text" })));
      layout.Rows.Add(new TableRow { Cells = { plain_textarea }, ScaleHeight = false });

      Content = layout;
    }

    void Updatebutton_Click(object sender, EventArgs e)
    {
      // DataContext is the view model the constructor was given.
      TestTextStringVM vm = DataContext as TestTextStringVM;
      vm.UpdateText();
    }
  }

  public class TestTextStringVM : Rhino.UI.ViewModel
  {
    private Guid m_objid = Guid.Empty;
    private RhinoDoc m_doc;
    private ObjRef m_objref;
    private AnnotationObjectBase m_text_obj;
    private string m_raw_text_string = string.Empty;

    public TestTextStringVM(RhinoDoc doc, ObjRef objref)
    {
      // The fields are set only when the picked object is an annotation, and every other member
      // reads m_text_obj.
      AnnotationObjectBase textobj = objref.Object() as AnnotationObjectBase;
      if (textobj == null)
        return;

      m_doc = doc;
      m_objref = objref;
      m_text_obj = textobj;
    }

    public string RawText
    {
      get { return m_raw_text_string; }
      set { SetProperty(value, ref m_raw_text_string); }
    }

    public string ParsedText
    {
      get
      {
        // RichText is read from the current geometry, so after Update it shows the text as the
        // annotation recomposed it.
        AnnotationBase annotation = m_text_obj.Geometry as AnnotationBase;

        return annotation.RichText;
      }
    }

    public string PlainText
    {
      get
      {
        AnnotationBase annotation = m_text_obj.Geometry as AnnotationBase;
        string text = annotation.PlainText;

        return text;
      }
    }

    public string PlainUserText
    {
      get
      {
        AnnotationBase annotation = m_text_obj.Geometry as AnnotationBase;
        string text = "";
        // Only dimension types carry user text; any other annotation type returns an empty string.
        switch (annotation.AnnotationType)
        {
          case Rhino.Geometry.AnnotationType.Aligned:
          case Rhino.Geometry.AnnotationType.Angular:
          case Rhino.Geometry.AnnotationType.Diameter:
          case Rhino.Geometry.AnnotationType.Radius:
          case Rhino.Geometry.AnnotationType.Rotated:
          case Rhino.Geometry.AnnotationType.Ordinate:
          case Rhino.Geometry.AnnotationType.Angular3pt:
            {
              Dimension m_dim = annotation as Dimension;
              text = m_dim.PlainUserText;
              break;
            }
        }

        return text;
      }
    }

    public void UpdateText()
    {
      // The steps run in order: set the rich text with the annotation's existing dimension style,
      // commit the change to the object, replace the document object through the original ObjRef,
      // then redraw.
      AnnotationBase annotation = m_text_obj.AnnotationGeometry;
      DimensionStyle style = annotation.DimensionStyle;
      annotation.SetRichText(m_raw_text_string, style);
      m_text_obj.CommitChanges();
      m_doc.Objects.Replace(m_objref ,m_text_obj);
      m_doc.Views.Redraw();

      // These are raised after the replace so the getters read the committed geometry, and the
      // bound read-only areas then read the new values.
      RaisePropertyChanged("PlainText");
      RaisePropertyChanged("ParsedText");
      RaisePropertyChanged("PlainUserText");
    }
  }
}
