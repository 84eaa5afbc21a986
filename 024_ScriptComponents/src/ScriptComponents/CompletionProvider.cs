// Written from its callers in Component_AbstractScript_Roslyn (the part calls it but declares it nowhere):
// the C# editor's completion. After a '.', the name before it is looked up as a namespace (its types and child
// namespaces) or as a type in the imported namespaces (its public static members).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace ScriptComponents
{
  internal class CompletionProvider
  {
    readonly List<Type> m_types;
    readonly IList<string> m_namespaces;
    readonly Action<string> m_logger;

    /// <summary>Prepares the provider before the first one is made; nothing is kept between requests here.</summary>
    public static void Init() { }

    public CompletionProvider(IEnumerable<Assembly> assemblies, IList<string> namespaces, Action<string> logger)
    {
      m_types = assemblies.Where(a => a != null).SelectMany(a => { try { return a.GetExportedTypes(); } catch (Exception) { return new Type[0]; } }).ToList();
      m_namespaces = namespaces;
      m_logger = logger;
    }

    public Task<List<string>> GetCompletion(string text, int position, char ch)
    {
      var items = new List<string>();
      if (ch != '.' || text == null || position < 1 || position > text.Length)
        return Task.FromResult(items);

      int start = position - 1;
      while (start > 0 && (char.IsLetterOrDigit(text[start - 1]) || text[start - 1] == '_' || text[start - 1] == '.'))
        start--;
      string name = text.Substring(start, position - 1 - start);
      m_logger?.Invoke($"completion for '{name}'");

      var children = m_types.Where(t => t.Namespace != null && (t.Namespace == name || t.Namespace.StartsWith(name + ".")))
        .Select(t => t.Namespace == name ? t.Name : t.Namespace.Substring(name.Length + 1).Split('.')[0]);
      items.AddRange(children);

      var type = m_types.FirstOrDefault(t => t.FullName == name || (t.Name == name && m_namespaces.Contains(t.Namespace)));
      if (type != null)
        items.AddRange(type.GetMembers(BindingFlags.Public | BindingFlags.Static).Where(m => !(m is MethodInfo mi && mi.IsSpecialName)).Select(m => m.Name));

      return Task.FromResult(items.Where(i => !i.Contains('`')).Distinct().OrderBy(i => i).ToList());
    }
  }
}
