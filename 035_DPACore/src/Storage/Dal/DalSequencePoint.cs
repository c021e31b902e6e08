using DPA.Core.Model;
using DPA.Core.Model.Id;

namespace DPA.Core.Storage.Dal
{
  /// <summary>
  /// A stored sequence point: its positions in its document.
  /// </summary>
  public readonly record struct DalSequencePoint(DocumentPosition[] DocumentPositions, DocumentId DocumentId);
}
