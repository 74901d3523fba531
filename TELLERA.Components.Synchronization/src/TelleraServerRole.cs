using TELLERA.Components.Synchronization.Directory;

namespace TELLERA.Components.Synchronization
{
	/// <summary>
	/// Server role values as Server.serverRole keeps them (msExchCurrentServerRoles bits).
	/// </summary>
	public static class TelleraServerRole
	{
		public const int Edge = (int)Server.ExchangeRoles.EdgeTransportRole;
	}
}
