// Stand-in for the host metadata reader's context of a reference being resolved.
namespace JetBrains.Metadata.Reader.API
{
  public interface IModuleReferenceResolveContext
  {
  }
}
