using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle(ThisAssembly.AssemblyTitle)]
[assembly: AssemblyDescription(ThisAssembly.AssemblyDescription)]
[assembly: AssemblyConfiguration(ThisAssembly.AssemblyConfiguration)]
[assembly: AssemblyCompany(ThisAssembly.AssemblyCompany)]
[assembly: AssemblyProduct(ThisAssembly.AssemblyProduct)]
[assembly: AssemblyCopyright(ThisAssembly.AssemblyCopyright)]
[assembly: AssemblyVersion(ThisAssembly.AssemblyVersion)]
[assembly: AssemblyFileVersion(ThisAssembly.AssemblyFileVersion)]
[assembly: AssemblyInformationalVersion(ThisAssembly.AssemblyInformationalVersion)]
[assembly: ComVisible(false)]
