using InstallCloud;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

// The class BootstrapperCore's factory creates once Burn's host has loaded this assembly.
[assembly: BootstrapperApplication(typeof(WixBA))]
