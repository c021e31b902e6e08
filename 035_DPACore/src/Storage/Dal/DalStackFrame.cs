using DPA.Core.Model.Id;

namespace DPA.Core.Storage.Dal
{
  /// <summary>
  /// A stored frame: its method, its sequence point (empty when unknown) and its IL offset.
  /// </summary>
  public readonly record struct DalStackFrame(MethodId MethodId, SequencePointId SequencePointId, int IlOffset);
}
