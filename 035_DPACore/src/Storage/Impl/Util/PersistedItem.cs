namespace DPA.Core.Storage.Impl.Util
{
  /// <summary>
  /// A value as stored, with the id storage gave it.
  /// </summary>
  public readonly record struct PersistedItem<TId, TValue>(TId Id, TValue Value);
}
