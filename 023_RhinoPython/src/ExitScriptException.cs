/*
 * Empty exception that a script's exit action throws to stop running; the compiled-code runner
 * swallows it.
 */
using System;
using Rhino;
using Rhino.Commands;
using Microsoft.Win32;
using Microsoft.Scripting.Hosting;
using Microsoft.Scripting;
using RhinoPython;
using Rhino.Runtime;
using Eto.Drawing;

namespace RhinoPython
{
  internal class ExitScriptException : Exception
  {
    public ExitScriptException() { }
  }
}
