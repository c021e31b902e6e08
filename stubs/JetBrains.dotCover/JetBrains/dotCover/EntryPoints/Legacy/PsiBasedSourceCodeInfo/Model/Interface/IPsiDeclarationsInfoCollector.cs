// Stands in for the coverage engine's collector of the declarations of open documents, read from the IDE's code model.
using System.Collections.Generic;
using JetBrains.Collections.Viewable;
using JetBrains.DocumentModel;
using JetBrains.Lifetimes;

namespace JetBrains.dotCover.EntryPoints.Legacy.PsiBasedSourceCodeInfo.Model.Interface;

public interface IPsiDeclarationsInfoCollector
{
  /// <summary>Fires with a document whose declarations changed.</summary>
  ISource<IDocument> DeclarationsInfoChanged { get; }

  /// <summary>Keeps the collector working while the lifetime lasts.</summary>
  void AddUsage(Lifetime lifetime);

  IEnumerable<PsiDeclarationInfo> GetDeclarationsInfo(IDocument document);
}
