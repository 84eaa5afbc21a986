/*
 * Builds browsable trees of ModuleItem entries for script help and completion, and defines the
 * Rhino commands that open the script editor, host it in a test form, and manage an HTTP listener.
 * Each Package subclass fills its tree from a different source: an IronPython package imported
 * into a lazily created scope, a Python module imported and walked recursively, the exported types
 * of a .NET assembly found by reflection, or the engine's builtin module. Every Build sets State
 * to Building, registers each item in m_items under its dotted path and links it to its parent,
 * then sets State to Built. Doc finds an item by that path and caches its text in item.Doc, so
 * each item's docstring is produced once.
 */
using Eto.Drawing;
using Eto.Forms;
using UI;
using RhinoPythonHost;
using System;
using System.IO;
using System.Linq;

namespace RhinoDLR_Python
{
  sealed class RhinoScriptPackage : Package
  {
    // *** do NOT dispose until we are completely done. ***
    private RhinoPython.PythonScriptScope m_scope;

    /// <summary>
    /// Root is a package item whose Name and Path are both the import name; Path is later pasted
    /// directly into import and getattr expressions.
    /// </summary>
    public RhinoScriptPackage(string name, string root)
      : base(name)
    {
      Root = new ModuleItem { Name = root, Path = root, Type = ModuleItemType.Package };
    }

    /// <summary>
    /// The scope is created and given its import on the first call only; Build and Doc then share
    /// it. Output is silenced and the library search paths are set before the import so that the
    /// root package can be found.
    /// </summary>
    private RhinoPython.PythonScriptScope GetPackageScope()
    {
      if (m_scope == null)
      {
        m_scope = new RhinoPython.PythonScriptScope();
        m_scope.Output = null;
        m_scope.SetSearchPaths(IronPythonPlugIn.thePlugIn.LibrarySearchPaths);
        m_scope.ExecuteScript("import " + Root.Path);
      }
      return m_scope;
    }

    /// <summary>
    /// Returns null for a path not in m_items and returns a cached doc at once. Module items are
    /// never evaluated, so for them this returns whatever Doc already holds. An evaluation failure
    /// is stored as "error: " plus the message, so it is cached and not retried.
    /// </summary>
    public override string Doc(string moduleName)
    {
      ModuleItem item;
      if (!m_items.TryGetValue(moduleName, out item))
        return null;
      if (!string.IsNullOrEmpty(item.Doc))
        return item.Doc;

      var scope = GetPackageScope();
      if (scope is not null && item.Type != ModuleItemType.Module)
      {
        // For an item whose Path is pkg.mod.func this evaluates getattr(pkg.mod.func,'__doc__'),
        // reading the docstring of the object that the dotted path names.
        var statement = string.Format(@"getattr({0},'__doc__')", item.Path);
        try
        {
          var obj = scope.EvaluateExpression(statement);
          if (obj is not null)
          {
            var doc = obj.ToString().Trim();
            // remove indenting
            doc = doc.Replace("\r\n       ", "");
            item.Doc = doc;
          }
        }
        catch (Exception ex)
        {
          item.Doc = "error: " + ex.Message;
        }
      }
      return item.Doc;
    }

    /// <summary>
    /// The path joins the parent path with the function's own __name__, not the dictionary key it
    /// was found under. m_items keeps only the last item stored for a repeated path.
    /// </summary>
    private void BuildFunction(IronPython.Runtime.PythonFunction func, ModuleItem parent)
    {
      var fullname = string.Format("{0}.{1}", parent.Path, func.__name__);
      var item = new ModuleItem
      {
        Name = func.__name__,
        Path = fullname,
        Type = ModuleItemType.Function,
        Parent = parent,
        Package = this
      };
      m_items[fullname] = item;
      AddItem(parent, item);
    }

    private void BuildProperty(string name, ModuleItem parent)
    {
      var fullname = string.Format("{0}.{1}", parent.Path, name);
      var item = new ModuleItem
      {
        Name = name,
        Path = fullname,
        Type = ModuleItemType.Property,
        Parent = parent,
        Package = this
      };
      m_items[fullname] = item;
      AddItem(parent, item);
    }

    /// <summary>
    /// Adds a Module item under root and fills it with the module's functions and, for
    /// scriptcontext only, its other attributes as properties. The return value counts functions
    /// only; properties are added but not counted.
    /// </summary>
    private int BuildModule(string name, IronPython.Runtime.PythonModule module, ModuleItem root)
    {
      int item_count = 0;

      var fullname = string.Format("{0}.{1}", root.Path, name);
      var item = new ModuleItem { Name = name, Path = fullname, Type = ModuleItemType.Module, Parent = root, Package = this };
      m_items[fullname] = item;
      AddItem(root, item);

      bool isscriptcontext = name.Equals("scriptcontext", StringComparison.Ordinal);
      var dict = module.Get__dict__();
      foreach (var key in dict)
      {
        string attrname = key.Key.ToString();
        // Names containing angle brackets or starting with a double underscore are skipped, which
        // hides dunder members and generated names.
        if (attrname.Contains("<") || attrname.Contains(">") || attrname.StartsWith("__"))
          continue;

        var func = key.Value as IronPython.Runtime.PythonFunction;
        if (func is not null)
        {
          BuildFunction(func, item);
          item_count++;
        }
        else if (isscriptcontext)
        {
          fullname = string.Format("{0}.{1}", item.Path, attrname);
          var pitem = new ModuleItem { Name = attrname, Path = fullname, Type = ModuleItemType.Property, Parent = item, Package = this };
          m_items[fullname] = pitem;
          AddItem(item, pitem);
        }
      }
      return item_count;
    }

    /// <summary>
    /// Exceptions are passed to the host's report and State still ends as Built, so callers waiting
    /// on the state are not left hanging.
    /// </summary>
    public override void Build()
    {
      if (IsBuilding)
        return;

      int item_count = 0;
      State = ModuleState.Building;
      try
      {
        IronPython.Runtime.PythonModule module = GetPackageScope().GetVariable(Root.Path) as IronPython.Runtime.PythonModule;
        bool is_a_package = false;
        if (module is not null)
        {
          // Start by making sure this module is actually a package
          object attrfile;
          // A module counts as a package only when its __file__ ends in __init__.py. Without
          // __file__ the submodules are skipped, but top-level functions are still collected.
          if (module.Get__dict__().TryGetValue("__file__", out attrfile))
            is_a_package = attrfile.ToString().EndsWith("__init__.py", StringComparison.Ordinal);

          foreach (var key in module.Get__dict__())
          {
            if (key.Key.ToString().StartsWith("__" , StringComparison.Ordinal))
              continue;

            var submodule = key.Value as IronPython.Runtime.PythonModule;
            if (submodule is not null)
            {
              string name = key.Key.ToString();
              // A scriptcontext submodule is never expanded as a child, whether or not the root is
              // a package.
              if (!name.Equals("scriptcontext", StringComparison.Ordinal))
              {
                if (is_a_package)
                  item_count += BuildModule(name, submodule, Root);
              }
              continue;
            }

            var func = key.Value as IronPython.Runtime.PythonFunction;
            if (func is not null)
            {
              BuildFunction(func, Root);
              item_count++;
            }
            else
            {
              // Values that are neither modules nor functions become properties only when the root
              // itself is scriptcontext; otherwise no item is created for them.
              if (Root.Path.Equals("scriptcontext", StringComparison.Ordinal))
                BuildProperty(key.Key.ToString(), Root);
              item_count++;
            }
          }
        }
      }
      catch (Exception e)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(e);
      }
      State = ModuleState.Built;
    }
  }

  /// <summary>
  /// Unlike the package variant, the scope is created with the object and uses the general search
  /// paths rather than the library paths.
  /// </summary>
  sealed class PythonModule : Package
  {
    private readonly RhinoPython.PythonScriptScope m_scope = new RhinoPython.PythonScriptScope();

    public PythonModule(string name, string root)
      : base(name)
    {
      Root = new ModuleItem { Name = root, Path = root, Type = ModuleItemType.Package };
      m_scope.Output = null;
      m_scope.SetSearchPaths(IronPythonPlugIn.thePlugIn.SearchPaths);
    }
    /// <summary>
    /// Has no try block, so an exception from evaluating the docstring reaches the caller and
    /// nothing is cached.
    /// </summary>
    public override string Doc(string moduleName)
    {
      ModuleItem item;
      if (!m_items.TryGetValue(moduleName, out item))
        return null;
      if (!string.IsNullOrEmpty(item.Doc))
        return item.Doc;
      var statement = string.Format(@"getattr({0},'__doc__')", item.Path);
      var obj = m_scope.EvaluateExpression(statement);
      if (obj is not null)
      {
        var doc = obj.ToString().Trim();
        // remove indenting
        doc = doc.Replace("\r\n       ", "");
        item.Doc = doc;
      }
      return item.Doc;
    }
    /// <summary>
    /// Imports the dotted name and then asks for its type. If the import fails, type() may still
    /// succeed for an attribute reachable through its parent; a module that could not be imported
    /// maps to Unknown. A module with __all__ in its dict is treated as a Package, otherwise as a
    /// Module. If the result is not a PythonType, the cast throws and the exception reaches the
    /// caller.
    /// </summary>
    private ModuleItemType GetModuleItemType(string moduleName)
    {
      bool bogus = false;
      try
      {
        m_scope.ExecuteScript("import " + moduleName);
      }
      catch
      {
        bogus = true;
      }
      string statement = "type(" + moduleName + ")";
      var obj = m_scope.EvaluateExpression(statement);
      var pytype = (IronPython.Runtime.Types.PythonType)obj;
      var clrtype = pytype.__clrtype__();
      if (clrtype == typeof(IronPython.Runtime.PythonModule))
      {
        if (bogus)
          return ModuleItemType.Unknown;

        statement = "\"__all__\" in " + moduleName + ".__dict__";
        if ((bool)m_scope.EvaluateExpression(statement))
          return ModuleItemType.Package;
        else
          return ModuleItemType.Module;
      }
      if (clrtype == typeof(IronPython.Runtime.PythonFunction))
        return ModuleItemType.Function;
      if (clrtype.IsEnum)
        return ModuleItemType.Enum;
      return ModuleItemType.Unknown;
    }
    /// <summary>
    /// Expands only Package and Module items and recurses depth first into each child it adds. Any
    /// exception, including one from GetModuleItemType, is caught once for this item, reported, and
    /// ends the scan of its remaining attributes; items added before the failure stay in place.
    /// </summary>
    private void ExpandModuleItem(ModuleItem item)
    {
      if (item.Type != ModuleItemType.Package && item.Type != ModuleItemType.Module)
        return;
      try
      {
        string importtype = "type(" + item.Path + ")";
        string s = "import " + item.Path;

        // is not a python module
        var clrtype = ((IronPython.Runtime.Types.PythonType)m_scope.EvaluateExpression(s, importtype)).__clrtype__();
        if (clrtype != typeof(IronPython.Runtime.PythonModule))
          return;

        string statement = "\"__all__\" in " + item.Path + ".__dict__";
        // An explicit __all__ list is preferred; dir() is the fallback and also lists imported
        // names.
        if ((bool)m_scope.EvaluateExpression(statement))
          statement = item.Path + ".__all__";
        else
          statement = "dir(" + item.Path + ")";

        if (m_scope.EvaluateExpression(statement) is IronPython.Runtime.PythonList attr)
        {
          for (int i = 0; i < attr.Count; i++)
          {
            string name = attr[i].ToString();
            if (name.Contains("<") || name.Contains(">") || name.StartsWith("__"))
              continue;

            string fullname = string.Format("{0}.{1}", item.Path, name);
            // Each attribute is imported and typed separately, and Unknown results are dropped
            // before an item is created.
            var itemtype = GetModuleItemType(fullname);
            if (itemtype == ModuleItemType.Unknown)
              continue;

            var moditem = new ModuleItem { Name = name, Path = fullname, Type = itemtype, Parent = item, Package = this };
            m_items[fullname] = moditem;
            AddItem(item, moditem);
            ExpandModuleItem(moditem);
          }
        }
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }
    /// <summary>
    /// No try block is needed here because ExpandModuleItem catches and reports its own errors.
    /// </summary>
    public override void Build()
    {
      if (IsBuilding)
        return;
      State = ModuleState.Building;
      ExpandModuleItem(Root);
      State = ModuleState.Built;
    }
  }

  /// <summary>
  /// The tree comes from reflection alone; the scope is used only by Doc, to import the type and
  /// read docstrings.
  /// </summary>
  sealed class DotNetModule : Package
  {
    private readonly System.Reflection.Assembly m_asm;
    private readonly RhinoPython.PythonScriptScope m_scope = new RhinoPython.PythonScriptScope();

    public DotNetModule(string name, string root, System.Reflection.Assembly assembly)
      : base(name)
    {
      Root = new ModuleItem { Name = root, Path = root, Type = ModuleItemType.Package };
      m_scope.Output = null;
      m_asm = assembly;
    }
    /// <summary>
    /// Errors are swallowed, so a failed lookup returns the existing Doc value and is tried again
    /// next time.
    /// </summary>
    public override string Doc(string moduleName)
    {
      ModuleItem item;
      if (!m_items.TryGetValue(moduleName, out item))
        return null;
      if (!string.IsNullOrEmpty(item.Doc))
        return item.Doc;

      try
      {
        string importstatement = item.BuildImportStatement();
        m_scope.ExecuteScript(importstatement);

        string statement = string.Format(@"getattr({0},'__doc__')", item.Path);
        bool fixdocstring = false;
        if (item.Type == ModuleItemType.Property)
        {
          string path = item.Path;
          int dot = path.LastIndexOf('.');
          // A property's docstring is read from the owning class's dict. For NS.Type.Prop the last
          // dot splits the path, which gives NS.Type.__dict__['Prop'].__doc__.
          statement = string.Format("{0}.__dict__['{1}'].__doc__", path.Substring(0, dot), path.Substring(dot+1));
          fixdocstring = true;
        }
        var obj = m_scope.EvaluateExpression(statement);
        if (obj is not null)
        {
          var doc = obj.ToString().Trim();
          // remove indenting
          doc = doc.Replace("\r\n       ", "");
          if (fixdocstring)
          {
            // The six-space runs are replaced before the four-space runs; in the other order each
            // six-space run would leave two stray spaces behind.
            doc = doc.Replace("      ", "\n");
            doc = doc.Replace("    ", "\n");
          }
          item.Doc = doc;
        }
      }
      catch
      {}
      return item.Doc;
    }
    /// <summary>
    /// A null assembly returns without touching State.
    /// </summary>
    public override void Build()
    {
      if (IsBuilding || m_asm is null)
        return;

      State = ModuleState.Building;

      foreach (var type in m_asm.GetExportedTypes())
      {
        string fullname = type.FullName;
        string nspace = type.Namespace;
        // Types without a namespace are skipped. For a top-level type FullName equals the path
        // built below, so a type that is already registered is skipped as well.
        if (string.IsNullOrEmpty(nspace) || string.IsNullOrEmpty(fullname) || m_items.ContainsKey(fullname))
          continue;

        ModuleItem parent;
        if (m_items.ContainsKey(nspace))
          parent = m_items[nspace];
        else
        {
          // Namespace items are keyed by the full dotted namespace and added directly under Root,
          // so Rhino.Geometry becomes one flat child of Root and is not nested under Rhino.
          parent = new ModuleItem { Name = type.Namespace, Path = type.Namespace, Type = ModuleItemType.Package, Package = this };
          m_items[nspace] = parent;
          Root.Add(parent);
        }

        var item = new ModuleItem { Name = type.Name, Path = string.Format("{0}.{1}", parent.Path, type.Name), Type = ModuleItemType.Module };
        if (type.IsEnum)
          item.Type = ModuleItemType.Enum;
        item.Parent = parent;
        item.Package = this;
        AddItem(parent, item);
        m_items[item.Path] = item;

        // An enum's doc is built here from its value names, so Doc returns it from the cache
        // without any scripting.
        if (type.IsEnum)
        {
          string[] names = Enum.GetNames(type);
          var sb = new System.Text.StringBuilder();
          sb.AppendLine("Values for enum " + type);
          for (int i = 0; i < names.Length; i++)
            sb.AppendLine("  " + names[i]);
          item.Doc = sb.ToString();
        }
        else
        {
          // try to get all of the methods for the type
          var flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance;
          foreach (var minfo in type.GetMethods(flags))
          {
            var mname = minfo.Name;
            // Members inherited from object are left out of every type's list.
            if (mname == "ToString" || mname == "Equals" || mname == "GetHashCode" || mname == "ReferenceEquals" || mname == "GetType")
              continue;
            // Accessor prefixes are stripped, so get_Length and set_Length both become Length;
            // add_ and remove_ do the same for events. The ContainsKey check below keeps the first
            // entry and drops the rest, and overloaded methods likewise collapse into one item.
            bool isproperty = mname.StartsWith("get_") || mname.StartsWith("set_");
            bool isevent = false;
            if (isproperty)
              mname = mname.Substring(4);
            else if (mname.StartsWith("add_"))
            {
              mname = mname.Substring(4);
              isevent = true;
            }
            else if (mname.StartsWith("remove_"))
            {
              mname = mname.Substring("remove_".Length);
              isevent = true;
            }

            string fn = string.Format("{0}.{1}", item.Path, mname);
            if (!m_items.ContainsKey(fn))
            {
              var mitem = new ModuleItem { Name = mname, Path = fn };
              if (isproperty)
                mitem.Type = ModuleItemType.Property;
              else if (isevent)
                mitem.Type = ModuleItemType.Event;
              else
                mitem.Type = ModuleItemType.Function;
              mitem.Parent = item;
              mitem.Package = this;
              m_items[fn] = mitem;
              AddItem(item, mitem);
            }
          }
        }
      }
      State = ModuleState.Built;
    }
  }

  /// <summary>
  /// Lists the engine's builtin functions under a root whose name and path are both __builtins__.
  /// </summary>
  sealed class BuiltInPythonModule : Package
  {
    public BuiltInPythonModule()
      : base("<python>")
    {
      Root = new ModuleItem { Name = "__builtins__", Path = "__builtins__", Type = ModuleItemType.Package };
    }

    /// <summary>
    /// Looks the value up by Name, not Path. A value that is not a BuiltinFunction gets empty text,
    /// and every result ends with a note saying where more help can be found, with the item name
    /// used in the text and at the end of the reference address.
    /// </summary>
    public override string Doc(string moduleName)
    {
      ModuleItem item;
      if (!m_items.TryGetValue(moduleName, out item))
        return null;
      if (!string.IsNullOrEmpty(item.Doc))
        return item.Doc;

      var __builtins__ = IronPython.Hosting.Python.GetBuiltinModule(RhinoPython.Host.Engine);
      object attr = __builtins__.GetVariable(item.Name);

      string doc = "";
      IronPython.Runtime.Types.BuiltinFunction func = attr as IronPython.Runtime.Types.BuiltinFunction;
      if (func is not null)
        doc = func.__doc__;
      string url = "http://docs.python.org/library/functions.html#";

      string builtindoc = doc + string.Format("\n\nmore help on {0} can be found at:\n{1}{0}", item.Name, url);
      item.Doc = builtindoc;
      return item.Doc;

    }

    /// <summary>
    /// Only BuiltinFunction values are listed, so builtin types and constants are left out; each
    /// path is __builtins__ followed by a dot and the key.
    /// </summary>
    public override void Build()
    {
      if (IsBuilding)
        return;
      State = ModuleState.Building;

      // get the python builtin methods
      var __builtins__ = IronPython.Hosting.Python.GetBuiltinModule(RhinoPython.Host.Engine);
      var dict = __builtins__.GetItems();
      foreach (var key in dict)
      {
        var func = key.Value as IronPython.Runtime.Types.BuiltinFunction;
        if (func is not null)
        {
          string fn = string.Format("{0}.{1}", Root.Name, key.Key);
          var mitem = new ModuleItem { Name = key.Key, Path = fn, Type = ModuleItemType.Function, Parent = Root, Package = this };
          m_items[fn] = mitem;
          AddItem(Root, mitem);
        }
      }

      State = ModuleState.Built;
    }
  }

  /// <summary>
  /// Carries the package and the item that was just added to it; both are fixed at construction.
  /// </summary>
  sealed class ModuleItemAddedEventArgs : EventArgs
  {
    private readonly Package m_package;
    private readonly ModuleItem m_item;
    public ModuleItemAddedEventArgs(Package pkg, ModuleItem item)
    {
      m_package = pkg;
      m_item = item;
    }
    public ModuleItem Item { get { return m_item; } }
    public Package Package { get { return m_package; } }
  }

  // This command only needs 1 instantiation and is re-run to edit/run scripts.
  [Rhino.Commands.CommandStyle(Rhino.Commands.Style.ScriptRunner)]
  public class EditPythonScriptCommand : Rhino.Commands.Command
  {
    // A flag indicating if we have created the samples yet.
    private bool m_samples_created = false;
    /// <summary>
    /// One form is kept per command instance and reused across runs until it is disposed.
    /// </summary>
    private MainForm m_RunScriptForm;

    public override string EnglishName
    {
      get { return "EditPythonScript"; }
    }

    /// <summary>
    /// Samples are written once per command instance, and only on an interactive run; scripted runs
    /// never write them.
    /// </summary>
    protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      if (!m_samples_created && mode == Rhino.Commands.RunMode.Interactive)
      {
        string path = Path.Combine(IronPythonPlugIn.thePlugIn.UserScriptDirectory(), "samples");
        IronPythonPlugIn.thePlugIn.WriteSamplesTo(path);
        m_samples_created = true;
      }
      ShowEditor();
      return Rhino.Commands.Result.Success;
    }

    /// <summary>
    /// A missing or disposed form is replaced by a new one. An existing form without focus is
    /// brought to the front, and a focused but minimized form is restored to its normal size.
    /// </summary>
    private void ShowEditor()
    {
      if (m_RunScriptForm is null || m_RunScriptForm.IsDisposed)
      {
        m_RunScriptForm = new MainForm();
        m_RunScriptForm.Closed += (s, e) =>
                  {
                    // Disposing the form on close makes IsDisposed true, so the next run creates a
                    // fresh form.
                    m_RunScriptForm.Dispose();
                  };
        m_RunScriptForm.Show();
      }
      else if (!m_RunScriptForm.HasFocus)
      {
        m_RunScriptForm.BringToFront();
      }
      else
      {
        if (m_RunScriptForm.WindowState == WindowState.Minimized)
          m_RunScriptForm.WindowState = WindowState.Normal;
      }
    }
  }

  [System.Runtime.InteropServices.Guid("C26C0506-76E6-4887-A426-ADB6A2612CE9")]
  [Rhino.Commands.CommandStyle(Rhino.Commands.Style.ScriptRunner)]
  public class SetHttpListenerPortCommand : Rhino.Commands.Command
  {
    public override string EnglishName
    {
      get { return Rhino.UI.LOC.COMMANDNAME("SetAtomEditorListenerPort"); }
    }

    /// <summary>
    /// Prompts with the stored port as the default. A value outside 1 to 65535 fails without
    /// saving, and only a port that differs from the stored one is written back.
    /// </summary>
    protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      int atomeditor_port = IronPythonPlugIn.thePlugIn.HttpPort;
      int port = atomeditor_port;
      Rhino.Commands.Result rc = Rhino.Input.RhinoGet.GetInteger(string.Format("HttpPost <{0}>", IronPythonPlugIn.thePlugIn.HttpPort), true, ref port);
      if (port < 1 || port > 65535)
      {
        Rhino.RhinoApp.Write(string.Format("{0} is an invalid port number", port));
        return Rhino.Commands.Result.Failure;
      }
      Rhino.RhinoApp.WriteLine(rc.ToString());
      if (port != atomeditor_port)
        IronPythonPlugIn.thePlugIn.HttpPort = port;
      return Rhino.Commands.Result.Success;
    }
  }

  [System.Runtime.InteropServices.Guid("79f278d4-5bd6-4bca-bc60-ad7cc4176bc0")]
  [Rhino.Commands.CommandStyle(Rhino.Commands.Style.ScriptRunner)]
  public class StartHttpListenerCommand : Rhino.Commands.Command
  {
    /// <summary>
    /// Static so that the stop command can reach the listener this command started.
    /// </summary>
    public static RhinoHttpListener RhinoHttpListener { get;set;}

    public override string EnglishName
    {
      get { return Rhino.UI.LOC.COMMANDNAME("StartAtomEditorListener"); }
    }

    protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {      
      // The listener gets delegates rather than values, so it reads the current port and search
      // paths when it needs them and can write new search paths back; the setter converts the list
      // to an array.
      RhinoHttpListener = RhinoHttpListener.GetInstance(
        () => { return IronPythonPlugIn.thePlugIn.HttpPort; },
        () => { return new System.Collections.Generic.List<string>(IronPythonPlugIn.thePlugIn.SearchPaths); },
        () => { return new System.Collections.Generic.List<string>(IronPythonPlugIn.thePlugIn.DefaultSearchPaths); },
        (System.Collections.Generic.List<string> sp) => { IronPythonPlugIn.thePlugIn.SearchPaths = sp.ToArray(); });
      try
      {
        RhinoHttpListener.Start();
      }
      catch(Exception ex)
      {
        // Only the exact message "Address already in use" gets the port-conflict hint; any other
        // failure prints its message with a general hint. The command reports success either way.
        if (ex.Message == "Address already in use")
          Rhino.RhinoApp.WriteLine(string.Format("Port number {0} is already in use by another process.  Run the 'SetAtomEditorListenerPort' command and choose another port", IronPythonPlugIn.thePlugIn.HttpPort));
        else
          Rhino.RhinoApp.WriteLine(string.Format("{0}.  You probably need to run the 'SetAtomEditorListenerPort' command to use a different port number than {1}", ex.Message, IronPythonPlugIn.thePlugIn.HttpPort));
      }
      return Rhino.Commands.Result.Success;
    }
  }

  [System.Runtime.InteropServices.Guid("8bea96f3-b636-4f28-ac40-bd7c89d966b5")]
  [Rhino.Commands.CommandStyle(Rhino.Commands.Style.ScriptRunner)]
  public class StopHttpListenerCommand : Rhino.Commands.Command
  {
    public override string EnglishName
    {
      get { return Rhino.UI.LOC.COMMANDNAME("StopAtomEditorListener"); }
    }

    protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      // Stopping does nothing when the start command has never run in this session.
      if (StartHttpListenerCommand.RhinoHttpListener != null)
        StartHttpListenerCommand.RhinoHttpListener.Stop();
      return Rhino.Commands.Result.Success;
    }
  }

  [Rhino.Commands.CommandStyle(Rhino.Commands.Style.Hidden)]
  public class TestCodeEditor : Rhino.Commands.Command
  {
    public override string EnglishName => "TestCodeEditor";

    /// <summary>
    /// Each run opens a new non-modal 400 by 300 window that hosts the new Python editor.
    /// </summary>
    protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      var f = new Form();
      f.ClientSize = new Size(400, 300);
      var editor = new NewPythonCodeEditor();
      f.Content = editor;
      f.Show();
      return Rhino.Commands.Result.Success;
    }
  }
}
