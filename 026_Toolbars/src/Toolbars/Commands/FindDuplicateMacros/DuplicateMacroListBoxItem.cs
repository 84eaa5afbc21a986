/*
 * Pairs a key with the list of macros that share it for display in a list, and wraps one macro
 * with a Keep flag that the duplicate-macro control edits.
 */
using System.Collections.Generic;

namespace Toolbars.Commands.FindDuplicateMacros
{
    class DuplicateMacroListBoxItem
    {
        public DuplicateMacroListBoxItem(string key, List<Macro> macros)
        {
            Key = key;
            Macros = macros;
        }

        /// <summary>
        /// A ListBox displays items through ToString, so the list shows the key.
        /// </summary>
        public override string ToString()
        {
            return Key;
        }

        public List<Macro> Macros { get; private set; }

        public string Key { get; private set; }
    }

    class DuplicateMacroItem
    {
        public DuplicateMacroItem(Macro m)
        {
            Macro = m;
        }

        public Macro Macro { get; private set; }

        public bool Keep { get; set; }
    }
}
