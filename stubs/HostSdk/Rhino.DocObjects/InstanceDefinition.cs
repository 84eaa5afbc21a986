// Stand-in for the host SDK's instance definition (block): a named list of objects kept apart from the model.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects
{
  public class InstanceDefinition
  {
    internal readonly List<RhinoObject> Objects = new List<RhinoObject>();

    internal InstanceDefinition(RhinoDoc doc, int index) { Document = doc; Index = index; }

    internal RhinoDoc Document { get; }

    public Guid Id { get; internal set; } = Guid.NewGuid();

    public int Index { get; }

    public string Name { get; internal set; }

    public string Description { get; internal set; }

    public InstanceDefinitionUpdateType UpdateType { get; internal set; } = InstanceDefinitionUpdateType.Static;

    public string SourceArchive { get; internal set; }

    public bool IsDeleted { get; internal set; }

    /// <summary>Whether the definition comes from a reference (worksession) model; none does here.</summary>
    public bool IsReference => false;

    /// <summary>Whether the definition is a placeholder for a missing linked file: a linked one whose file is gone.</summary>
    public bool IsTenuous => UpdateType == InstanceDefinitionUpdateType.Linked && !string.IsNullOrEmpty(SourceArchive) && !System.IO.File.Exists(SourceArchive);

    public RhinoObject[] GetObjects() => Objects.ToArray();

    /// <summary>A picture of the block drawn in a view: drawing views is the display pipeline's work, so none.</summary>
    public System.Drawing.Bitmap CreatePreviewBitmap(Display.DefinedViewportProjection definedViewportProjection, System.Drawing.Size bitmapSize) => null;

    /// <summary>
    /// The instances of this definition: the document's own (wherefrom 0), and those inside other blocks' definitions
    /// too (1 or more).
    /// </summary>
    public InstanceObject[] GetReferences(int wherefrom) =>
      Document.Objects.OfType<InstanceObject>()
        .Concat(wherefrom > 0 ? Document.InstanceDefinitions.All.Where(d => !d.IsDeleted).SelectMany(d => d.Objects.OfType<InstanceObject>()) : Enumerable.Empty<InstanceObject>())
        .Where(o => o.InstanceDefinition == this).ToArray();

    /// <summary>
    /// How deep the definition at <paramref name="otherIdefIndex"/> is nested in this one: 1 when one of
    /// this definition's objects is an instance of it, 2 one level further down, and so on; 0 when unused.
    /// </summary>
    public int UsesDefinition(int otherIdefIndex)
    {
      var depth = 0;
      var level = new List<InstanceDefinition> { this };
      var seen = new HashSet<InstanceDefinition>();
      while (level.Count > 0)
      {
        depth++;
        var next = new List<InstanceDefinition>();
        foreach (var idef in level.Where(seen.Add))
          foreach (var nested in idef.Objects.OfType<InstanceObject>().Select(o => o.InstanceDefinition).Where(d => d != null))
          {
            if (nested.Index == otherIdefIndex)
              return depth;
            next.Add(nested);
          }
        level = next;
      }
      return 0;
    }

    /// <summary>Whether an instance places the definition (in the model, or with 1 or more in other blocks too).</summary>
    public bool InUse(int wherefrom) => GetReferences(wherefrom).Length > 0;

    /// <summary>How many other blocks hold an instance of this one, and how many instances place it in all.</summary>
    public void UseCount(out int nestingParentCount, out int totalUseCount)
    {
      nestingParentCount = Document.InstanceDefinitions.All.Count(d => !d.IsDeleted && d.Objects.OfType<InstanceObject>().Any(o => o.InstanceDefinition == this));
      totalUseCount = GetReferences(1).Length;
    }

    /// <summary>The description of the definition's web address.</summary>
    public string UrlDescription { get; set; }

    /// <summary>The definition's web address.</summary>
    public string Url { get; set; }

    public string GetUserString(string arg0) => default;

    public object ConstPointer() => default;
  }
}
