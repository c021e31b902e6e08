// Stands in for the IDE's request to format a range of a document.
using JetBrains.DocumentModel;
using JetBrains.ReSharper.Psi.CodeStyle;

namespace JetBrains.ReSharper.Psi.Impl.CodeStyle;

public sealed record DocumentRangeFormatTask(DocumentRange Range, CodeFormatProfile Profile);
