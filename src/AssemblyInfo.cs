using System.Reflection;
using System.Security;
using System.Security.Permissions;

[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("Refactoring")]
[assembly: AssemblyCopyright("")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: AssemblyVersion("1.1.1.1")]

[assembly: ReflectionPermission(SecurityAction.RequestMinimum, RestrictedMemberAccess = true)]
