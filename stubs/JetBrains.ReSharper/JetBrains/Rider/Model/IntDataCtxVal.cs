// Stands in for the IDE's protocol model of a named int data-context value.
namespace JetBrains.Rider.Model;

public sealed record IntDataCtxVal(string Key, int Value);
