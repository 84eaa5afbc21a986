/*
 * Holds the five answers to a yes/no prompt with all-variants and cancel.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.UI.Controls;

namespace Commands.UI.AnnotationStyles
{
  enum YesNoResult
  {
    Yes, YesToAll, No, NoToAll, Cancel
  }
}
