using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

// The WiX engine starts the installer's UI through this bootstrapper application.
[assembly: BootstrapperApplication(typeof(WixWPF.WPFBootstrapper))]
