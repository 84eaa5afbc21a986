// Stand-in for the host SDK's NamedItemCommandArray: the commands of a named items list, in order.
using System.Collections.Generic;

namespace Rhino.UI
{
  public class NamedItemCommandArray
  {
    readonly List<NamedItemCommand> m_commands = new List<NamedItemCommand>();

    public NamedItemCommandArray() { }

    internal NamedItemCommandArray(IEnumerable<NamedItemCommand> commands) { m_commands.AddRange(commands); }

    public int Count() => m_commands.Count;

    public NamedItemCommand At(int index) => index >= 0 && index < m_commands.Count ? m_commands[index] : null;

    public NamedItemCommand Find(uint id) => m_commands.Find(c => c.Id == id);
  }
}
