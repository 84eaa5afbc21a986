/*
 * Represents one entry in a new-content control's context menu, either a separator marker made by
 * the parameterless constructor or a task identified by its id. When run, it builds a fresh origin
 * and task list, narrows the content kind from the selection, looks the task up by id and executes
 * it. A successful run records that the assignment came from the context menu. Preview-related
 * tasks then resize the drop-down list, and every other id closes it.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Render;
using Rhino.UI;
using RDK.DataSources;

namespace RDK.Controls.NewContentControl
{
    internal class ContextMenuCommand : Command
    {
        private Guid m_task_uuid;
        private RenderContentKind m_kind;
        private bool m_bOnItem;
        private NewContentCtrl m_ncc;
        private bool m_bAddButton;
        private System.Drawing.Bitmap m_ImgOut;
        private System.Drawing.Bitmap m_ImgIn;
        private bool m_bIsSeparator;

        public bool IsSeparator => m_bIsSeparator;

        /// <summary>
        /// Marks a separator; no task id, control or images are set, so only IsSeparator is
        /// meaningful for such an instance.
        /// </summary>
        public ContextMenuCommand()
        {
            m_bIsSeparator = true;
        }
        public ContextMenuCommand(Guid task_uuid, bool bOnItem, string menu_string, RenderContentKind kind, System.Drawing.Bitmap img_out, System.Drawing.Bitmap img_in, bool bEnabled, NewContentCtrl ncc, bool bAddButton)
        {
            m_task_uuid = task_uuid;
            m_kind = kind;
            m_bOnItem = bOnItem;
            m_ncc = ncc;
            MenuText = menu_string;
            Enabled = bEnabled;
            m_bIsSeparator = false;
            m_bAddButton = bAddButton;
            if (img_in != null)
                m_ImgIn = img_in;
            if (img_out != null)
            {
                m_ImgOut = img_out;
                Image = m_ImgOut.ToEto();
            }
            if (m_ImgOut != null)
                Image = m_ImgOut.ToEto();
        }

        protected override void OnExecuted(EventArgs e)
        {
            base.OnExecuted(e);
            using (var origin_factory = m_ncc.NewTaskOriginFactory(m_bOnItem))
            using (var tasks = new MenuTaskCollection())
            {
                // Starts from the control's kind. When that kind includes both Material and
                // Texture and something is selected, the first selected content picks one: for
                // Material|Texture with a RenderTexture first, kind becomes Texture.
                var kind = RenderContentKind.None;
                using (var selection = m_ncc.GetSelection())
                {
                    kind = m_ncc.Kind;
                    if (m_ncc.Kind.HasFlag(RenderContentKind.Material) && m_ncc.Kind.HasFlag(RenderContentKind.Texture) && null != selection && selection.Count() > 0)
                    {
                        var it = selection.Iterator();
                        if (null != it)
                        {
                            var rc = it.First();
                            if (null != rc)
                            {
                                if (rc is RenderMaterial)
                                    kind = RenderContentKind.Material;
                                else if (rc is RenderTexture)
                                    kind = RenderContentKind.Texture;
                            }
                            it?.Dispose();
                        }
                    }
                }
                // Only the add-button origin receives the narrowed kind; otherwise the factory's
                // general origin is used.
                using (var origin = m_bAddButton ? origin_factory.NewButtonTaskOrigin(kind) : origin_factory.Origin())
                {
                    tasks.Build(origin, m_bOnItem);

                    using (var task = tasks.Find(m_task_uuid))
                    {
                        if (null != task)
                        {
                            // The assignment source is recorded only when the task reports
                            // Success.
                            if (task.UserExecute(origin) == Rhino.Commands.Result.Success)
                            {
                                m_ncc.SetAssignBy(Rhino.Render.DataSources.AssignBys.ContextMenu);
                            }

                        }
                        System.GC.KeepAlive(origin);
                        origin_factory.Dispose();

                        // Preview tasks (geometry, size, labels, units and properties) keep the
                        // drop-down open and recompute its size; every other id closes it. This
                        // branch runs even when the task id was not found.
                        if (m_task_uuid.Equals(RdkUUIDs.uuidTaskPreviewShowUnits) ||
                                   m_task_uuid.Equals(RdkUUIDs.uuidTaskPreviewGeomCone) ||
                                   m_task_uuid.Equals(RdkUUIDs.uuidTaskPreviewGeomCube) ||
                                   m_task_uuid.Equals(RdkUUIDs.uuidTaskPreviewGeomPlane) ||
                                   m_task_uuid.Equals(RdkUUIDs.uuidTaskPreviewGeomPyramid) ||
                                   m_task_uuid.Equals(RdkUUIDs.uuidTaskPreviewGeomScene) ||
                                   m_task_uuid.Equals(RdkUUIDs.uuidTaskPreviewGeomSphere) ||
                                   m_task_uuid.Equals(RdkUUIDs.uuidTaskPreviewGeomTorus) ||
                                   m_task_uuid.Equals(RdkUUIDs.uuidTaskPreviewProperties) ||
                                   m_task_uuid.Equals(RdkUUIDs.uuidTaskPreviewShowLabels) ||
                                   m_task_uuid.Equals(RdkUUIDs.uuidTaskPreviewSizeLarge) ||
                                   m_task_uuid.Equals(RdkUUIDs.uuidTaskPreviewSizeMedium) ||
                                   m_task_uuid.Equals(RdkUUIDs.uuidTaskPreviewSizeSmall) ||
                                   m_task_uuid.Equals(RdkUUIDs.uuidTaskPreviewSizeTiny))
                        {
                            m_ncc.CalculateAndSetDropDownListSize();
                        }
                        else
                        {
                            m_ncc.CloseDropDown();
                        }
                    }
                }
            }
        }
    }
}
