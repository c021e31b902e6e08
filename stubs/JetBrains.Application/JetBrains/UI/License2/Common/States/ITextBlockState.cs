// Stands in for the host platform's state of a text block in the licence dialogs.
namespace JetBrains.UI.License2.Common.States;

public interface ITextBlockState
{
}
