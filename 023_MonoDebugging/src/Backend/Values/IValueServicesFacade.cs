/*
 * Bundles the value services for one value type: role factory, renderers, metadata provider, type
 * universe, known types and value factory.
 */
using Mono.Debugging.Backend.Values.Render;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.TypeSystem.KnownTypes;

namespace Mono.Debugging.Backend.Values;

public interface IValueServicesFacade<TValue> where TValue : class
{
    IValueRoleFactory<TValue> RoleFactory { get; }
    
    IValueRenderers<TValue> ValueRenderers { get; }

    IValueMetadataProvider<TValue> ValueMetadataProvider { get; }

    ITypeUniverse TypeUniverse { get; }
    
    IKnownTypes<TValue> KnownTypes { get; }

    IValueFactory<TValue> ValueFactory { get; }
}
