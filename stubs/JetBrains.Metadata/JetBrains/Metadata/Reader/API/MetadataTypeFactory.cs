// Stand-in for the host metadata reader's maker of type references.
namespace JetBrains.Metadata.Reader.API
{
  public static class MetadataTypeFactory
  {
    /// <summary>A type that stands for one whose signature could not be read.</summary>
    public static IMetadataType CreateUndecodedType() => new UndecodedType();

    private sealed class UndecodedType : IMetadataType
    {
      public string FullName => "<undecoded>";
    }
  }
}
