/*
 * Loads an assembly file. Unless forceLoad is set, a file with the same name beside the executing
 * assembly takes precedence over the requested path.
 */
using System.Reflection;
using JetBrains.Util;

namespace Mono.Debugging.Autofac.AssembliesProviders.Utils
{
    public class AssemblyLoadUtils
    {
        public static Assembly LoadAssembly(FileSystemPath assemblyPath, bool forceLoad)
        {
            if (!forceLoad)
            {
                var localDir = FileSystemPath.Parse(Assembly.GetExecutingAssembly().Location).Directory;
                var name = assemblyPath.Name;

                // For example, for plugins/Foo.dll with forceLoad false, the executing assembly's
                // directory is checked for Foo.dll first. Only if that file is absent is
                // plugins/Foo.dll loaded.
                var localAssemblyPath = localDir.Combine(name);
                if (localAssemblyPath.ExistsFile)
                {
                    return Assembly.LoadFrom(localAssemblyPath.FullPath);
                }
            }

            return Assembly.LoadFrom(assemblyPath.FullPath);
        }
    }
}
