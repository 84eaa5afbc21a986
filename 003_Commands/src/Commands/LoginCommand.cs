/*
 * Two commands that each call a LicenseUtils account method, login or logout, and map a false
 * return to Failure and a true return to Success. Each keeps a static reference to itself, set in
 * its constructor and exposed as Instance.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.UI;

namespace Commands.Commands
{
  public class LoginCommand : Command
  {
    /// <summary>
    /// Overwritten by every construction, so Instance is the most recently built command, or null
    /// before any has been built.
    /// </summary>
    private static LoginCommand _instance;
    public LoginCommand() { _instance = this; }

    ///<summary>The one and only instance of this command</summary>
    public static LoginCommand Instance
    {
      get { return _instance; }
    }

    public override string EnglishName => LOC.COMMANDNAME("Login");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (false == LicenseUtils.LoginToCloudZoo())
        return Result.Failure;

      return Result.Success;
    }
  }

  public class LogoutCommand : Command
  {
    private static LogoutCommand _instance;
    public LogoutCommand() { _instance = this; }

    ///<summary>The one and only instance of this command</summary>
    public static LogoutCommand Instance
    {
      get { return _instance; }
    }

    public override string EnglishName => LOC.COMMANDNAME("Logout");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (false == LicenseUtils.LogoutOfCloudZoo())
        return Result.Failure;

      return Result.Success;
    }
  }
}
