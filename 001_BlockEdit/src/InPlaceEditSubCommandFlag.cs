/*
 * Counts running sub-commands in one static counter shared by every instance. Construction
 * increments the counter and Dispose decrements it, so a using block marks the span in which
 * IsCommandRunning is true. The decrement is clamped at zero, so an extra Dispose never makes the
 * count negative.
 */
using System;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino.UI;
using Rhino.Input;
using Rhino.Input.Custom;
  
namespace BlockEdit
{
  class InPlaceEditSubCommandFlag : IDisposable
  {
    static int g_sub_command_running_count;
    public InPlaceEditSubCommandFlag()
    {
      // augment count of g_sub_command_running_count
      g_sub_command_running_count++;
    }
    public void Dispose()
    {
      g_sub_command_running_count = Math.Max(0, g_sub_command_running_count-1);
    }
    public static bool IsCommandRunning
    {
      get { return g_sub_command_running_count > 0; }
    }
    public static int CommandRunningCount
    {
      get { return g_sub_command_running_count; }
    }
  }  
}
