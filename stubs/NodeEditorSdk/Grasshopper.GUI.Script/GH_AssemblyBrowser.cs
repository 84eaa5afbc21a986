// Stand-in for the node editor SDK's referenced-assemblies dialog: a WinForms dialog holding the list it was given.
using System.Collections.Generic;
using System.Windows.Forms;

namespace Grasshopper.GUI.Script
{
  public class GH_AssemblyBrowser : Form
  {
    readonly Dictionary<string, List<string>> m_extra = new Dictionary<string, List<string>>();

    public List<string> Assemblies { get; } = new List<string>();

    public bool AssembliesChanged { get; private set; }

    public void AssignExtraAssemblies(string group, List<string> assemblies) => m_extra[group] = new List<string>(assemblies);

    public void AddAssemblies(IEnumerable<string> assemblies) => Assemblies.AddRange(assemblies);
  }
}
