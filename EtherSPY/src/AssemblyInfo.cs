using System.Reflection;
using System.Runtime.CompilerServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("EtherSPY")]
[assembly: AssemblyDescription("2003-2014")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("lanvirix.com")]
[assembly: AssemblyProduct("EtherSPY")]
[assembly: AssemblyCopyright("© 2003-2014")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("Tests")]
