// Stands in for the IDE's protocol model of a highlighter kind's properties.

namespace JetBrains.Rider.Model;

public sealed class HighlighterPropertiesModel
{
}
