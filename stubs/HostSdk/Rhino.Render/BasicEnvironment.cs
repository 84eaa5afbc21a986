// Stand-in for the host's own basic environment: an environment type the host itself provides rather than a plug-in.
using System.Runtime.InteropServices;

namespace Rhino.Render
{
  [Guid("00000000-0000-0000-0001-000000000002")]
  internal class BasicEnvironment : RenderEnvironment
  {
    public override string TypeName => "Basic Environment";
  }
}
