/*
 * A text box tagged with a Guid given at construction and kept in a public field.
 */
namespace RDK.Panels.TagsWindow
{
    using Eto.Drawing;
    using Eto.Forms;
    using System;

    internal class TextBoxWithId : TextBox
    {
        public Guid Id;

        public TextBoxWithId(Guid uuid)
        {
            Id = uuid;
        }
    }
}
