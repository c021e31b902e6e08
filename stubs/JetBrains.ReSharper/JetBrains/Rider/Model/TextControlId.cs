// Stands in for the IDE's protocol id of an editor.

namespace JetBrains.Rider.Model;

public sealed record TextControlId(string Id);
