// Stand-in for the node editor SDK's object change kinds.
namespace Grasshopper.Kernel
{
  public enum GH_ObjectEventType { Custom, NickName, NickNameAccepted, NickNameAction, Icon, IconDisplayMode, Layout, Enabled, Preview, Sources, DataMatching, PersistentData, DataMapping, Options, Selected }
}
