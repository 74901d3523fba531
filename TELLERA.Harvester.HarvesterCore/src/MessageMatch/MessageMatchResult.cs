namespace TELLERA.Harvester.HarvesterCore.MessageMatch
{
	/// <summary> Stores the values of a matchMessage service call in named properties. </summary>
	public class MessageMatchResult
	{
		/// <summary>
		/// Setters are private, so a result cannot change after construction.
		/// </summary>
		public MessageImportStatus Status { get; private set; }

		public int PartitionId { get; private set; }

		public long StorageId { get; private set; }

		public MessageMatchResult( MessageImportStatus status, int partitionId, long storageId )
		{
			Status = status;
			PartitionId = partitionId;
			StorageId = storageId;
		}
	}
}
