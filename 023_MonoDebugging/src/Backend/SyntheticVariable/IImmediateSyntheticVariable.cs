/*
 * Labelled synthetic variable holding a value with its metadata type, app domain id and role
 * factory. SetValueWithType sets the value and its type together under fetch options.
 */
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.SyntheticVariable;

public interface IImmediateSyntheticVariable<TValue> : IValueReference<TValue> where TValue : class
{
    string Label { get; }
    IMetadataType MetadataType { get; }
    ulong AppDomainId { get; }
    IValueRoleFactory<TValue> RoleFactory { get; }

    void SetValueWithType(IMetadataType metadataType, TValue value, IValueFetchOptions valueFetchOptions);
}
