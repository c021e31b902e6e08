using Mono.Debugging.Client.Values;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.TypeArguments;

/// <summary>
/// Represents the Reified type of a type argument that we can instantiate
/// </summary>
public interface ITypeVariableValueEntity : IValueEntity
{
    /// <summary>
    /// Might be null if we can't get the type of the specific argument
    /// </summary>
    public IMetadataTypeLite Type { get; }
}
