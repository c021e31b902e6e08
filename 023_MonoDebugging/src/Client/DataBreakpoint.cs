using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// Breaks when a value's memory changes: the member ObjectName of the user object labelled ParentLabel,
  /// of type ParentType; Index is its number among the session's data breakpoints.
  /// </summary>
  public abstract class DataBreakpoint : BreakEvent
  {
    protected DataBreakpoint(int index, string objectName, string parentLabel, IMetadataTypeLite parentType)
    {
      Index = index;
      ObjectName = objectName;
      ParentLabel = parentLabel;
      ParentType = parentType;
    }

    public int Index { get; }
    public string ObjectName { get; }
    public string ParentLabel { get; }
    public IMetadataTypeLite ParentType { get; }
  }
}
