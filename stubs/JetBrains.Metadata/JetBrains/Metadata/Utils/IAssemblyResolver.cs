// Stand-in for the host metadata reader's assembly resolver contract: finds the file of an assembly name.
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Utils
{
  public interface IAssemblyResolver
  {
    bool ResolveAssembly(AssemblyNameInfo name, out AssemblyLocation? location, IModuleReferenceResolveContext context);
  }
}
