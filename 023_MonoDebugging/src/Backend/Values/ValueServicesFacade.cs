/*
 * Bundles the value services of one debugger session for a TValue backend, so callers take a
 * single dependency instead of six. The container fills each property, and the protected internal
 * setters let it assign them after construction.
 */
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.Render;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.TypeSystem.KnownTypes;

namespace Mono.Debugging.Backend.Values
{
  [DebuggerSessionComponent]
  internal class ValueServicesFacade<TValue> : IValueServicesFacade<TValue>
    where TValue : class
  {
    [Injected]
    public IValueRoleFactory<TValue> RoleFactory { get; protected internal set; }
    [Injected]
    public IValueRenderers<TValue> ValueRenderers { get; protected internal set; }
    [Injected]
    public IValueMetadataProvider<TValue> ValueMetadataProvider { get; protected internal set; }
    [Injected]
    public ITypeUniverse TypeUniverse { get; protected internal set; }
    [Injected]
    public IKnownTypes<TValue> KnownTypes { get; protected internal set; }
    [Injected]
    public IValueFactory<TValue> ValueFactory { get; protected internal set; }
  }
}
