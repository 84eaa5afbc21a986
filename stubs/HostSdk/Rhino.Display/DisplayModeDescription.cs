// Stand-in for the host SDK's display modes: this host draws wireframes only, so it has the one mode.
using System;
using System.Linq;

namespace Rhino.Display
{
  public class DisplayModeDescription
  {
    DisplayModeDescription(Guid id, string englishName)
    {
      Id = id;
      EnglishName = englishName;
    }

    internal Guid Id { get; }

    internal string EnglishName { get; }

    /// <summary>What the mode draws (the realtime renderer it runs: none).</summary>
    public DisplayPipelineAttributes DisplayAttributes => m_attributes ?? (m_attributes = new DisplayPipelineAttributes { EnglishName = EnglishName });
    DisplayPipelineAttributes m_attributes;

    /// <summary>The wireframe mode, with the host SDK's id for it.</summary>
    internal static DisplayModeDescription Wireframe { get; } = new DisplayModeDescription(new Guid("1e9b9f9a-2f66-44fd-af5f-ec9a77a6e3ea"), "Wireframe");

    /// <summary>The mode of that id; null for an id of no mode here.</summary>
    public static DisplayModeDescription GetDisplayMode(Guid id) => new[] { Wireframe }.FirstOrDefault(m => m.Id == id);
  }
}
