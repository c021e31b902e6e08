// Stands in for the host platform's state of a button in the licence dialogs.
namespace JetBrains.UI.License2.Common.States;

public interface IButtonState
{
}
