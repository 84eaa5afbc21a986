/*
 * Hidden Rhino command that makes the render settings panel visible. It looks the panel up by the
 * GUID of its class and opens it only when it is hidden.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace RDK_EtoUI
{
    [CommandStyle(Style.Hidden)]
    public class RdkEtoUiEnableRenderSettingsCommand : Command
    {
        /// <summary>
        /// Refers to the last command object created; the constructor sets it.
        /// </summary>
        internal static RdkEtoUiEnableRenderSettingsCommand Instance { get; private set; }
        public RdkEtoUiEnableRenderSettingsCommand()
        {
            Instance = this;
        }

        #region Implementation

        public override string EnglishName => "TestRdkShowEtoUiRenderSettings";


        /// <summary>
        /// Persisted flag named after the command's English name, read as false if never stored.
        /// </summary>
        internal bool Use
        {
            get => Settings.GetBool(EnglishName, false);
            private set => Settings.SetBool(EnglishName, value);
        }
        #endregion

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {

            // The GUID of the panel class identifies the panel for both the visibility query and
            // the open call.
            var panel_id = typeof(RDK.Panels.RenderSettingsPanel).GUID;

            var vis = Rhino.UI.Panels.IsPanelVisible(panel_id, true);
            if (!vis)
            {
                Rhino.UI.Panels.OpenPanel(panel_id);
            }
            return Result.Success;
        }

    }
}
