using JetBrains.Metadata.Reader.API;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.MetadataLite.JetMetadataLite
{
  /// <summary>
  /// A method parameter with its type already seen through the method's owner and arguments.
  /// </summary>
  public class JetMetadataParameterLite : IMetadataParameterLite
  {
    private readonly IMetadataParameter myParameter;
    private readonly IMetadataType myType;

    public JetMetadataParameterLite(IMetadataParameter parameter, int index, IMetadataType type)
    {
      myParameter = parameter;
      Index = index;
      myType = type;
    }

    public string Name => myParameter.Name;
    public int Index { get; }
    public IMetadataTypeLite Type => myType.ToLite();
    public object DefaultValue => myParameter.DefaultValue;
  }
}
