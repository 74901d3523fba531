namespace TELLERA.Datacenter.Services.Discovery
{
	/// <summary>
	/// The value must match the client name held in the discovery server's client table. Renaming
	/// it here breaks that lookup.
	/// </summary>
	public static class DiscoveryClientName
	{
		#region public fields
		/// <summary>
		///  defined in discovery server table clients definition
		/// </summary>
		public const string TELLERAClient = "TELLERAClient";
		#endregion
	}
}
