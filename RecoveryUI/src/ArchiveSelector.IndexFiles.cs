namespace TELLERA.Recovery.UI
{
	using System.Collections;

	public partial class ArchiveSelector
	{
		/// <summary>The archives this selector offers (each subclass asks the Datacenter for its kind).</summary>
		protected virtual ICollection getIndexFiles()
		{
			return new ArrayList();
		}
	}
}
