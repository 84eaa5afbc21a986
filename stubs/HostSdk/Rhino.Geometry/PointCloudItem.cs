// Stand-in for the host SDK's point of a point cloud: its cloud and index.
namespace Rhino.Geometry
{
  public class PointCloudItem
  {
    readonly PointCloud m_cloud;
    readonly int m_index;

    internal PointCloudItem(PointCloud cloud, int index)
    {
      m_cloud = cloud;
      m_index = index;
    }

    public Point3d Location => m_cloud.PointAt(m_index);
  }
}
