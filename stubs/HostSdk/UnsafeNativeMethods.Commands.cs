// Stand-in for the host's internal native API (global UnsafeNativeMethods), the entry points part 003 (Commands) calls.
// It answers as the host does when it has nothing (null pointers, 0, false); a holder keeps what the caller put in it.
// Other parts' entry points are in UnsafeNativeMethods.<part>.cs beside this file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime.InteropWrappers;

internal static partial class UnsafeNativeMethods
{
  /// <summary>The host's option sections, in the order of the section indexes an import is given.</summary>
  static readonly string[] g_optionsSections =
  {
    "AdvDisplay", "Aliases", "Appearance", "ChooseOneObject", "CPMenu", "CursorTooltip", "Display", "File", "General", "Grid",
    "ModelingAids", "Mouse", "NeverRepeat", "ObjMenu", "SearchPaths", "Shortcuts", "SmartTrack", "View", "ViewMenu", "ToolPaletteSettings"
  };

  /// <summary>The settings the host keeps for a section: the static properties of its settings class (e.g. GeneralSettings).</summary>
  static IEnumerable<PropertyInfo> OptionsOf(string section) =>
    typeof(RhinoApp).Assembly.GetType($"Rhino.ApplicationSettings.{section}Settings")?.GetProperties(BindingFlags.Public | BindingFlags.Static)
      .Where(p => p.CanRead && (p.PropertyType.IsPrimitive || p.PropertyType.IsEnum || p.PropertyType == typeof(string)))
    ?? Enumerable.Empty<PropertyInfo>();

  /// <summary>Writes the host's options to an ini file: a header, then each section with its settings; 0 (success) or 3 (failure).</summary>
  internal static int OptionsManager_Export(string filePath, bool interactive)
  {
    var lines = new List<string> { "[Options]", $"Platform={Environment.OSVersion.Platform}", $"Version={RhinoApp.Version}",
      $"Date={DateTime.Now.ToString("s", CultureInfo.InvariantCulture)}", "Comments=", $"MachineSerial={Rhino.Runtime.HostUtils.DeviceId}" };
    foreach (var section in g_optionsSections)
    {
      lines.Add($"[{section}]");
      lines.AddRange(OptionsOf(section).Select(p => $"{p.Name}={Convert.ToString(p.GetValue(null), CultureInfo.InvariantCulture)}"));
    }
    try
    {
      File.WriteAllLines(filePath, lines);
      return 0;
    }
    catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
    {
      return 3;
    }
  }

  /// <summary>The sections of an ini file, each with its name=value lines.</summary>
  static Dictionary<string, Dictionary<string, string>> ReadOptionsFile(string fileName)
  {
    var sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
    Dictionary<string, string> current = null;
    foreach (var line in File.ReadAllLines(fileName).Select(l => l.Trim()))
    {
      if (line.StartsWith("[") && line.EndsWith("]"))
        sections[line.Substring(1, line.Length - 2)] = current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      else if (current != null && line.IndexOf('=') > 0)
        current[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
    }
    return sections;
  }

  /// <summary>Reads an options file's header into the holders; false when the file has none.</summary>
  internal static bool OptionsManager_ImportHeader(string fileName, bool interactive, IntPtr pSectionPlatform, IntPtr pExportDocSerial,
    IntPtr pRhinoVersion, IntPtr pExportDate, IntPtr pComments, ref Guid exportMachineSerial)
  {
    if (!ReadOptionsFile(fileName).TryGetValue("Options", out var header) || !header.TryGetValue("Platform", out var platform))
      return false;
    StringWrapper.SetStringOnPointer(pSectionPlatform, platform);
    StringWrapper.SetStringOnPointer(pExportDocSerial, header.TryGetValue("DocSerial", out var serial) ? serial : "");
    StringWrapper.SetStringOnPointer(pRhinoVersion, header.TryGetValue("Version", out var version) ? version : "");
    StringWrapper.SetStringOnPointer(pExportDate, header.TryGetValue("Date", out var date) ? date : "");
    StringWrapper.SetStringOnPointer(pComments, header.TryGetValue("Comments", out var comments) ? comments : "");
    exportMachineSerial = header.TryGetValue("MachineSerial", out var machine) && Guid.TryParse(machine, out var id) ? id : Guid.Empty;
    return true;
  }

  /// <summary>Sets the host's settings of the chosen sections (by index) to the file's values; others stay.</summary>
  internal static void OptionsManager_Import(uint docSerialNumber, string fileName, bool interactive, int[] sections, int count)
  {
    var file = ReadOptionsFile(fileName);
    foreach (var index in sections.Take(count).Where(i => i >= 0 && i < g_optionsSections.Length))
    {
      if (!file.TryGetValue(g_optionsSections[index], out var values))
        continue;
      foreach (var option in OptionsOf(g_optionsSections[index]).Where(p => p.CanWrite && values.ContainsKey(p.Name)))
      {
        var text = values[option.Name];
        option.SetValue(null, option.PropertyType.IsEnum ? Enum.Parse(option.PropertyType, text) : Convert.ChangeType(text, option.PropertyType, CultureInfo.InvariantCulture));
      }
    }
  }

  /// <summary>The host would forget its windows' positions at its next start; this host keeps none across starts.</summary>
  internal static void CRhCommandsCallbacks_SetResetWindowPositions(bool reset) { }

  /// <summary>The host would open the downloaded file; this host is handed no protocol URLs, so nothing calls it.</summary>
  internal static void RHC_RhOpenFileFromProtocolHandler(string verb, string fileName) { }

  /// <summary>The linetype page's scripted form is the host's native work: nothing is done (Result.Nothing).</summary>
  internal static int RHC_RhDocPropsLinetypeRunScript(uint docSerialNumber) => (int)Rhino.Commands.Result.Nothing;

  /// <summary>The hatch page's scripted form is the host's native work: nothing is done (Result.Nothing).</summary>
  internal static int RHC_RhDocPropsHatchPatternRunScript(uint docSerialNumber) => (int)Rhino.Commands.Result.Nothing;

  /// <summary>The host would select the listed objects (through the named callback a plug-in registered); nothing is selected here: 0.</summary>
  internal static int RHC_RhSeletObjectList(uint docSerialNumber, IntPtr objectIdList, bool select, bool persistentSelect, bool ignoreGripsState,
    bool ignoreLayerLocking, bool ignoreLayerVisibility, bool ignoreHistory, bool includeSubObjects) => 0;

  /// <summary>The host would ask plug-ins not to autosave during a tiled capture; nothing autosaves here.</summary>
  internal static void RHC_RegisterAutosaveForTiledCapture(bool on) { }

  /// <summary>The closest point on a surface is the kernel's: false, the parameters left as they were.</summary>
  internal static bool ON_Surface_GetClosestPoint(IntPtr constSurface, Rhino.Geometry.Point3d testPoint, ref double u, ref double v) => false;

  /// <summary>Fitting a curve to a surface is the kernel's: no curve made (0).</summary>
  internal static int RHC_RhFitCurveToSurface(IntPtr constSurface, IntPtr constCurve, Rhino.Geometry.Vector3d projectionDirection, IntPtr constKnots,
    double tolerance, bool bezier, IntPtr curves, ref double maximumDeviation) => 0;
  internal enum InsertCommandArgsStringConsts { BlockName, BlockDescription, Url, UrlDescription, SourceArchive, AttributeValue }

  internal enum InsertCommandArgsBoolConsts { DroppingFileOnRhino, InsertSourceArchive, PromptInsertionPoint, PromptRotation, PromptScale, SkipNestedLinkedDefinitions, UniformlyScale }

  internal enum InsertCommandArgsIntConsts { InsertAs, LayerStyle, UpdateType, AttributeValuesCount }

  internal enum InsertCommandArgsPointConsts { InsertionPoint, Scale }

  /// <summary>The insert command's arguments: only what the caller put in (attribute values are appended in order).</summary>
  class InsertArgs
  {
    internal readonly Dictionary<object, object> Values = new Dictionary<object, object>();
    internal readonly List<string> AttributeValues = new List<string>();
    internal uint DocumentId;
    internal Guid BlockId;
    internal double Rotation;

    internal InsertArgs Copy()
    {
      var copy = new InsertArgs { DocumentId = DocumentId, BlockId = BlockId, Rotation = Rotation };
      foreach (var pair in Values)
        copy.Values[pair.Key] = pair.Value;
      copy.AttributeValues.AddRange(AttributeValues);
      return copy;
    }

    internal T Get<T>(object key, T defaultValue) => Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
  }

  static InsertArgs Args(IntPtr pointer) => pointer == IntPtr.Zero ? null : GCHandle.FromIntPtr(pointer).Target as InsertArgs;

  internal static IntPtr CRhinoInsertCommandArgs_New(IntPtr constSource) => GCHandle.ToIntPtr(GCHandle.Alloc(Args(constSource)?.Copy() ?? new InsertArgs()));

  internal static void CRhinoInsertCommandArgs_Delete(IntPtr pointer)
  {
    if (Args(pointer) != null)
      GCHandle.FromIntPtr(pointer).Free();
  }

  internal static void CRhinoInsertCommandArgs_CopyFrom(IntPtr constSource, IntPtr pointer)
  {
    InsertArgs source = Args(constSource), target = Args(pointer);
    if (source == null || target == null)
      return;
    var copy = source.Copy();
    target.Values.Clear();
    foreach (var pair in copy.Values)
      target.Values[pair.Key] = pair.Value;
    target.AttributeValues.Clear();
    target.AttributeValues.AddRange(copy.AttributeValues);
    target.DocumentId = copy.DocumentId;
    target.BlockId = copy.BlockId;
    target.Rotation = copy.Rotation;
  }

  internal static void CRhinoInsertCommandArgs_GetString(IntPtr constPointer, IntPtr stringHolder, InsertCommandArgsStringConsts which) =>
    StringWrapper.SetStringOnPointer(stringHolder, Args(constPointer)?.Get<string>(which, null));

  internal static void CRhinoInsertCommandArgs_GetStringWithIndex(IntPtr constPointer, IntPtr stringHolder, InsertCommandArgsStringConsts which, int index)
  {
    var values = Args(constPointer)?.AttributeValues;
    StringWrapper.SetStringOnPointer(stringHolder, values != null && index >= 0 && index < values.Count ? values[index] : null);
  }

  /// <summary>Keeps the string; an attribute value is appended to the list.</summary>
  internal static void CRhinoInsertCommandArgs_SetString(IntPtr pointer, string value, InsertCommandArgsStringConsts which)
  {
    var args = Args(pointer);
    if (args == null)
      return;
    if (which == InsertCommandArgsStringConsts.AttributeValue)
      args.AttributeValues.Add(value ?? "");
    else
      args.Values[which] = value;
  }

  internal static bool CRhinoInsertCommandArgs_GetBool(IntPtr constPointer, bool defaultValue, InsertCommandArgsBoolConsts which) => Args(constPointer)?.Get(which, defaultValue) ?? defaultValue;

  internal static void CRhinoInsertCommandArgs_SetBool(IntPtr pointer, bool value, InsertCommandArgsBoolConsts which)
  {
    if (Args(pointer) is InsertArgs args)
      args.Values[which] = value;
  }

  internal static int CRhinoInsertCommandArgs_GetInt(IntPtr constPointer, int defaultValue, InsertCommandArgsIntConsts which)
  {
    var args = Args(constPointer);
    return args == null ? defaultValue : which == InsertCommandArgsIntConsts.AttributeValuesCount ? args.AttributeValues.Count : args.Get(which, defaultValue);
  }

  internal static void CRhinoInsertCommandArgs_SetInt(IntPtr pointer, int value, InsertCommandArgsIntConsts which)
  {
    if (Args(pointer) is InsertArgs args)
      args.Values[which] = value;
  }

  /// <summary>Leaves the point as it is where none was set.</summary>
  internal static void CRhinoInsertCommandArgs_GetPoint(IntPtr constPointer, ref Point3d point, InsertCommandArgsPointConsts which)
  {
    if (Args(constPointer)?.Values.TryGetValue(which, out var value) == true && value is Point3d p)
      point = p;
  }

  internal static void CRhinoInsertCommandArgs_SetPoint(IntPtr pointer, Point3d point, InsertCommandArgsPointConsts which)
  {
    if (Args(pointer) is InsertArgs args)
      args.Values[which] = point;
  }

  internal static uint CRhinoInsertCommandArgs_DocSerialNumber(IntPtr constPointer) => Args(constPointer)?.DocumentId ?? 0;

  internal static void CRhinoInsertCommandArgs_SetDocSerialNumber(IntPtr pointer, uint serialNumber)
  {
    if (Args(pointer) is InsertArgs args)
      args.DocumentId = serialNumber;
  }

  internal static Guid CRhinoInsertCommandArgs_GetBlockId(IntPtr constPointer) => Args(constPointer)?.BlockId ?? Guid.Empty;

  internal static void CRhinoInsertCommandArgs_SetBlockId(IntPtr pointer, Guid id)
  {
    if (Args(pointer) is InsertArgs args)
      args.BlockId = id;
  }

  internal static double CRhinoInsertCommandArgs_GetRotation(IntPtr constPointer) => Args(constPointer)?.Rotation ?? 0;

  internal static void CRhinoInsertCommandArgs_SetRotation(IntPtr pointer, double radians)
  {
    if (Args(pointer) is InsertArgs args)
      args.Rotation = radians;
  }

  /// <summary>
  /// The host's insert, with what the arguments carry: the block they name (by id, else by name), placed at the
  /// insertion point, scaled and turned (radians) about it, asking on the command line for each of these the
  /// arguments mark to be asked (run scripted, the block's name and how to insert it are asked first). Inserted as a
  /// block, the instance takes the attribute values as user text under the block's attribute keys; inserted as
  /// objects (grouped or not; this host keeps no groups), the block's objects are added, moved into place. The
  /// block inserted is written back to the arguments. A Result: 0 success, 1 cancel, 3 failure.
  /// </summary>
  internal static int CRhinoInsertCommand_Run(IntPtr args, bool interactive)
  {
    var a = Args(args);
    var doc = RhinoDoc.FromRuntimeSerialNumber(a?.DocumentId ?? 0) ?? RhinoDoc.ActiveDoc;
    if (a == null || doc == null)
      return 3;
    var idef = doc.InstanceDefinitions.FindId(a.BlockId) ?? doc.InstanceDefinitions.Find(a.Get(InsertCommandArgsStringConsts.BlockName, "") ?? "");
    if (!interactive)
    {
      var get = new GetString();
      var modes = new[] { "Block", "ObjectsInGroup", "Objects" };
      get.AcceptNothing(idef != null);
      while (true)
      {
        get.ClearCommandOptions();
        get.SetCommandPrompt(idef == null ? "Name of block to insert" : $"Name of block to insert <{idef.Name}>");
        get.AddOptionList("InsertAs", modes, Math.Max(0, Math.Min(2, a.Get(InsertCommandArgsIntConsts.InsertAs, 0))));
        var rc = get.Get();
        if (rc == GetResult.Cancel)
          return 1;
        if (rc == GetResult.Option)
        {
          a.Values[InsertCommandArgsIntConsts.InsertAs] = get.Option().CurrentListOptionIndex;
          continue;
        }
        if (rc == GetResult.String)
        {
          var named = doc.InstanceDefinitions.Find(get.StringResult());
          if (named == null)
          {
            RhinoApp.WriteLine($"Block \"{get.StringResult()}\" not found.");
            continue;
          }
          idef = named;
        }
        break;
      }
    }
    var file = a.Get<string>(InsertCommandArgsStringConsts.SourceArchive, null);
    if (idef == null && a.Get(InsertCommandArgsBoolConsts.InsertSourceArchive, false) && File.Exists(file))
      idef = ReadBlock(doc, file, a.Get(InsertCommandArgsStringConsts.BlockName, ""), a.Get<string>(InsertCommandArgsStringConsts.BlockDescription, null), interactive);
    if (idef == null || idef.IsDeleted)
    {
      RhinoApp.WriteLine("No block to insert.");
      return 3;
    }
    var point = a.Get(InsertCommandArgsPointConsts.InsertionPoint, Point3d.Origin);
    var scale = a.Get(InsertCommandArgsPointConsts.Scale, new Point3d(1, 1, 1));
    var rotation = a.Rotation;
    if (a.Get(InsertCommandArgsBoolConsts.PromptInsertionPoint, false))
    {
      var gp = new GetPoint();
      gp.SetCommandPrompt("Insertion point");
      if (gp.Get() != GetResult.Point)
        return 1;
      point = gp.Point();
    }
    if (a.Get(InsertCommandArgsBoolConsts.PromptScale, false))
    {
      var answer = RhinoApp.ReadAnswer($"Scale <{scale.X.ToString(CultureInfo.InvariantCulture)}>");
      if (answer == null || answer.Equals("Cancel", StringComparison.OrdinalIgnoreCase))
        return 1;
      if (Point3d.TryParse(answer, out var xyz))
        scale = xyz;
      else if (double.TryParse(answer, NumberStyles.Float, CultureInfo.InvariantCulture, out var factor))
        scale = new Point3d(factor, factor, factor);
    }
    if (a.Get(InsertCommandArgsBoolConsts.PromptRotation, false))
    {
      var gn = new GetNumber();
      gn.SetCommandPrompt("Rotation angle");
      gn.AcceptNothing(true);
      var rc = gn.Get();
      if (rc == GetResult.Cancel)
        return 1;
      if (rc == GetResult.Number)
        rotation = RhinoMath.ToRadians(gn.Number());
    }
    if (scale.X * scale.Y * scale.Z == 0)
    {
      RhinoApp.WriteLine("A scale of zero makes no instance.");
      return 3;
    }
    var xform = Transform.Translation(point - Point3d.Origin) * Transform.Rotation(rotation, Vector3d.ZAxis, Point3d.Origin);
    var factors = Transform.Identity;
    factors.M00 = scale.X; factors.M11 = scale.Y; factors.M22 = scale.Z;
    xform = xform * factors;
    a.BlockId = idef.Id;
    a.Values[InsertCommandArgsStringConsts.BlockName] = idef.Name;
    if (a.Get(InsertCommandArgsIntConsts.InsertAs, 0) != 0)
    {
      foreach (var obj in idef.GetObjects())
      {
        var geometry = obj.DuplicateGeometry();
        if (geometry != null && geometry.Transform(xform))
          doc.Objects.Add(geometry, obj.Attributes);
      }
      return 0;
    }
    var attributes = new ObjectAttributes();
    var fields = Rhino.Runtime.TextFields.GetInstanceAttributeFields(idef);
    for (int i = 0; i < fields.Length && i < a.AttributeValues.Count; i++)
      attributes.SetUserString(fields[i].Key, a.AttributeValues[i]);
    return doc.Objects.AddInstanceObject(idef.Index, xform, attributes) == Guid.Empty ? 3 : 0;
  }

  /// <summary>A file inserted: the objects the host's import reads from it become a block of the name (the file's
  /// when none is given; a block of that name already defined is used as it is), its origin the base point. Null when nothing is read.</summary>
  static InstanceDefinition ReadBlock(RhinoDoc doc, string file, string name, string description, bool interactive)
  {
    name = string.IsNullOrWhiteSpace(name) ? Path.GetFileNameWithoutExtension(file) : name;
    if (doc.InstanceDefinitions.Find(name) is InstanceDefinition defined)
      return defined;
    var before = new HashSet<Guid>(doc.Objects.Select(o => o.Id));
    if (!RhinoDoc.ReadFile(file, new Rhino.FileIO.FileReadOptions { ImportMode = true, BatchMode = !interactive }))
      return null;
    var read = doc.Objects.Where(o => !before.Contains(o.Id)).ToList();
    foreach (var obj in read)
      doc.Objects.Delete(obj, true, true);
    var index = doc.InstanceDefinitions.Add(name, description, Point3d.Origin, read.Select(o => o.Geometry), read.Select(o => o.Attributes));
    return doc.InstanceDefinitions[index];
  }

  /// <summary>Appends to a native string array (a handle of a list of strings the host program made, as in the Toolbars file).</summary>
  internal static void ON_StringArray_Append(IntPtr pStringArray, string value)
  {
    if (pStringArray != IntPtr.Zero)
      ((IList<string>)GCHandle.FromIntPtr(pStringArray).Target).Add(value);
  }
  /// <summary>The host's advanced settings set so far.</summary>
  static readonly Dictionary<Rhino.Runtime.AdvancedSetting, bool> g_advancedSettings = new Dictionary<Rhino.Runtime.AdvancedSetting, bool>();

  internal static void CRhAdvancedSettings_SetBool(Rhino.Runtime.AdvancedSetting setting, bool value) => g_advancedSettings[setting] = value;

  /// <summary>Posts an Enter (or a Cancel) to the command line: the prompt waiting reads it next.</summary>
  internal static void CRhinoApp_PostEnterEvent(uint documentSerialNumber, bool repeat) => RhinoApp.Pending.Enqueue("");

  internal static void CRhinoApp_PostCancelEvent(uint documentSerialNumber) => RhinoApp.Pending.Enqueue("Cancel");

  /// <summary>There is no main window to focus here.</summary>
  internal static void CRhinoApp_SetFocusToMainWindow(uint documentSerialNumber) { }

  /// <summary>There is no command window with a caret here: the command line reads standard input.</summary>
  internal static void CRhinoApp_ActivateCommandWindowCaret() { }

  /// <summary>Opens or closes a docked panel's tab.</summary>
  internal static void RHC_RhinoUiOpenCloseDockbarTab(uint documentSerialNumber, Guid tabId, bool open, bool makeSelectedTab)
  {
    if (open)
      Rhino.UI.Panels.OpenPanel(tabId);
    else
      Rhino.UI.Panels.ClosePanel(tabId);
  }

  /// <summary>The host's edge continuity analysis settings: what the caller set, nothing (0, false) before.</summary>
  static readonly Dictionary<string, object> g_edgeContinuity = new Dictionary<string, object>();

  static T EdgeContinuity<T>(string name) => g_edgeContinuity.TryGetValue(name, out var value) ? (T)value : default(T);

  internal static Rhino.Display.VisualAnalysisMode.EdgeContinuityMode CRhEdgeContinuity_Continuity() => EdgeContinuity<Rhino.Display.VisualAnalysisMode.EdgeContinuityMode>("Continuity");
  internal static void CRhEdgeContinuity_SetContinuity(Rhino.Display.VisualAnalysisMode.EdgeContinuityMode value) => g_edgeContinuity["Continuity"] = value;
  internal static int CRhEdgeContinuity_Density() => EdgeContinuity<int>("Density");
  internal static void CRhEdgeContinuity_SetDensity(int value) => g_edgeContinuity["Density"] = value;
  internal static double CRhEdgeContinuity_DistanceScale() => EdgeContinuity<double>("DistanceScale");
  internal static void CRhEdgeContinuity_SetDistanceScale(double value) => g_edgeContinuity["DistanceScale"] = value;
  internal static double CRhEdgeContinuity_TangencyScale() => EdgeContinuity<double>("TangencyScale");
  internal static void CRhEdgeContinuity_SetTangencyScale(double value) => g_edgeContinuity["TangencyScale"] = value;
  internal static double CRhEdgeContinuity_CurvatureScale() => EdgeContinuity<double>("CurvatureScale");
  internal static void CRhEdgeContinuity_SetCurvatureScale(double value) => g_edgeContinuity["CurvatureScale"] = value;
  internal static double CRhEdgeContinuity_CurvatureTolerance() => EdgeContinuity<double>("CurvatureTolerance");
  internal static void CRhEdgeContinuity_SetCurvatureTolerance(double value) => g_edgeContinuity["CurvatureTolerance"] = value;
  internal static double CRhEdgeContinuity_TangentTolerance() => EdgeContinuity<double>("TangentTolerance");
  internal static void CRhEdgeContinuity_SetTangentTolerance(double value) => g_edgeContinuity["TangentTolerance"] = value;
  internal static double CRhEdgeContinuity_DistanceTolerance() => EdgeContinuity<double>("DistanceTolerance");
  internal static void CRhEdgeContinuity_SetDistanceTolerance(double value) => g_edgeContinuity["DistanceTolerance"] = value;
  internal static int CRhEdgeContinuity_GoodHairColor() => EdgeContinuity<int>("GoodHairColor");
  internal static void CRhEdgeContinuity_SetGoodHairColor(int argb) => g_edgeContinuity["GoodHairColor"] = argb;
  internal static int CRhEdgeContinuity_BadHairColor() => EdgeContinuity<int>("BadHairColor");
  internal static void CRhEdgeContinuity_SetBadHairColor(int argb) => g_edgeContinuity["BadHairColor"] = argb;
  internal static int CRhEdgeContinuity_MaxHairColor() => EdgeContinuity<int>("MaxHairColor");
  internal static void CRhEdgeContinuity_SetMaxHairColor(int argb) => g_edgeContinuity["MaxHairColor"] = argb;
  internal static bool CRhEdgeContinuity_ShowDistance() => EdgeContinuity<bool>("ShowDistance");
  internal static void CRhEdgeContinuity_SetShowDistance(bool value) => g_edgeContinuity["ShowDistance"] = value;
  internal static bool CRhEdgeContinuity_ShowTangency() => EdgeContinuity<bool>("ShowTangency");
  internal static void CRhEdgeContinuity_SetShowTangency(bool value) => g_edgeContinuity["ShowTangency"] = value;
  internal static bool CRhEdgeContinuity_ShowCurvature() => EdgeContinuity<bool>("ShowCurvature");
  internal static void CRhEdgeContinuity_SetShowCurvature(bool value) => g_edgeContinuity["ShowCurvature"] = value;

  /// <summary>Edge pairs are picked in the host's views; none are picked, kept or drawn here.</summary>
  internal static void CRhEdgeContinuity_AddEdgeContinuityPair() { }

  internal static void CRhEdgeContinuity_RemoveEdgeContinuityPair() { }

  internal static void CRhEdgeContinuity_RemoveAllEdgeContinuityPairs() { }

  internal static void CRhEdgeContinuity_Off() { }
}
