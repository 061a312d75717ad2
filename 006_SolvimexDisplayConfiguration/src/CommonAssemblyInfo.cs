using System.Reflection;

[assembly: AssemblyVersion("1.0.4.0")]
