// Stand-in for the host SDK's layer: its name, colour, visibility, place in the table and parent; its full path is its
// parents' names and its own, joined by "::".
using System;
using System.Drawing;
using System.Linq;

namespace Rhino.DocObjects
{
  public class Layer
  {
    public string Name { get; set; }

    public Color Color { get; set; }

    public bool IsVisible { get; set; } = true;

    public bool IsLocked { get; set; }

    public Guid Id { get; } = Guid.NewGuid();

    public int Index { get; internal set; } = -1;

    public int SortIndex { get; set; }

    public Guid ParentLayerId { get; set; }

    public const string PathSeparator = "::";

    /// <summary>The table the layer is in; null outside one.</summary>
    internal Tables.LayerTable Table { get; set; }

    /// <summary>The names of the layer's parents and its own, joined by the path separator.</summary>
    public string FullPath
    {
      get
      {
        var parent = Table?.FindId(ParentLayerId);
        return parent == null || parent == this ? Name : parent.FullPath + PathSeparator + Name;
      }
    }

    /// <summary>The last name of a full path.</summary>
    public static string GetLeafName(string fullPath)
    {
      var i = fullPath?.LastIndexOf(PathSeparator, StringComparison.Ordinal) ?? -1;
      return i < 0 ? fullPath : fullPath.Substring(i + PathSeparator.Length);
    }

    /// <summary>A full path without its last name; empty for a layer at the top.</summary>
    public static string GetParentName(string fullPath)
    {
      var i = fullPath?.LastIndexOf(PathSeparator, StringComparison.Ordinal) ?? -1;
      return i < 0 ? "" : fullPath.Substring(0, i);
    }

    /// <summary>Whether a name may be a layer's: not empty, no leading or trailing blanks, no path separator or control characters.</summary>
    public static bool IsValidName(string name) => ModelComponent.IsValidComponentName(name) && !name.Contains(PathSeparator);

    /// <summary>The layer's parent; null for a root layer. (The root layer is asked for by rootLevel: the answer is the same here.)</summary>
    public Layer ParentLayer(bool rootLevel) => Table?.FindId(ParentLayerId) is Layer parent && parent != this ? parent : null;

    /// <summary>The layers whose parent this is; null when there are none.</summary>
    public Layer[] GetChildren()
    {
      var children = Table?.Where(l => l.ParentLayerId == Id && l != this).ToArray();
      return children == null || children.Length == 0 ? null : children;
    }

    /// <summary>Layers are removed from their table when deleted: a layer of a table is never deleted.</summary>
    public bool IsDeleted => false;

    /// <summary>The render material assigned to the layer's objects (by layer); null for none.</summary>
    public Render.RenderMaterial RenderMaterial { get; set; }

    public Color PlotColor { get; set; } = Color.Black;

    /// <summary>Print width in millimetres (0: the default width).</summary>
    public double PlotWeight { get; set; }

    /// <summary>Takes the other layer's colour, visibility, lock, print and linetype settings.</summary>
    public void CopyAttributesFrom(Layer otherLayer)
    {
      if (otherLayer == null)
        return;
      Color = otherLayer.Color;
      IsVisible = otherLayer.IsVisible;
      IsLocked = otherLayer.IsLocked;
      PlotColor = otherLayer.PlotColor;
      PlotWeight = otherLayer.PlotWeight;
      LinetypeIndex = otherLayer.LinetypeIndex;
    }

    /// <summary>The linetype of the layer's objects; -1 is Continuous.</summary>
    public int LinetypeIndex { get; set; } = -1;
  }
}
