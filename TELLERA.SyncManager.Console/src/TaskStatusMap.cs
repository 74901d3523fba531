using System.Text.RegularExpressions;
using TELLERA.SyncManager.Core;

namespace TELLERA.SyncManager.Console
{
	/// <summary>
	/// The display name of a task state, for a status without text of its own.
	/// </summary>
	public static class TaskStatusMap
	{
		public static string GetName(TaskState state)
		{
			return Regex.Replace(state.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
		}
	}
}
