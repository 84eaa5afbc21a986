using System;
using System.Collections.Generic;
using Rhino.Render;

namespace RDK.DataSources
{
  /// <summary>
  /// The commands a data source offers for its menu (libraries, texture mapping), in order; filled by the host's
  /// native data source.
  /// </summary>
  internal class UserInterfaceCommandArray : IDisposable
  {
    readonly List<UserInterfaceCommand> m_commands = new List<UserInterfaceCommand>();

    public int Count() => m_commands.Count;

    public UserInterfaceCommand At(int i) => i >= 0 && i < m_commands.Count ? m_commands[i] : null;

    public UserInterfaceCommand Find(uint id) => m_commands.Find(c => c.Id == id);

    /// <summary>The commands as the host hands them (an object manager, its clients and items).</summary>
    public static implicit operator UserInterfaceCommandArray(List<UserInterfaceCommand> commands)
    {
      var array = new UserInterfaceCommandArray();
      array.m_commands.AddRange(commands);
      return array;
    }

    public void Dispose() { }
  }
}
