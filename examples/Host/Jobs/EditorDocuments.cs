// Plays the IDE's editor: the documents open in it, each with a lifetime that ends when it is closed.
using System;
using System.Collections.Generic;
using System.IO;
using JetBrains.DocumentModel;
using JetBrains.Lifetimes;
using JetBrains.RdBackend.Common.Features.Documents;
using JetBrains.Text;
using JetBrains.Util;

namespace Host.Jobs
{
  public class EditorDocuments : IDocumentHost
  {
    /// <summary>
    /// Viewers stay registered, so each handler is also called for every document opened after it
    /// subscribed.
    /// </summary>
    private readonly List<(Lifetime Lifetime, Action<Lifetime, string, IDocument, string> Handler)> myViewers = new();
    private readonly List<(LifetimeDefinition Open, IDocument Document)> myDocuments = new();

    public void ViewDocuments(Lifetime lifetime, Action<Lifetime, string, IDocument, string> handler)
    {
      // One lock guards both lists, so a document opened while a viewer subscribes reaches that
      // viewer exactly once, either here or in Open.
      lock (myDocuments)
      {
        myViewers.Add((lifetime, handler));
        // Closed documents are skipped; each handler gets the intersected lifetime, which ends
        // when either the viewer's lifetime ends or the document closes.
        foreach (var (open, document) in myDocuments)
          if (open.Lifetime.IsAlive) handler(Lifetime.Intersect(lifetime, open.Lifetime), document.Location!.FullPath, document, document.Location.FullPath);
      }
    }

    /// <summary>Opens the file in the editor; the returned definition closes it.</summary>
    public LifetimeDefinition Open(string path)
    {
      var open = new LifetimeDefinition();
      // The file's whole text is read once, at open.
      var document = new Document(new VirtualFileSystemPath(FileSystemPath.Parse(path)), new StringBuffer(File.ReadAllText(path)));
      lock (myDocuments)
      {
        myDocuments.Add((open, document));
        foreach (var (lifetime, handler) in myViewers) handler(Lifetime.Intersect(lifetime, open.Lifetime), path, document, path);
      }
      // Terminating this definition closes the document; it stays in the list, but later viewers
      // skip it.
      return open;
    }

    private sealed record Document(VirtualFileSystemPath Location, IBuffer Buffer) : IDocument;
  }
}
