using JetBrains.Annotations;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Win32.HeapView.Delegates
{
  /// <summary>
  /// One way to find the method a heap delegate points at; the first applicable one that answers wins.
  /// </summary>
  public interface IHeapDelegateMethodMetadataRetriever
  {
    bool IsApplicable();

    [CanBeNull]
    IMetadataMethodLite RetrieveMethodMetadata([NotNull] CorDelegateObjectHeapValueRole role, [NotNull] IValueFetchOptions options);
  }
}
