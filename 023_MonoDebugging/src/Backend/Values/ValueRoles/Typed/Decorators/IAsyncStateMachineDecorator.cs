/*
 * Exposes an async state machine's id, its state as an int, and an optional metadata method.
 */
using JetBrains.Annotations;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators {
  public interface IAsyncStateMachineDecorator {
    long Id { get; }
    int GetState();
    [CanBeNull]
    IMetadataMethodLite GetMoveNextMethod();
  }
}
