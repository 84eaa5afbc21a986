// Stand-in for the host SDK's history record of a new object; this host keeps no history.
namespace Rhino.DocObjects
{
  public class HistoryRecord
  {
  }
}
