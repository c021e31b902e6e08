namespace Mono.Debugging.Backend.Values.Render.TablePresenters
{
  /// <summary>
  /// What a table view of a collection shows beside its rows.
  /// </summary>
  public abstract class DebuggerAdditionalCollectionInfoBase
  {
  }
}
