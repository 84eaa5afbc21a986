/*
 * Holds one user-string row: key, value and formula text plus a Guid; Value and Formula start as a
 * single space.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;
using Rhino;
using Rhino.UI;

namespace Commands.UI
{
  public class UserStringItem
  {
    public string Key { get; set; }
    public string Value { get; set; } = " ";
    public string Formula { get; set; } = " ";
		public Guid Guid { get; set; } = Guid.Empty;
	}
}
