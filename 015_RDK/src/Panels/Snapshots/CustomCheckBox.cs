/*
 * A checkbox that also carries an item Id and its section's caption.
 */
using System;
using Eto.Forms;

namespace RDK.Panels.Snapshots
{
  class CustomCheckBox : CheckBox
  {
    public Guid Id;
    public string Caption;
  }
}
