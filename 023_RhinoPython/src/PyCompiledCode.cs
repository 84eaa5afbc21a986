/*
 * Runs compiled code in a PythonScriptScope after routing output and any document or command
 * context to the host, treating ExitScriptException as a quiet early stop.
 */
using Microsoft.Scripting.Hosting;
using Rhino.Runtime;

namespace RhinoPython
{
	internal class PyCompiledCode : PythonCompiledCode
  {
		private readonly CompiledCode m_code;

		public PyCompiledCode(CompiledCode code)
		{
			m_code = code;
		}

		public override void Execute(PythonScript scope)
		{
			if (scope is PythonScriptScope script_scope && m_code is not null)
			{
				Host.SetOutput(script_scope.Output);
				if (script_scope.ScriptContextDoc is not null || script_scope.ScriptContextCommand is not null)
					Host.SetupScriptContext(script_scope.ScriptContextDoc, script_scope.ScriptContextCommand, script_scope.GetSearchPathsThatWillBeAdded(), script_scope.ContextId);
				try
				{
					// Cleared before and after the run so a value left by an earlier run does not
					// carry into this one or the next.
					Host.m_bEscapePressed = false;
					m_code.Execute(script_scope.m_scope);
				}
				catch (ExitScriptException)
				{
					return;
				}
				finally { Host.m_bEscapePressed = false; }
			}
		}
	}
}
