using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.MetadataLite.JetMetadataLite
{
  /// <summary>
  /// A generic type definition with its arguments, made when a lite type is instantiated.
  /// </summary>
  public class JetMetadataGenericClassType : IMetadataClassType
  {
    public JetMetadataGenericClassType(IMetadataTypeInfo type, IMetadataType[] arguments)
    {
      Type = type;
      Arguments = arguments;
    }

    public IMetadataTypeInfo Type { get; }
    public IMetadataType[] Arguments { get; }
    public string FullName => Type.FullName;
  }
}
