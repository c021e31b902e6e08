// Stands in for the IDE's protocol model of a named bool data-context value.
namespace JetBrains.Rider.Model;

public sealed record BooleanDataCtxVal(string Key, bool Value);
