// The coverage configurations used before, offered when a new one is made.
namespace JetBrains.dotCover.Model.Interface.Settings
{
  public interface IHistorySettings
  {
  }
}
