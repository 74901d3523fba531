using System.CodeDom.Compiler;

namespace TELLERA.Datacenter.Legacy.ValderaService
{
	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getAllReplicationConfigsCompletedEventHandler(object sender, getAllReplicationConfigsCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getAllReplicationInformationCompletedEventHandler(object sender, getAllReplicationInformationCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getControllerConfigCompletedEventHandler(object sender, getControllerConfigCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getRimConfigCompletedEventHandler(object sender, getRimConfigCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getValderaConfigByKeyCompletedEventHandler(object sender, getValderaConfigByKeyCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getValderaConfigByUser2CompletedEventHandler(object sender, getValderaConfigByUser2CompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getValderaConfigCompletedEventHandler(object sender, getValderaConfigCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void sendServerDataCompletedEventHandler(object sender, sendServerDataCompletedEventArgs e);
}
