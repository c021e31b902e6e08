// Stands in for the IDE's text document: its file (null for a sandbox document) and its text.
using JetBrains.Text;
using JetBrains.Util;

namespace JetBrains.DocumentModel;

public interface IDocument
{
  VirtualFileSystemPath? Location { get; }

  IBuffer Buffer { get; }
}
