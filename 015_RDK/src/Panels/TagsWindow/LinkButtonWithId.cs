/*
 * A link button that carries a Guid with its text, set at construction and publicly writable.
 */
namespace RDK.Panels.TagsWindow
{
    using Eto.Drawing;
    using Eto.Forms;
    using System;

    internal class LinkButtonWithId : LinkButton
    {
        public Guid Id;

        public LinkButtonWithId(string text, Guid uuid)
        {
            Text = text;
            Id = uuid;
        }
    }
}
