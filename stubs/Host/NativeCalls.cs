// The host's native side calling what a part registered with it, as the native side does: a callback of the tables the
// rendering kit's plug-in handed it (its dynamic UI access and content UI agents: UnsafeNativeMethods keeps them) or a
// named callback, by name, with its arguments typed on the command line. A content editor's UI made for the call shows
// the sections the call adds to it, in a window (Look, Type, Press reach them).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI.Controls;

namespace Host
{
  /// <summary>
  /// Calls a callback by its name: each of its arguments is asked by its parameter's name. A number, true/false, a
  /// Guid or a text answers as typed; a native object as <c>0</c> (none), <c>doc</c> (the active document's serial
  /// number), <c>content:Name</c> (a render content of the document), <c>contents:Name,Name</c> (an array of them),
  /// <c>ui:Name,Name</c> (a content editor's UI editing them; <c>ui:</c> one editing none), <c>kinds:Material,Texture</c> (a list of
  /// content kinds), <c>browser:Material</c> (a content browser's parameters: the kinds it lists; its results are printed), <c>layers:Name,Name</c> (the layers a layer dialog edits), <c>page:Title</c> (a page of the host's
  /// document properties dialog; the pages the call attaches to it are shown), <c>summary:Name,Name</c> (a controller holding
  /// the texture summary of the contents) or <c>variant:text</c> (a native variant holding the
  /// text, number or true/false; <c>variant:</c> none); a text asked for as a native object goes in a string holder.
  /// What the callback returns and gives back (its ref arguments, string holders) is printed; a page, section or
  /// section holder it makes is shown. A named callback
  /// takes <c>name=value</c> words, an empty line ends them; the values it holds after the call are printed.
  /// </summary>
  public class NativeCommand : Command
  {
    public override string EnglishName => "Native";

    static Eto.Forms.Form g_editor;

    /// <summary>The kinds lists typed (the native side holds them while it calls).</summary>
    static readonly List<RenderContentKindList> g_kinds = new List<RenderContentKindList>();

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var name = RhinoApp.ReadAnswer("Callback to call");
      if (string.IsNullOrEmpty(name))
        return Result.Cancel;
      if (name.Equals("Section", StringComparison.OrdinalIgnoreCase))
        return AddFactorySection(doc);
      var proc = UnsafeNativeMethods.RdkHooks.SelectMany(t => t.Value.Where(d => d != null).Select(d => (Table: t.Key, Proc: d)))
        .FirstOrDefault(p => p.Proc.Method.Name.Equals(name, StringComparison.OrdinalIgnoreCase) || p.Proc.Method.Name.Equals("On" + name, StringComparison.OrdinalIgnoreCase));
      if (proc.Proc == null)
        return CallNamed(name);
      var parameters = proc.Proc.Method.GetParameters();
      var args = new object[parameters.Length];
      var holders = new List<(string Name, StringWrapper Holder)>();
      var uis = new List<ExpandableContentUI.Native>();
      var browsers = new List<(string Name, UnsafeNativeMethods.RdkBrowserParams Params)>();
      var pages = new List<HostPage>();
      for (int i = 1; i < parameters.Length; i++)
      {
        var type = parameters[i].ParameterType.IsByRef ? parameters[i].ParameterType.GetElementType() : parameters[i].ParameterType;
        var answer = RhinoApp.ReadAnswer($"{parameters[i].Name} ({type.Name})");
        if (answer == null)
          return Result.Cancel;
        var error = Parse(doc, answer.Trim('"'), type, out args[i]);
        if (error != null)
        {
          RhinoApp.WriteLine(error);
          return Result.Failure;
        }
        if (args[i] is StringWrapper holder)
        {
          holders.Add((parameters[i].Name, holder));
          args[i] = holder.NonConstPointer;
        }
        else if (args[i] is UnsafeNativeMethods.RdkBrowserParams browser)
        {
          browsers.Add((parameters[i].Name, browser));
          args[i] = GCHandle.ToIntPtr(GCHandle.Alloc(browser));
        }
        else if (args[i] is HostPage page)
        {
          pages.Add(page);
          args[i] = GCHandle.ToIntPtr(GCHandle.Alloc(page));
        }
        else if (args[i] is ExpandableContentUI.Native editor)
        {
          uis.Add(editor);
          args[i] = editor.Pointer;
        }
      }
      var ui = uis.FirstOrDefault();
      var twin = Registered(proc.Table, ui);
      if (twin == null)
      {
        RhinoApp.WriteLine(ui == null ? $"No {proc.Table} is registered." : $"No {proc.Table} is registered for {ui.Contents.First().TypeName}.");
        return Result.Failure;
      }
      args[0] = twin.Serial;
      object result;
      try
      {
        result = proc.Proc.DynamicInvoke(args);
      }
      catch (System.Reflection.TargetInvocationException e)
      {
        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        throw;
      }
      if (proc.Proc.Method.ReturnType != typeof(void))
        RhinoApp.WriteLine($"{proc.Proc.Method.Name} returned {Text(result)}.");
      // A page, section or section holder the call made is shown, as the native side shows what it asked for (a section
      // it added to an editor's UI shows there).
      if (result is IntPtr made && made != IntPtr.Zero && GCHandle.FromIntPtr(made).Target is object madeObject && !uis.Any(u => u.Sections.Any(s => s.Section == madeObject)))
        ShowMade(doc, madeObject);
      for (int i = 1; i < parameters.Length; i++)
        if (parameters[i].ParameterType.IsByRef)
          RhinoApp.WriteLine($"{parameters[i].Name} = {Text(args[i])}");
      foreach (var (holderName, holder) in holders)
      {
        RhinoApp.WriteLine($"{holderName} = \"{holder}\"");
        holder.Dispose();
      }
      foreach (var (browserName, browser) in browsers)
        RhinoApp.WriteLine(browser.Result < 0 ? $"{browserName}: no results" : $"{browserName}: results {browser.Result}, {string.Join(", ", browser.Ids.Select(ContentName))}");
      // The pages the call attached to a page of the host's show, each in the dialog Pages shows it in.
      foreach (var page in pages)
        foreach (var child in page.Children.ToList())
        {
          RhinoApp.WriteLine($"{page.EnglishPageTitle} > {child.LocalPageTitle}");
          RhinoApp.WriteLine($"Document Properties: {PagesCommand.Show("Document Properties", child)}");
        }
      // The editor UI the call added sections to shows them.
      if (uis.FirstOrDefault(u => u.Sections.Count > 0) is ExpandableContentUI.Native shown)
        ShowEditor(shown);
      return Result.Success;
    }

    /// <summary>A page of the host's own document properties dialog (no control of its own), that pages are attached to.</summary>
    class HostPage : Rhino.UI.OptionsDialogPage
    {
      public HostPage(string title) : base(title) { }

      public override object PageControl => null;
    }

    /// <summary>The registered twin of the table to call: for a table of several (the content UI agents), the one whose
    /// content type is that of the first content the editor's UI edits.</summary>
    static UnsafeNativeMethods.RdkTwin Registered(string table, ExpandableContentUI.Native ui)
    {
      var twins = UnsafeNativeMethods.RdkRegistered.Where(t => t.Kind == table).ToList();
      var typeIdProc = UnsafeNativeMethods.RdkHooks[table].FirstOrDefault(d => d?.Method.Name == "ContentTypeId");
      if (twins.Count < 2 || typeIdProc == null || ui == null)
        return twins.FirstOrDefault();
      return twins.FirstOrDefault(t => (Guid)typeIdProc.DynamicInvoke(t.Serial) == ui.Contents.First().TypeId);
    }

    /// <summary>Shows the sections the call added to the editor's UI (the host's editor window: one at a time), then tells
    /// their view models the contents they edit, as the native editor does once its sections are in.</summary>
    static void ShowEditor(ExpandableContentUI.Native ui)
    {
      g_editor?.Close();
      var layout = new Eto.Forms.StackLayout { HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Stretch };
      foreach (var (section, _) in ui.Sections)
        if (section is Eto.Forms.Control control)
          layout.Items.Add(control);
      g_editor = new Eto.Forms.Form { Title = $"Content editor: {string.Join(", ", ui.Contents.Select(c => c.DisplayName))}", Content = layout };
      g_editor.Show();
      foreach (var (_, viewModel) in ui.Sections)
        (viewModel as InternalRdkViewModel)?.RaiseDataChanged(new DataSource.EventInfoArgs(DataSource.ProviderIds.ContentSelection));
      // A section its view model hides (its code found contents of another type) is not shown.
      foreach (var (section, _) in ui.Sections)
      {
        var hidden = ((section as EtoContentUISection3)?.Hidden ?? (section as EtoCollapsibleSection)?.Hidden) == true;
        if (section is Eto.Forms.Control control)
          control.Visible = !hidden;
        var caption = (section as EtoContentUISection3)?.Caption?.English ?? (section as EtoCollapsibleSection)?.Caption?.English;
        RhinoApp.WriteLine($"Section {caption ?? section.GetType().Name}{(hidden ? " (hidden)" : "")}");
      }
    }

    /// <summary>What a call made shows where the native side puts it: an options page in the document properties dialog,
    /// a section (on the view model of its ViewModelId that the plug-in's factories make) or a section holder in a window.</summary>
    static void ShowMade(RhinoDoc doc, object made)
    {
      if (made is Rhino.UI.OptionsDialogPage page)
      {
        RhinoApp.WriteLine($"Document Properties: {PagesCommand.Show("Document Properties", page)}");
        return;
      }
      var holder = made as EtoCollapsibleSectionHolder;
      if (made is EtoCollapsibleSection section)
      {
        if (section.ViewModel == null)
          section.ViewModel = FactoryBase.Factories.OfType<InternalRdkViewModelFactory>().Select(f => InternalRdkViewModel.Find(f.Get(section.ViewModelId))).FirstOrDefault(m => m != null);
        holder = new EtoCollapsibleSectionHolder();
        holder.Add(section);
        // A section its code hides (for the current renderer) is not shown.
        section.Visible = !section.Hidden;
        RhinoApp.WriteLine($"Section {section.Caption?.English ?? section.GetType().Name}{(section.Hidden ? " (hidden)" : "")}");
      }
      if (holder == null)
        return;
      g_editor?.Close();
      g_editor = new Eto.Forms.Form { Title = "Sections", Content = holder };
      g_editor.Show();
      RhinoApp.WriteLine($"Sections: {holder.Sections.Count()} section(s)");
    }

    /// <summary>
    /// <c>Section &lt;id&gt; ui:Name,Name</c>: the section of that id that the plug-in's section factories make, on the view
    /// model of its ViewModelId that its view model factories make, added to a content editor's UI and shown, as the native
    /// editor adds a section it asks a factory for.
    /// </summary>
    static Result AddFactorySection(RhinoDoc doc)
    {
      var idText = RhinoApp.ReadAnswer("Section id");
      var uiText = RhinoApp.ReadAnswer("pUI (IntPtr)");
      if (idText == null || uiText == null)
        return Result.Cancel;
      if (!Guid.TryParse(idText.Trim('"'), out var id))
      {
        RhinoApp.WriteLine($"\"{idText}\" is no Guid.");
        return Result.Failure;
      }
      var error = Parse(doc, uiText.Trim('"'), typeof(IntPtr), out var parsed);
      if (error != null || !(parsed is ExpandableContentUI.Native ui))
      {
        RhinoApp.WriteLine(error ?? $"\"{uiText}\" is no content editor's UI (ui:Name,Name).");
        return Result.Failure;
      }
      var section = FactoryBase.Factories.OfType<CollapsibleSectionImpl.Factory>().Select(f => EtoCollapsibleSection.Find(f.Get(id))).FirstOrDefault(c => c != null);
      if (section == null)
      {
        RhinoApp.WriteLine($"No section factory makes the section {id}.");
        return Result.Failure;
      }
      var viewModelId = (section as EtoContentUISection3)?.ViewModelId ?? Guid.Empty;
      var model = FactoryBase.Factories.OfType<InternalRdkViewModelFactory>().Select(f => InternalRdkViewModel.Find(f.Get(viewModelId))).FirstOrDefault(m => m != null);
      var editor = new ExpandableContentUI(ui.Pointer);
      if (model != null)
        editor.CopyDataSourcesTo(model);
      editor.AddSection(section, model);
      if (model != null)
        (section as EtoContentUISection3)?.ActivateViewModel();
      ShowEditor(ui);
      return Result.Success;
    }

    /// <summary>A named callback: the values typed as name=value (an empty line ends them), then the values after the call.</summary>
    static Result CallNamed(string name)
    {
      var args = new NamedParametersEventArgs();
      string answer;
      while (!string.IsNullOrEmpty(answer = RhinoApp.ReadAnswer("Value (name=value, Enter when done)")))
      {
        var at = answer.IndexOf('=');
        if (at < 1)
        {
          RhinoApp.WriteLine($"\"{answer}\" is no name=value.");
          return Result.Failure;
        }
        var text = answer.Substring(at + 1).Trim('"');
        args.Values[answer.Substring(0, at)] = int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i
          : double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d
          : bool.TryParse(text, out var b) ? b : Guid.TryParse(text, out var g) ? (object)g : text;
      }
      if (!HostUtils.ExecuteNamedCallback(name, args))
      {
        RhinoApp.WriteLine($"No callback \"{name}\" is registered.");
        return Result.Failure;
      }
      foreach (var value in args.Values)
        RhinoApp.WriteLine($"{value.Key} = {Text(value.Value)}");
      return Result.Success;
    }

    /// <summary>A content type's name (or a document content's) for its id; the id where none has it.</summary>
    static string ContentName(Guid id) =>
      RenderContent.FromId(RhinoDoc.ActiveDoc, id)?.Name ?? RenderContent.NewRenderContent(id)?.TypeName ?? id.ToString();

    /// <summary>The typed answer as a value of the type; an error message when it is none.</summary>
    static string Parse(RhinoDoc doc, string text, Type type, out object value)
    {
      value = null;
      var culture = CultureInfo.InvariantCulture;
      if (type == typeof(IntPtr))
      {
        var colon = text.IndexOf(':');
        var kind = colon < 0 ? "" : text.Substring(0, colon).ToLowerInvariant();
        if (text == "0")
          value = IntPtr.Zero;
        else if (kind == "content" || kind == "contents" || kind == "ui" || kind == "summary")
        {
          var contents = new List<RenderContent>();
          foreach (var contentName in text.Substring(colon + 1).Split(new[] { ',' }, kind == "ui" ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None))
          {
            var content = doc.RenderMaterials.Concat<RenderContent>(doc.RenderEnvironments).Concat(doc.RenderTextures).FirstOrDefault(c => c.Name == contentName);
            if (content == null)
              return $"No render content \"{contentName}\" is in the document.";
            contents.Add(content);
          }
          if (kind == "ui")
            value = new ExpandableContentUI.Native(contents);
          else if (kind == "summary")
          {
            // A controller whose parameter block is the texture summary of the contents.
            var summary = new ExpandableContentUI.Native(contents);
            summary.Data[DataSource.ProviderIds.ParamBlock] = new ParamBlock(contents);
            value = summary.Pointer;
          }
          else if (kind == "content")
            value = contents[0].CppPointer;
          else
          {
            var array = UnsafeNativeMethods.RdkSimpleContentArray_New();
            foreach (var content in contents)
              UnsafeNativeMethods.RdkSimpleContentArray_Add(array, content.CppPointer);
            value = array;
          }
        }
        else if (kind == "page")
          value = new HostPage(text.Substring(colon + 1));
        else if (kind == "kinds" || kind == "browser")
        {
          var kinds = new RenderContentKindList();
          foreach (var kindName in text.Substring(colon + 1).Split(','))
          {
            if (!Enum.TryParse<RenderContentKind>(kindName, true, out var contentKind))
              return $"\"{kindName}\" is no kind of content.";
            kinds.Add(contentKind);
          }
          g_kinds.Add(kinds);
          value = kind == "kinds" ? kinds.CppPointer : new UnsafeNativeMethods.RdkBrowserParams { Kinds = (IntPtr)kinds.CppPointer };
        }
        else if (kind == "variant")
        {
          // A native variant holding the text (a number or true/false as such); none holds nothing.
          var variantText = text.Substring(colon + 1);
          var variant = variantText.Length == 0 ? new Variant() : bool.TryParse(variantText, out var flag) ? new Variant(flag)
            : double.TryParse(variantText, NumberStyles.Float, culture, out var number) ? new Variant(number) : new Variant(variantText);
          value = GCHandle.ToIntPtr(GCHandle.Alloc(variant));
        }
        else if (kind == "layers")
        {
          var layers = new List<Rhino.DocObjects.Layer>();
          foreach (var layerName in text.Substring(colon + 1).Split(','))
          {
            var layer = doc.Layers.FirstOrDefault(l => l.Name == layerName);
            if (layer == null)
              return $"No layer \"{layerName}\" is in the document.";
            layers.Add(layer);
          }
          value = new Rhino.UI.LayerInfo.Native(doc, layers).Pointer;
        }
        else
          value = new StringWrapper(text);
      }
      else if (type == typeof(uint) && text.Equals("doc", StringComparison.OrdinalIgnoreCase))
        value = doc.RuntimeSerialNumber;
      else if (type == typeof(string))
        value = text;
      else if (type == typeof(Guid))
        value = Guid.TryParse(text, out var id) ? (object)id : null;
      else if (type == typeof(bool) || (type == typeof(int) && bool.TryParse(text, out _)))
        value = bool.TryParse(text, out var flag) ? (type == typeof(bool) ? flag : (object)(flag ? 1 : 0)) : null;
      else if (type.IsPrimitive)
      {
        try { value = Convert.ChangeType(text, type, culture); }
        catch (FormatException) { }
        catch (OverflowException) { }
      }
      return value == null ? $"\"{text}\" is no {type.Name}." : null;
    }

    static string Text(object value) =>
      value is IntPtr pointer ? (pointer == IntPtr.Zero ? "none" : "a native object")
      : value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value?.ToString() ?? "null";
  }
}
