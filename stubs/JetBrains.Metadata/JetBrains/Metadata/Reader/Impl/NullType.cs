// Stand-in for the host metadata reader's type that stands for no type.
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Reader.Impl
{
  public sealed class NullType : IMetadataType
  {
    public static NullType Instance { get; } = new NullType();

    private NullType()
    {
    }

    public string FullName => "";
  }
}
