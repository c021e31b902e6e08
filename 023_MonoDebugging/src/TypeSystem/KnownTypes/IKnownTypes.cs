using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Backend.Values.ValueRoles;

namespace Mono.Debugging.TypeSystem.KnownTypes
{
  /// <summary>
  /// The debuggee types the debugger itself works with, per application domain, and the factories to
  /// make values of them.
  /// </summary>
  public interface IKnownTypes<TValue> where TValue : class
  {
    IValueFactory<TValue> ValueFactory { get; }

    IValueRoleFactory<TValue> RoleFactory { get; }

    IDomainKnownTypes<TValue> ForDomain(ulong appDomainId);

    /// <summary>The session whose type universe resolves the known types.</summary>
    Mono.Debugging.Client.IDebuggerSession DebuggerSession { get; }
  }
}
