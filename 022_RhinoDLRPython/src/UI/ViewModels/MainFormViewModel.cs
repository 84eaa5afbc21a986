using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using RhinoPython;
using RhinoDLR_Python;
using Rhino.UI;
using Rhino.Runtime;
using Rhino;
using Eto.Forms;
using Eto.Drawing;
using ScriptEditor.Model;
using Rhino.UI.CodeEditor;
using Utility;

namespace UI.ViewModels
{
  public class MainFormViewModel : ViewModel
  {
    /// <summary>
    /// Shown as the title name for a document with no path; the title never adds the modified star
    /// to it.
    /// </summary>
    const string unsavedFileName = "{untitled}";
    /// <summary>
    /// Set by Open so the next EditorText assignment, the editor echoing the freshly loaded text,
    /// is not written back into the document.
    /// </summary>
    bool justOpened;

    private string FileNameNoExtension
    {
      get
      {
        if (FullPathFileName == "")
          return unsavedFileName;
        else return System.IO.Path.GetFileNameWithoutExtension(FullPathFileName);
      }
    }

    public string FullPathFileName
    {
      get
      {
        // Empty string when no document is active or the active one has no path, so callers
        // compare against "" rather than null.
        return Documents.ActiveDocument?.FullPath??"";
      }
    }

    public string FormTitle
    {
      get
      {
        return "Rhino Python Editor - " + ((Modified && FileNameNoExtension != unsavedFileName) ?'*' .ToString(): string.Empty) + FileNameNoExtension;
      }
    }

    public void Open(string fileName)
    {
      // Reopening the file that is already active is ignored, which also keeps justOpened from
      // being set with no echo to absorb.
      if (FullPathFileName != fileName)
      {
        Documents.OpenDocument(fileName, true, GetBreakpoints);
        RaisePropertyChanged(() => EditorText);
        RaisePropertyChanged(() => FormTitle);
        RaisePropertyChanged(() => CanStartOrContinueDebug);
        RaisePropertyChanged(() => CanStartWithoutDebug);
        justOpened = true;
      }
    }

    public void New()
    {
      Documents.NewDocument("", true, GetBreakpoints);
      RaisePropertyChanged(() => FormTitle);
      RaisePropertyChanged(() => EditorText);
      RaisePropertyChanged(() => CanStartOrContinueDebug);
      RaisePropertyChanged(() => CanStartWithoutDebug);
    }

    public void Save()
    {
      // Assumes an active document; a null ActiveDocument throws here.
      Documents.ActiveDocument.Save(false);
      RaisePropertyChanged(() => FormTitle);
    }

    /// <summary>
    /// Only valid for a document without a path; it assigns the path first so Save writes to that
    /// file.
    /// </summary>
    public void SaveNew(string fileName)
    {
      if (HasNeverBeenSaved)
      {
        Documents.ActiveDocument.FullPath = fileName;
        Save();
      }
      else
        throw new System.Exception("Can't call 'SaveNew' on "+ FullPathFileName);
        
      
    }

    public bool HasNeverBeenSaved
    {
      get { return FullPathFileName == ""; }
    }

    string editorText = "";
    public string EditorText
    {
      get { return Documents.ActiveDocument?.SourceCode??""; }
      set
      {
        // Compared against the last value set, not the document text, so setting the same text
        // twice only updates once.
        if (editorText != value)
        {
          if (Documents.ActiveDocument != null)
          {
            editorText = value;
            // The first change after Open is consumed here and not copied into the document, so
            // loading a file does not mark it modified.
            if (justOpened)
              justOpened = false;
            else
              Documents.ActiveDocument.SourceCode = editorText;

            RaisePropertyChanged(() => FormTitle);
            RaisePropertyChanged(() => CanStartOrContinueDebug);
            RaisePropertyChanged(() => CanStartWithoutDebug);
          }
          
        }
      }
    }

    public bool Modified
    {
      get { return Documents.ActiveDocument?.Modified??false; }
    }

    public bool BufferIsNotEmpty
    {
      get { return !string.IsNullOrWhiteSpace(EditorText); }
    }

    /// <summary>
    /// Raises the RaisePropertyChanged event with 'CanStartOrContinueDebug' and 'CanClearBreakpoints'.
    /// </summary>
    public void BreakpointsChanged()
    {
      RaisePropertyChanged(() => CanStartOrContinueDebug);
      RaisePropertyChanged(() => CanClearBreakpoints);
    }

    public bool AtLeastOneEnabledBreakpoint
    {
      // Lifted comparison gives false when there is no active document, because null > 0 is false.
      get { return Documents.ActiveDocument?.Breakpoints.Count > 0; }
    }

    /// <summary>
    /// Used to determine if we are running a script.
    /// </summary>
    /// <value>Default value is false.</value>
    bool scriptIsRunning;
    public bool ScriptIsRunning
    {
      get { return scriptIsRunning; }
      set
      {
        scriptIsRunning = value;
        RaisePropertyChanged(() => CanStartOrContinueDebug);
        RaisePropertyChanged(() => CanStartWithoutDebug);
        RaisePropertyChanged(() => StoppedOnBreakpoint);
      }
    }

    public bool CanStartDebug
    {
      get { return AtLeastOneEnabledBreakpoint && BufferIsNotEmpty && !ScriptIsRunning; }
    }

    public bool CanStartOrContinueDebug
    {
      get
      {
        // Reading this getter also signals the button text, so any refresh of debug availability
        // refreshes the label too.
        RaisePropertyChanged(() => StartOrContinueDebugText);
        // Stopped at a breakpoint allows Continue even while the script is running, which
        // CanStartDebug would reject.
        return stoppedOnBreakpoint || CanStartDebug; // CanStartDebug is a superset of CanContinueDebug
      }
    }

    public string StartOrContinueDebugText => LOC.STR("Start Debugging / Continue");

    /// <summary>
    /// Used to determine if we are at a breakpoint.
    /// This is different from Rhino.Debugger.IsBreakEvent() as *that* returns true the entire time at a breakpoint
    /// regardless of script execution.
    /// </summary>
    /// <value>Default value is false.</value>
    bool stoppedOnBreakpoint;

    public bool StoppedOnBreakpoint
    {
      get { return stoppedOnBreakpoint; }
      set
      {
        if (value != stoppedOnBreakpoint)
        {
          stoppedOnBreakpoint = value;
          RaisePropertyChanged(() => StoppedOnBreakpoint);
          RaisePropertyChanged(() => CanStartOrContinueDebug);
        }
      }
    }

    public bool CanStartWithoutDebug
    {
      get { return BufferIsNotEmpty && !ScriptIsRunning;}
    }

    public bool CanClearBreakpoints
    {
      // Breakpoints cannot be cleared while stopped at one.
      get { return (!StoppedOnBreakpoint) && AtLeastOneEnabledBreakpoint; }
    }

    public Func<List<int>> GetBreakpoints { get; set; }

    /// <summary>
    /// Saves the active document and runs it in a fresh Python scope.
    /// </summary>
    public void ExecuteScriptText(Action<string> printOutput, Func<int, TreeGridItemCollection, StepResult> breakFunc = null)
    {
      // The host is shut down before each run so the script starts in a fresh scope.
      Host.ShutDown();

      var scope = new PythonScriptScope();
      if (printOutput != null)
        scope.Output = printOutput;
      scope.SetSearchPaths(IronPythonPlugIn.thePlugIn.SearchPaths);
      // There are certain things that need to be established in the script context like the current
      // RhinoDoc, ObjectTable, and so on
      scope.SetupScriptContext(RhinoDoc.ActiveDoc);
      try
      {
        // OnBeginScript *must* be called if you want to see /nogui output to a file
        Host.OnBeginScript();
        if (breakFunc != null) Debugger.Instance.SetupDebugging(breakFunc);
        // The file is saved before running because the scope executes the file on disk, not the
        // editor buffer.
        Save();
        string path = FullPathFileName;
        // An unsaved document runs from the temporary script path instead.
        if (string.IsNullOrWhiteSpace(path))
          path = ScriptEditor.Model.ScriptDocument.TempScriptPath;
        scope.ExecuteFile(path);
      }
      catch (IronPython.Runtime.Exceptions.SystemExitException)
      {
        // A Python sys.exit in the script exits the application.
        RhinoApp.Exit();
      }
      catch (System.Exception ex)
      {
        var stacktrace = PythonScriptScope.GetStackTrace(ex);
        Rhino.UI.Dialogs.ShowMessage(
          $"Message: {ex.Message}\n\n{stacktrace}",
          "Exception Occured",
          ShowMessageButton.OK,
          ShowMessageIcon.Warning);
      }
      finally
      {
        // The debugging hook set above is removed however the script ends.
        if (breakFunc != null) Debugger.Instance.SetupDebugging(null);
        // OnEndScript *must* be called if you want to see /nogui output to a file
        Host.OnEndScript();
      }
    }
  } 
}
