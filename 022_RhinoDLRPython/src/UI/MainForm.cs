/*
 * Hosts a Python script editor in Rhino: a code editor sits above a tabbed Output/Variables pane,
 * and menu and toolbar commands are bound to a MainFormViewModel held in DataContext. File
 * commands go through the view model's New, Open and Save. New and Open first run the save command
 * when a non-empty buffer is modified or was never saved. Running a script passes an output
 * callback that writes to both the Rhino command line and the output box. Debug runs also pass
 * Break, which shows variables, marks the line and asks for a step choice on the Rhino command
 * line. The m_result field carries the latest step choice between Break, the step commands and the
 * close check, and typing a space, dot or parenthesis asks CodeComplete for completions or a doc
 * string.
 */
#pragma warning disable CA1416

using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Eto;
using Eto.CodeEditor;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Resources;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.CodeEditor;
using RhinoDLR_Python;
using UI.ViewModels;
using OpenFileDialog = Eto.Forms.OpenFileDialog;
using SaveFileDialog = Eto.Forms.SaveFileDialog;
using Fonts = Eto.Drawing.Fonts;
using EditorConfig = Rhino.UI.CodeEditor.EditorConfig;

namespace UI
{
  /// <summary>
  /// The main editor form for running Python scripts.
  /// </summary>
  class MainForm : Form
  {
    private CodeEditor _codeEditor;
    /// <summary>
    /// Fallback editor settings built in the constructor; InitControls passes them to
    /// ReadEditorConfig, and the Options form receives them too.
    /// </summary>
    private EditorConfig defaultEditorConfig;
    PersistentEditorSettings PersistentEditorSettings;
    TabControl tabControl;
    TabPage outputTabPage;
    TabPage variablesTabPage;
    RichTextArea _outBox;
    TreeGridView variablesTgv;
    /// <summary>
    /// Latest debug step choice. Break sets it to Break, the step commands overwrite it, and the
    /// debug run resets it to NotDebugging when execution returns; the close check and
    /// dbgCmdHandler both test it against NotDebugging.
    /// </summary>
    StepResult m_result;

    /// <summary>
    /// Copies each setting from the config to the editor only where the two differ, so unchanged
    /// settings leave the control alone. Whitespace and indentation guides are switched through
    /// their Show/Hide calls rather than by assignment; this runs at startup and again whenever the
    /// Options form raises EditorConfigChanged.
    /// </summary>
    void UpdateEditor(CodeEditor e, EditorConfig c)
    {
      if (e.ReplaceTabsWithSpaces != c.ReplaceTabsWithSpaces)
      {
        e.ReplaceTabsWithSpaces = c.ReplaceTabsWithSpaces;
      }
      if (e.TabWidth != c.IndentWidthInChars)
      {
        e.TabWidth = c.IndentWidthInChars;
      }
      if (e.IsWhitespaceVisible != c.ShowWhitespace)
      {
        if (c.ShowWhitespace) e.ShowWhitespace();
        else e.HideWhitespace();
      }
      if (e.AreIndentationGuidesVisible != c.ShowIndentationGuides)
      {
        if (c.ShowIndentationGuides) e.ShowIndentationGuides();
        else e.HideIndentationGuides();
      }
      if (e.Font != c.Font)
      {
        e.Font = c.Font;
      }
    }

    /// <summary>
    /// Evaluates to null whenever DataContext is not a MainFormViewModel, so every handler that
    /// uses vm depends on the constructor having set it.
    /// </summary>
    MainFormViewModel vm => DataContext as MainFormViewModel;

    public MainForm()
    {
      PersistentEditorSettings = new PersistentEditorSettings(WhichEditor.ScriptEditor);
      // Consolas at 11 points on Windows, Menlo at 14 otherwise; if that family is not installed,
      // the first available family is used, and First throws if none exist.
      var famName = (HostUtils.RunningOnWindows) ? "Consolas" : "Menlo";
      var fontSize = (HostUtils.RunningOnWindows) ? 11f : 14f;
      var fm = Fonts.AvailableFontFamilies.FirstOrDefault(ff => ff.Name == famName)
        ?? Fonts.AvailableFontFamilies.First();
      defaultEditorConfig = new EditorConfig
      {
        ReplaceTabsWithSpaces = true,
        IndentWidthInChars = 4,
        ShowWhitespace = false,
        ShowIndentationGuides = false,
        Font = new Font(fm, fontSize),
      };

      // DataContext is set before InitControls so the bindings created there resolve against this
      // view model.
      DataContext = new MainFormViewModel();
      InitControls();
      // Subscribing here needs _codeEditor, which only exists after InitControls has run.
      _codeEditor.Shown += (s,e) =>
      {
        _codeEditor.Focus();
      };
      // The view model pulls breakpoints lazily through this delegate, reading the editor's list
      // at call time.
      vm.GetBreakpoints = () => _codeEditor.Breakpoints.ToList();
      vm.New();
    }

    void InitControls()
    {
      // Every command is parented to this form. A null handler is replaced by one that shows a
      // "Not implemented" message, which is how the many placeholder entries below behave.
      Command CreateCommand(string menuText, EventHandler<EventArgs> handler, Keys? shortcut = null)
      {
        var cmd = new Command
        {
          MenuText = menuText,
          Parent = this,
        };
        cmd.Executed += handler ?? ((sender, args) => MessageBox.Show(this, "Not implemented", MessageBoxType.Information));
        if (shortcut.HasValue)
          cmd.Shortcut = shortcut.Value;
        return cmd;
      }

      _codeEditor = new CodeEditor(ProgrammingLanguage.Python, HostUtils.RunningInDarkMode);
      // Reads the stored script-editor settings, with defaultEditorConfig handed to
      // ReadEditorConfig as the fallback.
      var ec = new PersistentEditorSettings(WhichEditor.ScriptEditor).ReadEditorConfig(defaultEditorConfig);
      UpdateEditor(_codeEditor, ec);
      _codeEditor.IsBreakpointsMarginVisible = true;
      _codeEditor.IsFoldingMarginVisible = true;
      // The two-way binding keeps the editor text and the view model's EditorText in step, so
      // saving and running read what is on screen.
      _codeEditor.BindDataContext(c => c.Text, (MainFormViewModel m) => m.EditorText, DualBindingMode.TwoWay);
      _codeEditor.CharAdded += OnCharAdded;
      _codeEditor.BreakpointsChanged += _codeEditor_BreakpointsChanged;

      this.BindDataContext(c => c.Title, (MainFormViewModel m) => m.FormTitle, DualBindingMode.TwoWay);
      ClientSize = new Size(600, 600);
      Shown += (s, e) =>
        {
          // Size.Height minus ClientSize.Height is the window frame height, known only once shown;
          // with a 640 total and 600 client height, the minimum height becomes 40 + 200 = 240.
          int y = Size.Height - ClientSize.Height + 200;
          MinimumSize = new Size(400, y);
        };

      var upper = new Panel
      {
        Content = _codeEditor,
        Height = 300,
      };
      _outBox = new RichTextArea();
      _outBox.Font = new Font("Menlo", 12);
      outputTabPage = new TabPage()
      {
        Text = "Output",
        Content = _outBox
      };
      variablesTgv = new TreeGridView();
      variablesTgv.Columns.Add(new GridColumn { HeaderText = "Name", Editable = false, DataCell = new TextBoxCell(0) });
      variablesTgv.Columns.Add(new GridColumn { HeaderText = "Value", Editable = false, DataCell = new TextBoxCell(1) });
      variablesTgv.Columns.Add(new GridColumn { HeaderText = "Type", Editable = false, DataCell = new TextBoxCell(2) });
      variablesTabPage = new TabPage()
      {
        Text = "Variables",
        Content = variablesTgv
      };
      tabControl = new TabControl();
      tabControl.Pages.Add(outputTabPage);
      tabControl.Pages.Add(variablesTabPage);

      // The splitter stacks the editor over the tabs, and each panel keeps at least 100 pixels.
      var layout = new TableLayout()
      {
        Padding = new Padding(0),
        Rows =
        {
          new Splitter
          {
            Panel1 = upper,
            Panel1MinimumSize = 100,
            Panel2MinimumSize = 100,
            Panel2 = tabControl,
            Orientation = Orientation.Vertical,
          }
        }
      };

      Content = layout;

      // Declared before the New and Open handlers so their lambdas capture it; it is assigned
      // further down, before any handler can run.
      Command saveCmd = null;

      var newCmd = CreateCommand("New...", (s, e) =>
      {
        // An empty buffer is simply replaced. Otherwise a modified or never-saved buffer is saved
        // first, and the check repeats afterwards: if the save dialog was cancelled the state is
        // unchanged and New is abandoned.
        if (vm.BufferIsNotEmpty)
        {
          if (vm.Modified || vm.HasNeverBeenSaved) saveCmd.Execute();
          if (vm.Modified || vm.HasNeverBeenSaved) return;
        }
        vm.New();
      }, Application.Instance.CommonModifier | Keys.N);

      var openCmd = CreateCommand("Open...", (s, e) =>
      {
        if (vm.BufferIsNotEmpty)
        {
          if (vm.Modified || vm.HasNeverBeenSaved) saveCmd.Execute();
          if (vm.Modified || vm.HasNeverBeenSaved) return;
        }
        var fileName = GetExistingFileName();
        // An empty name means the dialog was cancelled; choosing the file already open does not
        // reopen it.
        if (fileName != "" && fileName != vm.FullPathFileName) vm.Open(fileName);
      }, Application.Instance.CommonModifier | Keys.O);
      CreateCommand("Close", null);

      saveCmd = CreateCommand("Save", (s, e) =>
      {
        // A never-saved buffer asks for a file name, and a cancelled dialog returns "" and leaves
        // the buffer unsaved.
        if (vm.HasNeverBeenSaved)
        {
          var fileName = GetNewFileName();
          if (fileName != "")
          {
            vm.SaveNew(fileName);
          }
        }
        else vm.Save(); // write file to disk
      }, Application.Instance.CommonModifier | Keys.S);

      Closed += (s, e) =>
      {
        // On close, an untitled buffer holding only whitespace is discarded; anything else goes
        // through Save, which for an untitled buffer shows the save dialog.
        if (vm.HasNeverBeenSaved && string.IsNullOrWhiteSpace(_codeEditor.Text))
          return;
        saveCmd.Execute();
      };

      CreateCommand("Save As...", null);
      CreateCommand("Save All", null);
      CreateCommand("Print...", null);
      CreateCommand("Clear List", null);
      var exitCmd = CreateCommand("Exit", null);
      CreateCommand("Undo", null).Enabled = false;
      CreateCommand("Redo", null).Enabled = false;
      CreateCommand("Cut", null);
      CreateCommand("Copy", null);
      CreateCommand("Paste", null);
      CreateCommand("Delete", null);
      CreateCommand("Select All", null);
      CreateCommand("Comment", null);
      CreateCommand("Uncomment", null);
      CreateCommand("Indent Block", null);
      CreateCommand("Unindent Block", null);
      CreateCommand("To Lower Case", null);
      CreateCommand("To Upper Case", null);
      CreateCommand("Remove Leading Spaces", null);
      CreateCommand("Remove Trailing Spaces", null);
      CreateCommand("Convert Spaces to Tabs", null);
      CreateCommand("Convert Tabs to Spaces", null);
      var findAndReplaceCmd = CreateCommand("Find and Replace...", (s, e) =>
      {
        // Each invocation builds a new Find and Replace window and wires it to the editor through
        // delegates for searching, selecting, caret position, replacing and clearing highlights.
        var fnr = new RhinoDLR_Python.FindAndReplaceForm(
          (text, matchCase, wholeWord, highlight) => _codeEditor.SearchInAll(text, matchCase, wholeWord, highlight),
          (start, length) => _codeEditor.SelectRange(start, length),
          () => _codeEditor.CurrentPosition,
          (text, start, end) => _codeEditor.ReplaceTarget(text, start, end),
          (pattern, matchCase, highlight) => _codeEditor.SearchInAll(pattern, matchCase, highlight),
          () => _codeEditor.ClearHighlights());
        fnr.Owner = this;
        // Forwards every editor selection change to this particular window so it can follow the
        // current selection.
        _codeEditor.SelectionChanged += (a, sce) =>
        {
          fnr.SelectionChangedCallback(sce.SelectionIsEmpty, sce.SelectionStart, sce.SelectionEnd, sce.SelectionText);
        };
        fnr.Show();
      });
      CreateCommand("Find Next...", null);
      CreateCommand("Find Previous...", null);
      CreateCommand("Toggle Outlining", null);
      CreateCommand("Collapse to Definitions", null);
      CreateCommand("Clear Output", null);
      // Ignored when m_result is NotDebugging. Otherwise it stores the choice and sends an empty
      // keystroke with Enter to Rhino. That Enter answers the pending prompt in Break, which
      // accepts nothing, so m_result keeps this choice. Example: Step Over sets StepOver, Enter
      // returns from go.Get without an option, and Break returns StepOver.
      var dbgCmdHandler = new Action<StepResult>(r =>
      {
        if (m_result == StepResult.NotDebugging) return;
        m_result = r;
        RhinoApp.SendKeystrokes("", true);
      });
      // When a debug run can start, it executes the script with Break as the stop callback and
      // resets the state once execution returns. While a script is paused, the same command sends
      // Continue instead.
      var startOrContinueDebugCmd = CreateCommand("SD", (s, e) =>
      {
        if (vm.CanStartDebug)
        {
          vm.ScriptIsRunning = true;
          // Clears the previous run's output; each chunk the script prints goes to the Rhino
          // command line and is appended to the output box.
          _outBox.Text = "";
          Action<string> outputCallback = txt =>
          {
            RhinoApp.Write(txt);
            _outBox.Text += txt;
          };
          vm.ExecuteScriptText(outputCallback, (ln, tgiColl) => Break(ln, tgiColl));
          // The form may have been closed during the run, so it is only brought forward if still
          // alive.
          if (!IsDisposed) BringToFront();
          m_result = StepResult.NotDebugging;
          vm.ScriptIsRunning = false;
        }
        else
          dbgCmdHandler(StepResult.Continue);
      });
      startOrContinueDebugCmd.Shortcut = Keys.F5;
      startOrContinueDebugCmd.Image = Assets.Rhino.Eto.Icons.Get(ResourceIds.StartDebuggingIco);
      startOrContinueDebugCmd.Enabled = false;
      // Enabled state, menu text and tooltip all follow the view model, so one command serves as
      // both Start and Continue.
      startOrContinueDebugCmd.BindDataContext(c => c.Enabled, (MainFormViewModel m) => m.CanStartOrContinueDebug, DualBindingMode.TwoWay, false, false);
      startOrContinueDebugCmd.BindDataContext(c => c.MenuText, (MainFormViewModel m) => m.StartOrContinueDebugText, DualBindingMode.TwoWay);
      startOrContinueDebugCmd.BindDataContext(c => c.ToolTip, (MainFormViewModel m) => m.StartOrContinueDebugText, DualBindingMode.TwoWay);

      var startWithoutDebugCmd = CreateCommand("Start Without Debugging", (s, e) =>
      {
        // Nothing runs on an empty buffer. The null stop callback means breakpoints are not
        // honoured, and focus moves to the Rhino main window for the run.
        if (vm.BufferIsNotEmpty == false)
          return;
        vm.ScriptIsRunning = true;
        RhinoApp.SetFocusToMainWindow();
        _outBox.Text = "";
        Action<string> outputCallback = txt =>
        {
          RhinoApp.Write(txt);
          _outBox.Text += txt;
        };
        vm.ExecuteScriptText(outputCallback, null);
        BringToFront();
        vm.ScriptIsRunning = false;
      });
      startWithoutDebugCmd.Shortcut = Keys.None;
      startWithoutDebugCmd.ToolTip = LOC.STR("Start Without Debugging");
      startWithoutDebugCmd.Image = Assets.Rhino.Eto.Icons.Get(ResourceIds.StartWithoutDebugingIco);
      startWithoutDebugCmd.Enabled = false;
      startWithoutDebugCmd.BindDataContext(c => c.Enabled, (MainFormViewModel m) => m.CanStartWithoutDebug, DualBindingMode.TwoWay, false, false);

      // The three step commands are enabled only while the view model reports a stop on a
      // breakpoint, which Break sets and clears.
      var stepIntoCmd = CreateCommand("Step Into", (s, e) => dbgCmdHandler(StepResult.StepIn));
      stepIntoCmd.Enabled = false;
      stepIntoCmd.BindDataContext(c => c.Enabled, (MainFormViewModel m) => m.StoppedOnBreakpoint, DualBindingMode.TwoWay, false, false);

      var stepOverCmd = CreateCommand("Step Over", (s, e) => dbgCmdHandler(StepResult.StepOver));
      stepOverCmd.Enabled = false;
      stepOverCmd.BindDataContext(c => c.Enabled, (MainFormViewModel m) => m.StoppedOnBreakpoint, DualBindingMode.TwoWay, false, false);

      var stepOutCmd = CreateCommand("Step Out", (s, e) => dbgCmdHandler(StepResult.StepOut));
      stepOutCmd.Enabled = false;
      stepOutCmd.BindDataContext(c => c.Enabled, (MainFormViewModel m) => m.StoppedOnBreakpoint, DualBindingMode.TwoWay, false, false);

      CreateCommand("Toggle Breakpoint", null);
      var clearBreakpointsCmd = CreateCommand("Clear All Breakpoints", (s, e) => _codeEditor.ClearBreakpoints());
      clearBreakpointsCmd.BindDataContext(c => c.Enabled, (MainFormViewModel m) => m.CanClearBreakpoints, DualBindingMode.TwoWay, false, false);
      var stopDebuggingCmd = CreateCommand("Stop Debugging", null);
      stopDebuggingCmd.Enabled = false;

      var optionsCmd = CreateCommand("Options...", (s, e) =>
      {
        // The setter turns the edited search paths back into an array on the plug-in. Editor
        // changes are applied live through EditorConfigChanged.
        var form = new OptionsForm(defaultEditorConfig, IronPythonPlugIn.thePlugIn.SearchPaths, sp => IronPythonPlugIn.thePlugIn.SearchPaths = sp.ToArray()) {Owner = this};
        form.EditorConfigChanged += (snd, ec) =>
        {
          UpdateEditor(_codeEditor, ec);
        };
        form.Show();
      });

      var toggleIntellectClunk = new CheckCommand
      {
        MenuText = "IntelliClunk",
        Checked = true,
      };
      CreateCommand("Reset Script Engine", null);
      CreateCommand("Help Topics...", null);
      CreateCommand("Reset Samples", null);
      CreateCommand("Rhino.Python Fundamentals...", null);
      CreateCommand("Rhino.Python Online...", null);
      CreateCommand("Rhino.Python Samples...", null);
      CreateCommand("Rhino.Python Discussion on Discourse...", null);

      var debugMenu = new ButtonMenuItem
      {
        Text = "Debug",
        Items =
        {
          startOrContinueDebugCmd,
          startWithoutDebugCmd,
          new SeparatorMenuItem(),
          stepIntoCmd,
          stepOverCmd,
          stepOutCmd,
          new SeparatorMenuItem(),
          clearBreakpointsCmd,
          new SeparatorMenuItem(),
          stopDebuggingCmd,
        }
      };

      var toolsMenu = new ButtonMenuItem
      {
        Text = "Tools",
        Items =
        {
          optionsCmd,
        }
      };
      // Only some of the commands built above are placed in the menu bar; the others stay as
      // parented Command objects.
      Menu = new MenuBar
      {
        Items =
        {
          new ButtonMenuItem
          {
            Text = "File",
            Items =
            {
              newCmd,
              openCmd,
              new SeparatorMenuItem(),
              saveCmd,
              exitCmd,
            }
          },
          new ButtonMenuItem
          {
            Text = "Edit",
            Items =
            {
              findAndReplaceCmd,
            }
          },
          debugMenu,
          toolsMenu,
        }
      };

      ToolBar = new ToolBar
      {
        Items =
        {
          startOrContinueDebugCmd,
          startWithoutDebugCmd,
        }
      };

      Closing += MainForm_Closing;
    }

    /// <summary>
    /// Closing while m_result is anything but NotDebugging asks for confirmation. Yes clears the
    /// state, sends Enter to release the pending debug prompt and resets the debugger. No cancels
    /// the close and brings the form forward.
    /// </summary>
    void MainForm_Closing(object sender, CancelEventArgs e)
    {
      if (m_result != StepResult.NotDebugging)
      {
        var message = LOC.STR("Stop debugging?");
        var title = LOC.STR("Currently debugging");
        var result = Dialogs.ShowMessage(message, title, ShowMessageButton.YesNo, ShowMessageIcon.Question);
        if (result == ShowMessageResult.Yes)
        {
          m_result = StepResult.NotDebugging;
          RhinoApp.SendKeystrokes("", true);
          Debugger.Instance.SetupDebugging(null);
        }
        else
        {
          e.Cancel = true;
          BringToFront();
        }
      }
    }

    #region file dialogs, call in context of winforms thread

    /// <summary>
    /// Returns "" when the dialog is not confirmed, which callers treat as cancellation. Python
    /// files are the first filter, and the chosen file must exist.
    /// </summary>
    string GetExistingFileName(string title = "Open Python file")
    {
      var dlg = new OpenFileDialog
      {
        CheckFileExists = true,
        Title = title,
      };
      dlg.Filters.Add(new FileFilter { Name = "Python files (*.py)", Extensions = new[]{ "*.py" } });
      dlg.Filters.Add(new FileFilter { Name = "All files (*.*)", Extensions = new[] { "*.*" } });
      if (dlg.ShowDialog(null) != DialogResult.Ok)
      {
        return "";
      }
      return dlg.FileName;
    }

    /// <summary>
    /// Same contract as GetExistingFileName: "" means cancelled, so SaveNew is skipped and the
    /// buffer stays unsaved.
    /// </summary>
    string GetNewFileName(string title = "Save Python file as")
    {
      var dlg = new SaveFileDialog
      {
        Title = title,
      };
      dlg.Filters.Add(new FileFilter { Name = "Python files (*.py)", Extensions = new[] { "*.py" } });
      dlg.Filters.Add(new FileFilter { Name = "All files (*.*)", Extensions = new[] { "*.*" } });
      if (dlg.ShowDialog(null) != DialogResult.Ok)
      {
        return "";
      }
      return dlg.FileName;
    }


    #endregion


    /// <summary>
    /// Reacts only to space, dot and open parenthesis. The code before the caret is gathered and
    /// passed to CodeComplete with pos as the column of the typed character. Example: typing "."
    /// after "rs" gives a last line of "rs." and pos 2.
    /// </summary>
    void OnCharAdded(object sender, CharAddedEventArgs e)
    {
      var codeEnteredBy = e.Char;
      switch (codeEnteredBy)
      {
        case ' ':
        case '.':
        case '(':
          // get the buffer text to this point
          var linesBeforeAndIncludingCaret = Enumerable.Range(0, _codeEditor.CurrentLineNumber + 1).Select(i => _codeEditor.GetLineText(i)).ToList();
          var pos = _codeEditor.CurrentPositionInLine - 1;
          if (linesBeforeAndIncludingCaret.Count >= 1)
            linesBeforeAndIncludingCaret[linesBeforeAndIncludingCaret.Count - 1] =
              linesBeforeAndIncludingCaret[linesBeforeAndIncludingCaret.Count - 1].Substring(0, _codeEditor.CurrentPositionInLine);
          var paths = IronPythonPlugIn.thePlugIn.SearchPaths;
          if (codeEnteredBy == '(')
          {
            // Strips every trailing '(' from the last line only, so "f((" becomes "f", while pos
            // still points at the typed parenthesis.
            linesBeforeAndIncludingCaret = linesBeforeAndIncludingCaret.Select((s, i) =>
              i != linesBeforeAndIncludingCaret.Count - 1 ? s : s.TrimEnd('(')).ToList();
            var sig = CodeComplete.GetDocString(paths, linesBeforeAndIncludingCaret, pos);
            if (sig != null)
            {
              // Only the lines starting with '|' are kept, and the '|' is removed. The result
              // is empty if no line matches.
              var helpLinesOmitted = string.Join("\n", sig.Split('\n').Where(ln => ln.TrimStart().StartsWith("|", StringComparison.Ordinal))
                .Select(ln => ln.TrimStart().TrimStart('|')));
              // The filtered signature replaces the output box text, and the Output tab is
              // selected so it is visible.
              _outBox.Text = helpLinesOmitted;
              _outBox.Invalidate();
              tabControl.SelectedPage = outputTabPage;
            }
          }
          else
          {
            var codeCompletions = CodeComplete.GetCompletionData(paths, linesBeforeAndIncludingCaret, pos, vm.FullPathFileName);
            if (codeCompletions != null && codeCompletions.Count > 0)
            {
              // Names are sorted and joined with spaces for the autocomplete list. The seedless
              // Aggregate needs at least one element, which the Count check above guarantees.
              var completionList =
                (from CompletionData c in codeCompletions select c.Name).OrderBy(s => s).Select(s => s)
                .Aggregate((a, b) => a + " " + b);
              _codeEditor.AutoCompleteShow(0, completionList);
            }
          }
          break;
      }
    }

    /// <summary>
    /// Breakpoint edits only notify the view model, which reads the current list through
    /// GetBreakpoints.
    /// </summary>
    void _codeEditor_BreakpointsChanged(object sender, BreakpointsChangedEventArgs e)
    {
      vm.BreakpointsChanged();
    }

    /// <summary>
    /// Called by the running script at a stop. It fills the Variables tab, marks the line and
    /// prompts on the Rhino command line with six options. The prompt accepts nothing, so an Enter
    /// sent by dbgCmdHandler ends it without an option and keeps that handler's choice. Otherwise
    /// the picked option sets m_result, and Break stays when no step choice arrives.
    /// </summary>
    StepResult Break(int lineNumber, TreeGridItemCollection tgiColl)
    {
      m_result = StepResult.Break;
      vm.StoppedOnBreakpoint = true;
      variablesTgv.DataStore = tgiColl;
      variablesTgv.Invalidate();
      tabControl.SelectedPage = variablesTabPage;
      _codeEditor.BreakOnLine(lineNumber);
      using (var go = new GetOption())
      {
        go.SetCommandPrompt("python debug");
        int ic = go.AddOption("Continue");
        int isi = go.AddOption("StepInto");
        int iso = go.AddOption("StepOver");
        int iso2 = go.AddOption("StepOut");
        int ire = go.AddOption("RunToEnd");
        int ib = go.AddOption("Stop");

        go.AcceptNothing(true);
        go.EnableTransparentCommands(false);

        var res = go.Get();

        // The line marker is cleared before the answer is evaluated, whatever was chosen.
        _codeEditor.ClearBreak();
        if (res == GetResult.Option)
        {
          int optIndex = go.OptionIndex();
          if (ic == optIndex)
            m_result = StepResult.Continue;
          else if (isi == optIndex)
            m_result = StepResult.StepIn;
          else if (iso == optIndex)
            m_result = StepResult.StepOver;
          else if (iso2 == optIndex)
            m_result = StepResult.StepOut;
          else if (ire == optIndex)
            m_result = StepResult.RunToEnd;
          else if (ib == optIndex)
            m_result = StepResult.Break;
        }
      }
      // The step commands stay enabled only when the result is still Break.
      vm.StoppedOnBreakpoint = m_result == StepResult.Break;
      return m_result;
    }
  }
}
