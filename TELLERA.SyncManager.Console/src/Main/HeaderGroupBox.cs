using System.Windows.Forms;

namespace TELLERA.SyncManager.Console.Main
{
	/// <summary>
	/// The frame round a task's status row.
	/// </summary>
	public class HeaderGroupBox : GroupBox
	{
	}
}
