// Stand-in for the platform's typed key of user data.
namespace JetBrains.Util
{
  public class Key<T> where T : class
  {
    public Key(string name) => Name = name;

    public string Name { get; }

    public override string ToString() => Name;
  }
}
