// Stand-in for the platform's thread-safe user data holder.
using System.Collections.Concurrent;

namespace JetBrains.Util
{
  public class UserDataHolder : IUserDataHolder
  {
    private readonly ConcurrentDictionary<object, object> myData = new ConcurrentDictionary<object, object>();

    public T GetData<T>(Key<T> key) where T : class => myData.TryGetValue(key, out var value) ? (T) value : null;

    /// <summary>Null removes the data.</summary>
    public void PutData<T>(Key<T> key, T value) where T : class
    {
      if (value == null) myData.TryRemove(key, out _);
      else myData[key] = value;
    }
  }
}
