// Stand-in for the host SDK's cancellable wait on background work. When the work is not done at once,
// the progress message is the prompt: `Cancel` (or `Escape`) stops the work, any other answer waits on.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Rhino.Input.Custom
{
  public class GetCancel : GetBaseClass
  {
    readonly CancellationTokenSource m_source = new CancellationTokenSource();
    readonly Reports m_progress = new Reports();

    public bool ProgressReporting { get; set; }

    public string ProgressMessage { get; set; } = "";

    public CancellationToken Token => m_source.Token;

    public IProgress<double> Progress => m_progress;

    /// <summary>Raised on the waiting thread for each task once it has completed, in the order given.</summary>
    public event EventHandler<TaskCompleteEventArgs> TaskCompleted;

    public Commands.Result Wait(Task task, RhinoDoc doc) => WaitAll(new[] { task }, doc);

    public Commands.Result WaitAll(System.Collections.Generic.IEnumerable<Task> taskList, RhinoDoc doc)
    {
      var tasks = taskList.ToArray();
      if (!Task.WaitAll(tasks.Where(t => t != null).ToArray(), 2000))
      {
        SetCommandPrompt(ProgressMessage);
        AcceptNothing(true);
        if (Ask(out _) == GetResult.Cancel)
          m_source.Cancel();
      }
      try { Task.WaitAll(tasks.Where(t => t != null).ToArray()); }
      catch (AggregateException e) when (e.InnerExceptions.All(x => x is OperationCanceledException)) { }
      var redraw = false;
      foreach (var task in tasks.Where(t => t != null))
      {
        var args = new TaskCompleteEventArgs(task, doc);
        TaskCompleted?.Invoke(this, args);
        redraw |= args.Redraw;
      }
      if (redraw)
        doc?.Views.Redraw();
      if (ProgressReporting && m_progress.Reported)
        RhinoApp.WriteLine($"{ProgressMessage} {m_progress.Value:P0}");
      return m_source.IsCancellationRequested ? SetCommandResult(GetResult.Cancel) : SetCommandResult(GetResult.NoResult);
    }

    Commands.Result SetCommandResult(GetResult result)
    {
      SetResult(result);
      return CommandResult();
    }

    class Reports : IProgress<double>
    {
      internal bool Reported;
      internal double Value;

      public void Report(double value)
      {
        Value = value;
        Reported = true;
      }
    }
  }
}
