// Stand-in for the host SDK's licence build types, shared by the host and its licence client.
namespace ZooCommon
{
  public enum LicenseBuildType
  {
    Unknown = 0,
    Release = 100,
    Evaluation = 200,
    Beta = 300,
    Temp = 400,
    Viewer = 500,
  }
}
