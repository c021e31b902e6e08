// Stands in for the IDE's document of a text file.
using System.IO;

namespace JetBrains.DocumentModel;

public sealed class FileDocument : IDocument
{
  public FileDocument(string path)
  {
    Moniker = path;
    Lines = File.ReadAllLines(path);
  }

  public string Moniker { get; }

  public string[] Lines { get; }
}
