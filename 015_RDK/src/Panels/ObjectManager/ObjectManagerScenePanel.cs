using System;
using System.Collections.Generic;
using Rhino.ObjectManager;
using Rhino.Render;

namespace RDK.Panels.ObjectManager
{
    /// <summary>
    /// Object manager panel for the scene.
    /// </summary>
    [System.Runtime.InteropServices.Guid("5CF4F707-53DD-4236-8908-41CD12521553")]
    public class ObjectManagerScenePanel : ObjectManagerPanel
    {
        #region Construction
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="doc_serial">Document ID.</param>
        public ObjectManagerScenePanel(uint doc_serial)
            : base(doc_serial)
        {
            
        }
        #endregion
        /// <summary>
        /// Null parent means the root: it returns the manager's head nodes as they are. Any
        /// non-null parent gets an empty array, so every node below the root shows as a leaf.
        /// </summary>
        internal override ObjectManagerNode[] ProvideChildren(ObjectManagerNode parentNode)
        {
            // Top-level nodes
            if (parentNode == null)
                return Rhino.ObjectManager.ObjectManager.HeadNodes;

            // The list is never filled, so ToArray gives a zero-length array rather than null.
            List<ObjectManagerNode> children = new List<ObjectManagerNode>();

            return children.ToArray();
        }

        /// <summary>
        /// Color in which current item must be highlighted.
        /// </summary>
        public override Eto.Drawing.Color HighlightColor { get { return Eto.Drawing.Colors.LightGreen; } }

    }
}
