/*
 * Persists a string and returns a PersistedItem carrying its StringId; LoadString maps that id
 * back to the string.
 */
using DPA.Core.Model.Id;
using DPA.Core.Storage.Impl.Util;

namespace DPA.Core.Storage
{
  public interface IStringStorage
  {
    PersistedItem<StringId, string> PersistString(string @string);
    string LoadString(StringId id);
    void LogStatistics();
  }
}
