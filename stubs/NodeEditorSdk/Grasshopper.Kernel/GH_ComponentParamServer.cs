// Stand-in for the node editor's holder of a component's input and output parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
  public class GH_ComponentParamServer : IEnumerable<IGH_Param>
  {
    public interface IGH_SyncObject { }

    class SyncObject : IGH_SyncObject
    {
      public List<IGH_Param> Input, Output;
    }

    public delegate void ParameterChangedEventHandler(object sender, GH_ParamServerEventArgs e);

    public event ParameterChangedEventHandler ParameterChanged;
    public event EventHandler<GH_ParamServerEventArgs> ParameterNickNameChanged;
    public event EventHandler<GH_ParamServerEventArgs> ParameterSourcesChanged;

    public bool RegisterInputParam(IGH_Param param) => RegisterInputParam(param, Input.Count);

    public bool RegisterInputParam(IGH_Param param, int index)
    {
      Input.Insert(Math.Max(0, Math.Min(index, Input.Count)), param);
      return true;
    }

    public bool UnregisterInputParameter(IGH_Param param) => Input.Remove(param);
    /// <summary>
    /// The isolate argument is ignored in this stub, which only removes the parameter; in the node
    /// editor, isolating also cuts the parameter's wires to its sources and recipients.
    /// </summary>
    public bool UnregisterInputParameter(IGH_Param param, bool isolate) => Input.Remove(param);
    public bool UnregisterOutputParameter(IGH_Param param) => Output.Remove(param);
    public bool UnregisterOutputParameter(IGH_Param param, bool isolate) => Output.Remove(param);

    public IGH_SyncObject EmitSyncObject() => new SyncObject { Input = Input.ToList(), Output = Output.ToList() };

    /// <summary>
    /// Sync does nothing in this stub; in the node editor it takes the object from EmitSyncObject
    /// and restores the parameters' wires after their list has changed.
    /// </summary>
    public void Sync(IGH_SyncObject sync) { }

    public void OnParametersChanged() { }

    /// <summary>The first letter of the pool (then letter and number) that no parameter has as nickname.</summary>
    public static string InventUniqueNickname(string pool, IEnumerable<IGH_Param> existing) => InventUniqueNickname(pool, existing.Select(p => p.NickName));

    public static string InventUniqueNickname(string pool, IEnumerable<string> existing)
    {
      var used = new HashSet<string>(existing.Where(n => n != null), StringComparer.OrdinalIgnoreCase);
      for (int round = 0; ; round++)
        foreach (char c in pool)
        {
          string name = round == 0 ? c.ToString() : c.ToString() + round;
          if (!used.Contains(name))
            return name;
        }
    }

    /// <summary>Writes what identifies a parameter for a hash: its type, nickname, access and (Full, AllData) its name, flags and hint.</summary>
    public static void WriteParamHashData(System.IO.BinaryWriter writer, IGH_Param param, GH_ParamHashFields fields)
    {
      writer.Write(param.GetType().FullName);
      writer.Write(param.NickName ?? "");
      writer.Write((int)param.Access);
      if (fields == GH_ParamHashFields.Full || fields == GH_ParamHashFields.AllData)
      {
        writer.Write(param.Name ?? "");
        writer.Write(param.Optional);
        if (param is Parameters.Param_ScriptVariable variable)
          writer.Write(variable.TypeHint?.HintID.ToString() ?? "");
      }
    }

    public IEnumerator<IGH_Param> GetEnumerator() => Input.Concat(Output).GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    public List<IGH_Param> Input { get; } = new List<IGH_Param>();

    public List<IGH_Param> Output { get; } = new List<IGH_Param>();

    public int IndexOfInputParam(string name) => IndexOf(Input, name);

    public int IndexOfOutputParam(string name) => IndexOf(Output, name);

    public bool RegisterOutputParam(IGH_Param new_param) => RegisterOutputParam(new_param, Output.Count);

    /// <summary>Inserts an output at index (at the end when index is past it).</summary>
    public bool RegisterOutputParam(IGH_Param new_param, int index)
    {
      if (new_param == null || Output.Contains(new_param))
        return false;
      Output.Insert(index < 0 || index > Output.Count ? Output.Count : index, new_param);
      return true;
    }

    /// <summary>The index of a parameter by its name or nickname (exact first, then ignoring case); -1 when none.</summary>
    static int IndexOf(List<IGH_Param> list, string name)
    {
      var index = list.FindIndex(p => p.Name == name || p.NickName == name);
      return index >= 0 ? index : list.FindIndex(p => string.Equals(p.Name, name, System.StringComparison.OrdinalIgnoreCase) || string.Equals(p.NickName, name, System.StringComparison.OrdinalIgnoreCase));
    }
  }
}
