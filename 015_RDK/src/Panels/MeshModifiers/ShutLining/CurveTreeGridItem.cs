/*
 * Tree grid row that presents one ShutLiningCurveArgs as an editable Name and a Checked box, and
 * raises PropertyChanged on each accepted edit so bound views refresh. Args must be set before
 * either property is used, since both read through it.
 */
using System.ComponentModel;

namespace RDK.Panels.MeshModifiers.ShutLining
{
  class CurveTreeGridItem : Eto.Forms.TreeGridItem, INotifyPropertyChanged
  {
    ShutLiningCurveArgs m_args;

    public event PropertyChangedEventHandler PropertyChanged;

    public ShutLiningCurveArgs Args
    {
      get { return m_args; }
      set { m_args = value; }
    }

    public string Name
    {
      get
      {
        // No curve, or a curve without a name, shows the localized "unnamed" text, and this
        // placeholder is never written back to the curve.
        if (null == m_args.Curve || null == m_args.Curve.Name)
          return Rhino.UI.Localization.LocalizeString("unnamed", 595);
        return m_args.Curve.Name;
      }

      set
      {
        if (null == value || null == m_args.Curve)
          return;

        m_args.Curve.Name = value;
        OnPropertyChanged();
      }
    }

    public bool? Checked
    {
      get { return m_args.Enabled; }
      set
      {
        // An indeterminate check state is ignored, leaving Enabled unchanged and raising no event.
        if (!value.HasValue)
          return;

        m_args.Enabled = value.Value;
        OnPropertyChanged();
      }
    }

    // NOTE - don't break the following line. n/a the r# formatter
    void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
    {
      // CallerMemberName fills in "Name" or "Checked", so listeners learn which property changed.
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }
  }
}
