/*
 * Registers the plug-in with Rhino and exposes the most recently constructed instance through a
 * static property; loading does no setup and always reports success.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using QuadRemesh.UI;

namespace QuadRemesh
{
    public class QuadRemeshPlugIn : PlugIn
    {
        public QuadRemeshPlugIn(){ Instance = this; }

        public static QuadRemeshPlugIn Instance
        {
            get;
            private set;
        }

        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            return LoadReturnCode.Success;
        }
    }
}
