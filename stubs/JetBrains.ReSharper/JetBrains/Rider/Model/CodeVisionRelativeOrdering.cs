// Stands in for the IDE's protocol model of a code-vision provider's place among the others.

namespace JetBrains.Rider.Model;

public abstract class CodeVisionRelativeOrdering
{
}
