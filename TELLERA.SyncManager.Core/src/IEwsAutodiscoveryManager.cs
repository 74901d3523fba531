using System;

using TELLERA.EWS.Synchronization;

namespace TELLERA.SyncManager.Core {
	/// <summary>
	/// Finds the EWS URL of a mailbox through autodiscovery (EwsAutodiscoveryManager).
	/// </summary>
	public interface IEwsAutodiscoveryManager {
		bool Validate(string email, EWSProviderConfig ewsProviderConfig, out Uri discoveredUrl);
	}
}
