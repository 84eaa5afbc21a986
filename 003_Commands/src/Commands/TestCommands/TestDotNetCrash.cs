/*
 * Opens a non-modal window of buttons that each raise a different .NET failure, to exercise how
 * the host reports exceptions. The buttons cover a throw in a click handler, a null dereference,
 * and a checked overflow. Others throw or show modal UI on a worker thread or inside a Paint
 * handler, log an explicit exception report, or trigger an exception from a view-model setter
 * reached through binding. The command returns Success as soon as the window is shown, and every
 * failure happens later from its controls.
 */
using System;
using System.Threading;
using Rhino;
using Rhino.Commands;
using Rhino.Runtime;
using Eto.Forms;
using Eto.Drawing;
using Command = Rhino.Commands.Command;

namespace Commands.Commands.TestCommands
{
  [CommandStyle(Style.Hidden)]
  public class TestDotNetCrash : Command
  {
    public override string EnglishName => "TestDotNetCrash";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Ten slots: nine buttons plus the drawable, which has to be in the layout for its Paint
      // handler to run.
      var buttons = new Control[10];
      buttons[0] = new Button { Text = "Crash with click" };
      ((Button)buttons[0]).Click += (sender, e) => { throw new Exception("RhinoDotNetCrash in click"); };
      object nullObject = null;
      buttons[1] = new Button { Text = "Crash with NRE" };
      ((Button)buttons[1]).Click += (sender, e) =>
      {
        nullObject.ToString();
      };

      buttons[2] = new Button { Text = "Crash with Arithmetic Overflow" };
      ((Button)buttons[2]).Click += (sender, e) =>
      {
        int a = Int32.MaxValue;
        // checked makes MaxValue + 1 throw an OverflowException instead of wrapping to MinValue.
        int b = checked(a + 1);
      };

      buttons[3] = new Button { Text = "Crash inside thread" };
      ((Button)buttons[3]).Click += (sender, e) =>
      {
        // The exception is raised on the new thread rather than the UI thread, so no click handler
        // is on its stack.
        var t = new Thread(RunThread);
        t.Start();
      };

      buttons[4] = new Button { Text = "Show modal UI inside thread" };
      ((Button)buttons[4]).Click += (sender, e) =>
      {
        var t = new Thread(ThreadShowUI);
        t.Start();
      };

      var dialog = new Dialog { Size = new Size(200,200) };
      // Both flags are captured by the Paint lambda, and once a button sets one it is never
      // cleared, so every later repaint throws or opens the dialog again.
      bool shouldCrashDrawable = false;
      bool shouldCrashDrawableWithUI = false;
      // At 2 by 2 it takes almost no room but is still painted.
      var drawable = new Drawable() { Size = new Size(2, 2) };
      drawable.Paint += (sender, e) =>
      {
        if (shouldCrashDrawable)
          throw new InvalidOperationException("RhinoDotNetCrash in paint");
        else if (shouldCrashDrawableWithUI)
        {
          dialog.ShowModal();
        }
      };

      buttons[5] = new Button { Text = "Crash inside Paint" };
      ((Button)buttons[5]).Click += (sender, e) =>
      {
        shouldCrashDrawable = true;
        drawable.Invalidate();
      };
      buttons[6] = new Button { Text = "Show modal UI inside Paint" };
      ((Button)buttons[6]).Click += (sender, e) =>
      {
        shouldCrashDrawableWithUI = true;
        drawable.Invalidate();
      };
      buttons[7] = new Button { Text = "Log exception" };
      ((Button)buttons[7]).Click += (sender, e) =>
      {
        Exception ex = new Exception("This exception was intentionally thrown from TestDotNetCrash to test exceptions.");
        HostUtils.ExceptionReport(ex);
      };
      buttons[8] = new Button { Text = "Inner exception with view model binding" };
      ((Button)buttons[8]).Click += (sender, e) =>
      {
        var cb = new TextBox();
        cb.TextBinding.BindDataContext<ExceptionViewModel>(m => m.SomeText);
        cb.DataContext = new ExceptionViewModel();
        // Setting Text pushes the value through the binding into SomeText, whose setter throws.
        cb.Text = "This will crash in the view model";
      };


      buttons[9] = drawable;

      var commonForm = new Form();
      commonForm.Content =
         new StackLayout
         {
            HorizontalContentAlignment = HorizontalAlignment.Center,
            Padding = 20,
            Spacing = 4,
            Items = {
               buttons[0], buttons[1], buttons[2], buttons[3], buttons[4], buttons[5], buttons[6], buttons[7], buttons[8], buttons[9]
            }
         };
      commonForm.Show();
      return Result.Success;
    }


    void RunThread(object obj)
    {
      throw new InvalidOperationException("RhinoDotNetCrash in thread");
    }

    void ThreadShowUI(object obj)
    {
       var dialog = new Dialog { Size = new Size(200, 200)};
       dialog.ShowModal();
    }
    
    
    private class ExceptionViewModel
    {
      public string SomeText
      {
        get { return "woo"; }
        // Reads return a constant, and only writes fail.
        set { throw new InvalidOperationException("This is the most relevant exception, it happened in the view model."); }
      }
    }
  }
}
