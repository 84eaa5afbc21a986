/*
 * Abstract section base exposing the inherited view model as RdkNotesViewModel, null for another
 * type.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;
using Rhino;

namespace RDK.RenderContent
{
    internal abstract class NotesSection : Section
    {
        protected NotesSection()
        { }

        new internal RdkNotesViewModel ViewModel => base.ViewModel as RdkNotesViewModel;
    }
}
