/*
 * A portable PDB reader that builds its document table once in the constructor and reuses those
 * document objects for every method it hands out. GetMethod reads a method's sequence points only
 * when asked, so each call returns a new Method object. The reader owns the metadata provider, and
 * Dispose releases it; the factory ties that call to a lifetime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using Debugger.Common.EnC;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Metadata.Reader.Impl.CustomDebugInformation;
using JetBrains.Metadata.Debug;
using Microsoft.DiaSymReader;

namespace Debugger.Common.SymReaders
{
  /// <summary>
  /// A module's portable PDB, read with System.Reflection.Metadata: its documents, and each method's sequence points by
  /// the method's token.
  /// </summary>
  public class PortablePdbSymbolReader : IManagedSymbolReader, IDisposable
  {
    /// <summary>
    /// Owned here and released in Dispose; myReader reads from it, so neither should be used after
    /// Dispose.
    /// </summary>
    private readonly MetadataReaderProvider myProvider;
    private readonly MetadataReader myReader;
    /// <summary>
    /// Keyed by handle so that every sequence point of every method shares the same Document
    /// instance; Method's Distinct relies on this, since Document compares by reference.
    /// </summary>
    private readonly Dictionary<DocumentHandle, Document> myDocuments;

    public PortablePdbSymbolReader(MetadataReaderProvider provider, ISymbolModuleInfo moduleInfo)
    {
      myProvider = provider;
      myReader = provider.GetMetadataReader();
      myDocuments = myReader.Documents.ToDictionary(handle => handle, handle =>
      {
        var document = myReader.GetDocument(handle);
        // A document with a nil Language handle gets Guid.Empty as its language id.
        return new Document(new SymbolUrl(myReader.GetString(document.Name), moduleInfo), myReader.GetBlobBytes(document.Hash),
          document.Language.IsNil ? Guid.Empty : myReader.GetGuid(document.Language));
      });
    }

    public SymbolsType SymbolsType => SymbolsType.Portable;

    /// <summary>Edit-and-continue deltas of portable PDBs aren't applied: the reader stays as it is.</summary>
    public bool TryUpdateReader(EnCDelta enCDelta) => false;

    /// <summary>Null for a token of no method with sequence points.</summary>
    public IManagedSymbolMethod GetMethod(uint token)
    {
      // A method token holds its table in the top byte and its row in the low 24 bits: 0x06000003
      // is MethodDef row 3. MethodDebugInformation rows run parallel to MethodDef rows, so the
      // same row number is used.
      var row = (int) (token & 0x00FFFFFF);
      // Tokens of other tables, row 0, or rows past the table's end return null instead of
      // throwing.
      if (token >> 24 != 0x06 || row == 0 || row > myReader.MethodDebugInformation.Count)
        return null;
      var information = myReader.GetMethodDebugInformation(MetadataTokens.MethodDebugInformationHandle(row));
      // A method can have a row but no sequence points; it is treated the same as an unknown
      // token.
      if (information.SequencePointsBlob.IsNil)
        return null;
      // ToArray reads the sequence point blob once; every point is tied to the cached document its
      // handle names.
      var points = information.GetSequencePoints().Select(point => (IManagedSequencePoint) new SequencePoint(point, myDocuments[point.Document])).ToArray();
      // The kickoff method is set only for a state machine's method and holds the token of the
      // method that starts it; otherwise KickoffMethod stays null.
      var kickoff = information.GetStateMachineKickoffMethod();
      return new Method(token, points, kickoff.IsNil ? null : (uint) MetadataTokens.GetToken(kickoff));
    }

    /// <summary>
    /// A linear scan that returns the first document accepted by the given URL's own Match, or
    /// null.
    /// </summary>
    public IManagedSymbolDocument GetDocument(ISymbolUrl url) => myDocuments.Values.FirstOrDefault(document => url.Match(document.Url));

    /// <summary>
    /// The same scan, but matched by the user path; UserDebugPath hands its path on to the document
    /// URL's Match.
    /// </summary>
    public IManagedSymbolDocument GetDocument(IUserDebugPath userPath) => myDocuments.Values.FirstOrDefault(document => userPath.Match(document.Url));

    /// <summary>
    /// A new array on each call, in the dictionary's order.
    /// </summary>
    public IReadOnlyList<IManagedSymbolDocument> GetDocuments() => myDocuments.Values.ToArray();

    /// <summary>A portable PDB has no unmanaged reader.</summary>
    public T TryGetUnmanagedReader<T>() where T : class, ISymUnmanagedReader => null;

    public void Dispose() => myProvider.Dispose();

    private sealed class Document : IManagedSymbolDocument
    {
      public Document(ISymbolUrl url, byte[] checksum, Guid languageId)
      {
        Url = url;
        Checksum = checksum;
        LanguageId = languageId;
      }

      public ISymbolUrl Url { get; }
      /// <summary>
      /// Every document is reported as the module's own, so IsInternal returns true for each one.
      /// </summary>
      public DebugDataOrigin Origin => DebugDataOrigin.ORIGINAL;
      public byte[] Checksum { get; }
      public Guid LanguageId { get; }
    }

    private sealed class Method : IManagedSymbolMethod
    {
      public Method(uint token, IReadOnlyList<IManagedSequencePoint> sequencePoints, uint? kickoffMethod)
      {
        Token = token;
        SequencePoints = sequencePoints;
        KickoffMethod = kickoffMethod;
        // Distinct works by reference here and keeps the order in which documents first appear
        // among the points.
        Documents = sequencePoints.Select(point => point.Document).Distinct().ToArray();
      }

      public uint Token { get; }
      public IReadOnlyList<IManagedSymbolDocument> Documents { get; }
      public IReadOnlyList<IManagedSequencePoint> SequencePoints { get; }
      public uint? KickoffMethod { get; }
      /// <summary>
      /// No async stepping data is read from the PDB.
      /// </summary>
      public AsyncMethodSteppingInformationData AsyncMethodSteppingInformation => null;
    }

    private sealed class SequencePoint : ManagedSequencePoint
    {
      private readonly System.Reflection.Metadata.SequencePoint myPoint;

      public SequencePoint(System.Reflection.Metadata.SequencePoint point, IManagedSymbolDocument document)
      {
        myPoint = point;
        Document = document;
      }

      public override int StartLine => myPoint.StartLine;
      public override int EndLine => myPoint.EndLine;
      public override int StartColumn => myPoint.StartColumn;
      public override int EndColumn => myPoint.EndColumn;
      public override int Offset => myPoint.Offset;
      /// <summary>
      /// Hidden points keep their own line values, so callers such as GetMethodRange must filter by
      /// IsHidden.
      /// </summary>
      public override bool IsHidden => myPoint.IsHidden;
      public override IManagedSymbolDocument Document { get; }
    }
  }
}
