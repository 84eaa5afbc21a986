/*
 * Holds two commands. DuplicateBlockDefinition asks for an existing block definition, either by
 * typed name or from a list box. It then asks for a new, unused name, through a modal dialog when
 * run interactively or on the command line otherwise. Finally it adds a new block definition built
 * from the source definition's geometry and attributes, with its base point at the origin. Its
 * view model proposes a free name and refuses to close on a taken one, and the panel keeps the
 * view model's name in step with the text box. TestTextAreaOnCollapsibleSection opens a resizable
 * dialog holding one collapsible section that contains a text area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;

namespace RDK.Commands.Developer
{
  ///<summary>
  /// The DuplicateBlockDefinition command.
  ///</summary>
  [CommandStyle(Style.ScriptRunner)]
  public class DuplicateBlockDefinitionCommand : Rhino.Commands.Command
  {

    public override string EnglishName => LOC.COMMANDNAME("DuplicateBlockDefinition");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // get number of block definitions in document
      int cnt = doc.InstanceDefinitions.Count;
      // An empty document fails at once, so the list option never shows an empty list.
      if( cnt < 1 )
      {
        RhinoApp.WriteLine(Localization.LocalizeString("No available block definitions.", 2054) );
        return Result.Failure;
      }

      // get the block definition to duplicate
      string name = "";
      using( var go = new GetString() )
      {
        go.SetCommandPrompt(Localization.LocalizeString("Enter block definition name", 2055));
        // Pressing Enter with no input returns Nothing, which is treated as a cancel.
        go.AcceptNothing(true);
        int option_index = go.AddOption(Localization.LocalizeCommandOptionName("SelectFromBlockDefinitionList", 2061));

        GetResult res = go.Get();
        if( res == GetResult.Cancel )
          return Result.Cancel;
        else if( res == GetResult.Nothing )
          return Result.Cancel;
        else if( res == GetResult.Option )
        {
          // Only one option is added, so any other option index fails.
          if( go.OptionIndex() != option_index )
            return Result.Failure;

          List<string> names = new List<string>(cnt);
          for( int i = 0; i < cnt; i++ )
          {
            names.Add(doc.InstanceDefinitions[i].Name);
          }
          // A null or non-string result from the list box becomes null through the as-cast and
          // fails at the empty-name check below.
          name =
            Dialogs.ShowListBox(Localization.LocalizeString("Block", 2056),
                                Localization.LocalizeString("Select block", 2057),
                                names) as string;
        }
        else if( res == GetResult.String )
          name = go.StringResult();
        else
          return Result.Failure;

        if( string.IsNullOrEmpty(name) )
          return Result.Failure;
      }

      // check if there is a block
      InstanceDefinition blockDefinition = doc.InstanceDefinitions.Find(name);
      // A typed name that matches no definition fails here.
      if( blockDefinition is null )
        return Result.Failure;

      // get a new name from the user
      string new_name = "";
      // In the dialog, the view model's OkToClose rejects a name that is already taken. The
      // scripted branch performs the same check itself.
      if( mode == RunMode.Interactive )
      {
        // use a modal dialog
        BlockDefinitionViewModel vm = new BlockDefinitionViewModel(doc, blockDefinition);
        BlockDefinitionNamePanel panel = new BlockDefinitionNamePanel(vm);
        CommandDialog dlg =
          new CommandDialog()
          {
            Title = Localization.LocalizeString("New Block Definition Name", 2058),
            Content = panel,
            Result = Result.Nothing,
            DataContext = vm
          };
        if( dlg.ShowModal(RhinoEtoApp.MainWindow) != Result.Success )
          return Result.Cancel;

        // Read from the panel's text box, whose text the view model mirrors.
        new_name = panel.Name;
      }
      else
      {
        // use a getstring
        using( var go = new GetString() )
        {
          go.SetCommandPrompt(Localization.LocalizeString("Enter new name for block definition", 2059));
          go.AcceptNothing(true);
          if( go.Get() != GetResult.String )
            return Result.Cancel;

          string s = go.StringResult();
          if( string.IsNullOrEmpty(s) )
            return Result.Failure;

          // Scripted runs repeat the dialog's duplicate-name check because no view model is
          // involved.
          if( doc.InstanceDefinitions.Find(s) != null )
          {
            RhinoApp.WriteLine(Localization.LocalizeString("Invalid name. A block definition with that name already exists.", 2060));
            return Result.Failure;
          }
          new_name = s;
        }
      }

      if( string.IsNullOrEmpty(new_name) )
        return Result.Failure;

      // get the objects for the selected block definition
      RhinoObject[] rhinoObjects = blockDefinition.GetObjects();
      // A definition with no objects fails rather than producing an empty block.
      if( rhinoObjects.Length < 1 )
        return Result.Failure;

      // split RhinoObjects into the objects and attributes for use when creating a block.
      List<GeometryBase> objects_to_add = new List<GeometryBase>();
      List<ObjectAttributes> attrs_to_add = new List<ObjectAttributes>();
      // Geometry and attributes are added in matching order, so index i of each list describes the
      // same object.
      foreach( RhinoObject r in rhinoObjects )
      {
        objects_to_add.Add(r.Geometry);
        attrs_to_add.Add(r.Attributes);
      }
      if( objects_to_add.Count <= 0 )
        return Result.Failure;

      // add a new block definition
      int block_definition_index = doc.InstanceDefinitions.Add(new_name, blockDefinition.Description, blockDefinition.Url, blockDefinition.UrlDescription, Point3d.Origin, objects_to_add, attrs_to_add);
      return Result.Success;
    }

    /// <summary>
    /// Supplies the suggested name for the dialog and blocks closing while that name is taken in
    /// the document.
    /// </summary>
    internal class BlockDefinitionViewModel : ViewModel
    {
      private RhinoDoc m_doc;
      public BlockDefinitionViewModel(RhinoDoc doc, InstanceDefinition blockDefinition)
      {
        m_doc = doc;
        // Finds the first free name by appending a copy suffix: for "Chair" with "Chair copy"
        // taken, it tries "Chair copy copy". Only the first suffix is localized; later ones are
        // the fixed English text.
        string name = blockDefinition.Name + Localization.LocalizeString(" copy", 2051);
        while( doc.InstanceDefinitions.Find(name) != null )
          name += " copy";
        BlockDefinitionName = name;
      }
      public string BlockDefinitionName { get; set; }

      /// <summary>
      /// Returning false after the message keeps the dialog open so the user can edit the name.
      /// </summary>
      public override bool OkToClose(object parent)
      {
        if( m_doc.InstanceDefinitions.Find(BlockDefinitionName) != null )
        {
          MessageBox.Show(Localization.LocalizeString("Invalid name. A block definition with that name already exists.", 2052));
          return false;
        }

        return base.OkToClose(parent);
      }
    }

    internal class BlockDefinitionNamePanel : Panel
    {
      TextBox m_textBox = new TextBox();

      public BlockDefinitionNamePanel(BlockDefinitionViewModel vm)
      {
        DataContext = vm;
        Content =
          new TableLayout()
          {
            Rows =
            {
              new TableRow(
                new Label()
                {
                  Text = Localization.LocalizeString("Name:", 2053)
                },
                m_textBox
              )
            }
          };

        m_textBox.Text = vm.BlockDefinitionName;
        // Updates the view model on every edit, so the duplicate check on close sees exactly what
        // is typed.
        m_textBox.TextChanged += (sender, e) =>
        {
          vm.BlockDefinitionName = m_textBox.Text;
        };
      }

      public string Name => m_textBox.Text;
    }
  }//end class

  /// <summary>
  /// The TestTextAreaOnCollapsibleSection command.
  /// </summary>
  [CommandStyle(Style.ScriptRunner)]
  public class TestTextAreaOnCollapsibleSectionCommand : Rhino.Commands.Command
  {
    public override string EnglishName => "TestTextAreaOnCollapsibleSection";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // The result starts as Nothing, so closing without a choice returns Nothing.
      CommandDialog dlg =
        new CommandDialog()
        {
          Title = "TextArea slow when sizing",
          Result = Result.Nothing,
          Resizable = true,
        };

      EtoCollapsibleSectionHolder sections = new EtoCollapsibleSectionHolder();
      sections.Add(new TextAreaSection());

      dlg.Content =
        new TableLayout()
        {
          Padding = RhinoLayout.Padding(RhinoLayout.PaddingType.MediumControl),
          Spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Tiny),
          Rows =
          {
            new TableRow(
              new TableCell(sections)
            )
            {
              // Lets the row holding the sections take extra height when the dialog is resized.
              ScaleHeight = true
            }
          }
        };

      return dlg.ShowModal(RhinoEtoApp.MainWindow);
    }

    private class TextAreaSection : EtoCollapsibleSection3
    {
      public TextAreaSection() : base()
      {
        Content = new TableLayout()
        {
          Rows =
          {
            new TableRow(
              new TableCell(new TextArea(), false)
            )
          }
        };
      }

      public override LocalizeStringPair Caption => new LocalizeStringPair("Test", "Test");

      /// <summary>
      /// Height this section reports to the section holder.
      /// </summary>
      public override int SectionHeight => 250;
    }
  }
}
