/*
 * A hidden, transparent Rhino command whose only action is to throw an ApplicationException when
 * run.
 */
using System;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Export_DAE
{
    [System.Runtime.InteropServices.Guid("8614169c-9701-4542-85c7-93201fc304a3")]
    [CommandStyle(Style.Hidden | Style.Transparent)]
    public class TestCrashExport_DAECommand : Rhino.Commands.Command
    {
        /// <summary>
        /// This is the name typed at Rhino's command line to run it.
        /// </summary>
        public override string EnglishName { get { return "TestCrashExport_DAE"; } }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // No Result is ever returned; the exception leaves RunCommand unhandled.
            throw new ApplicationException("Yuk");
        }
    }
}
