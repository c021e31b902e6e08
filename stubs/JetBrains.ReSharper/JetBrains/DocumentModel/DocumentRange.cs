// Stands in for the IDE's range of text in a document.

namespace JetBrains.DocumentModel;

public readonly record struct DocumentRange(IDocument Document, int StartOffset, int EndOffset);
