// Stands in for the IDE's protocol model of a document's version.

namespace JetBrains.Rider.Model;

public abstract class AbstractDocumentVersion
{
}
