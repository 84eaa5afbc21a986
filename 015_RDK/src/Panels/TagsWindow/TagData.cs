/*
 * Pairs a tag's text with a Guid; both are public fields set by the constructor and writable
 * afterward.
 */
namespace RDK.Panels.TagsWindow
{
    using Eto.Drawing;
    using Eto.Forms;
    using System;

    /// <summary>
    /// Tag Data class
    /// </summary>
    internal class TagData
    {
        public string Text;
        public Guid Id;

        public TagData(string text, Guid uuid)
        {
            Text = text;
            Id = uuid;
        }
    }
}
