// Stand-in for the platform's live collection: the live list's behaviour, without the list's order being read.
namespace JetBrains.DataFlow
{
  public class CollectionEvents<T> : ListEvents<T>
  {
    public CollectionEvents(string id) : base(id)
    {
    }
  }
}
