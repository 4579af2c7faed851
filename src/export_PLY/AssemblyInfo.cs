using System.Reflection;
using System.Runtime.CompilerServices;

// The plug-in's version is the host build's version.
[assembly: AssemblyVersion(RhinoBuildConstants.VERSION_STRING)]
[assembly: AssemblyFileVersion(RhinoBuildConstants.VERSION_STRING)]
[assembly: InternalsVisibleTo("export_PLY.Tests")]
