/*
 * Hidden command that flips the persisted Grasshopper "ClusterCache" setting, treating an unset
 * value as false, then prints the new state.
 */
using Grasshopper;
using Rhino;
using Rhino.Commands;

namespace GrasshopperPlugin
{
  [CommandStyle(Style.Hidden)]
  public class TestClusterCache : Command
  {
    public override string EnglishName
    {
      get { return "TestClusterCache"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      bool value = Instances.Settings.GetValue("ClusterCache", false);
      value = !value;
      Instances.Settings.SetValue("ClusterCache", value);
      if (value)
        RhinoApp.WriteLine("Cluster cache enabled");
      else
        RhinoApp.WriteLine("Cluster cache disabled");
      return Result.Success;
    }
  }
}
