// Stands in for the IDE's document operations: the line separator a document's text uses.
using JetBrains.Application.Parts;
using JetBrains.DocumentModel;
using JetBrains.ProjectModel;
using JetBrains.Util.Text;

namespace JetBrains.RdBackend.Common.Features.Documents;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class RiderDocumentOperationsImplCore
{
  public LineEnding GetOriginalLineEndings(IDocument document)
  {
    var text = document.Buffer.GetText();
    return text.Contains("\r\n") ? LineEnding.CrLf : text.Contains('\r') ? LineEnding.Cr : LineEnding.Lf;
  }
}
