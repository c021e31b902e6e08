using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.PathResolution;
using JetBrains.Metadata.Debug;

namespace Debugger.Common.ManagedSymbols
{
  /// <summary>A source document of a module's symbols together with the module's methods, for lookups by line.</summary>
  public sealed class ModuleSymbolDocument : IManagedSymbolDocument
  {
    private readonly IManagedSymbolDocument myDocument;
    private readonly Lazy<IReadOnlyList<IManagedSymbolMethod>> myMethods;

    public ModuleSymbolDocument(IManagedSymbolDocument document, Func<IEnumerable<IManagedSymbolMethod>> methods)
    {
      myDocument = document;
      myMethods = new Lazy<IReadOnlyList<IManagedSymbolMethod>>(() => methods().ToList());
    }

    public ISymbolUrl Url => myDocument.Url;
    public DebugDataOrigin Origin => myDocument.Origin;
    public byte[] Checksum => myDocument.Checksum;
    public Guid LanguageId => myDocument.LanguageId;

    /// <summary>The module's methods with a sequence point in this document.</summary>
    public IEnumerable<IManagedSymbolMethod> Methods => myMethods.Value.Where(method => method.SequencePoints.Any(point => Equals(point.Document?.Url, Url)));
  }
}
