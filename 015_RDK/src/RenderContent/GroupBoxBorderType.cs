/*
 * Picks one side of a group box border; Bottom is the default value.
 */
namespace RDK.RenderContent {
    using Eto.Forms;
    using Eto.Drawing;
    using Rhino.UI;


    enum GroupBoxBorderType {
        Bottom,
        Top,
        Right,
        Left
    }
}
