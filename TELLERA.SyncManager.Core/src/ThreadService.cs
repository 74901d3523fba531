/*
 * Puts the calling thread to sleep behind IThreadService by delegating to Thread.Sleep.
 */
using System.Threading;

using TELLERA.SyncManager.Core;

namespace TELLERA.SyncManager.Core
{
	public class ThreadService : IThreadService
	{
		public void Sleep(int millisecondsTimeout) 
		{
			System.Threading.Thread.Sleep(millisecondsTimeout);	
		}
	}
}
