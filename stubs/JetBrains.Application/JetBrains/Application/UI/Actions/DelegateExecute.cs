// Stands in for the platform's next-in-chain action execution.
namespace JetBrains.Application.UI.Actions
{
  public delegate void DelegateExecute();
}
