// Stands in for the IDE's protocol model of the frontend's text attributes key of a highlighter.

namespace JetBrains.Rider.Model;

public sealed record TextAttributesKeyModel(string Key);
