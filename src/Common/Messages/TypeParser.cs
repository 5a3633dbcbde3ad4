using System;
using System.Linq;
using System.Reflection;

namespace Cynorix.ClrExtension.Common.Messages
{
    internal static class TypeParser
    {
        /// <summary>
        /// Resolves an assembly qualified type name, also for types of assemblies loaded from a path.
        /// </summary>
        public static Type GetType(string assemblyQualifiedName)
        {
            return Type.GetType(assemblyQualifiedName, ResolveAssembly, null, true);
        }

        private static Assembly ResolveAssembly(AssemblyName name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == name.FullName)
                ?? AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name.Name)
                ?? Assembly.Load(name);
        }
    }
}
