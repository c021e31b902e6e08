/*
 * Stores strings in an entity storage map named "Strings" in the given scope. A string equal to
 * one already stored gets that string's id back, and a new string gets the next id from the id
 * generator.
 */
using DPA.Core.Model.Id;
using DPA.Core.Storage.Impl.Util;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.PersistentMap;

namespace DPA.Core.Storage.Impl
{
  [UsedImplicitly]
  public class StringStorage : IStringStorage
  {
    private static readonly ILogger ourLogger = Logging.Logger.GetLogger<StringStorage>();
    private readonly EntityStorage<StringId, string> myStrings;

    public StringStorage([NotNull] IStorageScope storageScope, [NotNull] IIdGenerator idGenerator)
    {
      myStrings = new EntityStorage<StringId, string>(storageScope, "Strings", StringId.UnsafeMarshaller,
        UnsafeMarshallers.UnicodeStringMarshaller, idGenerator.NextStringId);
    }

    /// <summary>
    /// Null is stored and returned as an empty string, so null and "" share one id and the returned
    /// item never holds null.
    /// </summary>
    public PersistedItem<StringId, string> PersistString(string @string) =>
      new PersistedItem<StringId, string>(myStrings.Persist(@string ?? string.Empty), @string ?? string.Empty);

    /// <summary>
    /// Loads the string by id straight from the entity storage's persistent map.
    /// </summary>
    public string LoadString(StringId id) => myStrings.Load(id);

    public void LogStatistics() => ourLogger.Info($"Strings: {myStrings.Count}");
  }
}
