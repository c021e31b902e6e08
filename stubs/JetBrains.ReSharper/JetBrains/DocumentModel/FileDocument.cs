// Stands in for the IDE's document of a text file.
using System.IO;
using JetBrains.Text;
using JetBrains.Util;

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

  public VirtualFileSystemPath? Location => new(FileSystemPath.Parse(Moniker));

  public IBuffer Buffer => new StringBuffer(string.Join("\n", Lines));
}
