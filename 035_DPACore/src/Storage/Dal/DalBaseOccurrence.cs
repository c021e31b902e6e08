using DPA.Core.Model.Id;

namespace DPA.Core.Storage.Dal
{
  /// <summary>
  /// What every stored occurrence has, whatever its payload: the session it was seen in.
  /// </summary>
  public readonly record struct DalBaseOccurrence(SessionId SessionId);
}
