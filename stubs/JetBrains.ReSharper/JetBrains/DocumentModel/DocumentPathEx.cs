// Stands in for the IDE's document members that name a document's file.
using JetBrains.Util;

namespace JetBrains.DocumentModel;

public static class DocumentPathEx
{
  /// <summary>The document's file, empty for a document of no file.</summary>
  public static FileSystemPath TryGetFilePath(this IDocument document) => document.Location?.ToNativeFileSystemPath() ?? FileSystemPath.Empty;

  /// <summary>The file name alone, for logs.</summary>
  public static string GetShortDocumentMoniker(this IDocument document) => System.IO.Path.GetFileName(document.Moniker);
}
