// Stand-in for the node editor SDK's folders: its application data folder (beside the host, under HostData).
using System;
using System.IO;

namespace Grasshopper
{
  public static class Folders
  {
    public static string AppDataFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData", "Grasshopper");
  }
}
