// Stands in for the IDE's marker type of document line numbers.

namespace JetBrains.DocumentModel;

public sealed class DocLine
{
}
