/*
 * Saves lite metadata types by name and exposes the debugger runtime objects as a viewable list
 * that can be observed.
 */
using JetBrains.Collections.Viewable;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.SyntheticVariable;

public interface IDebuggerRuntimeObjectManager
{
  void SaveMetadata(string name, IMetadataTypeLite metadataType);
  public IViewableList<DebuggerRuntimeObject> DebuggerRuntimeObjects { get; }
}
