// Stands in for the IDE's text document.

namespace JetBrains.DocumentModel;

public interface IDocument
{
}
