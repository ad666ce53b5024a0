using System.Reflection;

[assembly: AssemblyTitle("VAnalytics")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("")]
[assembly: AssemblyCopyright("Ixnotro")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyVersion("3.7.17.0")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Ixnotro.Tests")]
