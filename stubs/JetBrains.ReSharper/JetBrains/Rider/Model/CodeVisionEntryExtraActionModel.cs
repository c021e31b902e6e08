// Stands in for the IDE's protocol model of an extra action of a code-vision entry.

namespace JetBrains.Rider.Model;

public sealed class CodeVisionEntryExtraActionModel
{
}
