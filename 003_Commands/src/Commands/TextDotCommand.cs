using System;
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.UI;
using Rhino.UI.Forms;
using Rhino.UI.ViewModels;

namespace Commands.Commands
{
  public class TextDotCommand : Rhino.Commands.Command
  {
    public override string EnglishName
    {
      get { return Rhino.UI.LOC.COMMANDNAME("Dot"); }
    }

    /// <summary>
    /// The pixel height persists between runs and is 14 on first use.
    /// </summary>
    int DefaultTextHeight
    {
      get { return Settings.GetInteger("dot_height", 14); }
      set { Settings.SetInteger("dot_height", value); }
    }

    // Store default dot as a member variable so that it is re-used
    // in any future invocations of the command.

    TextDot m_default_dot;

    TextDot DefaultDot
    {
      get
      {
        // Create a new dot if none exists
        if (null == m_default_dot)
        {
          // Create it
          m_default_dot = new TextDot("", Point3d.Origin);

          // Set the font height to last height
          // Defaults to 14 on first command usage.
          int height = this.DefaultTextHeight;
          // A non-positive stored height leaves the dot's own default font height in place.
          if (height > 0)
            m_default_dot.FontHeight = height;

          // Set the font face
          m_default_dot.FontFace = "Arial";
        }

        return m_default_dot;
      }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Create a dot view model to use for putting up a dialog with options
      var model = new TextDotViewModel(DefaultDot);

      // Display dialog to get information from the user
      Result rc = (mode == RunMode.Scripted) ? RunScript(model) : RunInteractive(model);
      if (rc != Result.Success)
        return rc;

      // Create dot from the current state
      var dot = model.CreateDotFromCurrentState(null);

      using (var gp = new GetPoint())
      {
        gp.DynamicDraw += (s, e) =>
        {
          dot.Point = e.CurrentPoint;
          var dot_color = e.Display.DisplayPipelineAttributes.ObjectColor;
          // Text and border use white on dark object colors and black on light ones, split at
          // brightness 0.65.
          var contrast_color = (dot_color.GetBrightness() < 0.65f) ? Color.White : Color.Black;
          e.Display.DrawDot(dot, dot_color, contrast_color, contrast_color);
        };
        gp.Get();

        if (gp.CommandResult() != Result.Success)
          return gp.CommandResult();

        dot.Point = gp.Point();
      }

      // The dot is placed only after a point is picked. Cancelling the point leaves the document
      // and the saved height unchanged.
      doc.Objects.Add(dot);
      doc.Views.Redraw();

      // Update the DefaultTextHeight for next time
      DefaultTextHeight = model.PixelHeight;

      return Result.Success;
    }

    /// <summary>
    /// Displays a modal dialog for editing the properties of the dot.
    /// </summary>
    internal Result RunInteractive(TextDotViewModel model)
    {
      // Create the dialog
      var dlg = new CommandDialog()
      {
        Title = Rhino.UI.Localization.LocalizeString("Dot",15),
        DataContext = model,
        // Create a new instance of the command panel
        Content = new Rhino.UI.Controls.TextDotPanel(true),
        ClientSize = new global::Eto.Drawing.Size(300, 240),
        MinimumSize = new global::Eto.Drawing.Size(300, 240),
        Resizable = true,
        FocusDefaultButtonOnLoad = false
      };

      // Show the dialog and return result
      return dlg.ShowModal(RhinoEtoApp.MainWindow);
    }

    internal Result RunScript(TextDotViewModel model)
    {
      // Start with CommandDialog input
      int height = model.PixelHeight;
      string font_face = model.FontFace;
      string text = null;
      string text_2 = model.Text2;
      var gs = new GetString();
      var rc = GetResult.Cancel;
      int editing_primary = 0;

      // The loop ends once primary text is entered or Enter is pressed with no text. Secondary
      // text input keeps it going.
      while (rc != GetResult.Nothing && text == null)
      {
        gs.ClearCommandOptions();
        gs.AcceptNothing(true);
        gs.SetCommandPrompt(editing_primary == 0
          ? Rhino.UI.Localization.LocalizeString("Text string",696)
          : Rhino.UI.Localization.LocalizeString("Secondary text string",697)
          );

        int font_index = gs.AddOption(Rhino.UI.Localization.LocalizeCommandOptionName("Font",700));
        int height_index = gs.AddOption(Rhino.UI.Localization.LocalizeCommandOptionName("Height",701));
        int text_2_index = gs.AddOption(
          editing_primary == 0
          ? Rhino.UI.Localization.LocalizeCommandOptionName("SecondaryText",702)
          : Rhino.UI.Localization.LocalizeCommandOptionName("DisplayText",703)
          );

        rc = gs.Get();
        switch (rc)
        {
          case GetResult.Cancel:
            return Result.Cancel;

          case GetResult.String:
            if (editing_primary == 0)
              text = gs.StringResult();
            else
              text_2 = gs.StringResult();
            break;

          case GetResult.Option:
            if (gs.OptionIndex() == font_index)
            {
              var temp_font = font_face;
              var get_rc = RhinoGet.GetString(Rhino.UI.Localization.LocalizeString("Font name",699), true, ref font_face);
              if (get_rc != Result.Success)
                return get_rc;
              // A blank font name leaves the previous font in place.
              if (string.IsNullOrWhiteSpace(font_face))
                font_face = temp_font;
            }
            else if (gs.OptionIndex() == text_2_index)
            {
              // This switches between editing the primary and the secondary string.
              editing_primary = 1 - editing_primary;
            }
            else if (gs.OptionIndex() == height_index)
            {
              // The height is limited to 1 through 100000. Its return value is ignored, so a
              // cancelled height prompt keeps the old height.
              RhinoGet.GetInteger(Rhino.UI.Localization.LocalizeString("Height",89), false, ref height, 1, 100000);
            }
            break;
        }
      }

      if (text == null)
        return Result.Nothing;

      // Update model -- this will do the right thing when we later re-use 
      // this same model to create a DotFromCurrentState.
      model.Text = text;
      model.Text2 = text_2;
      model.FontFace = font_face;
      model.PixelHeight = height;

      return Result.Success;
    }
  }

  [Rhino.Commands.CommandStyle(Style.Hidden)]
  public class DotEditCommand : TextDotCommand
  {
    public override string EnglishName
    {
      get { return Rhino.UI.LOC.COMMANDNAME("DotDCEdit"); }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Get a text dot to edit
      int sn = 0;
      // The dot to edit is found by runtime serial number, not by picking.
      Result rc = RhinoGet.GetInteger("serial number", false, ref sn);
      if (rc != Result.Success)
        return rc;
      // A number that matches no text dot makes the command fail.
      var text_dot_obj = RhinoObject.FromRuntimeSerialNumber((uint)sn) as TextDotObject;
      if (null == text_dot_obj)
        return Result.Failure;
      var ref_obj = new ObjRef(text_dot_obj);
      var dot = ref_obj.TextDot();
      if (null == dot)
        return Result.Failure;

      // Wrap the model we'll use to create a text dot by
      // setting the state to match the text dot we want to edit
      var model = new TextDotViewModel(dot);

      // Display dialog to get information from the user
      rc = (mode == RunMode.Scripted) ? RunScript(model) : RunInteractive(model);
      if (rc != Result.Success)
        return rc;

      // Create dot from the current state
      var newdot = model.CreateDotFromCurrentState(dot);

      // Replace the old text dot with the new one
      if (doc.Objects.Replace(ref_obj, newdot))
      {
        doc.Views.Redraw();
        return Result.Success;
      }

      return Result.Failure;
    }
  }
}
