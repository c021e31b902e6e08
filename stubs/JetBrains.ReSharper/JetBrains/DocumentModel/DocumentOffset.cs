// Stands in for the IDE's offset in a document.

namespace JetBrains.DocumentModel;

public readonly record struct DocumentOffset(IDocument Document, int Offset);
