// Stands in for the IDE's marker type of document column numbers.

namespace JetBrains.DocumentModel;

public sealed class DocColumn
{
}
