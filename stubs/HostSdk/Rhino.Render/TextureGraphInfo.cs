// Stand-in for the host SDK's TextureGraphInfo: how a texture's graph shows, the channel and axis it plots and the
// amounts along each axis, kept as set.
namespace Rhino.Render
{
  public class TextureGraphInfo
  {
    public enum Channel
    {
      kRed,
      kGreen,
      kBlue,
      kAlpha,
      kLum,
    }

    public enum Axis
    {
      kU,
      kV,
      kW,
    }

    Channel m_channel = Channel.kLum;
    Axis m_axis = Axis.kU;
    double m_u = 1, m_v, m_w;

    public Channel ActiveChannel() => m_channel;
    public void SetActiveChannel(Channel channel) => m_channel = channel;

    public Axis ActiveAxis() => m_axis;
    public void SetActiveAxis(Axis axis) => m_axis = axis;

    public double AmountU() => m_u;
    public double AmountV() => m_v;
    public double AmountW() => m_w;
    public void SetAmountU(double value) => m_u = value;
    public void SetAmountV(double value) => m_v = value;
    public void SetAmountW(double value) => m_w = value;
  }
}
