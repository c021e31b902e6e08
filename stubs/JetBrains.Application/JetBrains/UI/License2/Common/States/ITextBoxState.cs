// Stands in for the host platform's state of a text box in the licence dialogs.
namespace JetBrains.UI.License2.Common.States;

public interface ITextBoxState
{
}
