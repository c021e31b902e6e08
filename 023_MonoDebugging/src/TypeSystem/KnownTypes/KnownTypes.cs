/*
 * Hands out one DomainKnownTypes per application domain id from a concurrent map, creating it on
 * the first request. Each one gets this object, which supplies the session, the value factory and
 * the role factory.
 */
using System.Collections.Concurrent;
using Mono.Debugging.Autofac;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client;

namespace Mono.Debugging.TypeSystem.KnownTypes
{
  /// <summary>
  /// The session's known types, one set per application domain, made when the domain is first asked for.
  /// </summary>
  [DebuggerSessionComponent]
  public class KnownTypes<TValue> : IKnownTypes<TValue> where TValue : class
  {
    private readonly ConcurrentDictionary<ulong, IDomainKnownTypes<TValue>> myDomains = new ConcurrentDictionary<ulong, IDomainKnownTypes<TValue>>();

    public KnownTypes(IDebuggerSession debuggerSession, IValueFactory<TValue> valueFactory, IValueRoleFactory<TValue> roleFactory)
    {
      DebuggerSession = debuggerSession;
      ValueFactory = valueFactory;
      RoleFactory = roleFactory;
    }

    public IValueFactory<TValue> ValueFactory { get; }
    public IValueRoleFactory<TValue> RoleFactory { get; }
    public IDebuggerSession DebuggerSession { get; }

    /// <summary>
    /// Racing first calls for an id may construct more than one DomainKnownTypes, but every caller
    /// receives the single stored one.
    /// </summary>
    public IDomainKnownTypes<TValue> ForDomain(ulong appDomainId) =>
      myDomains.GetOrAdd(appDomainId, id => new DomainKnownTypes<TValue>(this, id));
  }
}
