using System;
using TELLERA.Utils.Registry.Serialization;

namespace TELLERA.SyncManager.Core
{
	/// <summary>
	/// List of statically defined private annotation properties to serialize as part of the Mapi/Rim Task Parameters
	/// </summary>
	[Serializable]
	public class RimTaskParameters : TaskParameters
	{
        // The threshold at which we will store a list of rim addions/deletions
		private const int RIM_USER_SEND_THRESHOLD = 1000;

        public RimTaskParameters() : base()
        {
        }
		[RegistryElement("RimUserSendThreshold")]
		public int RimUserSendThreshold
		{
			get{return m_rimUserSendThreshold;}
			set{m_rimUserSendThreshold = value;}
		}
		/// <summary>
		/// Defaults to 1000 unless the registry value "RimUserSendThreshold" overrides it.
		/// </summary>
		private int m_rimUserSendThreshold = RIM_USER_SEND_THRESHOLD;

	}
}
