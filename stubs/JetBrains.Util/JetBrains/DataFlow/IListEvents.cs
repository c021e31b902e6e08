// Stand-in for the platform's live list whose subscribers see items added and removed.
namespace JetBrains.DataFlow
{
  public interface IListEvents<T>
  {
  }
}
