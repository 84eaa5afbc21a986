// Stand-in for the host SDK's numeric up-down control: Windows Forms' own.
namespace MIROZO.WinForms
{
  public class RMAUINumericUpDown : System.Windows.Forms.NumericUpDown
  {
  }
}
