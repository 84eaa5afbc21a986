// Stand-in for the host SDK's display modes: this host draws wireframes only; its second mode runs a realtime display
// (by its id; nothing renders here).
using System;
using System.Linq;

namespace Rhino.Display
{
  public class DisplayModeDescription
  {
    DisplayModeDescription(Guid id, string englishName, Guid realtimeDisplayId = default)
    {
      Id = id;
      EnglishName = englishName;
      m_realtime_display_id = realtimeDisplayId;
    }
    readonly Guid m_realtime_display_id;

    internal Guid Id { get; }

    internal string EnglishName { get; }

    /// <summary>What the mode draws (the realtime renderer it runs, if any).</summary>
    public DisplayPipelineAttributes DisplayAttributes => m_attributes ?? (m_attributes = new DisplayPipelineAttributes { EnglishName = EnglishName, RealtimeDisplayId = m_realtime_display_id });
    DisplayPipelineAttributes m_attributes;

    /// <summary>The wireframe mode, with the host SDK's id for it.</summary>
    internal static DisplayModeDescription Wireframe { get; } = new DisplayModeDescription(new Guid("1e9b9f9a-2f66-44fd-af5f-ec9a77a6e3ea"), "Wireframe");

    /// <summary>The mode that runs a realtime display (a realtime renderer's id; no rendering).</summary>
    internal static DisplayModeDescription Raytraced { get; } = new DisplayModeDescription(new Guid("5a3e8f1c-6b2d-4e7a-9c41-0d8b2f6e7a13"), "Raytraced", new Guid("c2b7d4e9-81a3-4f65-b0d2-7e5a9f3c1b48"));

    /// <summary>The host's display modes.</summary>
    internal static DisplayModeDescription[] All => new[] { Wireframe, Raytraced };

    /// <summary>The mode of that id; null for an id of no mode here.</summary>
    public static DisplayModeDescription GetDisplayMode(Guid id) => All.FirstOrDefault(m => m.Id == id);
  }
}
