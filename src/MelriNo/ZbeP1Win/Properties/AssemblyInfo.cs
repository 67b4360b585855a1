using System.Reflection;
using System.Runtime.InteropServices;

// General information about the program, shown in the main window's title and in the About dialog.
[assembly: AssemblyTitle("ZbeP1-Win")]
[assembly: AssemblyDescription("Configures pressure switch sensors through the ZBE P1 programming adapter.")]
[assembly: AssemblyCompany("JALNONIX")]
[assembly: AssemblyProduct("ZbeP1-Win")]
[assembly: AssemblyCopyright("Copyright © JALNONIX")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
