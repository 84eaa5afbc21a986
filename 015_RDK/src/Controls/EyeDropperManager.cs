/*
 * Opens one eye-dropper window per screen, each placed over the bounds of its own screen.
 * Whichever window reports a color has that color copied into Color, and then ColorChanged is
 * raised. A mouse-down on any of the windows closes all of them.
 */
using System;
using System.Collections.Generic;
using Eto.Forms;

namespace RDK.Controls;

internal class EyeDropperManager
{
  public Eto.Drawing.Color Color { get; set; }

  public event EventHandler<EventArgs> ColorChanged;

  protected virtual void OnColorChanged(EventArgs e)
  {
    ColorChanged?.Invoke(this, e);
  }

  /// <summary>
  /// Holds every window opened, so that a click in one of them can close all the others.
  /// </summary>
  private List<EyeDropper> list = new List<EyeDropper>();

  public EyeDropperManager()
  {
    foreach (Screen screen in Screen.Screens)
    {
      var eyeDropper = new EyeDropper();
      eyeDropper.ColorChanged += (object colorChangedSender, EventArgs args) =>
      {
        Color = eyeDropper.Color;
        OnColorChanged(new EventArgs());
      };
      eyeDropper.MouseDown += OnEyeDropperMouseDown;
      // Need to set the bounds so they render well on multi-screen.
      eyeDropper.Bounds = (Eto.Drawing.Rectangle)screen.Bounds;
      eyeDropper.Show();
      eyeDropper.Location = new Eto.Drawing.Point((int)screen.Bounds.Left, (int)screen.Bounds.Top);
      eyeDropper.ShowMagnifyingGlass();
      list.Add(eyeDropper);
    }
  }

  private void OnEyeDropperMouseDown(object sender, EventArgs e)
  {
    foreach (EyeDropper eyeDropper in list)
    {
      eyeDropper.Close();
    }
  }
}
