namespace TELLERA.Datacenter.Legacy.ValderaService
{
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getValderaConfigByUserCompletedEventHandler(object sender, getValderaConfigByUserCompletedEventArgs e);
}
