namespace Microsoft.DotNet.DesignTools.Protocol.Values;

/// <summary>
/// Turns live values into Values that can travel on a data pipe, and back.
/// </summary>
public interface IValueSerializationService
{
    Value CreateValue(object? value);

    bool TryGetValue<T>(Value value, out T result);
}
