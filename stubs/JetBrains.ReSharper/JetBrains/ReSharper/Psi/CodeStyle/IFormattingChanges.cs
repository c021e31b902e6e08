// Stands in for the IDE's result of formatting a document's range without applying it.

namespace JetBrains.ReSharper.Psi.CodeStyle;

public interface IFormattingChanges
{
  string GetEditedDocumentText();
}
