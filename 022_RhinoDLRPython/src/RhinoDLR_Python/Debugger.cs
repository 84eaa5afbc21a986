/*
 * Installs a Python trace callback on the IronPython engine so a running script pauses at
 * breakpoints or while stepping. At each pause it passes the current line and a tree of the
 * frame's local variables to a caller-supplied break function. SetupDebugging installs
 * TracebackFunction only when a break function is given and some open document has breakpoints.
 * The engine then calls TracebackFunction on line, call and return events. It decides whether to
 * stop using m_result, which holds the break function's last answer, and m_calldepth, which counts
 * nested calls while stepping over or out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.UI;
using Eto;
using Eto.Drawing;
using Eto.Forms;
using IronPython.Hosting;
using IronPython.Runtime;
using IronPython.Runtime.Exceptions;
using System.IO;
using System.Runtime.InteropServices;
using RhinoPython;
using ScriptEditor.Model;

namespace RhinoDLR_Python
{
  class Debugger
  {
    private Guid m_scriptIdAtStart = Guid.Empty;
    private static Debugger instance;
    private Func<int, TreeGridItemCollection, StepResult> m_breakFunc;
    private StepResult m_result;
    private int m_calldepth;

    /// <summary>
    /// Creates the shared instance on first access.
    /// </summary>
    static public Debugger Instance => instance ?? (instance = new Debugger());


    /// <summary>
    /// Returns true only when the trace callback was installed. A null breakFunc, or no breakpoints
    /// in any open document, clears the trace instead.
    /// </summary>
    public bool SetupDebugging(Func<int, TreeGridItemCollection, StepResult> breakFunc)
    {
      bool use_trace = (null != breakFunc);
      m_breakFunc = breakFunc;
      m_scriptIdAtStart = Guid.Empty;
      TracebackDelegate trace_function = null;
      if (use_trace)
      {
        use_trace = false;
        var docs = Documents.OpenDocuments;
        for (int i = 0; i < docs.Count; i++)
        {
          var breaks = docs[i].Breakpoints;
          if (null != breaks && breaks.Count > 0)
          {
            use_trace = true;
            break;
          }
        }
      }
      // Resetting here makes the first trace events behave as breakpoint-only mode, not as a
      // leftover step from an earlier run.
      m_result = StepResult.NotDebugging;

      if (use_trace)
      {
        trace_function = TracebackFunction;
        // Remembered so that a script run from the temporary script path can be matched back to
        // the document that was active when debugging began.
        m_scriptIdAtStart = Documents.ActiveDocumentId;
      }

      // Passing null removes any trace function set by an earlier run.
      Python.SetTrace(Host.Engine, trace_function);
      return trace_function != null;
    }

    private TreeGridItemCollection TreeGridItemCollectionFromLocals(TraceBackFrame frame)
    {
      var collection = new TreeGridItemCollection();

      var vars = new List<KeyValuePair<string, object>>();
      if (null == frame) return collection;

      var local_dict = frame.f_locals as PythonDictionary;
      if (null == local_dict) return collection;

      var keys = local_dict.Keys.ToList();
      var values = local_dict.Values.ToList();
      for (int i = 0; i < keys.Count; i++)
      {
        var str = keys[i].ToString();
        // Hides names that start with "$" or "__", names containing "System.Action", and "exit" in
        // any letter case.
        if (str.StartsWith("$") || str.StartsWith("__all") || str.StartsWith("__") || str.Contains("System.Action") || str.ToLower() == "exit")
          continue;

        var kv = new KeyValuePair<string, object>(str, values[i]);
        vars.Add(kv);
      }

      // Walks each variable depth first with a stack of (level, name/value) pairs, nesting the
      // items of non-empty Python lists under their list.
      foreach (var kv in vars)
      {
        Stack<Tuple<int, KeyValuePair<string, object>>> stack = new Stack<Tuple<int, KeyValuePair<string, object>>>();
        int last_level = 0;
        var tgi = null as TreeGridItem;
        var entry = Tuple.Create<int, KeyValuePair<string, object>>(last_level, kv);
        stack.Push(entry);

        while (stack.Any())
        {
          var data_point = stack.Pop();

          var item = new TreeGridItem(data_point.Item2.Key, data_point.Item2.Value?.ToString(), data_point.Item2.Value?.GetType().Name ?? "Null");

          if (null == tgi)
          {
            tgi = item;
          }
          else
          {
            // Moves up one level when the popped entry is shallower. For x = [1, [2,3]], the walk
            // pops [2,3], then 3 and 2 at level 2, then 1 at level 1, which climbs back so 1
            // attaches to x.
            if (data_point.Item1 < last_level) tgi = (TreeGridItem)tgi.Parent;

            item.Parent = tgi;
            tgi.Children.Add(item);
          }

          last_level = data_point.Item1;

          if (data_point.Item2.Value is PythonList list && list.Count > 0)
          {
            tgi = item;
            foreach (object child in list)
            {
              var child_entry = Tuple.Create<int, KeyValuePair<string, object>>(data_point.Item1 + 1, new KeyValuePair<string, object>(child?.ToString(), child));
              stack.Push(child_entry);
            }
          }
        }

        // tgi may be left on a nested list node, so climb back to the top-level variable before
        // adding it.
        while (null != tgi.Parent)
        {
          tgi = (TreeGridItem)tgi.Parent;
        }

        collection.Add(tgi);
      }

      return collection;
    }

    /// <summary>
    /// Returning this delegate keeps tracing; returning null stops tracing.
    /// </summary>
    private TracebackDelegate TracebackFunction(TraceBackFrame frame, string result, object payload)
    {
      if (StepResult.RunToEnd == m_result) return null;
      if (StepResult.StepOut != m_result && StepResult.StepOver != m_result) m_calldepth = 0;

      var filename = frame.f_code.co_filename;
      // Code with no file reports "<string>", so it is looked up with a null name.
      if (filename == "<string>") filename = null;
      int lineno = (int)frame.f_lineno;
      bool stop_at_line = false;
      if (m_result == StepResult.Continue || m_result == StepResult.NotDebugging)
      {
        if (result == "line")
        {
          Guid guid = Documents.FindScript(filename);
          if (Guid.Empty == guid && ScriptDocument.TempScriptPath == filename)
          {
            ScriptDocument doc = Documents.DocumentFromId(m_scriptIdAtStart);
            if (null != doc && doc.Id == m_scriptIdAtStart)
              guid = m_scriptIdAtStart;
          }
          ScriptDocument scriptDoc = Documents.DocumentFromId(guid);
          var breaks = null == scriptDoc ? null : scriptDoc.Breakpoints;
          if (null != breaks)
          {
            for (int i=0; i< breaks.Count; i++)
            {
              if(breaks[i]==lineno)
              {
                stop_at_line = true;
                break;
              }
            }
          }
        }
      }
      else if (m_result == StepResult.StepIn)
      {
        if (result == "line") stop_at_line = true;
      }
      else if (m_result == StepResult.StepOver)
      {
        if (result == "line" && m_calldepth == 0) stop_at_line = true;

        // For example, StepOver from depth 0: a call raises the depth to 1, lines inside it don't
        // stop, and the matching return drops it to 0, which switches to StepIn so the next line
        // stops.
        if (result == "call")  m_calldepth++;
        if (result == "return")
        {
          m_calldepth--;
          if (m_calldepth < 1)
          {
            m_result = StepResult.StepIn;
          }
        }
      }
      else if (m_result == StepResult.StepOut)
      {
        // m_calldepth starts at 1 here (set after the break function answers), so the first return
        // out of the current function switches to StepIn.
        if (result == "line" && m_calldepth == 0) stop_at_line = true;

        if (result == "call") m_calldepth++;
        if (result == "return")
        {
          m_calldepth--;
          if (m_calldepth < 1)
          {
            m_result = StepResult.StepIn;
          }
        }
      }

      if (stop_at_line)
      {
        TreeGridItemCollection collection = null;
        // If reading the locals fails, the break function still gets called with a null
        // collection.
        try
        {
          collection = TreeGridItemCollectionFromLocals(frame);
        }
        catch
        {

        }
        m_result = m_breakFunc(lineno, collection);
        if(StepResult.StepOut == m_result)
          m_calldepth = 1;

        // The exception unwinds the running script to abort it.
        if (m_result == StepResult.Break)
          throw new ApplicationException("!!!Break Python Script!!!");
      }


      return TracebackFunction;
    }
  }
}
