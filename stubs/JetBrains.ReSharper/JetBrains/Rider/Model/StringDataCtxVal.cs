// Stands in for the IDE's protocol model of a named string data-context value.
namespace JetBrains.Rider.Model;

public sealed record StringDataCtxVal(string Key, string Value);
