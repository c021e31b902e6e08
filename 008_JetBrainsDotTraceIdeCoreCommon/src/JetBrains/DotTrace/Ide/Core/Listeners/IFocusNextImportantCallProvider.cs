using JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;

namespace JetBrains.DotTrace.Ide.Core.Listeners
{
  /// <summary>
  /// Gives the node that the focus-next-important-call action moves the selection to.
  /// </summary>
  public interface IFocusNextImportantCallProvider
  {
    ICallTreeNodeViewModel Node { get; }
  }
}
