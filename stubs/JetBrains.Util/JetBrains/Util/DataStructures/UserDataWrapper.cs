// Stands in for the platform's holder of a value put on an object as its user data.

namespace JetBrains.Util.DataStructures;

public sealed class UserDataWrapper
{
  public UserDataWrapper(object value) => Value = value;

  public object Value { get; }
}
