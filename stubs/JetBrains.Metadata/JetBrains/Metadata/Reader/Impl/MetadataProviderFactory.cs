// Stand-in for the host metadata reader's provider factory; this stand-in reads each file alone.
namespace JetBrains.Metadata.Reader.Impl
{
  public static class MetadataProviderFactory
  {
    public static readonly MetadataProvider DefaultProvider = new MetadataProvider();
  }
}
