using JetBrains.Annotations;

namespace Mono.Debugging.Backend.Values.ValueRoles {
  public interface IStringValueRole : IMutableToObjectValueRole {
    /// <summary>
    /// Gets <see cref="string"/> read from remote process.
    /// </summary>
    /// <returns>
    /// Managed <see cref="string"/> that resides in the analysed process.
    /// </returns>
    [CanBeNull]
    string GetString();

    /// <summary>
    /// Null when the substring cannot be read; startOffset and length should fall within Length.
    /// </summary>
    [CanBeNull]
    string GetSubstring(int startOffset, int length);
    
    /// <summary>
    /// Returns length of the string
    /// </summary>
    int Length { get; }
  }
}
