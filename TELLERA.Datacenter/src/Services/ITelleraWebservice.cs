namespace TELLERA.Datacenter.Services
{
	/// <summary>
	/// Every service client below inherits Disconnect and Dispose from here. WebServiceFullURL must
	/// be set before any call.
	/// </summary>
	public interface ITelleraWebService:System.IDisposable
	{
		#region Disconnect
		void Disconnect();
		#endregion

		#region Properties
		/// <summary>
		/// _url MUST BE SET BEFORE USING WEB SERVICE
		/// </summary>
		System.Uri WebServiceFullURL { get; set; }
		#endregion
	}
}
