/*
 * Drives the Move UVN tool: a command that shows, hides or toggles a dockable panel, and a panel
 * whose controls feed a per-document view model that moves and smooths selected grips. Run
 * interactively, the command opens the panel. If the panel is visible and a list has been handed
 * over through ObjList, it instead commits the grip edits by replacing their owner objects.
 * Scripted runs get a Show/Hide/Toggle prompt. In the panel, the U, V and N sliders move grips
 * while dragged and spring back to zero on mouse-up, which is when the view model replaces owner
 * surfaces and stops drawing.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Controls;
using static Rhino.UI.Localization;
using Slider = Eto.Forms.Slider;

namespace Commands.Commands.MoveUvn
{
  /// <summary>
  /// Move U, V or N
  /// </summary>
  public class MoveUvnCommand : Rhino.Commands.Command
  {
    /// <summary>
    /// Set only through ObjList and null until then; while null, interactive runs just open the
    /// panel.
    /// </summary>
    TransformObjectList m_oblist = null;
    /// <summary>
    /// Static handle to the last constructed command, so code holding no command reference can
    /// still reach it.
    /// </summary>
    public static MoveUvnCommand Instance
    {
      get; private set;
      }

      public MoveUvnPanel Panel
      {
        get; set;
      }

      /// <summary>
      /// Write-only: with no getter, the list is read only inside this class.
      /// </summary>
      public TransformObjectList ObjList
      {
        set => m_oblist = value;
      }
      public MoveUvnCommand()
      {
        Instance = this;

        // Register the MoveUvnPanel panel.
        Panels.RegisterPanel(this.PlugIn, typeof(MoveUvnPanel), LocalizeString("Move UVN", 1555), Rhino.Resources.Assets.Rhino.SystemDrawing.Icons.TryGet(Rhino.Resources.ResourceIds.MoveUVNIco));
      }

      /**
      <summary>The name of the command as it appears on Rhino's command line</summary>
      <returns>The @English name of the command</returns>
      */
      public override string EnglishName
      {
        get { return LOC.COMMANDNAME("MoveUVN"); }
      }

      /// <summary>
      /// Commits grip edits. For each grip owner that is a Brep, mesh, curve, morph control or
      /// SubD, GripUpdate with true replaces the owner with its edited form and deletes the
      /// original. Owners of any other type are passed over.
      /// </summary>
      void ReplaceOwnerSurfaces(RhinoDoc doc)
      {
        if (doc == null || m_oblist == null)
        {
          return;
        }

        var owner_objects = m_oblist.GripOwnerArray();

        int count = owner_objects.Length;
        for (int i = 0; i < count; i++)
        {
          RhinoObject obj = owner_objects[i];
          if (ObjectType.Brep == obj.ObjectType || ObjectType.Mesh == obj.ObjectType || ObjectType.Curve == obj.ObjectType|| ObjectType.MorphControl == obj.ObjectType || ObjectType.SubD == obj.ObjectType)
          {
            doc.Objects.GripUpdate(obj, true);
          }
        }
        // Cleared even when no owner matched, so a later run cannot commit the same owners twice;
        // the field itself stays non-null.
        m_oblist.Clear();
      }

    /// <summary>
    /// Runs a command-line version of Move UVN, in case the panel isn't visible.
    /// </summary>
    /// <param name="bVisible">Whether the panel is currently visible</param>
    /// <returns>the command result</returns>
    protected Result RunCommandLine(bool bVisible)
    {
      // Builds the prompt from the localized command name and the current state, for example
      // "<name> window is hidden. New value".
      var question = string.Format(LocalizeString("{0} window is {1}. New value", 178),
        LocalizeCommandName(EnglishName),
        bVisible ? LocalizeString("visible", 179) : LocalizeString("hidden", 180));
      var gs = new GetOption();

      gs.SetCommandPrompt(question);

      var index_show = gs.AddOption(Rhino.UI.Localization.LocalizeCommandOptionName("Show", 666));
      var index_hide = gs.AddOption(Rhino.UI.Localization.LocalizeCommandOptionName("Hide", 669));
      var index_toggle = gs.AddOption(Rhino.UI.Localization.LocalizeCommandOptionName("Toggle", 670));

      gs.Get();

      // A cancel or any other non-success from Get is passed straight back, and the panel is left
      // as it was.
      if (gs.CommandResult() != Result.Success)
      {
        return gs.CommandResult();
      }

      CommandLineOption res = gs.Option();
      if (res.Index == index_show)
      {
        Panels.OpenPanel(MoveUvnPanel.PanelId);
      }
      else if (res.Index == index_hide)
      {
        Panels.ClosePanel(MoveUvnPanel.PanelId);
      }
      else if (res.Index == index_toggle)
      {
        // Toggle flips relative to the visibility read when the command started; it is not queried
        // again here.
        if (bVisible)
        {
          Panels.ClosePanel(MoveUvnPanel.PanelId);
        }
        else
        {
          Panels.OpenPanel(MoveUvnPanel.PanelId);
        }
      }
      else
      {
        // Reached only if the returned index matches none of the three options added above.
        return Result.Failure;
      }
      return Result.Success;
    }


    /// <summary>
    /// The actual command.
    /// </summary>
    /// <param name="doc">The document that is used for the command</param>
    /// <param name="mode">enum tells us if we are being run as a macro or from
    /// the actual user interface.</param>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Read once and reused by both the interactive and the command-line paths.
      var bVisible = Panels.IsPanelVisible(MoveUvnPanel.PanelId, true);

      if (mode == RunMode.Interactive)
      {
        // Both conditions are needed to commit. With no list, or with the panel hidden, the run
        // only opens the panel and leaves any list untouched.
        if (m_oblist != null && bVisible)
        {
          ReplaceOwnerSurfaces(doc);
        }
        else
        {
          Panels.OpenPanel(MoveUvnPanel.PanelId);
        }
        return Result.Success;
      }
      // Non-interactive runs use the option prompt, so a macro can show, hide or toggle the panel.
      return RunCommandLine(bVisible);
    }
  }

  /// <summary>
  /// Move U, V or N panel
  /// </summary>
  [System.Runtime.InteropServices.Guid("A4210A3D-B39C-4D63-80D9-61D1F45E7CD2")]
  public class MoveUvnPanel : RhinoPanelScrollable, IHelp
  {

    /// <summary>
    /// U, V and N move sliders, each ranging from -64 to 64. Every move passes all three current
    /// values together.
    /// </summary>
    readonly Slider m_u_slider;
    readonly Slider m_v_slider;
    readonly Slider m_n_slider;
    /// <summary>
    /// Mirrors Vm.SliderScale in both directions through the two handlers in the constructor.
    /// </summary>
    readonly NumericUpDownByOrderOfMagnitude m_scale_edit;

    /// <summary>
    /// Smoothing sliders, ranging from 0 to 100, for the U and V directions.
    /// </summary>
    readonly Slider m_u_smooth_slider;
    readonly Slider m_v_smooth_slider;

    /// <summary>
    /// Manager of the Uvn settings
    /// </summary>
    private MoveUvnViewModel Vm { get; }


    /// <summary>
    /// Every RhinoUserControl needs to provide a unique Guid
    /// </summary>
    public static Guid PanelId => typeof(MoveUvnPanel).GUID;

    /// <summary>
    /// Public constructor.
    /// </summary>
    public MoveUvnPanel(RhinoDoc doc)
    {
      // One view model per document, kept in RuntimeData and created on first request, so another
      // panel for the same document shares its settings.
      var vm = doc?.RuntimeData.GetValue(typeof(MoveUvnViewModel),
        rhinoDoc => new MoveUvnViewModel(rhinoDoc));

      Vm = vm;
      // Setting DataContext lets the radio list and the symmetry check boxes bind two-way to
      // MoveMode, USymmetry and VSymmetry.
      DataContext = vm;

      var tbl_ctrl = new TableLayout
      {
        Spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.SpacingSmall),
        Rows =
        {
          NewUvnTableRow(LocalizeString("U", 1075), MoveUvnViewModel.EMoveDir.MdWest, MoveUvnViewModel.EMoveDir.MdEast, out this.m_u_slider),
          NewUvnTableRow(LocalizeString("V", 1076), MoveUvnViewModel.EMoveDir.MdSouth, MoveUvnViewModel.EMoveDir.MdNorth, out this.m_v_slider),
          NewUvnTableRow(LocalizeString("N", 1077), MoveUvnViewModel.EMoveDir.MdDown, MoveUvnViewModel.EMoveDir.MdUp, out this.m_n_slider)
        }
      };

      this.m_scale_edit = RhinoLayout.NewNumericUpDownByOrderOfMagnitude(Vm.SliderScale, forceForEmptyField: true);
      // This handler and the next keep the edit and Vm.SliderScale in step. Each checks the
      // property name, so changes to other properties are ignored.
      this.m_scale_edit.PropertyChanged += (sender, args) => {
        if (args.PropertyName.Equals(nameof(this.m_scale_edit.Value), StringComparison.Ordinal))
        {
          Vm.SliderScale = this.m_scale_edit.Value;
        }
      };
      this.Vm.PropertyChanged += (sender, args) => {
        if (args.PropertyName.Equals(nameof(Vm.SliderScale), StringComparison.Ordinal))
        {
          this.m_scale_edit.SetBaseValue(Vm.SliderScale);
        }
      };
      var scale_ctrl = RhinoLayout.LabelTableLayout(LocalizeString("Scale:", 1078),
        this.m_scale_edit, stretch: false, horiz_spacing: RhinoLayout.SpacingType.SpacingSmall);

      // Each quick button writes its number into the scale edit through QuickSetScale; for
      // example, ".1" sets 0.1.
      var quick_ctrl = new RhinoButtonStackLayout(Orientation.Horizontal,
        RhinoLayout.SpacingType.SpacingSmall)
      {
        Padding = RhinoLayout.Padding(RhinoLayout.PaddingType.PaddingSmall),
        Spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.SpacingSmall).Width,
        Items =
        {
          NewNumberButton("100", 100),
          NewNumberButton("10", 10),
          NewNumberButton("1", 1.0),
          NewNumberButton(".1", 0.1),
          NewNumberButton(".01", 0.01),
          NewNumberButton(".001", 0.001),
          null
        }
      };

      // Item order matters: the selected index 0, 1 or 2 is the value bound to MoveMode.
      var move_ctrl = new RadioButtonList
      {
        Orientation = Orientation.Vertical,
        Spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.SpacingSmall),
        Items =
        {
          LocalizeString("Along tangent", 1079),
          LocalizeString("Along control polygon", 1080),
          LocalizeString("Along extensions", 1081)
        }
      };
      move_ctrl.SelectedIndexBinding.BindDataContext(
        (MoveUvnViewModel m) => m.MoveMode,
        DualBindingMode.TwoWay);

      CheckBox symu_ctrl, symv_ctrl;

      var sym_ctrl = new RhinoIndentedTableLayout(RhinoLayout.SpacingType.SpacingSmall)
      {
        Rows =
        {
          (TableRow) move_ctrl ,
          (TableRow) (symu_ctrl = new CheckBox{Text = LocalizeString("U Symmetry", 1082)}),
          (TableRow) (symv_ctrl = new CheckBox{Text= LocalizeString("V Symmetry", 1083)})
      }
      };
      symu_ctrl.CheckedBinding.BindDataContext((MoveUvnViewModel m) => m.USymmetry, DualBindingMode.TwoWay);
      symv_ctrl.CheckedBinding.BindDataContext((MoveUvnViewModel m) => m.VSymmetry, DualBindingMode.TwoWay);


      this.m_u_smooth_slider = NewSmoothingSlider();
      this.m_v_smooth_slider = NewSmoothingSlider();

      var sm_ctrl = new RhinoIndentedTableLayout(RhinoLayout.SpacingType.SpacingSmall)
      {
        Rows =
        {
          RhinoLayout.LabelRow(LocalizeString("U", 1086), this.m_u_smooth_slider),
          RhinoLayout.LabelRow(LocalizeString("V", 1087), this.m_v_smooth_slider)
      }
      };

      var tbl_panel = new RhinoPanelTableLayout
      {
        Rows =
        {
          (TableRow) tbl_ctrl,
          scale_ctrl,
          (TableRow) quick_ctrl,
          RhinoLayout.NewLabelSeparator(LocalizeString("UV Move mode:", 1084)),
          sym_ctrl,
          RhinoLayout.NewLabelSeparator(LocalizeString("Smoothing:", 1085)),
          sm_ctrl,
          null // stretch row
  }
      };
      Content = tbl_panel;

      // Ctrl+Z, Ctrl+Y and the modifier state are handled from the panel's content.
      Content.KeyDown += (sender, e) => OnKeyChange(true, e);
      Content.KeyUp += (sender, e) => OnKeyChange(false, e);

      this.LoadComplete += (sender, e) =>
      {
        Padding = 0;
      };
    }

    /// <summary>
    /// New 3-element row for Uvn
    /// </summary>
    private TableRow NewUvnTableRow(
      string labelText,
      MoveUvnViewModel.EMoveDir leftDir,
      MoveUvnViewModel.EMoveDir rightDir,
      out Slider slider)
    {
      // Builds the row as a label, a "<" button for leftDir, a ">" button for rightDir, then the
      // slider. The slider is also returned through the out parameter, so the constructor can
      // store it in a readonly field.
      var tbl_row = new TableRow(
        RhinoLayout.NewLabel(labelText),
        NewDirectionButton("<", leftDir),
        NewDirectionButton(">", rightDir),
        slider = NewUvnSlider()
      );
      return tbl_row;
    }

    /// <summary>
    /// New Direction button
    /// </summary>
    private Button NewDirectionButton(string text, MoveUvnViewModel.EMoveDir dir)
    {
      var edit_btn = new Button { Text = text, Size = new Size(20, 15) };
      edit_btn.Click += (sender, e) => OnClickDir(dir);
      return edit_btn;
    }

    /// <summary>
    /// New Uvn slider
    /// </summary>
    private Slider NewUvnSlider()
    {
      // Ticks fall every 16, giving four on each side of the zero rest position.
      var slider = new Slider { TickFrequency = 16, MinValue = -64, MaxValue = 64 };
      slider.MouseUp += (sender, e) => OnMouseUp(sender as Slider);
      slider.ValueChanged += (sender, e) => OnMoveSliderPosition(sender as Slider);
      return slider;
    }

    /// <summary>
    /// New number button
    /// </summary>
    private Button NewNumberButton(string text, double scale)
    {
      var edit_btn = new Button
      {
        Text = text,
        Width = 35,
        Height = 20,
      };
      edit_btn.Click += (sender, e) => QuickSetScale(scale);
      return edit_btn;
    }

    /// <summary>
    /// New smoothing slider
    /// </summary>
    private Slider NewSmoothingSlider()
    {
      // Ticks fall every 10; the slider value goes to SmoothSelectedGrips unchanged.
      var slider = new Slider { TickFrequency = 10, MinValue = 0, MaxValue = 100 };
      slider.MouseUp += (sender, e) => OnMouseUp(slider);
      slider.ValueChanged += (sender, e) => OnMoveSliderPosition(slider);
      return slider;
    }

    /// <summary>
    /// Input scale value
    /// </summary>
    private void QuickSetScale(double value)
    {
      this.m_scale_edit.SetBaseValue(value);
    }

    /// <summary>
    /// On key down press or up
    /// </summary>
    /// <param name="bDown"></param>
    /// <param name="args"></param>
    private void OnKeyChange(bool bDown, KeyEventArgs args)
    {
      // Ctrl+Z and Ctrl+Y go to Rhino's undo and redo commands. Any other key press, and every key
      // release, only refreshes the Shift and Control flags in the view model.
      if (bDown)
      {
        if (args.IsKeyDown(Keys.Z, Keys.Control))
        {
          // Passing false turns off echoing of the script on the command line.
          RhinoApp.RunScript("_undo", false);
        }
        else if (args.IsKeyDown(Keys.Y, Keys.Control))
        {
          RhinoApp.RunScript("_redo", false);
        }
        else
        {
          Vm.ShiftKey = args.IsKeyDown(Keys.None, Keys.Shift);
          Vm.ControlKey = args.IsKeyDown(Keys.None, Keys.Control);
        }
      }
      else
      {
        Vm.ShiftKey = args.IsKeyDown(Keys.None, Keys.Shift);
        Vm.ControlKey = args.IsKeyDown(Keys.None, Keys.Control);
      }
    }


    /// <summary>
    /// Mouse up, move back to zero point
    /// </summary>
    private void OnMouseUp(Slider slider)
    {
      // Mouse-up ends a drag: the view model commits the owners and stops drawing, then the slider
      // returns to 0. That reset raises ValueChanged, but OnMoveSliderPosition ignores a zero
      // value, so no extra move is made.
      Vm.ReplaceOwnerSurfaces();
      Vm.EnableDraw(false);

      slider.Value = 0;
      slider.Invalidate();
    }

    /// <summary>
    /// Move by slider position
    /// </summary>
    private void OnMoveSliderPosition(Slider slider)
    {
      // Zero is the rest position, and skipping it keeps the mouse-up reset from triggering a
      // move.
      if (slider.Value == 0)
      {
        return;
      }

      // A reference comparison identifies the sender. A smoothing slider passes axis 0 for U or 1
      // for V with its own value. Any other slider is a move slider and sends all three move
      // values; for example, U at 20 with V and N at 0 sends (20, 0, 0).
      if (this.m_u_smooth_slider == slider)
      {
        Vm.SmoothSelectedGrips(0, this.m_u_smooth_slider.Value);
      }
      else if (this.m_v_smooth_slider == slider)
      {
        Vm.SmoothSelectedGrips(1, this.m_v_smooth_slider.Value);
      }
      else
      {
        Vm.MoveSelectedGripsRelative(this.m_u_slider.Value, this.m_v_slider.Value, this.m_n_slider.Value);
      }
    }

    /// <summary>
    /// UVN move direction button event
    /// </summary>
    private void OnClickDir(MoveUvnViewModel.EMoveDir dir)
    {
      // Makes one move in a fixed direction. The button pairs are West/East for U, South/North for
      // V, and Down/Up for N.
      Vm.MoveSelectedGrips(dir);
    }

    public string HelpUrl => "commands/moveuvn.htm";
  }
}
