// Stand-in for RhinoPythonHost's listener for an outside editor: it opens the port (so a port in use fails as
// it would) and stops; what the editor sends it is not known here, so it answers no request.
using System;
using System.Collections.Generic;
using System.Net;

namespace RhinoPythonHost
{
  public class RhinoHttpListener
  {
    static RhinoHttpListener g_instance;
    readonly Func<int> m_port;
    HttpListener m_listener;

    RhinoHttpListener(Func<int> port) => m_port = port;

    public static RhinoHttpListener GetInstance(Func<int> port, Func<List<string>> searchPaths, Func<List<string>> defaultSearchPaths, Action<List<string>> setSearchPaths) =>
      g_instance ?? (g_instance = new RhinoHttpListener(port));

    public bool IsListening => m_listener?.IsListening ?? false;

    public void Start()
    {
      if (IsListening)
        return;
      m_listener = new HttpListener();
      m_listener.Prefixes.Add($"http://localhost:{m_port()}/");
      m_listener.Start();
    }

    public void Stop()
    {
      m_listener?.Stop();
      m_listener = null;
    }
  }
}
