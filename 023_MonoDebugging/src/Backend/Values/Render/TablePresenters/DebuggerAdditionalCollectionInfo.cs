using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.Render.TablePresenters
{
  /// <summary>
  /// The element type of a collection shown as a table; null when it can't be told.
  /// </summary>
  public class DebuggerAdditionalCollectionInfo : DebuggerAdditionalCollectionInfoBase
  {
    public DebuggerAdditionalCollectionInfo(IMetadataTypeLite elementType)
    {
      ElementType = elementType;
    }

    public IMetadataTypeLite ElementType { get; }
  }
}
