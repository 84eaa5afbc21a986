// Stand-in for the node editor SDK's script languages (VB is VBNET).
namespace Grasshopper.GUI.Script
{
  public enum GH_ScriptLanguage
  {
    VBNET = 1,
    CSharp = 2,
    VB = VBNET
  }
}
