// Stands in for the platform's next-in-chain action update.
namespace JetBrains.Application.UI.Actions
{
  public delegate bool DelegateUpdate();
}
