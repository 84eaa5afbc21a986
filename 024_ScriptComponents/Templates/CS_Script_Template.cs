// Serves both C# script components. Only the hidden obsolete one (CodeDom) fills the start of the line after #if false
// (with its imports or nothing), so only it reads that line's #else and defines OBSOLETE_CODEDOM; the Roslyn one does not.
#if false
{F1E9C364-7C5C}#else
#define OBSOLETE_CODEDOM
#endif
using System;
using System.Collections;
using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

#if OBSOLETE_CODEDOM
{F1E9C364-7C5C}
#else
{D3221BB2-BFB4}
#endif

/// <summary>
/// The class the C# script component compiles: RunScript holds the user's code.
/// </summary>
public class Script_Instance : IGH_ScriptInstance
{
  /// <summary>The host document, the component and the iteration this run belongs to.</summary>
  protected RhinoDoc RhinoDocument;
  protected IGH_Component Component;
  protected int Iteration;
  private readonly List<string> __out = new List<string>();

  /// <summary>Writes a line to the out output.</summary>
  private void Print(string text) { __out.Add(text); }
  private void Print(string format, params object[] args) { __out.Add(string.Format(format, args)); }

  /// <summary>Writes the public members of the object's type to the out output.</summary>
  private void Reflect(object obj)
  {
    if (obj == null) { Print("<null>"); return; }
    foreach (var member in obj.GetType().GetMembers())
      Print(member.ToString());
  }
  private void Reflect(object obj, string method_name)
  {
    if (obj == null) { Print("<null>"); return; }
    foreach (var member in obj.GetType().GetMember(method_name))
      Print(member.ToString());
  }

  private void RunScript({C5D44693-359B}){5A4F9E75-052F}
  {
{661C96CD-DE31}
  }{A212044D-CBBF}

  // <Custom additional code> {9B9317FF-34AE}
{5EFBB44A-673A}
  // </Custom additional code> {D62AA8D4-DA59}

  public void BeforeRunScript() { }
  public void AfterRunScript() { }
  public BoundingBox ClippingBox { get { return BoundingBox.Empty; } }
  public void DrawViewportWires(IGH_PreviewArgs args) { }
  public void DrawViewportMeshes(IGH_PreviewArgs args) { }

  public void InvokeRunScript(IGH_Component owner, object rhinoDocument, int iteration, List<object> inputs, IGH_DataAccess DA)
  {{AC616A7F-4164}
    Component = owner;
    Iteration = iteration;
    RhinoDocument = rhinoDocument as RhinoDoc;
    __out.Clear();

{9DA6A9FD-EDED}
{64702E61-FE2B}
    RunScript({1A0040B5-9A3F});

    if (__out.Count > 0 && owner.Params.Output.Count > 0 && owner.Params.Output[0] is Grasshopper.Kernel.Parameters.Param_String)
      DA.SetDataList(0, __out);
{04BE4B3A-3ED4}
  }{5A6A1B50-F4A1}
}
