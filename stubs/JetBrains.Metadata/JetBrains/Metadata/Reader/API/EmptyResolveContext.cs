// Stand-in for the host metadata reader's resolve context that knows nothing about the referencing module.
namespace JetBrains.Metadata.Reader.API
{
  public class EmptyResolveContext : IModuleReferenceResolveContext
  {
  }
}
