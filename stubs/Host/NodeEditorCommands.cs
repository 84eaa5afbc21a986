// The host's commands into the node editor stand-in: solve one component on typed values, list the components.
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino;
using Rhino.Commands;

namespace Host
{
  /// <summary>Solve &lt;component name or nickname&gt; &lt;input&gt;=&lt;value&gt; …: one solution of a new component.</summary>
  public class SolveCommand : Command
  {
    public override string EnglishName => "Solve";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var fromLine = RhinoApp.Pending.Count > 0;
      var name = RhinoApp.ReadAnswer("Component to solve");
      if (string.IsNullOrEmpty(name))
        return Result.Cancel;
      // Where several components share the name, the first whose inputs take every name on the line.
      var given = RhinoApp.Pending.Where(w => w.IndexOf('=') > 0 && !w.StartsWith("init:")).Select(w => w.Substring(0, w.IndexOf('=')).Trim()).ToList();
      var found = Instances.ComponentServer.FindObjectsByName(name).Select(p => p.CreateInstance()).ToList();
      var candidates = found.OfType<GH_Component>().ToList();
      var component = candidates.FirstOrDefault(c => given.All(g => c.Params.IndexOfInputParam(g) >= 0)) ?? candidates.FirstOrDefault();
      // A contextual parameter is played as the player plays a definition: it asks for its values.
      if (component == null && found.OfType<IGH_ContextualParameter>().FirstOrDefault() is IGH_Param contextual)
      {
        var played = Play(contextual, doc, mode);
        PrintData(contextual);
        return played;
      }
      if (component == null)
      {
        RhinoApp.WriteLine($"No component named \"{name}\".");
        return Result.Failure;
      }
      foreach (var input in component.Params.Input)
        input.ClearData();
      var bake = false;
      var play = false;
      while (!fromLine || RhinoApp.Pending.Count > 0)
      {
        var answer = RhinoApp.ReadAnswer("Input (name=value, Enter solves)");
        if (string.IsNullOrEmpty(answer))
          break;
        // "bake": after the solution, what the component previews goes into the document, as the editor's Bake does.
        if (answer == "bake")
        {
          bake = true;
          continue;
        }
        // "play": solved as the player plays a definition (what context printers hold is printed, what context bakers hold is baked).
        if (answer == "play")
        {
          play = true;
          continue;
        }
        // "menu:<item>": a click on that item of the component's context menu.
        if (answer.StartsWith("menu:"))
        {
          var menu = new System.Windows.Forms.ToolStripDropDown();
          component.AppendMenuItems(menu);
          var item = MenuItems(menu.Items).FirstOrDefault(i => i.Text == answer.Substring(5));
          if (item == null)
          {
            RhinoApp.WriteLine($"{component.Name} has no menu item \"{answer.Substring(5)}\".");
            return Result.Failure;
          }
          item.PerformClick();
          continue;
        }
        // "init:<code>" is the text a user types where the component is placed (its init code).
        if (answer.StartsWith("init:") && component is IGH_InitCodeAware initCodeAware)
        {
          initCodeAware.SetInitCode(answer.Substring(5));
          continue;
        }
        // A script component reads the user's code from its saved chunk ("ScriptSource"), as when a definition opens.
        if (answer.StartsWith("init:"))
        {
          var chunk = new GH_IO.Serialization.GH_LooseChunk("Component");
          component.Write(chunk);
          chunk.SetString("ScriptSource", answer.Substring(5));
          component.Read(chunk);
          continue;
        }
        var split = answer.IndexOf('=');
        var index = split > 0 ? component.Params.IndexOfInputParam(answer.Substring(0, split).Trim()) : -1;
        if (index < 0)
        {
          RhinoApp.WriteLine($"{component.Name} has no input \"{(split > 0 ? answer.Substring(0, split) : answer)}\"; its inputs: {string.Join(", ", component.Params.Input.Select(p => $"{p.Name} ({p.NickName})"))}.");
          return Result.Failure;
        }
        var param = component.Params.Input[index];
        param.ClearData();
        var branches = ValueSyntax.Parse(answer.Substring(split + 1));
        for (int b = 0; b < branches.Count; b++)
        {
          param.VolatileData.EnsurePath(new GH_Path(b));
          foreach (var value in branches[b])
            param.AddVolatileData(new GH_Path(b), -1, value);
        }
      }
      if (play)
        Play(component, doc, mode);
      else
        component.ComputeData();
      foreach (var output in component.Params.Output)
        PrintData(output);
      // What the component previews in the viewports (which draw nothing here): the box around it.
      if (component.ClippingBox.IsValid)
        RhinoApp.WriteLine($"Preview: {component.ClippingBox.Min} to {component.ClippingBox.Max}");
      foreach (var obj in component.Params.Input.Cast<IGH_ActiveObject>().Concat(new[] { component }))
        foreach (var message in ((GH_ActiveObject)obj).AllRuntimeMessages())
          RhinoApp.WriteLine($"{message.Key}: {message.Value}" + (obj == component ? "" : $" ({obj.Name})"));
      if (bake)
      {
        var ids = new System.Collections.Generic.List<System.Guid>();
        component.BakeGeometry(doc, null, ids);
        RhinoApp.WriteLine($"Baked {ids.Count} object(s).");
      }
      return Result.Success;
    }

    /// <summary>Plays the object alone in a new editor document, as the GrasshopperPlayer command plays a definition.</summary>
    Result Play(IGH_DocumentObject obj, RhinoDoc doc, RunMode mode)
    {
      var document = new GH_Document();
      document.AddObject(obj, false);
      return new Grasshopper.Plugin.GH_RhinoScriptInterface().RunAsCommand(document, this, doc, mode);
    }

    static void PrintData(IGH_Param param)
    {
      var data = param.VolatileData;
      if (data.PathCount == 0)
        RhinoApp.WriteLine($"{param.Name} ({param.NickName}): no data");
      for (int b = 0; b < data.PathCount; b++)
      {
        var branch = data.get_Branch(b);
        RhinoApp.WriteLine($"{param.Name} ({param.NickName}) {data.get_Path(b)}: {branch.Count} item(s)");
        foreach (var item in branch)
          RhinoApp.WriteLine("  " + ValueSyntax.Format(item));
      }
    }

    /// <summary>The items of a menu and of the menus they drop down.</summary>
    static System.Collections.Generic.IEnumerable<System.Windows.Forms.ToolStripItem> MenuItems(System.Windows.Forms.ToolStripItemCollection items) =>
      items.Cast<System.Windows.Forms.ToolStripItem>().SelectMany(i => new[] { i }.Concat(i is System.Windows.Forms.ToolStripDropDownItem d ? MenuItems(d.DropDownItems) : Enumerable.Empty<System.Windows.Forms.ToolStripItem>()));
  }

  /// <summary>Lists the components of the loaded libraries, or the inputs and outputs of one.</summary>
  public class ComponentsCommand : Command
  {
    public override string EnglishName => "Components";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var name = RhinoApp.Pending.Count > 0 ? RhinoApp.ReadAnswer("Component") : null;
      if (!string.IsNullOrEmpty(name))
      {
        if (!(Instances.ComponentServer.FindObjectByName(name)?.CreateInstance() is GH_Component component))
        {
          RhinoApp.WriteLine($"No component named \"{name}\".");
          return Result.Failure;
        }
        RhinoApp.WriteLine($"{component.Name} ({component.NickName}): {component.Description}");
        foreach (var p in component.Params.Input)
        {
          p.CollectData();
          var defaults = p.VolatileDataCount > 0 ? ", default " + string.Join(";", p.VolatileData.AllData(true)) : "";
          RhinoApp.WriteLine($"  in  {p.Name} ({p.NickName}): {p.TypeName}, {p.Access}{(p.Optional ? ", optional" : "")}{defaults}");
        }
        foreach (var p in component.Params.Output)
          RhinoApp.WriteLine($"  out {p.Name} ({p.NickName}): {p.TypeName}, {p.Access}");
        return Result.Success;
      }
      foreach (var proxy in Instances.ComponentServer.ObjectProxies.OrderBy(p => p.Category).ThenBy(p => p.SubCategory).ThenBy(p => p.Name))
        RhinoApp.WriteLine($"{proxy.Name} ({proxy.NickName}) {proxy.Category}/{proxy.SubCategory} [{proxy.Exposure}] from {proxy.Library.Name}");
      return Result.Success;
    }
  }
}
