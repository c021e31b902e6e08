// Stands in for the IDE's editable document that lives in memory only.
using JetBrains.Text;
using JetBrains.Util;

namespace JetBrains.DocumentModel;

public sealed class InMemoryDocument : IDocument
{
  private string myText;

  public InMemoryDocument(string text, string moniker)
  {
    myText = text;
    Moniker = moniker;
  }

  public string Moniker { get; }

  public VirtualFileSystemPath? Location => null;

  public IBuffer Buffer => new StringBuffer(myText);

  public void InsertText(int offset, string text, TextModificationSide side) => myText = myText.Insert(offset, text);
}
