using System.Reflection;

// The brand names ServicesConfiguration reads (through ReflectionUtil) for its registry root,
// Software\TELLERA\TELLERA, the same root the components use when no branding assembly is loaded.
[assembly: AssemblyCompany("TELLERA")]
[assembly: AssemblyProduct("TELLERA")]
