namespace TELLERA.Datacenter.Services.InstantMessage
{
	/// <summary>
	/// This is internal, so it is reachable only inside this assembly. The return value is a count
	/// of days, not a timespan.
	/// </summary>
	internal interface IInstantMessageService
	{
		#region New contract methods
		/// <summary>
		/// Gets record retention policy configured in days
		/// </summary>
		/// <returns> configured record retention policy in days</returns>
		int GetRetentionPolicyDays();
		#endregion
	}
}
