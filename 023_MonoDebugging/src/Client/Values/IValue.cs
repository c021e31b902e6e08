using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Client.Values
{
  /// <summary>
  /// A value of the debuggee in the values tree.
  /// </summary>
  public interface IValue : IValueEntity
  {
    /// <summary>The type the value is declared with; null when unknown.</summary>
    IMetadataTypeLite DeclaredType { get; }

    /// <summary>The role that presents the value, chosen by its runtime type.</summary>
    IValueRole GetPrimaryRole(IValueFetchOptions options);
  }
}
