using System.CodeDom.Compiler;

namespace TELLERA.Datacenter.Legacy.RecoveryService
{
	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void listAvailableIndexFilesCompletedEventHandler(object sender, listAvailableIndexFilesCompletedEventArgs e);
}
