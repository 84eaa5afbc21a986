using System;
using Eto.Forms;
using RDK.Controls;

namespace RDK.RenderContent
{
  /// <summary>
  /// Number box that carries the name of the parameter it edits; an index-of-refraction box also has a menu button of
  /// the view model's IOR presets, and a preset picked there becomes the box's value.
  /// </summary>
  class CustomNumericUpDown : Rhino.UI.Controls.NumericUpDownWithUnitParsing
  {
    RdkPBRMaterialViewModel m_view_model;
    RDK.Controls.Menu m_menu;
    ContextMenu m_context_menu;

    public CustomNumericUpDown(bool isModelLength) : base(isModelLength) { }

    public string Param { get; set; }

    /// <summary>The preset menu button, once CreateIORButton made it.</summary>
    public IORButton IORButton { get; private set; }

    public void CreateIORButton(RdkPBRMaterialViewModel viewModel)
    {
      m_view_model = viewModel;
      IORButton = new IORButton();
      IORButton.MouseUp += OnIORButtonClicked;
    }

    void OnIORButtonClicked(object sender, MouseEventArgs e)
    {
      m_menu = m_view_model?.Menu;
      if (m_menu == null)
        return;
      m_context_menu = m_menu.ContextMenu;
      m_context_menu.Closed += OnIORContextMenuClosed;
      m_context_menu.Show();
    }

    void OnIORContextMenuClosed(object sender, EventArgs e)
    {
      m_context_menu.Closed -= OnIORContextMenuClosed;
      if (m_menu.Cmd.HasValue)
      {
        double ior = Value;
        m_view_model.GetIOR((ushort)m_menu.Cmd, ref ior);
        Value = ior;
      }
      m_context_menu = null;
    }
  }
}
