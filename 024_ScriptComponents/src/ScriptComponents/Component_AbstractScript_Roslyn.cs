/*
 * Hosts a Grasshopper script component that compiles user code with Roslyn into a type and runs it
 * once per solve iteration. Subclasses supply the language: they build the full source from a
 * ScriptSource, once for editing and once for compiling, and turn that source into a Compilation.
 * GetScriptInstance is the hub. It reuses the CompiledScript held in ScriptAssembly if there is
 * one. Otherwise it hashes the source plus the parameter signatures and checks two static caches
 * shared by every component, and only on a miss emits a temporary DLL, loads it and picks out
 * Script_Instance. Changes to parameters, references, source or loaded data clear ScriptAssembly
 * so the next solve rebuilds it, and the editor window feeds edits back through SourceCodeChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;
using System.Threading.Tasks;
using Rhino.Runtime;
using Rhino.Display;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.HTML;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Runtime.InteropServices;
using GUI.Script.Cs;

namespace ScriptComponents
{
	/// <summary>
	/// Base for script components with variable inputs and outputs. Output 0 may be the optional
	/// out text parameter, which HasOutParameter detects by its Param_String type, so script
	/// outputs start at FirstOutputIndex.
	/// </summary>
	public abstract class Component_AbstractScript_Roslyn : GH_Component, IGH_VariableParameterComponent
	{
		/// <summary>
		/// Optional diagnostic sink. Every use goes through ?.Invoke, so leaving it null silences
		/// logging. It is also handed to the editor and to the completion provider.
		/// </summary>
		protected Action<string> logger;
		/// <summary>
		/// Formatted diagnostics from the latest compile attempt or a replayed cached failure, each
		/// starting with "Error" or "Warning". SolveInstance turns them into runtime messages on
		/// iteration 0, and CreateScriptType clears them at each attempt.
		/// </summary>
		private readonly List<string> CompilerErrors = new List<string>();

		#region templateTags
		/// <summary>
		/// Marker strings that CreateSourceForEdit places at line ends to bound the editable
		/// regions. ShowScriptEditor strips the Start and End markers as it splits lines, and
		/// ClearTemplateTags removes all of them.
		/// </summary>
		protected const string Tag_CustomUsingStart = "{F1E9C364-7C5C}";
		protected const string Tag_CustomUsingContent = "{D3221BB2-BFB4}";
		protected const string Tag_CustomUsingEnd = "{290F0A8E-C2E7}";

		protected const string Tag_RunScriptStart = "{5A4F9E75-052F}";
		protected const string Tag_RunScriptArguments = "{C5D44693-359B}";
		protected const string Tag_RunScriptContent = "{661C96CD-DE31}";
		protected const string Tag_RunScriptEnd = "{A212044D-CBBF}";

		protected const string Tag_AdditionalStart = "{9B9317FF-34AE}";
		protected const string Tag_AdditionalContent = "{5EFBB44A-673A}";
		protected const string Tag_AdditionalEnd = "{D62AA8D4-DA59}";

		protected const string Tag_InvokeScriptStart = "{AC616A7F-4164}";
		protected const string Tag_InvokeScriptEnd = "{5A6A1B50-F4A1}";

		/// <summary>
		/// ShowScriptEditor never matches these four markers. Only ClearTemplateTags removes them.
		/// </summary>
		protected const string Tag_AssignInputs = "{9DA6A9FD-EDED}";
		protected const string Tag_AssignOutputs = "{04BE4B3A-3ED4}";
		protected const string Tag_DeclareOutputs = "{64702E61-FE2B}";
		protected const string Tag_InvokeArguments = "{1A0040B5-9A3F}";
		#endregion

		#region members
		/// <summary>
		/// Maintains a dictionary of successfully compiled code fragments.
		/// This dictionary is available to all open editor instances and
		/// allows us to reduce the number of assemblies to load.
		/// </summary>
		static SortedDictionary<Guid, Type> cachedAssemblies = new SortedDictionary<Guid, Type>();

		/// <summary>
		/// Maintains a dictionary of code fragments that did not compile.
		/// This dictionary is available to all open editor instances and
		/// allows us to improve performance when we keep trying to 'compile'
		/// a component that has already failed.
		/// </summary>
		static SortedDictionary<Guid, List<string>> cachedFailures = new SortedDictionary<Guid, List<string>>();

		private static string[] DefaultMonoAssemblies = new string[] { "system.dll", "system.core.dll", "system.xml.dll" };


		/// <summary>
		/// Instance of the compiled script.
		/// </summary>
		private CompiledScript ScriptAssembly { get; set; }

		/// <summary>
		/// Holds the using, script and additional code plus the reference paths. Several menu
		/// handlers create a new one when it is null, and Read always replaces it.
		/// </summary>
		public ScriptSource ScriptSource { get; set; }
		#endregion

		#region -----Constructor------
		/// <summary>
		/// Places the component in the Maths &gt; Script category. It starts with empty code
		/// blocks, so the ordinal comparisons in SourceCodeChanged have strings to compare on first
		/// use.
		/// </summary>
		protected Component_AbstractScript_Roslyn(String name, String nickname, String description) : base(name, nickname, description, "Maths", "Script")
		{
			string path = Path.Combine(Path.GetTempPath(), "_scriptEditor.txt");
			logger = null;

			// Create a new script source
			this.ScriptSource = new ScriptSource();
			this.ScriptSource.CustomUsing = true;
			this.ScriptSource.UsingCode = String.Empty;
			this.ScriptSource.ScriptCode = String.Empty;
			this.ScriptSource.AdditionalCode = String.Empty;
			logger?.Invoke($"Component_AbstractScript_Roslyn ctor end");
		}
		#endregion

		#region -----AbstSrc classes overrides------
		public override void CreateAttributes()
		{
			m_attributes = new GenericScriptAttributes(this);
		}

		/// <summary>
		/// GetScriptInstance may compile here, so compilation happens once before any iteration
		/// runs, and SolveInstance then reuses ScriptAssembly.
		/// </summary>
		protected override void BeforeSolveInstance()
		{
			base.BeforeSolveInstance();
			var inst = GetScriptInstance();
			inst?.BeforeRunScript();
		}
		/// <summary>
		/// If compiling failed, inst is null and nothing is called. A repeat call does not
		/// recompile a known failure, because cachedFailures answers it by hash.
		/// </summary>
		protected override void AfterSolveInstance()
		{
			base.AfterSolveInstance();
			var inst = GetScriptInstance();
			inst?.AfterRunScript();
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			// Gap logic is disabled on output 0, the out text list, before any data is written to
			// it.
			if (HasOutParameter)
				DA.DisableGapLogic(0);

			var inst = GetScriptInstance();

			// Compiler messages are reported once per solution, on the first iteration. An entry
			// starting with neither prefix would go to the out list but raise no message.
			if (DA.Iteration == 0 && CompilerErrors.Count > 0)
			{
				foreach (var item in CompilerErrors)
				{
					if (item.StartsWith("Error", System.StringComparison.OrdinalIgnoreCase))
						AddRuntimeMessage(GH_RuntimeMessageLevel.Error, item);
					if (item.StartsWith("Warning", System.StringComparison.OrdinalIgnoreCase))
						AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, item);
				}

				if (HasOutParameter)
					DA.SetDataList(0, CompilerErrors);
			}

			// This return comes after messages are reported, so the out list still carries compile
			// errors when there is no runnable instance.
			if (inst == null)
				return;

			// Builds one argument per input, in parameter order. The capacity hint is Count minus
			// 1 clamped at zero (two inputs reserve one slot), and the list grows as needed.
			var parentParams = new List<object>(Math.Max(0, Params.Input.Count - 1));
			for (int i = 0; i < Params.Input.Count; i++)
			{
				switch (Params.Input[i].Access)
				{
					case GH_ParamAccess.item:
						parentParams.Add(GetItemFromParameter(DA, i));
						break;
					case GH_ParamAccess.list:
						parentParams.Add(GetListFromParameter(DA, i));
						break;
					case GH_ParamAccess.tree:
						parentParams.Add(GetTreeFromParameter(DA, i));
						break;
				}
			}

			try
			{
				// The script receives the component, the active Rhino document, the iteration
				// index, the converted inputs and DA, which it uses to write outputs.
				inst.InvokeRunScript(this, Instances.ActiveRhinoDoc, DA.Iteration, parentParams, DA);
			}
			catch (Exception ex)
			{
				// Runtime exceptions are also written to the out parameter when it exists.
				if (HasOutParameter)
				{
					// Frame 0 is the method the exception was thrown from. GetFileLineNumber
					// returns 0 when no debug line information is available, so the reported line
					// can be 0.
					StackTrace st = new StackTrace(ex, true);
					if (st.FrameCount == 0)
					{
						DA.SetData(0, string.Format("error: {0} (no line number available, sorry)", ex.Message));
						AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
					}
					else
					{
						StackFrame frame = st.GetFrame(0);
						DA.SetData(0, string.Format("error: {0} (line: {1})", ex.Message, frame.GetFileLineNumber()));
						AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("{0} (line: {1})", ex.Message, frame.GetFileLineNumber()));
					}
				}
				else
				{
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
				}
			}
		}

		/// <summary>
		/// Reads one goo and converts it with the type hint of input index. Since obj starts as
		/// null, an input that supplies nothing reaches TypeCast as null and is returned as null.
		/// </summary>
		private object GetItemFromParameter(IGH_DataAccess DA, int index)
		{
			IGH_Goo obj = null;
			DA.GetData(index, ref obj);
			return TypeCast(obj, index);
		}
		/// <summary>
		/// Returns a List&lt;object&gt; of converted items in input order, looking up the input's
		/// hint once for all items. The cast assumes the input is a Param_ScriptVariable, which is
		/// what CreateParameter makes for inputs.
		/// </summary>
		private object GetListFromParameter(IGH_DataAccess DA, int index)
		{
			List<IGH_Goo> list = new List<IGH_Goo>();
			DA.GetDataList(index, list);
			IGH_TypeHint hint = ((Param_ScriptVariable)Params.Input[index]).TypeHint;
			List<object> output = new List<object>();
			for (int i = 0; i < list.Count; i++)
			{
				output.Add(TypeCast(list[i], hint));
			}

			return output;
		}

		/// <summary>
		/// Rebuilds a DataTree&lt;object&gt; with the same paths, branch by branch. Every item is
		/// converted with the input's hint, so the script sees plain values instead of goo
		/// wrappers.
		/// </summary>
		private object GetTreeFromParameter(IGH_DataAccess DA, int index)
		{
			GH_Structure<IGH_Goo> tree = new GH_Structure<IGH_Goo>();
			DA.GetDataTree(index, out tree);
			IGH_TypeHint hint = ((Param_ScriptVariable)Params.Input[index]).TypeHint;
			DataTree<object> output = new DataTree<object>();
			for (int i = 0; i < tree.PathCount; i++)
			{
				GH_Path path = tree.get_Path(i);
				List<IGH_Goo> list = tree.Branches[i];
				List<object> newlist = new List<object>();
				for (int j = 0; j < list.Count; j++)
				{
					newlist.Add(TypeCast(list[j], hint));
				}

				output.AddRange(newlist, path);
			}

			return output;
		}

		private object TypeCast(IGH_Goo data, int index)
		{
			Param_ScriptVariable param = (Param_ScriptVariable)Params.Input[index];
			return TypeCast(data, param.TypeHint);
		}

		/// <summary>
		/// Null data stays null, and with no hint the goo's own script value is passed. With a
		/// hint, the method returns whatever Cast writes to rc and ignores Cast's return value.
		/// </summary>
		private object TypeCast(IGH_Goo data, IGH_TypeHint hint)
		{
			if (data == null)
			{
				return null;
			}
			else if (hint == null)
			{
				return data.ScriptVariable();
			}
			else
			{
				object target = data.ScriptVariable();
				object rc = null;
				hint.Cast(target, out rc);
				return rc;
			}
		}

		#endregion

		#region events
		/// <summary>
		/// Called when this instance is added to the Grasshopper document.
		/// We use this event to attach our handlers for events such as ParameterChanged.
		/// </summary>
		public override void AddedToDocument(GH_Document document)
		{
			// Removing before adding keeps exactly one handler attached if the component is added
			// more than once. Delegates to the same method on the same object compare equal, so
			// the new wrapper removes the old one.
			Params.ParameterChanged -= new GH_ComponentParamServer.ParameterChangedEventHandler(ParameterChanged);
			Params.ParameterChanged += new GH_ComponentParamServer.ParameterChangedEventHandler(ParameterChanged);
		}

		/// <summary>
		/// Called when this instance is removed from the Grasshopper document.
		/// We use this event to unregister our handlers for paremeter events.
		/// </summary>
		public override void RemovedFromDocument(GH_Document document)
		{
			Params.ParameterChanged -= new GH_ComponentParamServer.ParameterChangedEventHandler(ParameterChanged);
		}

		/// <summary>
		/// Useually called when the input paramters need to be updated. 
		/// We use this among other things to reset the internal script assembly.
		/// </summary>
		void ParameterChanged(object sender, GH_ParamServerEventArgs e)
		{
			// Cosmetic and data-only changes keep the compiled script. Every other event type
			// drops ScriptAssembly and expires the solution, so the next solve resolves the script
			// again.
			switch (e.OriginalArguments.Type)
			{
				case GH_ObjectEventType.NickName:
				case GH_ObjectEventType.Icon:
				case GH_ObjectEventType.IconDisplayMode:
				case GH_ObjectEventType.Selected:
				case GH_ObjectEventType.Enabled:
				case GH_ObjectEventType.Preview:
				case GH_ObjectEventType.PersistentData:
				case GH_ObjectEventType.DataMapping:
				case GH_ObjectEventType.Layout:
					break;
				default:
					ScriptAssembly = null;
					this.ExpireSolution(true);
					break;
			}
		}
		#endregion

		/// <summary>
		/// Pairs the compiled Script_Instance type with one created instance. The constructor
		/// builds the instance immediately, and Instance stays null when the object does not
		/// implement IGH_ScriptInstance.
		/// </summary>
		private class CompiledScript
		{
			public Type Type
			{
				get;
				set;
			}

			public IGH_ScriptInstance Instance
			{
				get;
				set;
			}

			public CompiledScript(Type type)
			{
				if (type == null)
					throw new ArgumentNullException("type");

				Type = type;
				var instance = Activator.CreateInstance(type);
				if (instance == null)
					return;

				Instance = instance as IGH_ScriptInstance;
			}
		}

		/// <summary>
		/// Filled lazily from Grasshopper settings on first use, then shared by all components for
		/// the rest of the session. Entries added to the settings afterwards are not read.
		/// </summary>
		private static SortedDictionary<string, bool> ignoreWarnings;
		/// <summary>
		/// Only diagnostics whose severity is not Warning are checked against the ignore list by
		/// their Id. Warning-severity diagnostics return false and are kept.
		/// </summary>
		public static bool IgnoreWarning(Diagnostic warning)
		{
			//Warnings which are not enabled by default. More info - https://msdn.microsoft.com/en-us/library/vstudio/d0d33c6e.aspx
			if (warning.Severity == DiagnosticSeverity.Warning)
				return false;

			return IgnoreWarning(warning.Id);
		}
		/// <summary>
		/// Builds the lookup once. When the settings store is empty, it first writes one default
		/// entry persistently, then copies every entry name in as a key. Later calls are a plain
		/// key lookup.
		/// </summary>
		public static bool IgnoreWarning(string warning)
		{
			if (ignoreWarnings == null)
			{ //Load the list
				ignoreWarnings = new SortedDictionary<string, bool>();
				var settings = new GH_SettingsServer("grasshopper_ignorewarnings");

				//Add an empty warning and write to registry
				if (settings.Count == 0)
				{
					settings.SetValue("CS1702");//Requires System.Private.CoreLib for .Net Core 3>
					settings.WritePersistentSettings();
				}

				//Import the settings from the user registry
				var warnings = settings.EntryNames();
				foreach (var warn in warnings)
				{
					ignoreWarnings.Add(warn, true);
				}
			}
			return ignoreWarnings.ContainsKey(warning);
		}

		#region member implementation
		/// <summary>
		/// Defaults to None. The CS value enables code completion and the CS cursor, and VB selects
		/// the VB cursor.
		/// </summary>
		protected virtual GH_ScriptLanguage Language => GH_ScriptLanguage.None;

		/// <summary>
		/// CreateSourceForEdit returns the full source with marker tags for the editor split.
		/// CreateSourceForCompile returns a tuple whose Item4, the compilable source, is the only
		/// item this class reads.
		/// </summary>
		protected abstract string CreateSourceForEdit(ScriptSource code);
		protected abstract Tuple<int, int, int, string> CreateSourceForCompile(ScriptSource code);

		/// <summary>
		/// Abstract method to compile a piece of source code with roslyn.
		/// Implementation may differ between scripting languages.
		/// </summary>
		/// <param name="assemblyName">name to assign the generated Roslyn Sytax tree</param>
		/// <param name="source">source code as a string</param>
		/// <returns>Roslyn Compilation</returns>
		protected abstract Compilation CompileSource(string assemblyName, string source);

		/// <summary>
		/// Two components with identical code and parameter signature get the same Guid and share
		/// one cached Type. Inputs use full hash data; the script outputs use reduced data, and the
		/// out parameter only adds whether it exists.
		/// </summary>
		private Guid ComputeScriptHash(ScriptSource source)
		{
			// Writes the source hash data, then full data for each input, the out flag, and
			// reduced data for each script output into one stream, and SHA-hashes it. Any change
			// to that data yields a new Guid and therefore a new cache lookup.
			if (source == null) { throw new ArgumentNullException("source"); }
			if (Params == null) { throw new ArgumentNullException("params"); }

			MemoryStream memStream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(memStream);
			source.WriteHashData(writer);
			foreach (IGH_Param param in Params.Input)
			{
				GH_ComponentParamServer.WriteParamHashData(writer, param, GH_ParamHashFields.Full);
			}
			writer.Write(HasOutParameter);
			for (int i = FirstOutputIndex; i < Params.Output.Count; i++)
			{
				GH_ComponentParamServer.WriteParamHashData(writer, Params.Output[i], GH_ParamHashFields.Reduced);
			}

			// The hash is taken before Close, because closing the BinaryWriter also closes the
			// underlying memory stream.
			Guid rc = GH_Convert.ToSHA_Hash(memStream);
			writer.Close();
			memStream.Dispose();
			return rc;
		}

		/// <summary>
		/// Resolves the runnable script in this order: the held instance, a new instance of the
		/// held type, or a fresh CreateScriptType. Every failure path clears ScriptAssembly and
		/// returns null, so callers simply skip running. An empty script also posts a warning.
		/// </summary>
		private IGH_ScriptInstance GetScriptInstance()
		{
			if (ScriptAssembly != null)
			{
				if (ScriptAssembly.Instance != null)
				{
					return ScriptAssembly.Instance;
				}
				else if (ScriptAssembly.Type != null)
				{
					// Reached when a CompiledScript holds a type but no instance. A fresh instance
					// is created and stored so later calls return it directly.
					object instance = Activator.CreateInstance(ScriptAssembly.Type);
					if (instance == null)
					{
						AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Script instance cannot be constructed.");
						ScriptAssembly = null;
						return null;
					}
					else
					{
						ScriptAssembly.Instance = (IGH_ScriptInstance)instance;
						return ScriptAssembly.Instance;
					}
				}
				else
				{
					// Something bad happened - force a rebuild.
					ScriptAssembly = null;
				}
			}

			// Clear any cached assemblies
			if (this.ScriptSource == null)
			{
				ScriptAssembly = null;
				return null;
			}

			// IsEmpty is checked before any hashing. CreateScriptType separately returns null,
			// without a message, when both the script and the additional code are whitespace.
			if (ScriptSource.IsEmpty)
			{ // No need to recompile for empty scripts.
				AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No code supplied");
				ScriptAssembly = null;
				return null;
			}

			// Null means compiling failed or the type was not found. CompilerErrors or runtime
			// messages already hold the reason.
			Type type = CreateScriptType(ScriptSource);
			if (type == null)
				return null;

			//If we got here, the code compiled successfully, and we now have a valid assembly type.

			// Store the newly compiled assembly, NOTE: this sets the Instance as well.
			ScriptAssembly = new CompiledScript(type);
			// The type exists but does not implement IGH_ScriptInstance, so CompiledScript left
			// Instance null.
			if (ScriptAssembly.Instance == null)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Script instance is a null reference");
				ScriptAssembly = null;
				return null;
			}

			return ScriptAssembly.Instance;
		}

		/// <summary>
		/// Clearing CompilerErrors first means each call reports only its own attempt. Cache hits
		/// by hash return early, so components with identical code and signatures share one loaded
		/// type, and a known failure replays its stored messages without recompiling.
		/// </summary>
		private Type CreateScriptType(ScriptSource source)
		{
			CompilerErrors.Clear();

			if (source == null) { return null; }
			if (string.IsNullOrWhiteSpace(source.ScriptCode) && string.IsNullOrWhiteSpace(source.AdditionalCode)) { return null; }

			Guid id = ComputeScriptHash(source);
			if (cachedAssemblies.ContainsKey(id)) { return cachedAssemblies[id]; }
			if (cachedFailures.ContainsKey(id))
			{
				List<string> failures = cachedFailures[id];
				if (failures != null) CompilerErrors.AddRange(failures);
				return null;
			}

			// Reference paths are registered with Rhino's assembly resolver so the loaded script
			// assembly can find them when it runs.
			if (source.References != null)
			{
				foreach (string reference in source.References)
				{
					Rhino.Runtime.AssemblyResolver.AddSearchFile(reference);
				}
			}

			// Generate source and output assembly name
			string sourceCode = CreateSourceForCompile(source).Item4;

			// A new Guid per compile gives each emitted DLL its own temp file and assembly name,
			// so compiles never overwrite each other. The same name is passed to CompileSource.
			string assemblyName = Guid.NewGuid().ToString();
			string assemblyLocation = Path.GetTempPath() + assemblyName + ".dll";

			// Compile
			var compilation = CompileSource(assemblyName, sourceCode);


			// Diagnostics are gathered whether or not emission succeeded, so warnings from a
			// successful compile are shown as well.
			var result = compilation.Emit(assemblyLocation);

			// Collect the compiler warnings and errors
			foreach (var warn in result.Diagnostics)
			{
				if (IgnoreWarning(warn))
					continue;

				if (warn.Severity == DiagnosticSeverity.Hidden)
					continue;

				var message = Grasshopper.GUI.Script.GH_CodeBlocks.StringSplit(Environment.NewLine, warn.GetMessage());
				string bodyformat = "Error ({0}): {1}";
				if (warn.Severity != DiagnosticSeverity.Error)
					bodyformat = "Warning ({0}): {1}";

				var location = warn.Location;
				
				var linePosition = location.GetLineSpan().StartLinePosition.Line;

				if (linePosition >= 0)
				{
					bodyformat += string.Format(" (line {0})", linePosition);
				}

				foreach (var messageLine in message)
				{
					CompilerErrors.Add(string.Format(bodyformat, warn.Id, messageLine));
				}
			}

			// A failed compile is cached with a copy of its messages, warnings included, so later
			// solves with the same hash skip Roslyn.
			if (!result.Success)
			{
				if (!cachedFailures.ContainsKey(id)) cachedFailures.Add(id, new List<string>(CompilerErrors));
				return null;
			}

			// Load Assembly into this domain
			Assembly assembly = Assembly.LoadFrom(assemblyLocation);
			if (assembly == null)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Assembly was not properly compiled");
				return null;
			}

			// Find script type.
			Type scriptType = assembly.GetType("Script_Instance");
			if (scriptType == null)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Custom type could not be found in assembly");
				return null;
			}

			if (!cachedAssemblies.ContainsKey(id)) cachedAssemblies.Add(id, scriptType);
			return scriptType;
		}

		/// <summary>
		/// Yields metadata references lazily: the core library, then the editor's default assembly
		/// locations without duplicates, then each script reference path that exists and loads. A
		/// path that fails Assembly.LoadFile is traced and skipped. A missing file is skipped
		/// without a trace.
		/// </summary>
		protected IEnumerable<MetadataReference> GetReferences()
		{
			yield return MetadataReference.CreateFromFile(typeof(object).Assembly.Location);
			List<string> fileNames = Grasshopper.GUI.Script.GH_ScriptEditor.DefaultAssemblyLocations().Distinct().ToList();
			foreach (string fileName in fileNames)
			{
				yield return MetadataReference.CreateFromFile(fileName);
			}

			if (ScriptSource != null && ScriptSource.References != null)
			{
				foreach (string assemblyName in ScriptSource.References)
				{
					if (File.Exists(assemblyName))
					{
						try
						{
							Assembly.LoadFile(assemblyName);
						}
						catch (Exception ex)
						{
							Tracing.Assert(new Guid("{800AF1E3-DFA1-420a-BA06-A7E1A5CEF8F4}"), "Referenced Assembly failed to load: " + assemblyName, ex);
							continue;
						}

						yield return MetadataReference.CreateFromFile(assemblyName);
					}
				}
			}
		}

		/// <summary>
		/// Removes every marker and leaves the surrounding text as it was. Subclasses can override
		/// this to strip further markers.
		/// </summary>
		protected virtual string ClearTemplateTags(string source)
		{
			source = source.Replace(Tag_CustomUsingStart, string.Empty);
			source = source.Replace(Tag_CustomUsingContent, string.Empty);
			source = source.Replace(Tag_CustomUsingEnd, string.Empty);

			source = source.Replace(Tag_RunScriptStart, string.Empty);
			source = source.Replace(Tag_RunScriptEnd, string.Empty);
			source = source.Replace(Tag_RunScriptContent, string.Empty);
			source = source.Replace(Tag_RunScriptArguments, string.Empty);

			source = source.Replace(Tag_AdditionalStart, string.Empty);
			source = source.Replace(Tag_AdditionalEnd, string.Empty);
			source = source.Replace(Tag_AdditionalContent, string.Empty);

			source = source.Replace(Tag_InvokeScriptStart, string.Empty);
			source = source.Replace(Tag_InvokeScriptEnd, string.Empty);

			source = source.Replace(Tag_AssignInputs, string.Empty);
			source = source.Replace(Tag_AssignOutputs, string.Empty);
			source = source.Replace(Tag_DeclareOutputs, string.Empty);
			source = source.Replace(Tag_InvokeArguments, string.Empty);


			return source;
		}

		/// <summary>
		/// Used by Export Source: the dialog filter, the dialog title, and the product name shown
		/// in Rhino command-line messages.
		/// </summary>
		protected abstract string SourceCodeFileFilter { get; }
		protected abstract string SourceCodeDialogTitle { get; }
		protected abstract string SourceCodeProductName { get; }
		#endregion

		#region -----Overridable UI------
		protected override Bitmap Icon => null;


		public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }

		/// <summary>
		/// With no script, the description points the user to double-clicking the component to open
		/// the editor.
		/// </summary>
		public override string InstanceDescription
		{
			get
			{
				if ((ScriptSource == null) || ScriptSource.IsEmpty)
				{
					return "No script code. Double click the component to add script source.";
				}
				else
				{
					return base.InstanceDescription;
				}
			}
		}

		/// <summary>
		/// Hint choices offered on each script input. VariableParameterMaintenance assigns them,
		/// and the base offers none.
		/// </summary>
		protected virtual List<IGH_TypeHint> AvailableTypeHints { get { return new List<IGH_TypeHint>(); } }
		#endregion

		#region -----Component Menu Items------
		/// <summary>
		/// Export is enabled only when the script code is non-empty. The cache item shows the
		/// combined size of both static caches and is disabled at zero.
		/// </summary>
		protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
		{
			var editButton = Menu_AppendItem(menu, "Edit Source…", Menu_EditClicked);
			editButton.Font = GH_FontServer.NewFont(editButton.Font, FontStyle.Bold);

			var hasScript = false;
			if ((ScriptSource != null) && (!string.IsNullOrEmpty(ScriptSource.ScriptCode)))
			{
				hasScript = true;
			}

			if (HasOutParameter)
			{
				var item = Menu_AppendItem(menu, "Remove out", Menu_ReinstateOutClicked);
				item.ToolTipText = "Hide the [out] parameter";
			}
			else
			{
				var item = Menu_AppendItem(menu, "Reinstate out", Menu_ReinstateOutClicked);
				item.ToolTipText = "Display the [out] parameter again";
			}

			Menu_AppendItem(menu, "Export Source…", Menu_SourceCodeClicked, hasScript);

			Menu_AppendItem(menu, "Manage Assemblies…", Menu_RefAssembliesClicked);

			Menu_AppendSeparator(menu);


			var tt = Menu_AppendItem(menu, "Tooltip Text");
			var td = Menu_AppendItem(menu, "Tooltip Description");

			Menu_AppendTextItem(tt.DropDown, TooltipText, Menu_TooltipTextKeyDown, null, true, 200, true);
			Menu_AppendTextItem(td.DropDown, TooltipDesc, Menu_TooltipDescKeyDown, null, true, 300, true);

			Menu_AppendSeparator(menu);

			var cachesize = cachedAssemblies.Count + cachedFailures.Count;
			var cacheitem = Menu_AppendItem(menu, string.Format("Destroy Caches ({0})", cachesize), Menu_DestroyAssemblyCaches, cachesize > 0);
			cacheitem.ToolTipText = "Erase all cached compiler results. Ideally you should never have to do this.";

			Menu_AppendSeparator(menu);
		}

		/// <summary>
		/// Return commits the text, and unchanged text records no undo step. The undo is recorded
		/// before the value changes, so undoing restores the old text.
		/// </summary>
		private void Menu_TooltipTextKeyDown(GH_MenuTextBox sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				if (TooltipText == sender.Text)
					return;

				RecordUndoEvent("Tooltip Text");

				TooltipText = sender.Text;
			}
		}
		private void Menu_TooltipDescKeyDown(GH_MenuTextBox sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				if (TooltipDesc == sender.Text)
					return;

				RecordUndoEvent("Tooltip Description");

				TooltipDesc = sender.Text;
			}
		}

		/// <summary>
		/// Toggles output 0. Removing unregisters it, and reinstating inserts a list Param_String
		/// at index 0, which HasOutParameter then recognises. Because the hash includes the out
		/// flag, the next solve uses a different cache entry.
		/// </summary>
		private void Menu_ReinstateOutClicked(object sender, EventArgs e)
		{
			if (HasOutParameter)
			{
				RecordUndoEvent("Remove out");
				Params.UnregisterOutputParameter(Params.Output[0], true);
				ExpireSolution(true);
			}
			else
			{
				RecordUndoEvent("Reinstate out");
				var param = new Param_String();
				param.Access = GH_ParamAccess.list;
				param.Name = "out";
				param.NickName = "out";
				param.Description = "Print, Reflect and Error streams";
				Params.RegisterOutputParam(param, 0);
				ExpireSolution(true);
			}
		}

		/// <summary>
		/// Clears the caches for every component in the session. Each component keeps its current
		/// ScriptAssembly until something resets it.
		/// </summary>
		private void Menu_DestroyAssemblyCaches(object sender, EventArgs e)
		{
			cachedAssemblies.Clear();
			cachedFailures.Clear();
		}

		/// <summary>
		/// Offers the references of other script components in the document as a "Document" list,
		/// de-duplicated case-insensitively against this component's references and against each
		/// other. References are replaced, the compiled script dropped and the solution expired
		/// only when the user confirms and the set changed.
		/// </summary>
		private void Menu_RefAssembliesClicked(object sender, EventArgs e)
		{
			if (ScriptSource == null)
				ScriptSource = new ScriptSource();

			Grasshopper.GUI.Script.GH_AssemblyBrowser dialog = new Grasshopper.GUI.Script.GH_AssemblyBrowser();
			GH_WindowsFormUtil.CenterFormOnCursor(dialog, true);

			GH_Document doc = OnPingDocument();
			if (doc != null)
			{
				var lookup = new SortedDictionary<string, bool>();
				foreach (var file in ScriptSource.References)
					lookup.Add(file.ToUpperInvariant(), true);

				var globalAssemblies = new List<string>();
				foreach (var obj in doc.Objects)
				{
					if (obj == this)
						continue;
					Component_AbstractScript scriptObject = obj as Component_AbstractScript;
					if (scriptObject != null)
					{
						foreach (var file in scriptObject.ScriptSource.References)
						{
							if (lookup.ContainsKey(file.ToUpperInvariant()))
								continue;

							lookup.Add(file.ToUpperInvariant(), false);
							globalAssemblies.Add(file);
						}
					}
				}

				dialog.AssignExtraAssemblies("Document", globalAssemblies);
			}

			dialog.AddAssemblies(ScriptSource.References);

			if (dialog.ShowDialog(Instances.DocumentEditor) == System.Windows.Forms.DialogResult.OK && dialog.AssembliesChanged)
			{
				ScriptSource.References.Clear();
				ScriptSource.References.AddRange(dialog.Assemblies);
				ScriptAssembly = null;
				ExpireSolution(true);
			}
		}



		/// <summary>
		/// Captures the click event for the Source code menu item.
		/// This method shows a SaveFileDialog and offers the 
		/// end-user the chance to save source code to disc.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Menu_SourceCodeClicked(object sender, EventArgs e)
		{
			if (ScriptSource == null)
			{
				return;
			}
			else if (string.IsNullOrEmpty(ScriptSource.ScriptCode))
			{
				System.Windows.Forms.MessageBox.Show("no code available", "Source code error", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Title = SourceCodeDialogTitle;
			dialog.Filter = SourceCodeFileFilter;

			if (dialog.ShowDialog(Instances.DocumentEditor) == DialogResult.OK)
			{
				try
				{
					// Writes the full compile source from Item4, not just the script block. Any
					// exception while writing is reported only as a generic line in Rhino's
					// command line.
					string sourceCode = CreateSourceForCompile(ScriptSource).Item4;
					StreamWriter sw = new StreamWriter(dialog.FileName);
					sw.Write(sourceCode);
					sw.Close();
					Rhino.RhinoApp.WriteLine(SourceCodeProductName + " code written to: " + dialog.FileName);
				}
				catch
				{
					Rhino.RhinoApp.WriteLine(SourceCodeProductName + " code could not be written...");
				}
			}
		}

		/// <summary>
		/// Captures the click event for the Edit source code menu item.
		/// This method opens a brand new Script editor window, or focuses
		/// an already open window.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Menu_EditClicked(object sender, EventArgs e)
		{
			ShowScriptEditor();
		}

		/// <summary>
		/// Shared by all instances, so the language cursor is attached only the first time any
		/// component opens an editor in the session. Later activations return early, while
		/// resetting still happens on every call. RhinoApp.Wait lets pending UI messages run so the
		/// cursor can appear.
		/// </summary>
		static bool static_SetCursor_FirstTime = true;
		void SetCursor(bool activate)
		{
			if (Instances.ActiveCanvas == null)
				return;

			if (activate)
			{
				if (!static_SetCursor_FirstTime)
					return;

				if (Language == GH_ScriptLanguage.VB)
				{
					Instances.CursorServer.AttachCursor(Instances.ActiveCanvas, "GH_VB");
				}
				else if (Language == GH_ScriptLanguage.CS)
				{
					Instances.CursorServer.AttachCursor(Instances.ActiveCanvas, "GH_CS");
				}
				static_SetCursor_FirstTime = false;
				Rhino.RhinoApp.Wait();
			}
			else
				Instances.CursorServer.ResetCursor(Instances.ActiveCanvas);
		}
		/// <summary>
		/// Builds a new editor window on each call. It loads the existing reference files, wires C#
		/// completion, splits the tagged edit source into read-only and editable blocks, restores
		/// the saved position, and subscribes to change and unload events.
		/// </summary>
		public void ShowScriptEditor()
		{
			logger?.Invoke($"ShowScriptEditor start");

			SetCursor(true);

			var refs = new List<GH_CustomReference>();

			if (ScriptSource != null)
			{
				// Each reference that is non-empty, exists and loads is passed to the editor. A
				// path that throws is skipped without any message.
				foreach (var ass in ScriptSource.References)
				{
					try
					{
						if (string.IsNullOrEmpty(ass)) continue;

						if (!File.Exists(ass)) continue;

						var cref = new GH_CustomReference();
						cref.Assembly = Assembly.LoadFrom(ass);

						if (cref.Assembly == null) continue;

						refs.Add(cref);
					}
					catch
					{
						// uh oh!
					}
				}
			}

			Func<string, int, char, Task<List<string>>> gc = null;
			// Completion is wired only for C#. Each request builds a new provider over the default
			// assemblies and the fixed namespace list.
			if (Language == GH_ScriptLanguage.CS)
			{
				CompletionProvider.Init();

				IList<string> listCompletion = new List<string>()
				{
					"System",
					"System.Collections",
					"System.Collections.Generic",
					"Rhino",
					"Rhino.Geometry",
					"Grasshopper",
					"Grasshopper.Kernel",
					"Grasshopper.Kernel.Data",
					"Grasshopper.Kernel.Types",
				};

				gc = (string text, int position, char ch) =>
				{
					return new CompletionProvider(GH_ScriptEditor.DefaultAssemblies(), listCompletion, logger).GetCompletion(text, position, ch);
				};
			}

			// The last delegate lets the editor ask for the compile source on demand, reading
			// ScriptSource at the moment it is called.
			var editor = new GH_ScriptEditor(Language, this, gc, () => CreateSourceForCompile(ScriptSource), logger);
			editor.AddButton(new GH_ShrinkEditorButton());
			editor.AddButton(new GH_PreviewSnippetButton());
			editor.AddButton(new GH_BeforeAfterSolveInstanceSnippetButton());
			editor.AddButton(new RunScriptButton(this));
			editor.RegisterAssemblies(refs);

			var sourceCode = CreateSourceForEdit(ScriptSource);

			// Splits on Environment.NewLine only, so text that uses other line endings stays in
			// longer lines.
			List<string> lines = sourceCode.Split(new string[] { Environment.NewLine }, StringSplitOptions.None).ToList();
			GH_CodeBlocks blocks = new GH_CodeBlocks();
			bool editable = true;
			bool captureUsing = false;
			// Tags are matched only at the end of a trimmed line. GH_CodeBlocks.Add takes a read-only
			// flag, so lines after a Start tag are editable until the matching End tag. The Start
			// line itself stays in the preceding read-only run, and the End line opens the next one.
			for (int i = 0; i < lines.Count; i++)
			{
				var thisLine = lines[i].TrimEnd();

				// For example, the lines "A" ending in a Start marker, then "B", then "C" ending
				// in the matching End marker, starting from the top: A is added with flag true, B
				// with false, and C with true, all with markers removed.
				if (thisLine.EndsWith(Tag_CustomUsingStart, System.StringComparison.OrdinalIgnoreCase))
				{
					logger?.Invoke($"Tag_CustomUsingStart");
					thisLine = thisLine.Replace(Tag_CustomUsingStart, string.Empty);
					blocks.Add(thisLine, editable);
					// Lines between the using markers are also sent to the logger.
					captureUsing = true;
					editable = false;
				}
				else if (thisLine.EndsWith(Tag_CustomUsingEnd, System.StringComparison.OrdinalIgnoreCase))
				{
					logger?.Invoke($"Tag_CustomUsingEnd");
					thisLine = thisLine.Replace(Tag_CustomUsingEnd, string.Empty);
					editable = true;
					captureUsing = false;
					blocks.Add(thisLine, editable);
				}
				else if (thisLine.EndsWith(Tag_RunScriptStart, System.StringComparison.OrdinalIgnoreCase))
				{
					thisLine = thisLine.Replace(Tag_RunScriptStart, string.Empty);
					blocks.Add(thisLine, editable);
					editable = false;
				}
				else if (thisLine.EndsWith(Tag_RunScriptEnd, System.StringComparison.OrdinalIgnoreCase))
				{
					thisLine = thisLine.Replace(Tag_RunScriptEnd, string.Empty);
					editable = true;
					blocks.Add(thisLine, editable);
				}
				else if (thisLine.EndsWith(Tag_AdditionalStart, System.StringComparison.OrdinalIgnoreCase))
				{
					thisLine = thisLine.Replace(Tag_AdditionalStart, string.Empty);
					blocks.Add(thisLine, editable);
					editable = false;
				}
				else if (thisLine.EndsWith(Tag_AdditionalEnd, System.StringComparison.OrdinalIgnoreCase))
				{
					thisLine = thisLine.Replace(Tag_AdditionalEnd, string.Empty);
					editable = true;
					blocks.Add(thisLine, editable);
				}
				else
				{
					if (captureUsing)
					{
						logger?.Invoke($"using line: {thisLine}");
					}
					blocks.Add(thisLine, editable);
					continue;
				}
			}

			// Merging adjacent lines that share a flag yields alternating blocks.
			// SourceCodeChanged reads mutable blocks 0, 1 and 2 as using, script and additional
			// code, so the edit source must place its marker pairs in that order.
			blocks.MergeConsecutiveBlocks();
			editor.SetSourceCode(blocks);

			// The position is restored only when both coordinates are positive, and the initial
			// (-1, -1) means none was saved.
			if (m_editorPosition.X > 0 && m_editorPosition.Y > 0)
				editor.SetCurrentPosition(m_editorPosition);

			GH_EtoUtil.CenterFormOnCursor(editor, true);
			// On unload both handlers are removed, so a closed window no longer pushes changes
			// into this component.
			editor.SourceCodeChanged += SourceCodeChanged;
			editor.UnLoad += SourceCodeEditorClosed;
			SetCursor(false);

			editor.Owner = Instances.EtoDocumentEditor;
			editor.Show();
		}

		/// <summary>
		/// Last editor position reported through SourceCodeChanged. It is saved with the document
		/// and reset by Read.
		/// </summary>
		private Point m_editorPosition = new Point(-1, -1);

		private void SourceCodeEditorClosed(object sender, EventArgs e)
		{
			var editor = sender as GH_ScriptEditor;
			if (editor == null)
				return;
			editor.SourceCodeChanged -= SourceCodeChanged;
			editor.UnLoad -= SourceCodeEditorClosed;
		}

		/// <summary>
		/// Called by the editor on edits and by RunScriptButton. Each editable block is joined with
		/// newlines, and ScriptSource is updated only when a part differs. While a character is
		/// being typed (InCharAdded), only the text is stored. Otherwise the method pumps UI
		/// events, autosaves, drops the compiled script and expires the solution.
		/// </summary>
		public void SourceCodeChanged(GH_ScriptEditor sender)
		{
			m_editorPosition = sender.CurrentPosition;
			var blocks = sender.GetSourceCode();

			// A block that is missing leaves its part as an empty string.
			var usingBlock = blocks.GetMutableCodeBlock(0);
			var sourceBlock = blocks.GetMutableCodeBlock(1);
			var additionalBlock = blocks.GetMutableCodeBlock(2);

			// Collect the namespace importations in one string
			var newUsing = string.Empty;
			if (usingBlock != null)
			{
				newUsing = string.Join(Environment.NewLine, usingBlock);
				logger?.Invoke($"newUsing: {newUsing}");
			}

			// Collect the script code in one string
			var newSource = string.Empty;
			if (sourceBlock != null)
			{
				newSource = string.Join(Environment.NewLine, sourceBlock);
				logger?.Invoke($"newSource: {newSource}");
			}

			// Collect the additional code in one string
			var newAdditional = string.Empty;
			if (additionalBlock != null)
			{
				newAdditional = string.Join(Environment.NewLine, additionalBlock);
				logger?.Invoke($"newAdditional: {newAdditional}");
			}


			if (!sender.InCharAdded)
			{
				Application.DoEvents();
			}

			if (ScriptSource == null)
				ScriptSource = new ScriptSource();

			// The comparisons are ordinal, so a change in case or whitespace alone counts as a
			// change.
			if (!ScriptSource.UsingCode.Equals(newUsing, StringComparison.Ordinal) ||
				!ScriptSource.ScriptCode.Equals(newSource, StringComparison.Ordinal) || 
				!ScriptSource.AdditionalCode.Equals(newAdditional, StringComparison.Ordinal))
			{
				ScriptSource.CustomUsing = true;
				ScriptSource.UsingCode = newUsing;
				ScriptSource.ScriptCode = newSource;
				ScriptSource.AdditionalCode = newAdditional;
			}

			logger?.Invoke($"Almost done SourceCodeChanged");
			if (sender.InCharAdded == false)
			{
				TriggerAutoSave();
				ScriptAssembly = null;
				ExpireSolution(true);
			}
			logger?.Invoke($"Done SourceCodeChanged");
		}

		/// <summary>
		/// Tooltip overrides edited from the context menu. They are written only when non-empty and
		/// reset to empty before Read restores them.
		/// </summary>
		string m_tooltipText = string.Empty;
		public string TooltipText
		{
			get { return m_tooltipText; }
			set { m_tooltipText = value; }
		}

		string m_tooltipDesc = string.Empty;
		public string TooltipDesc
		{
			get { return m_tooltipDesc; }
			set { m_tooltipDesc = value; }
		}
		#endregion

		#region -----Preview stuff------
		/// <summary>
		/// Grows the base preview box by the script instance's own box when that box is valid, and
		/// ignores an invalid box.
		/// </summary>
		public override Rhino.Geometry.BoundingBox ClippingBox
		{
			get
			{
				var clippingBox = base.ClippingBox;
				if (ScriptAssembly != null && ScriptAssembly.Instance != null)
				{
					var clippingBoxInstance = ScriptAssembly.Instance.ClippingBox;
					if (clippingBoxInstance.IsValid)
					{
						clippingBox.Union(clippingBoxInstance);
					}
				}
				return clippingBox;
			}
		}

		/// <summary>
		/// The base preview is drawn first, then the script instance adds its own drawing. Nothing
		/// extra is drawn when no instance exists.
		/// </summary>
		public override void DrawViewportMeshes(IGH_PreviewArgs args)
		{
			base.DrawViewportMeshes(args);
			if (ScriptAssembly != null && ScriptAssembly.Instance != null)
			{
				ScriptAssembly.Instance.DrawViewportMeshes(args);
			}
		}
		public override void DrawViewportWires(IGH_PreviewArgs args)
		{
			base.DrawViewportWires(args);
			if (ScriptAssembly != null && ScriptAssembly.Instance != null)
			{
				ScriptAssembly.Instance.DrawViewportWires(args);
			}
		}
		#endregion

		#region custom varabel parameter overrides
		/// <summary>
		/// True only when output 0 is a Param_String. Script outputs made by CreateParameter are
		/// Param_GenericObject, so they are not mistaken for out.
		/// </summary>
		internal bool HasOutParameter
		{
			get
			{
				if (Params.Output.Count == 0)
					return false;
				if (Params.Output[0] is Param_String)
					return true;
				return false;
			}
		}

		/// <summary>
		/// Index of the first script output: 1 when out is present, otherwise 0. The hash loop and
		/// the maintenance loop both start here.
		/// </summary>
		internal int FirstOutputIndex
		{
			get { return HasOutParameter ? 1 : 0; }
		}

		/// <summary>
		/// The default inputs are built through CreateParameter so they get the script variable
		/// type and hints, then renamed x and y.
		/// </summary>
		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			IGH_Param x = CreateParameter(GH_ParameterSide.Input, 0);
			IGH_Param y = CreateParameter(GH_ParameterSide.Input, 1);

			x.NickName = "x";
			y.NickName = "y";

			pManager.AddParameter(x);
			pManager.AddParameter(y);
		}

		/// <summary>
		/// Default outputs are the out text list at index 0 and one script output at index 1.
		/// Maintenance then sets their names and descriptions.
		/// </summary>
		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			pManager.AddTextParameter("out", "out", "Print, Reflect and Error streams", GH_ParamAccess.list);
			IGH_Param f = CreateParameter(GH_ParameterSide.Output, 1);
			pManager.AddParameter(f);
			VariableParameterMaintenance();
		}

		/// <summary>
		/// Nothing may be inserted above out, so out stays at index 0, where HasOutParameter looks
		/// for it.
		/// </summary>
		public bool CanInsertParameter(GH_ParameterSide side, int index)
		{
			if (side == GH_ParameterSide.Output && HasOutParameter && index == 0)
				return false;
			return true;
		}

		/// <summary>
		/// Any parameter may be removed, out included. Removing out makes FirstOutputIndex 0.
		/// </summary>
		public bool CanRemoveParameter(GH_ParameterSide side, int index)
		{
			return true;
		}

		/// <summary>
		/// Every parameter change drops the compiled script, because the argument list and the hash
		/// change. Inputs get a unique nickname invented from the letters "xyzuvw", outputs from
		/// "ABCDEF".
		/// </summary>
		public IGH_Param CreateParameter(GH_ParameterSide side, int index)
		{
			ScriptAssembly = null;

			switch (side)
			{
				case GH_ParameterSide.Input:
					{
						Param_ScriptVariable param = new Param_ScriptVariable();
						param.NickName = GH_ComponentParamServer.InventUniqueNickname("xyzuvw", Params.Input);
						return param;
					}
				case GH_ParameterSide.Output:
					{
						var param = new Param_GenericObject();
						param.NickName = GH_ComponentParamServer.InventUniqueNickname("ABCDEF", Params.Output);
						return param;
					}
				default:
					return null;
			}
		}

		/// <summary>
		/// The parameter server does the removal. This method only drops the compiled script and
		/// allows the removal.
		/// </summary>
		public bool DestroyParameter(GH_ParameterSide side, int index)
		{
			ScriptAssembly = null;

			return true;
		}

		/// <summary>
		/// Keeps each Name equal to its NickName and refreshes descriptions. Script inputs are made
		/// optional and tree-capable and given the available hints, and starting the output loop at
		/// FirstOutputIndex leaves out untouched.
		/// </summary>
		public void VariableParameterMaintenance()
		{
			for (int i = 0; i < Params.Input.Count; i++)
			{
				IGH_Param param = Params.Input[i];
				param.Name = param.NickName;
				param.Description = string.Format("Script Variable {0}", param.NickName);

				Param_ScriptVariable scriptParam = param as Param_ScriptVariable;
				if (scriptParam != null)
				{
					scriptParam.AllowTreeAccess = true;
					scriptParam.Optional = true;
					scriptParam.ShowHints = true;
					scriptParam.Hints = AvailableTypeHints;
				}
			}

			for (int i = FirstOutputIndex; i < Params.Output.Count; i++)
			{
				IGH_Param param = Params.Output[i];
				param.Name = param.NickName;
				param.Description = string.Format("Output parameter {0}", param.NickName);
			}

			ScriptAssembly = null;
		}
		#endregion

		#region (de)serialization
		/// <summary>
		/// Writes the source, any non-empty tooltip overrides, the out flag and a saved editor
		/// position, then the base component data.
		/// </summary>
		public override bool Write(GH_IO.Serialization.GH_IWriter writer)
		{
			if (ScriptSource != null)
				ScriptSource.Write(writer);

			if (!string.IsNullOrEmpty(TooltipText))
				writer.SetString("TooltipTextOverride", TooltipText);

			if (!string.IsNullOrEmpty(TooltipDesc))
				writer.SetString("TooltipDescriptionOverride", TooltipDesc);

			writer.SetBoolean("OutParameter", HasOutParameter);
			if (m_editorPosition.X > 0 && m_editorPosition.Y > 0)
				writer.SetDrawingPoint("EditorPosition", m_editorPosition);

			return base.Write(writer);
		}

		/// <summary>
		/// Rebuilds state from a file: a fresh ScriptSource, the editor position, and out added or
		/// removed to match the stored flag before base.Read restores parameters. Compiled state
		/// and messages are cleared so the next solve compiles the loaded code.
		/// </summary>
		public override bool Read(GH_IO.Serialization.GH_IReader reader)
		{
			ScriptSource = new ScriptSource();
			ScriptSource.Read(reader);

			if (string.IsNullOrEmpty(ScriptSource.ScriptCode))
				ScriptSource.ScriptCode = string.Empty;

			m_editorPosition = new Point(-1, -1);
			if (reader.ItemExists("EditorPosition"))
				m_editorPosition = reader.GetDrawingPoint("EditorPosition");

			bool hasOutParameter = HasOutParameter;
			// When the key is absent, the current state is kept and no parameter is added or
			// removed.
			reader.TryGetBoolean("OutParameter", ref hasOutParameter);

			if (hasOutParameter != HasOutParameter)
			{
				if (hasOutParameter)
				{
					var param = new Param_String();
					param.Access = GH_ParamAccess.item;
					param.NickName = "out";
					param.Name = "out";
					param.Description = "Print, Reflect and Error streams";
					Params.RegisterOutputParam(param, 0);
				}
				else
				{
					Params.UnregisterOutputParameter(Params.Output[0], true);
				}
			}

			CompilerErrors.Clear();
			ScriptAssembly = null;
			TooltipText = string.Empty;
			TooltipDesc = string.Empty;

			reader.TryGetString("TooltipTextOverride", ref m_tooltipText);
			reader.TryGetString("TooltipDescriptionOverride", ref m_tooltipDesc);

			return base.Read(reader);
		}
		#endregion

		#region custom embedded button class
		/// <summary>
		/// Editor toolbar button that pushes the current text into the owning component and runs it
		/// without closing the window.
		/// </summary>
		class RunScriptButton : GH_ScriptEditorButton
		{
			Component_AbstractScript_Roslyn m_owner;
			Bitmap m_icon;
			public RunScriptButton(Component_AbstractScript_Roslyn owner)
			{
				m_owner = owner;
			}

			/// <summary>
			/// Drops the owner link and disposes the icon when the window's handle goes away. A
			/// later click then only caches the script.
			/// </summary>
			public override void FormHandleDestroyed(GH_ScriptEditor window)
			{
				base.FormHandleDestroyed(window);
				m_owner = null;
                if (m_icon != null)
                {
					m_icon.Dispose();
					m_icon = null;
                }
			}

			public override Bitmap Icon
			{
				get
				{
					// The icon is taken from resources on first request and kept until the
					// window's handle is destroyed.
					if (m_icon == null)
						m_icon = Resources.RunScriptButton_24x24;
					return m_icon;
				}
			}

			public override bool HighlightOnHover
			{
				get { return true; }
			}

			public override void PopulateTooltip(object sender, GH_TooltipDisplayEventArgs e)
			{
				e.Icon = Icon;
				e.Title = "Run Script";
				e.Text = "Run the current script without closing the editor";
			}

			public override void RespondToMouseDown(GH_ScriptEditor window, MouseEventArgs e)
			{
				// CacheCurrentScript runs before SourceCodeChanged so the component reads the
				// latest text. The solution recomputes only if InCharAdded is false at that point.
				window.CacheCurrentScript();
				if (m_owner != null)
					m_owner.SourceCodeChanged(window);
			}
		}
		#endregion
	}
}
