using Rhino;
using Rhino.Commands;
using Rhino.Input;

namespace Commands.Commands.Developer
{
  /// <summary>
  /// Turns the test annotation page of the object properties on or off, written from its caller
  /// (TestTextEditPropertiesPage shows only while Use is on).
  /// </summary>
  [CommandStyle(Style.Hidden)]
  public class TestShowTestAnnotationPropertiesPanel : Command
  {
    internal static TestShowTestAnnotationPropertiesPanel Instance { get; private set; }

    public TestShowTestAnnotationPropertiesPanel()
    {
      Instance = this;
    }

    public override string EnglishName => "TestShowTestAnnotationPropertiesPanel";

    internal bool Use
    {
      get { return Settings.GetBool(EnglishName, false); }
      set { Settings.SetBool(EnglishName, value); }
    }

    /// <summary>Turns the page over: Enter takes the other state (the page shows after one run), Yes or No sets it.</summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var use = !Use;
      var rc = RhinoGet.GetBool("Show the test annotation page in object properties", true, "No", "Yes", ref use);
      // Enter (Nothing) takes the state offered.
      if (rc != Result.Success && rc != Result.Nothing)
        return rc;
      Use = use;
      return Result.Success;
    }
  }
}
