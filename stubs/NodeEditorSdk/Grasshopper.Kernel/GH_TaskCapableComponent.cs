// Stand-in for the node editor's task-capable component: with tasks on, the solver makes two passes: a
// pre-solve pass in which each iteration queues a task (or null) in TaskList, and, once all tasks ended, the
// solve pass in which GetSolveResults hands each iteration its task's result.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Grasshopper.Kernel
{
  public abstract class GH_TaskCapableComponent<T> : GH_Component
  {
    CancellationTokenSource m_cancel = new CancellationTokenSource();

    protected GH_TaskCapableComponent(string name, string nickname, string description, string category, string subCategory)
      : base(name, nickname, description, category, subCategory) { }

    /// <summary>Whether the solver runs the task passes (the editor's "parallel computing" option).</summary>
    public bool UseTasks { get; set; } = true;

    public bool InPreSolve { get; private set; }

    public List<Task<T>> TaskList { get; } = new List<Task<T>>();

    public CancellationToken CancelToken => m_cancel.Token;

    /// <summary>The result of the current iteration's task; false when tasks are off or none was queued.</summary>
    protected bool GetSolveResults(IGH_DataAccess data, out T result)
    {
      result = default;
      if (!UseTasks || InPreSolve || data.Iteration >= TaskList.Count || TaskList[data.Iteration] == null)
        return false;
      result = TaskList[data.Iteration].Result;
      return true;
    }

    internal override void SolveAllIterations()
    {
      TaskList.Clear();
      if (!UseTasks)
      {
        base.SolveAllIterations();
        return;
      }
      m_cancel = new CancellationTokenSource();
      InPreSolve = true;
      try
      {
        base.SolveAllIterations();
      }
      finally
      {
        InPreSolve = false;
      }
      Task.WaitAll(TaskList.Where(t => t != null).ToArray());
      base.SolveAllIterations();
      TaskList.Clear();
    }
  }
}
