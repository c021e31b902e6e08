// Stands in for the profiler libraries' PDB reader; System.Reflection.Metadata reads portable PDBs.
using System;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Debug.Pdb;
using JetBrains.Util;

namespace JetBrains.Common.Util.Metadata.PdbReader
{
  public class PdbReader
  {
    private PdbReader(DebugData debugData) => DebugData = debugData;

    public DebugData DebugData { get; }

    /// <summary>Null when the file is missing or isn't a portable PDB.</summary>
    public static PdbReader ReadPdb(FileSystemPath path, PdbParseLevel level)
    {
      try
      {
        using var provider = MetadataReaderProvider.FromPortablePdbStream(File.OpenRead(path.FullPath));
        var reader = provider.GetMetadataReader();
        var documents = reader.Documents.Select(handle =>
        {
          var document = reader.GetDocument(handle);
          return new DebugDocument(MetadataTokens.GetRowNumber(handle), reader.GetString(document.Name),
            reader.GetGuid(document.HashAlgorithm), reader.GetBlobBytes(document.Hash));
        }).ToArray();
        var methods = reader.MethodDebugInformation.Select(handle =>
        {
          var information = reader.GetMethodDebugInformation(handle);
          var token = new MetadataToken((uint) MetadataTokens.GetToken(handle.ToDefinitionHandle()));
          var points = information.SequencePointsBlob.IsNil ? Array.Empty<DebugSequencePoint>() : information.GetSequencePoints().Select(point =>
            new DebugSequencePoint
            {
              DocumentIndex = MetadataTokens.GetRowNumber(point.Document), IlOffset = point.Offset, IsHidden = point.IsHidden,
              StartLine = point.StartLine, StartColumn = point.StartColumn, EndLine = point.EndLine, EndColumn = point.EndColumn
            }).ToArray();
          return new DebugMethod(token, points);
        }).Where(method => method.SequencePoints.Length > 0).ToArray();
        return new PdbReader(new DebugData(documents, methods));
      }
      catch (Exception e) when (e is IOException or BadImageFormatException or UnauthorizedAccessException)
      {
        return null;
      }
    }
  }
}
