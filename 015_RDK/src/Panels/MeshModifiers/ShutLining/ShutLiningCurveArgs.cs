/*
 * Holds the settings of one shut-lining entry: its curve object, an enabled switch, a radius, a
 * profile number, and the Pull and IsBump flags. The type only stores values and checks none of
 * them.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace RDK.Panels.MeshModifiers.ShutLining
{
  class ShutLiningCurveArgs
  {
    Rhino.DocObjects.CurveObject m_curve;
    bool m_bEnabled;
    double m_dRadius;
    int m_iProfile;
    private bool mbPull;
    bool m_bIsBump;

    public CurveObject Curve
    {
      get { return m_curve; }
      set { m_curve = value; }
    }

    public bool Enabled
    {
      get { return m_bEnabled; }
      set { m_bEnabled = value; }
    }

    public double Radius
    {
      get { return m_dRadius; }
      set { m_dRadius = value; }
    }

    public int Profile
    {
      get { return m_iProfile; }
      set { m_iProfile = value; }
    }

    public bool Pull
    {
      get { return mbPull; }
      set { mbPull = value; }
    } // Pull

    public bool IsBump
    {
      get { return m_bIsBump; }
      set { m_bIsBump = value; }
    }

    /// <summary>
    /// The defaults are no curve, enabled, radius 0.1, profile 1, Pull on and IsBump off.
    /// </summary>
    public ShutLiningCurveArgs()
    {
      m_curve = null;
      m_bEnabled = true;
      m_dRadius = 0.1;
      m_iProfile = 1;
      mbPull = true;
      m_bIsBump = false;
    } // constructor
  }; // class
} // namespace
