namespace TELLERA.Utils.UI
{
	/// <summary>
	/// Reports the progress of a Windows authentication.
	/// </summary>
	public delegate void WindowsAuthFormProgress(int percentComplete, int loginStatus);
}
