// Stands in for the IDE's text document.
using JetBrains.Util;

namespace JetBrains.DocumentModel;

public interface IDocument
{
  VirtualFileSystemPath Location { get; }
}
