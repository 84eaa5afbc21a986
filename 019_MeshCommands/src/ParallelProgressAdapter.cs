/*
 * Splits one parent progress into one IProgress<double> reporter per subtask, reached by index.
 * Each reporter forwards its value and its index to the adapter. The adapter stores the value,
 * keeps a running sum of all subtask values, and reports that sum divided by the subtask count to
 * the parent. The sum is updated with lock-free compare-exchange additions, and every n-th report,
 * where n is the subtask count, rebuilds it from the stored values. The file also holds a mesh
 * list that remembers an original index for each mesh, and a hidden command that sets a numbered
 * intersection debug option.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.UI;

namespace MeshCommands
{
  /// <summary>
  /// Aggregates the progress of multiple independent progresses.
  /// </summary>
  internal class ParallelProgressAdapter
  {
    readonly IProgress<double> m_overall_view;
    private readonly double[] m_progress_amounts;
    private readonly IProgress<double>[] progresses;
    private double m_total_progress;
    private volatile int m_ticks;
    private readonly int m_subtasks_amount;
    /// <summary>
    /// A count of zero gets 1, which avoids dividing by zero. No reporters exist in that case, so
    /// the modulo in InnerReportsHome never runs with a zero divisor. With 4 subtasks the factor is
    /// 0.25, and if each subtask reported 0.5, the parent receives 2.0 × 0.25 = 0.5.
    /// </summary>
    private readonly double m_subtasks_amount_inverted;
    public ParallelProgressAdapter(IProgress<double> parent, int subtasksAmount)
    {
      m_subtasks_amount = subtasksAmount;
      if (subtasksAmount is not 0)
        m_subtasks_amount_inverted = 1d / subtasksAmount;
      else
        m_subtasks_amount_inverted = 1d;
      m_overall_view = parent;

      m_progress_amounts = new double[subtasksAmount];
      progresses = new IProgress<double>[subtasksAmount];
      for (int i = 0; i < progresses.Length; i++)
        progresses[i] = new InnerProgress(i, this);
    }

    public IProgress<double> this[int index] => progresses[index];

    /// <summary>
    /// Atomically adds value to the target variable and sets target to the sum.
    /// </summary>
    /// <param name="location"></param>
    /// <param name="value"></param>
    /// <returns>The summed value.</returns>
    public static double InterlockedAdd(ref double location, double value)
    {
      // CompareExchange writes only if location still holds the value that was read, and it
      // returns the value it found. On a mismatch, current takes the other thread's value and the
      // loop retries the addition with it.
      double current = location;
      double newvalue;
      for(; ; )
      {
        var read = current;
        newvalue = read + value;
        current = Interlocked.CompareExchange(ref location, newvalue, read);
        if (current == read)
          break;
      }
      return newvalue;
    }
    private void InnerReportsHome(int m_index, double value)
    {
      // Every report that completes a round recomputes the total from the individual amounts
      if(Interlocked.Increment(ref m_ticks) % m_subtasks_amount > 0)
      {
        // Add the change of this subtask to the total progress
        var old_individual_progress = m_progress_amounts[m_index];
        // Only the change is added to the shared total. For example, a subtask going from 0.2 to
        // 0.5 adds 0.3.
        m_progress_amounts[m_index] = value;
        var diff = value - old_individual_progress;
        InterlockedAdd(ref m_total_progress, diff);
      }
      else
      {
        // Reset the value in case the total task amount was changed
        m_progress_amounts[m_index] = value;
        // The running total is replaced by a fresh sum of the stored amounts. With 3 subtasks this
        // happens on the 3rd, 6th and 9th reports, and so on.
        var new_progress = 0d;
        for (int i = 0; i < m_subtasks_amount; i++)
          new_progress += Volatile.Read(ref m_progress_amounts[i]);
        Interlocked.Exchange(ref m_total_progress, new_progress);
      }
      
      // The parent always receives the mean of the subtask values, not their sum.
      m_overall_view.Report(Volatile.Read(ref m_total_progress) * m_subtasks_amount_inverted);
    }
    private class InnerProgress : IProgress<double>
    {
      internal int m_index;
      internal ParallelProgressAdapter m_parent;
      public InnerProgress(int index, ParallelProgressAdapter parent)
      {
        m_index = index;
        m_parent = parent;
      }
      public void Report(double value)
      {
        m_parent.InnerReportsHome(m_index, value);
      }
    }
  }


  /// <summary>
  /// Keeps a second list of (original index, mesh) pairs parallel to the base list. Add(int, Mesh)
  /// appends to both lists, and the explicit IList indexer reads from the pairs. Setting through
  /// that indexer replaces the mesh in both lists but keeps its original index.
  /// </summary>
  internal class InvisibleTupleAdapter : RhinoList<Mesh>, IList<Mesh>
  {
    private RhinoList<Tuple<int, Mesh>> m_base = new RhinoList<Tuple<int, Mesh>>();

    Mesh IList<Mesh>.this[int index]
    {
      get => m_base[index].Item2;
      set
      {
        m_base[index] = Tuple.Create(m_base[index].Item1, value);
        base[index] = value;
      }
    }

    public void Add(int oindex, Mesh mesh)
    {
      m_base.Add(Tuple.Create(oindex, mesh));
      base.Add(mesh);
    }

    /// <summary>
    /// Maps a position in this list back to the index given when the mesh was added.
    /// </summary>
    public int OriginalIndexAt(int fullindex) => m_base[fullindex].Item1;
  }

  [CommandStyle(Style.Hidden)]
  public class TestMXDebug : Command
  {
    public override string EnglishName => "TestMXDebug";

    /// <summary>
    /// Asks for a debug option number and then for True or False. Cancelling either prompt returns
    /// that getter's command result.
    /// </summary>
    protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
    {
      var n = new GetInteger();
      n.SetCommandPrompt("Set debug option number");
      if (n.Get() != Rhino.Input.GetResult.Number) return n.CommandResult();

      var number = n.Number();

      var b = new GetOption();
      b.SetCommandPrompt("Set debug option value");
      var tindex = b.AddOption("True");
      b.AddOption("False");
      if (b.Get() != Rhino.Input.GetResult.Option) return b.CommandResult();

      bool value = b.Option().Index == tindex;

      // The result of the first call is printed as the option's previous value. The second call
      // passes the chosen value.
      var info = Rhino.Geometry.Intersect.Intersection.GetSet_MX_DebugOptions(number, true, false);
      Rhino.Geometry.Intersect.Intersection.GetSet_MX_DebugOptions(number, false, value);

      RhinoApp.WriteLine($"Debug option {number} was {info} and is now set to {value}.");
      return Result.Success;
    }

  }
}
