/*
 * Holds three hidden test commands for editing annotations. TestBold runs an object pick in a
 * loop: its options choose a format type and an on/off state, and once an annotation is picked
 * that choice is applied to its rich text and committed. TestForceDimParts accepts a linear or
 * angular dimension and opens a modal dialog with two drop-downs bound to ForceTextVM. Each
 * drop-down change reaches a ForceTextVM setter, which writes the new position into the dimension,
 * commits the object, replaces it in the document and redraws, so edits appear while the dialog is
 * still open.
 */
using System;
using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry.Collections;
using System.Linq;
using Rhino.UI;
using Rhino.UI.Forms;
using Eto.Drawing;
using Eto.Forms;


namespace Commands.Commands.Developer.Galrivel
{
  [CommandStyle(Style.Hidden)]
  public class TestBoldCommand : Rhino.Commands.Command
  {
    /// <summary>
    /// On/off value from the State toggle; it is used by whichever format is chosen, not only bold.
    /// As an instance field it carries over between loop passes and between runs for as long as
    /// this command object lives.
    /// </summary>
    bool bold = true;
    /// <summary>
    /// Face name used by the Font format and shown inside the Font entry of the option list.
    /// </summary>
    string currentfacename = "Arial";
    /// <summary>
    /// Member order must match the order entries are added to the FormatType option list, because
    /// the list index is cast straight to this enum (0 Bold, 1 Italic, 2 Underline, 3 Font).
    /// </summary>
    enum fmttype
    {
      Bold,
      Italic,
      Underline,
      Font,
    }
    fmttype currentfmttype = fmttype.Bold;

    public override string EnglishName => "TestBold";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      List<string> fmttypes;
      string fontlabel;
      OptionToggle state;

      GetObject go;
      int option_format;
      GetResult rc;
      // The getter is rebuilt on every pass so the option list and toggle show values changed in
      // the previous pass; choosing an option loops again, and any other result ends the loop.
      do
      {
        fmttypes = new List<string>(3);
        fmttypes.Add("Bold");
        fmttypes.Add("Italic");
        fmttypes.Add("Underlined");
        // Example: face name Times New Roman gives the entry Font_Times_New_Roman.
        fontlabel = "Font_" + currentfacename;
        fontlabel = fontlabel.Replace(' ', '_');
        fmttypes.Add(fontlabel);

        state = new OptionToggle(bold, "no", "yes");
        go = new GetObject();
        go.SetCommandPrompt("Pick annotation");
        option_format = go.AddOptionList("FormatType", fmttypes, (int)currentfmttype);
        go.AddOptionToggle(Rhino.UI.Localization.LocalizeCommandOptionName("State", 1309), ref state);

        rc = go.Get();
        if (rc != GetResult.Option) break;

        // Only two options are registered, so any option other than FormatType is the State
        // toggle.
        if (option_format == go.Option().Index)
        {
          currentfmttype = (fmttype)go.Option().CurrentListOptionIndex;
          if (currentfmttype == fmttype.Font)
          {
            GetString gs = new GetString();
            gs.SetCommandPrompt("Font");
            gs.SetCommandPromptDefault(currentfacename);
            // A literal string keeps spaces in the face name; any result other than a string
            // leaves the previous face name in place.
            GetResult gsrc = gs.GetLiteralString();
            if (gsrc == GetResult.String)
              currentfacename = gs.StringResult();
          }
        }
        else
        {
          bold = state.CurrentValue;
        }
      } while (true);

      // Leaving the loop on anything but an object pick, such as a cancel, ends the command
      // without changes.
      if (rc != GetResult.Object) return Result.Failure;

      ObjRef objref = go.Object(0);
      AnnotationObjectBase annotation = objref.Object() as AnnotationObjectBase;
      if (annotation == null) return Result.Failure;

      var txt = annotation.Geometry as AnnotationBase;
      var ds = txt.DimensionStyle;
      string rich = txt.RichText;

      switch(currentfmttype)
      {
        case fmttype.Bold:
          txt.SetBold(bold);
          break;
        case fmttype.Italic:
          // The toggle value and its negation fill the third and fourth flags, and all other flags
          // are false; the underline case does the same with the last two flags.
          string format1 = AnnotationBase.FormatRtfString(rich, false, false, !bold, bold, false, false);
          txt.RichText = format1;
          break;
        case fmttype.Underline:
          string format2 = AnnotationBase.FormatRtfString(rich, false, false, false, false, !bold, bold);
          txt.RichText = format2;
          break;
        case fmttype.Font:
          txt.SetFacename(bold, currentfacename);
          break;
      }

      // Writes the edited annotation geometry back into the document object before the redraw.
      annotation.CommitChanges();

      doc.Views.Redraw();
      return Result.Success;
    }

  }

  [CommandStyle(Style.Hidden)]
  public class ForceTextCommand : Rhino.Commands.Command
  {
    public override string EnglishName => "TestForceDimParts";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      GetObject go = new GetObject();
      go.SetCommandPrompt("Pick a dimension");
      GetResult rc = go.Get();
      if (rc != GetResult.Object) return Result.Failure;

      ObjRef objref = go.Object(0);
      // Only linear or angular dimensions pass this check; anything else fails before the dialog
      // opens.
      LinearDimensionObject lindimobj = objref.Object() as LinearDimensionObject;
      AngularDimensionObject angdimobj = objref.Object() as AngularDimensionObject;
      if (lindimobj == null && angdimobj == null)
        return Result.Failure;

      ForceTextVM vm = new ForceTextVM(doc, objref);
      ForceTextPanel panel = new ForceTextPanel(vm);

      CommandDialog dlg = new CommandDialog()
      {
        Title = "Text and Arrows",
        Content = panel,
        MinimumSize = new Size(300, 150)
      };
      // The dialog's result becomes the command's result.
      return dlg.ShowModal(RhinoEtoApp.MainWindow);
    }
  }

  public class ForceTextPanel : Panel
  {
    public ForceTextPanel(ForceTextVM vm)
    {
      // Setting DataContext first lets the two BindDataContext calls resolve against this view
      // model.
      DataContext = vm;

      var arrows_dd = new EnumDropDown<Dimension.ForceArrow>();
      // Selecting a value writes through the ForceArrow setter, which updates the document
      // immediately.
      arrows_dd.SelectedValueBinding.BindDataContext((ForceTextVM m) => m.ForceArrow);

      var text_dd = new EnumDropDown<Dimension.ForceText>();
      text_dd.SelectedValueBinding.BindDataContext((ForceTextVM m) => m.ForceText);

      TableLayout table_layout = new TableLayout();
      table_layout.Spacing = new Size(5, 5);
      table_layout.Rows.Add(new TableRow(new TableCell(new Label() { Text = "Arrows: " }), arrows_dd));
      table_layout.Rows.Add(new TableRow(new TableCell(new Label() { Text = "Text: " }), text_dd));
      table_layout.Rows.Add(null); // spacer
      Content = table_layout;
    }
  }

  public class ForceTextVM : ViewModel
  {
    RhinoDoc m_doc;
    ObjRef m_objref;
    DimensionObject m_dimension_obj;
    Guid m_objid = Guid.Empty;
    Dimension.ForceText m_force_text;
    Dimension.ForceArrow m_force_arrow;

    public ForceTextVM(RhinoDoc doc, ObjRef objref)
    {
      DimensionObject dimobj = objref.Object() as DimensionObject;
      if (dimobj == null) return;
      m_doc = doc;
      m_objref = objref;
      m_dimension_obj = dimobj;
      Dimension dim = dimobj.Geometry as Dimension;
      // Assigning through the properties runs their setters: when the dimension's value differs
      // from the field's default, it is written back, the object is committed and replaced, and
      // the views redraw.
      ForceText = dim.ForceTextPosition;
      ForceArrow = dim.ForceArrowPosition;
    }

    public Dimension.ForceText ForceText
    {
      get { return m_force_text; }
      set
      {
        // Returning on an unchanged value skips the commit, replace and redraw.
        if (m_force_text == value) return;
        m_force_text = value;
        Dimension dim = m_dimension_obj.Geometry as Dimension;
        dim.ForceTextPosition = m_force_text;
        // The object is committed, replaced in the document through the original reference, and
        // the views redrawn so the change shows while the dialog stays open.
        m_dimension_obj.CommitChanges();
        m_doc.Objects.Replace(m_objref, m_dimension_obj);
        m_doc.Views.Redraw();
      }
    }

    public Dimension.ForceArrow ForceArrow
    {
      get { return m_force_arrow; }
      set
      {
        // Same sequence as the ForceText setter, applied to the arrow position.
        if (m_force_arrow == value) return;
        m_force_arrow = value;
        Dimension dim = m_dimension_obj.Geometry as Dimension;
        dim.ForceArrowPosition = m_force_arrow;
        m_dimension_obj.CommitChanges();
        m_doc.Objects.Replace(m_objref, m_dimension_obj);
        m_doc.Views.Redraw();
      }
    }
  }
}
