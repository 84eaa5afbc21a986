// Stand-in for the node editor SDK's recent-file entry: a file, its shown name and when it was used.
using System;

namespace Grasshopper.GUI.MRU
{
  public class GH_MRU_Entry
  {
    public GH_MRU_Entry(DateTime date, string filePath)
    {
      Date = date;
      FilePath = filePath;
      FileName = System.IO.Path.GetFileName(filePath);
    }

    public DateTime Date { get; }
    public string FilePath { get; }
    public string FileName { get; set; }
  }
}
