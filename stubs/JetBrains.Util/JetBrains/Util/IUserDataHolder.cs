// Stand-in for the platform's holder of user data stored under typed keys.
namespace JetBrains.Util
{
  public interface IUserDataHolder
  {
    T GetData<T>(Key<T> key) where T : class;

    void PutData<T>(Key<T> key, T value) where T : class;
  }
}
